/// <summary>
/// Special behaviour of a MenuObject page; Normal is a plain page with none of it.
/// </summary>
public enum MenuType {
	Normal = 0,
	SelectPlanet,
	HighScores,
	PhaseCompleted,
	GameOver,
	ContinueGame,
	Loading,
	LoadingLevel
}
