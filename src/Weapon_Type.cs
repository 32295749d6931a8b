/// <summary>
/// Player weapon; the value is the weapon slot and icon index (0 laser, 1 minigun, 2 bouncer).
/// </summary>
public enum Weapon_Type {
	Cannon = 0,
	Minigun = 1,
	Bouncer = 2
}
