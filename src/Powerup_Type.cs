/// <summary>
/// Effect of a Powerup when the player picks it up.
/// </summary>
public enum Powerup_Type {
	Points,
	Life,
	Shield,
	Weapon,
	Nuke,
	Slasher,
	PowerDamage
}
