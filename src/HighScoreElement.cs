using UnityEngine;

/// <summary>
/// One row of a HighScoreList: a name and its score.
/// </summary>
[System.Serializable]
public class HighScoreElement {

	public string m_sName = "";
	public int m_nScore;
}
