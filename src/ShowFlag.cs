/// <summary>
/// Where a MenuButton is shown: everywhere, on the iPhone only, or off the phones only.
/// </summary>
public enum ShowFlag {
	Always = 0,
	iOS,
	Desktop
}
