// The highscore table page's content: the Highscores panel with the player's line, the names and
// scores columns (each text with its shadow), and the message of the download with its OK button.
using UnityEngine;

public static partial class Scenes
{
	static void HighscoresTable(MenuObject table)
	{
		Highscores panel = MenuText("Panel", table.transform, "").AddComponent<Highscores>();
		panel.m_Stats = Shadowed("Player", panel.transform, -2, 3);
		panel.m_PlayerNames = Shadowed("Names", panel.transform, -2, 2);
		panel.m_PlayerScores = Shadowed("Scores", panel.transform, 2, 2);
		panel.m_ErrorText = Shadowed("Message", table.transform, 0, 0);
		panel.m_ErrorButton = MenuButtonAt(table, "OK", -2, ButtonType.HighscoresErrorOK).gameObject;
	}

	static GameObject Shadowed(string name, Transform parent, float x, float y)
	{
		GameObject go = MenuText(name, parent, "");
		go.transform.localPosition = new Vector3(x, y, 0);
		MenuText("Shadow", go.transform, "");
		return go;
	}
}
