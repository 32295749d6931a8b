/// <summary>
/// Trail kind of a Weapon; no code reads it, so no values are named.
/// </summary>
public enum Trail_Type {
}
