using UnityEngine;

/// <summary>
/// The settings singleton: kept from the first scene on, it holds the edition (ICE has its own
/// server tables), whether menus make room for an ad banner, and the high-score cache, one table
/// and one player ranking per Game_Mode (0..5).
/// </summary>
public class GameSettings : MonoBehaviour {

	public static GameSettings instance;

	public bool m_DisplayBanners;
	public Game_Type m_GameType;

	public HighScoreList[] m_HighScoreList = {
		new HighScoreList(), new HighScoreList(), new HighScoreList(),
		new HighScoreList(), new HighScoreList(), new HighScoreList()
	};
	public HighScorePlayer[] m_HighScorePlayer = {
		new HighScorePlayer(), new HighScorePlayer(), new HighScorePlayer(),
		new HighScorePlayer(), new HighScorePlayer(), new HighScorePlayer()
	};

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}
}
