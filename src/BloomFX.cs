/*
 * Holds bloom settings: an intensity that is static and shared by every instance, a render target,
 * a layer, a material and a Gaussian weight table for a 64-texel texture.
 */
using UnityEngine;

public class BloomFX : MonoBehaviour
{
    public static float			m_fIntensity	= 0.5f;
   	private int					m_Size			= 0;
	private Rect				m_rectLeft;
	private Rect				m_rectRight;
    public RenderTexture		m_renderTexture	= null;
	public GameObject			m_bloomLayer	= null;
	public Material				m_bloomMaterial	= null;

	private Texture2D			m_gaussTexture;
	private Color32[]			m_gaussPixels;
	private int					m_nIntensity;
	/// <summary>
	/// Seven symmetric taps that sum to 255.
	/// </summary>
	public int[]				m_gaussWeights = { 4, 23, 60, 81, 60, 23, 4 };
	private int					m_gaussLength = 7;
	private int					m_textureSize = 64;
	private float				m_Luminance = 1;
}
