/// <summary>
/// Trail kind of a Weapon.
/// </summary>
public enum Trail_Type {
}
