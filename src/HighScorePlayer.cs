using UnityEngine;

/// <summary>
/// The local player's own ranking in one mode: name, position and best score, as the server last
/// gave them.
/// </summary>
[System.Serializable]
public class HighScorePlayer {

	public string m_sRankingName = "";
	public int m_nRankingPos;
	public int m_nRankingScore;
}
