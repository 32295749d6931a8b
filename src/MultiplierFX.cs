using UnityEngine;

/// <summary>
/// The multiplier gauge on guiMultiplierVal. SetVal draws the fill of the current multiplier band
/// through the alpha cut-off of this object's material (the bar texture's alpha falls from 1 at
/// the empty end to 0 at the full end, so a cut-off of 1-fill shows that much of it), and tints
/// the bar by direction: rising while points come in, cooling while it drains, holding otherwise.
/// SceneServer plays the two sounds when the multiplier level changes.
/// </summary>
public class MultiplierFX : MonoBehaviour {

	public AudioClip m_UpgradeSound;
	public AudioClip m_DowngradeSound;

	public Color m_ColorRise = new Color(1.0f, 0.9f, 0.3f, 1.0f);
	public Color m_ColorCool = new Color(0.3f, 0.6f, 1.0f, 1.0f);
	public Color m_ColorHold = Color.white;

	private Material m_Material;

	void Awake()
	{
		if (renderer) {
			m_Material = renderer.material;
		}
	}

	/// <summary>
	/// fVal is the fill, 0..1 (clamped); nDir is +1 rising, -1 cooling, 0 holding.
	/// </summary>
	public void SetVal(float fVal, int nDir)
	{
		if (!m_Material) return;
		m_Material.SetFloat("_Cutoff", 1.0f - Mathf.Clamp01(fVal));
		m_Material.color = nDir > 0 ? m_ColorRise : (nDir < 0 ? m_ColorCool : m_ColorHold);
	}
}
