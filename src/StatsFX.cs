/*
 * Fills in an end-of-level bonus table made of named child GUIText objects. OnEnable finds every
 * text by child name and hides it, and this must happen before Setup writes to them. Setup writes
 * each bonus line, sums them and returns the bonus. IsFinished reports a continue flag that
 * OnEnable resets to false.
 */
using UnityEngine;
using System.Collections;

public class StatsFX : MonoBehaviour {
	
	GUIText 	m_guiContinue;
	
	GUIText		m_guiScore;
	GUIText		m_guiScoreV;
	
	GUIText		m_guiLives;
	GUIText		m_guiLivesC;
	GUIText		m_guiLivesScore;
	
	GUIText		m_guiNukes;
	GUIText		m_guiNukesC;
	GUIText		m_guiNukesScore;
	
	GUIText		m_guiRatio;
	GUIText		m_guiRatioC;
	GUIText		m_guiRatioScore;
	
	GUIText		m_guiTime;
	GUIText		m_guiTimeC;
	GUIText		m_guiTimeScore;
	
	GUIText		m_guiTotalScore;
	GUIText		m_guiTotalScoreV;
	
	bool		m_bContinuePressed;

	void		OnEnable()
	{
		m_bContinuePressed	=	false;
		
		// Find returns null for a missing child, so each of these names must exist under this
		// object.
		m_guiContinue	=	transform.Find("Continue").guiText;
		m_guiContinue.enabled		=	false;
		
		m_guiScore		=	transform.Find("LevelScore").guiText;
		m_guiScoreV		=	transform.Find("LevelScoreVal").guiText;
		
		m_guiScore.enabled		=	false;
		m_guiScoreV.enabled		=	false;
		
		m_guiLives		=	transform.Find("LivesBonus").guiText;
		m_guiLivesC		=	transform.Find("LivesBonusCal").guiText;
		m_guiLivesScore	=	transform.Find("LivesBonusVal").guiText;

		m_guiLives.enabled		=	false;
		m_guiLivesC.enabled		=	false;
		m_guiLivesScore.enabled		=	false;	
		
		m_guiNukes		=	transform.Find("NukesBonus").guiText;
		m_guiNukesC		=	transform.Find("NukesBonusCal").guiText;
		m_guiNukesScore	=	transform.Find("NukesBonusVal").guiText;

		m_guiNukes.enabled			=	false;
		m_guiNukesC.enabled			=	false;
		m_guiNukesScore.enabled		=	false;
		
		m_guiRatio		=	transform.Find("RatioBonus").guiText;
		m_guiRatioC		=	transform.Find("RatioBonusCal").guiText;
		m_guiRatioScore	=	transform.Find("RatioBonusVal").guiText;
		
		m_guiRatio.enabled			=	false;
		m_guiRatioC.enabled			=	false;
		m_guiRatioScore.enabled		=	false;
		
		m_guiTime		=	transform.Find("TimeBonus").guiText;
		m_guiTimeC		=	transform.Find("TimeBonusCal").guiText;
		m_guiTimeScore	=	transform.Find("TimeBonusVal").guiText;
		
		m_guiTime.enabled			=	false;
		m_guiTimeC.enabled			=	false;
		m_guiTimeScore.enabled		=	false;	
		
		m_guiTotalScore	=	transform.Find("Sum").guiText;
		m_guiTotalScoreV	=	transform.Find("SumVal").guiText;
		
		m_guiTotalScore.enabled	=	false;
		m_guiTotalScoreV.enabled	=	false;

	}
	
	void	Update()
	{

	}
	
	public bool	IsFinished()
	{
		return m_bContinuePressed;
	}
	
	private IEnumerator	ShowStats()
	{
		yield return 0;
	}
	
	/// <summary>
	/// Outside Training, nTime 30, nScore 10000, nLifes 2, nNukes 1 and fRatio 0.756 give bonuses
	/// of 1000, 1000, 3000 and 7500. The shown total is 22500 and the return is 12500.
	/// </summary>
	public int	Setup(int nTime, int nScore, int nLifes, int nNukes, float fRatio)
	{
		
		int nTemp					=	0;
		int nScoreFin				=	nScore;
		// The cast truncates, so 0.756 becomes 75 percent.
		int nRatioTemp				=	(int)(fRatio*100);
		
		fRatio						=	nRatioTemp/100.0f;

		m_guiScoreV.text 	= 	nScoreFin.ToString();
		
		
		if (SceneServer.m_GameMode == Game_Mode.Training)
		{
			// Training counts 50 per life instead of 500.
			m_guiLivesC.text	=	nLifes.ToString() + " * 50";
			nTemp				=	nLifes * 50;
		}
		else
		{
			m_guiLivesC.text	=	nLifes.ToString() + " * 500";
			nTemp				=	nLifes * 500;
		}
		
		m_guiLivesScore.text =  nTemp.ToString();
		nScoreFin		+=	nTemp;
		nTemp				=	0;
		
		m_guiNukesC.text	=	nNukes.ToString() + " * 1000";
		nTemp				=	nNukes * 1000;
		m_guiNukesScore.text =  nTemp.ToString();
		nScoreFin		+=	nTemp;
		nTemp				=	0;
		
		m_guiTimeC.text	=	nTime.ToString() + " * 100";
		nTemp				=	nTime * 100;
		m_guiTimeScore.text =  nTemp.ToString();
		nScoreFin		+=	nTemp;
		nTemp				=	0;
		
		m_guiRatioC.text	=	nRatioTemp.ToString() + "% * 10000";
		// nRatioTemp is a percentage, so times 100 equals the fraction times 10000 shown in the
		// label.
		nTemp				=	nRatioTemp * 100;
		m_guiRatioScore.text =  nTemp.ToString();
		nScoreFin		+=	nTemp;
		nTemp				=	0;
		
		m_guiTotalScoreV.text =  nScoreFin.ToString();
		
		StartCoroutine("ShowStats");
		
		// Bonus is disbled in Training mode
		if (SceneServer.m_GameMode == Game_Mode.Training)
		{
			// In Training the table still shows the summed total, but no bonus is returned.
			return 0;
		}
		return nScoreFin - nScore;
	}

}
