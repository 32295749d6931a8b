using System;
using UnityEngine;

/// <summary>
/// Phase-stats panel, the sibling of MenuFailed: it slides up from y -4.1 and then counts each line
/// up from zero: phase score, lives, nukes, time and ratio bonus, and the new total. Setup works
/// out the bonuses by the StatsFX rules and returns their sum.
/// </summary>
public class MenuStats : MonoBehaviour
{
	public float m_RewindSpeed = 100.0f;

	// One label and one value per line, in the order above, each with its shadow as a child.
	// Setup writes the labels too ("LIVES 2 * 500"). Six lines are expected.
	public GameObject[] m_LayersText;
	public GameObject[] m_LayersVal;

	public AudioClip m_SFXScoreCount;
	public AudioClip m_SFXScoreDone;

	private const int LINES = 6;
	// Static, so Setup can fill them before the menu brings the panel in.
	private static String[] m_sLayersText = new String[LINES];
	private static int[] m_Scores = new int[LINES];

	private Vector3 m_vStartPosition;
	private Transform m_transform;
	private bool m_bRewind;
	private bool m_bSlideIn;
	private double m_fPrevUpdateTime;

	private int m_nLines;
	private int m_nCurrentLayer;
	private float m_fCurrentScore;
	private bool m_bSkipFrame = true;

	private MenuObject m_Menu;

	void Awake()
	{
		m_transform = transform;
		m_vStartPosition = m_transform.localPosition;
		if (m_transform.parent) {
			m_Menu = (MenuObject)m_transform.parent.GetComponent(typeof(MenuObject));
		}
	}

	void OnEnable()
	{
		Vector3 pos = m_vStartPosition;
		pos.y = -4.1f;
		m_transform.localPosition = pos;
		m_bSlideIn = true;
		m_bRewind = false;
		m_fPrevUpdateTime = Time.realtimeSinceStartup;

		m_nCurrentLayer = 0;
		m_fCurrentScore = 0.0f;
		m_nLines = Math.Min(LINES, Math.Min(m_LayersText.Length, m_LayersVal.Length));
		for (int i = 0; i < m_nLines; ++i) {
			ShowLine(m_LayersText[i], null, false);
			ShowLine(m_LayersVal[i], null, false);
		}
	}

	/// <summary>
	/// Sets the text (unless null) and visibility of a line and of its shadow children.
	/// </summary>
	private static void ShowLine(GameObject line, String sText, bool bShow)
	{
		if (!line) return;
		TextMesh tm = (TextMesh)line.GetComponent(typeof(TextMesh));
		if (tm && sText != null) tm.text = sText;
		if (line.renderer) line.renderer.enabled = bShow;
		foreach (Transform child in line.transform) {
			tm = (TextMesh)child.GetComponent(typeof(TextMesh));
			if (tm && sText != null) tm.text = sText;
			if (child.renderer) child.renderer.enabled = bShow;
		}
	}

	private void RewindText()
	{
		m_bRewind = true;
	}

	/// <summary>
	/// Counts as MenuFailed does: on every second fixed step it starts at 10% of the line's score
	/// (at least 1) and grows 25% per step.
	/// </summary>
	private void FixedUpdate()
	{
		m_bSkipFrame = !m_bSkipFrame;
		if (m_bSkipFrame) return;

		if (SceneServer.m_GameMode != Game_Mode.Training && m_nCurrentLayer < m_nLines) {
			if (m_fCurrentScore <= 0.0f) {
				m_fCurrentScore = m_Scores[m_nCurrentLayer] * 0.1f;
				if (m_fCurrentScore <= 0.0f) {
					m_fCurrentScore = 1.0f;
				}
			} else {
				if (m_SFXScoreCount) AudioSource.PlayClipAtPoint(m_SFXScoreCount, Vector3.zero);
				m_fCurrentScore *= 1.25f;
			}
		}
	}

	/// <summary>
	/// Shows the current line with its count; once the count reaches the score it shows the exact
	/// score and moves on. After the last line the menu brings in its back button.
	/// </summary>
	private void UpdateScore()
	{
		if (m_nCurrentLayer >= m_nLines) return;

		ShowLine(m_LayersText[m_nCurrentLayer], m_sLayersText[m_nCurrentLayer], true);
		Int32 nCurScore = (Int32)m_fCurrentScore;
		if (nCurScore >= m_Scores[m_nCurrentLayer]) {
			m_fCurrentScore = 0.0f;
			ShowLine(m_LayersVal[m_nCurrentLayer], m_Scores[m_nCurrentLayer].ToString(), true);
			m_nCurrentLayer++;
			if (m_SFXScoreDone) AudioSource.PlayClipAtPoint(m_SFXScoreDone, Vector3.zero);
			if (m_nCurrentLayer >= m_nLines && m_Menu) {
				m_Menu.SlideInBack();
			}
		} else {
			ShowLine(m_LayersVal[m_nCurrentLayer], nCurScore.ToString(), true);
		}
	}

	private void Update()
	{
		double fCurTime = Time.realtimeSinceStartup;
		float fDeltaTime = (float)(fCurTime - m_fPrevUpdateTime);
		m_fPrevUpdateTime = fCurTime;

		Vector3 newPosition = m_transform.localPosition;
		if (m_bRewind) {
			newPosition.y += m_RewindSpeed * fDeltaTime;
		} else if (m_bSlideIn && newPosition.y < m_vStartPosition.y) {
			// Slides in at half the rewind speed and stops exactly at the start position.
			newPosition.y += m_RewindSpeed * fDeltaTime * 0.5f;
			if (newPosition.y >= m_vStartPosition.y) {
				newPosition.y = m_vStartPosition.y;
				m_bSlideIn = false;
			}
		}
		m_transform.localPosition = newPosition;

		if (SceneServer.m_GameMode == Game_Mode.Training) {
			// Training shows every line at once, uncounted; its back button is already in.
			for (; m_nCurrentLayer < m_nLines; m_nCurrentLayer++) {
				ShowLine(m_LayersText[m_nCurrentLayer], m_sLayersText[m_nCurrentLayer], true);
				ShowLine(m_LayersVal[m_nCurrentLayer], m_Scores[m_nCurrentLayer].ToString(), true);
			}
		} else {
			UpdateScore();
		}
	}

	/// <summary>
	/// Fills the lines and returns the bonus to add to the score, by the StatsFX rules: lives 500
	/// each (50 in Training), nukes 1000 each, time 100 per second left, and the hit ratio 100 per
	/// whole percent (0.876 counts as 87). Training shows the bonus but returns 0. The total line
	/// is the score so far plus the bonus. Example: time 30, 2 lives, 1 nuke, ratio 0.87 give
	/// 3000 + 1000 + 1000 + 8700 = 13700.
	/// </summary>
	public static int Setup(int nTime, int nScorePhase, int nLives, int nNukes, float fRatio, int nScoreTotal)
	{
		bool bTraining = SceneServer.m_GameMode == Game_Mode.Training;
		int nLifeValue = bTraining ? 50 : 500;
		int nRatio = (int)(fRatio * 100);

		m_sLayersText[0] = "PHASE SCORE";
		m_Scores[0] = nScorePhase;
		m_sLayersText[1] = "LIVES " + nLives + " * " + nLifeValue;
		m_Scores[1] = nLives * nLifeValue;
		m_sLayersText[2] = "NUKES " + nNukes + " * 1000";
		m_Scores[2] = nNukes * 1000;
		m_sLayersText[3] = "TIME " + nTime + " * 100";
		m_Scores[3] = nTime * 100;
		// StatsFX's label: 87% * 10000 is the same as 87 * 100.
		m_sLayersText[4] = "RATIO " + nRatio + "% * 10000";
		m_Scores[4] = nRatio * 100;

		int nBonus = m_Scores[1] + m_Scores[2] + m_Scores[3] + m_Scores[4];
		m_sLayersText[5] = "TOTAL SCORE";
		m_Scores[5] = nScoreTotal + nBonus;

		return bTraining ? 0 : nBonus;
	}
}
