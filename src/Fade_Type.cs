/// <summary>
/// Fade direction of a UnitGenerator beam.
/// </summary>
public enum Fade_Type {
	In,
	Out
}
