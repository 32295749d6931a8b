/// <summary>
/// Path of a UnitGenerator beam; any other value uses the sphere drawing methods.
/// </summary>
public enum Link_Type {
	Linear
}
