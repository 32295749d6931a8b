/*
 * Waits one frame, resets the time scale to 1, then loads a scene chosen by the saved startLevel
 * value.
 */
using System.Collections;
using UnityEngine;

public class Loading_LT : MonoBehaviour
{
	void Start()
	{
		StartCoroutine("LoadNextLevelLT");
	}

	IEnumerator LoadNextLevelLT()
	{
		yield return 0;

		int nSelectedLevel = PlayerPrefs.GetInt("startLevel");

		Time.timeScale = 1;
		if(nSelectedLevel == 2) // ICE
		{
			Application.LoadLevel("Congratulations_ICE");
		}
		else
		{
			Application.LoadLevel("Menu_LT");
		}
		
		yield return 0;
	}
}
