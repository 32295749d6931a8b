using UnityEngine;

/// <summary>
/// The light of the DOT3 bump-mapped units: it shines along this object's forward axis (put it on
/// the scene's directional light). For each object drawn it writes the direction towards the light,
/// in that object's own space, to the object's material as the colour _LightDir, each axis packed
/// from -1..1 into 0..1 as the dot3 texture combiner reads it.
/// </summary>
public class Dot3Light : MonoBehaviour {

	private static Dot3Light instance;

	/// <summary>
	/// Found lazily; returns null with a warning if none is active.
	/// </summary>
	public static Dot3Light GetInstance()
	{
		if (!instance) {
			instance = FindObjectOfType(typeof(Dot3Light)) as Dot3Light;
			if (!instance) {
				Debug.LogWarning("There needs to be one active Dot3Light script on a GameObject in your scene.");
			}
		}
		return instance;
	}

	void OnDisable()
	{
		instance = null;
	}

	public void UpdateLightDirection(Transform target, Renderer targetRenderer)
	{
		Vector3 vDir = target.InverseTransformDirection(-transform.forward).normalized;
		targetRenderer.material.SetColor("_LightDir", new Color(vDir.x * 0.5f + 0.5f, vDir.y * 0.5f + 0.5f, vDir.z * 0.5f + 0.5f, 1.0f));
	}
}
