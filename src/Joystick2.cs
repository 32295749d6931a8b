using UnityEngine;

/// <summary>
/// An on-screen touch stick drawn by the GUITexture on this object. A touch that begins on the
/// texture holds the stick until it ends; meanwhile position is the finger's offset from the
/// texture's centre in half sizes (x and y in -1..1, length at most 1) and tapCount is that touch's
/// tap count. With no finger on it, position is zero and tapCount 0.
/// </summary>
[RequireComponent(typeof(GUITexture))]
public class Joystick2 : MonoBehaviour {

	public Vector2 position;
	public int tapCount;

	private int m_nFingerId = -1;

	void Update()
	{
		bool bHeld = false;
		foreach (iPhoneTouch touch in iPhoneInput.touches)
		{
			if (m_nFingerId < 0 && touch.phase == iPhoneTouchPhase.Began && guiTexture.HitTest(touch.position))
			{
				m_nFingerId = touch.fingerId;
			}
			if (touch.fingerId != m_nFingerId) continue;

			if (touch.phase == iPhoneTouchPhase.Ended || touch.phase == iPhoneTouchPhase.Canceled) break;
			bHeld = true;
			tapCount = touch.tapCount;

			// The texture sits at pixelInset from its anchor, transform.position read as a
			// viewport point.
			Rect inset = guiTexture.pixelInset;
			float fHalfW = inset.width * 0.5f;
			float fHalfH = inset.height * 0.5f;
			Vector3 vAnchor = transform.position;
			float x = (touch.position.x - (vAnchor.x * Screen.width + inset.x + fHalfW)) / fHalfW;
			float y = (touch.position.y - (vAnchor.y * Screen.height + inset.y + fHalfH)) / fHalfH;
			float fLength = Mathf.Sqrt(x * x + y * y);
			if (fLength > 1.0f) {
				x /= fLength;
				y /= fLength;
			}
			position = new Vector2(x, y);
			break;
		}

		// Lifted, cancelled or gone: the stick lets go.
		if (!bHeld) {
			m_nFingerId = -1;
			position = Vector2.zero;
			tapCount = 0;
		}
	}
}
