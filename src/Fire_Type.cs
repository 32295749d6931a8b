/// <summary>
/// Firing pattern of a Weapon.
/// </summary>
public enum Fire_Type {
	Single,
	Triangle,
	Radial,
	Spiral
}
