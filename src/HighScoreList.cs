using UnityEngine;

/// <summary>
/// One mode's top-100 table: m_nEntrys rows of m_Element are filled, from the server or from
/// PlayerPrefs, and m_bUpdatedHiscores tells Highscores to redraw it.
/// </summary>
[System.Serializable]
public class HighScoreList {

	public int m_nEntrys;
	public bool m_bUpdatedHiscores;
	public HighScoreElement[] m_Element = new HighScoreElement[100];

	public HighScoreList()
	{
		// All 100 rows exist from the start; callers only write their fields.
		for (int i = 0; i < m_Element.Length; i++)
		{
			m_Element[i] = new HighScoreElement();
		}
	}
}
