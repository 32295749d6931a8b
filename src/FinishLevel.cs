/*
 * Once enabled, tells the asteroid field object to advance to its next phase, looking it up under
 * either of two names.
 */
using UnityEngine;

public class FinishLevel : MonoBehaviour {

	void OnEnable () {
		GameObject g = GameObject.Find("Asteroids");
		if (g) { 
			g.SendMessage("NextPhase");
		} else {
			g = GameObject.Find("Asteroids_build"); 
			g.SendMessage("NextPhase");
			} 
	}
	
}
