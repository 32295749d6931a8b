/// <summary>
/// Product edition; ICE uses its own high-score tables (mode id + 10).
/// </summary>
public enum Game_Type {
	Standard = 0,
	ICE = 1
}
