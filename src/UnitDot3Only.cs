/*
 * Before each render, hands this object's transform and renderer to the Dot3Light instance cached
 * in Start.
 */
using UnityEngine;

public class UnitDot3Only : MonoBehaviour {

	Dot3Light		scriptDot3Light;
	
	void		Start()
	{
		scriptDot3Light	=	Dot3Light.GetInstance();
	}
	
	void 	OnRenderObject()
	{
		scriptDot3Light.UpdateLightDirection(transform, renderer);
	}
}
