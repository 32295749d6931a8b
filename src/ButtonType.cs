/// <summary>
/// What a MenuButton does when released (MenuButton.OnReleased); Blade only spins its layer.
/// </summary>
public enum ButtonType {
	Normal = 0,
	Back,
	NextVal,
	PrevVal,
	StartGame,
	ContinueGame,
	GameTraining,
	GameHardcore,
	GameArcade,
	GameSurvival,
	GameCasual,
	DifficultyNormal,
	DifficultyHard,
	Option,
	Reset3D,
	ResetGameplay,
	HighscoresErrorOK,
	PlayerName,
	RestartGame,
	ReturnToMainMenu,
	QuitGame,
	HiscoreCasual,
	HiscoreArcadeNorm,
	HiscoreArcadeHard,
	HiscoreArcadeHardcore,
	HiscoreSurvival,
	Blade
}
