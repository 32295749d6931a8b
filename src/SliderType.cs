/// <summary>
/// Side effect a MenuButtonSlider applies when its value changes; Normal has none.
/// </summary>
public enum SliderType {
	Normal = 0,
	GFX_Details,
	GFX_Atmospheres,
	GFX_Planets,
	GFX_Units,
	GFX_Bloom,
	GFX_BloomIntens,
	GFX_CameraFOV,
	SFX_SoundFX,
	SFX_Music
}
