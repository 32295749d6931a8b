/// <summary>
/// Beam drawing style of a UnitGenerator link.
/// </summary>
public enum Beam_Type {
	Linear,
	Noise,
	Pulse
}
