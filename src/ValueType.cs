/// <summary>
/// How a MenuButtonSlider stores and shows its value.
/// </summary>
public enum ValueType {
	Int = 0,
	Float,
	Percent,
	String
}
