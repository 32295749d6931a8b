using UnityEngine;

public class BloomSwitch : MonoBehaviour
{
	/// <summary>
	/// The iPhone branch has no body, so this method has no effect.
	/// </summary>
	void OnPreCull()
	{
		// Bloom not supported in the OpenGl renderer
		if ( Application.platform == RuntimePlatform.IPhonePlayer )
		{
		}
	}
}
