/// <summary>
/// Option a MenuButton of type Option sets in SetOption and lights in RefreshOption.
/// </summary>
public enum OptionType {
	Normal = 0,
	ParticlesHalf,
	ParticlesFull,
	FlareOff,
	FlareOn,
	SkyboxOff,
	SkyboxOn,
	StereoOff,
	StereoAnaglyph,
	StereoGrilli3D,
	StereoCyan,
	StereoMagenta,
	StereoParallel,
	StereoCrossed,
	BloomSoft,
	BloomHard,
	AutochangeOff,
	AutochangeOn,
	RankingOff,
	RankingOn,
	AutopauseOff,
	AutopauseOn,
	GuiModePhone,
	GuiModeTablet
}
