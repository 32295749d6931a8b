using UnityEngine;

/// <summary>
/// The value label of a menu slider: SetText writes the text to this object's TextMesh and to
/// the TextMesh of each child, its shadow.
/// </summary>
public class ScrollText : MonoBehaviour {

	/// <summary>
	/// Looks the meshes up on each call: the slider writes its value in its own OnEnable, while
	/// this label may still be inactive and not yet awake.
	/// </summary>
	public void SetText(string sText)
	{
		TextMesh tm = (TextMesh)GetComponent(typeof(TextMesh));
		if (tm) {
			tm.text = sText;
		}
		foreach (Transform child in transform) {
			tm = (TextMesh)child.GetComponent(typeof(TextMesh));
			if (tm) {
				tm.text = sText;
			}
		}
	}
}
