/// <summary>
/// How a MenuButtonSlider stores and shows its value (global, so it wins over System.ValueType).
/// </summary>
public enum ValueType {
	Int = 0,
	Float,
	Percent,
	String
}
