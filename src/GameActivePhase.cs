/// <summary>
/// Special values stored in PlayerPrefs "gameActivePhase" (1..5 are the phase numbers).
/// </summary>
public enum GameActivePhase {
	CongratulationsScreen = 0
}
