/// <summary>
/// Which MenuManager page the menu opens on when it fades in.
/// </summary>
public enum MenuStartType {
	Main = 0,
	DefaultSettings,
	PhaseStats,
	LevelStats,
	Failed,
	Completed,
	Continue,
	Name,
	Quit
}
