/// <summary>
/// Where a MenuButton is shown; iOS and Desktop buttons are hidden in this build.
/// </summary>
public enum ShowFlag {
	Always = 0,
	iOS,
	Desktop
}
