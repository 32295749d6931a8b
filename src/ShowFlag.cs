/// <summary>
/// Where a MenuButton is shown: Always shows it; iOS and Desktop hide it as it is enabled.
/// </summary>
public enum ShowFlag {
	Always = 0,
	iOS,
	Desktop
}
