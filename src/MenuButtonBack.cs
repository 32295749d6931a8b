/*
 * Drives a menu back button made of layer objects: layer 3 is the glow and layer 1 the beam.
 * OnPressed hides the button's own renderer, shows layer 0 and nudges the shadow, glow and base
 * text. Any mouse-up or Escape release makes Update restore the positions cached in Awake and
 * Start. The first EnableBack after DisableBack lights the glow and starts the beam, which Update
 * slides up to y 3 and then switches off. EnableSideText and DisableBack swap which of two text
 * objects is shown, and all timing uses realtimeSinceStartup, so it runs while the game time scale
 * is zero.
 */
using System;
using UnityEngine;

public class MenuButtonBack : MenuButton
{
	public Transform m_SideText; // the "back" text on the side

	/// <summary>
	/// World position of the glow layer, read in Start; OnPressed offsets from it and the release
	/// branch of Update puts the layer back there.
	/// </summary>
	private Vector3 m_vBackPosition;
	private Vector3 m_vBloomPosition;
	private Vector3 m_vShadowPosition;
	private Vector3 m_vPressedOffset;
	private bool m_bAnimBeam;
	private float m_fBeamOffset;
	/// <summary>
	/// Beam's local position as laid out in the scene, read in Awake before the beam is moved to y
	/// -5; later uses keep its x and z and replace y.
	/// </summary>
	private Vector3 m_vBeamPosition;
	private Vector3 m_vBackScale;
	private MeshFilter m_SideTextMeshFilter;
	public Transform m_SideTextBase;

	private double m_fPrevUpdateTime;
	private float m_fDeltaTime;

	private TextMesh m_textMeshBack;
	private TextMesh m_textMeshBackBase;
	
	private void OnEnable()
	{
		// Starting at the end value makes Update stop the beam at once; EnableBack lowers it to
		// -3.5 so the slide actually runs.
		m_fBeamOffset = 3.0f;
		m_bAnimBeam = false;
		
		m_transform = transform;
		renderer.enabled = true;
		// Only layers 2 and 4 are shown on enable; the pressed layer, beam and glow stay off until
		// OnPressed or EnableBack.
		m_layers[0].active = false;
		m_layers[1].active = false;
		m_layers[2].active = true;
		m_layers[3].active = false;
		m_layers[4].active = true;
		
		m_fPrevUpdateTime = Time.realtimeSinceStartup;
		
		Vector3 pos = m_vBeamPosition;
		pos.y = 3.0f;
		m_layers[1].transform.localPosition = pos;
	}

	public void DisableBeam()
	{
		m_layers[1].active = false;
	}

	public void DisableBack()
	{
		// Clearing m_bVisible lets the next EnableBack light the glow and beam again, and keeps
		// the release branch of Update from re-showing the base text.
		m_bVisible = false;

		m_layers[3].active = false; // no glow

		// Shows m_SideText at x 0 and parks the hidden base text at x -2; EnableSideText does the
		// reverse.
		if (m_SideText) {
			Vector3 pos = m_SideText.localPosition;
			pos.x = 0.0f;
			m_SideText.localPosition = pos;
			m_SideText.active = true;
			m_SideText.renderer.enabled = true;

			pos = m_SideTextBase.localPosition;
			pos.x = -2.0f;
			m_SideTextBase.localPosition = pos;
			m_SideTextBase.active = false;
		}
	}
	
	public void EnableSideText()
	{
		Vector3 pos = m_vBeamPosition;
		pos.y = 3.0f;
		m_layers[1].transform.localPosition = pos;
		
		if (m_SideText) {
			// The base copy takes whatever SetBackText last put on m_SideText.
			m_textMeshBackBase.text = m_textMeshBack.text;

			pos = m_SideText.localPosition;
			pos.x = -2.0f;
			m_SideText.localPosition = pos;
			m_SideText.active = false;
			m_SideText.renderer.enabled = false;
			
			pos = m_SideTextBase.localPosition;
			pos.x = 0.0f;
			m_SideTextBase.localPosition = pos;
			m_SideTextBase.active = true;
			m_SideText.localScale = m_vBackScale;
		}
	}
	
	public void EnableBack()
	{
		m_bAnimBeam = true;
		
		// Glow and the beam restart happen only on the first call after DisableBack. m_bAnimBeam
		// is set and the text shown on every call, so text set while visible is shown too.
		if (!m_bVisible) { // only once
			m_bVisible = true;
			
			m_layers[3].active = true; // enable glow
			
			// The slide covers 6.5 units at 6 per second, so the beam runs for about 1.08 real
			// seconds.
			m_fBeamOffset = -3.5f;
			m_layers[1].active = true; // enable beam
		}
		
		EnableSideText();
	}

	private void Start()
	{
		// OnPressed and Update both read this, so it must be set before the first press.
		m_vBackPosition = m_layers[3].transform.position;
	}

	void Awake()
	{
		m_SideTextMeshFilter = (MeshFilter)m_SideTextBase.gameObject.GetComponent(typeof(MeshFilter));
		m_vBackScale = m_SideText.localScale;
		
		m_bVisible = false;
		m_bAnimBeam = false;
		
		m_vPressedOffset = new Vector3(-0.02f, -0.01f, 0.0f);
		
		m_vBloomPosition = m_layers[2].transform.position;
		m_vShadowPosition = m_layers[4].transform.position;
		
		m_vBeamPosition = m_layers[1].transform.localPosition;
		Vector3 pos = m_layers[1].transform.localPosition;
		pos.y = -5.0f;
		m_layers[1].transform.localPosition = pos;
		
		m_textMeshBack = (TextMesh)m_SideText.GetComponent(typeof(TextMesh));
		m_textMeshBack.font.material.color = Color.black;

		m_textMeshBackBase = (TextMesh)m_SideTextBase.GetComponent(typeof(TextMesh));
		m_textMeshBackBase.font.material.color = Color.black;
	}

	public void SetBackText(String backText)
	{
		m_textMeshBack.text = backText;
		
		// Only m_SideText gets the new string; the base copy stays hidden until the next
		// EnableSideText copies it over.
		m_SideTextBase.active = false;
	}

	public void FadeIn(float fDelay, MenuObject menu)
	{
	}

	public void FadeOut()
	{
	}

	public void OnReleased()
	{
	}

	public void OnPressed()
	{
		AudioSource.PlayClipAtPoint(m_menuManager.m_Sounds[0], Vector3.zero);

		renderer.enabled = false;
		m_layers[0].active = true;
		
		m_layers[4].transform.position = m_vShadowPosition - Vector3.right * 0.1f;
		m_layers[3].transform.position = m_vBackPosition + m_vPressedOffset;
		// Added to the current position rather than a cached one; the release branch in Update
		// sets x and y back to 0 only while m_bVisible is set.
		m_SideTextBase.localPosition += m_vPressedOffset;
	}

	private void Update()
	{
		double fCurTime = Time.realtimeSinceStartup;
		m_fDeltaTime = (float)(fCurTime - m_fPrevUpdateTime);
		m_fPrevUpdateTime = fCurTime;

		// Any left-button release or Escape release undoes the pressed look, whether or not this
		// button was the one pressed.
		if (Input.GetMouseButtonUp(0) ||
		    Input.GetKeyUp("escape")) {
			renderer.enabled = true;
			m_layers[0].active = false;
			
			m_layers[3].transform.position = m_vBackPosition;
			m_layers[2].transform.position = m_vBloomPosition;
			m_layers[4].transform.position = m_vShadowPosition;
			if (m_bVisible) {
				Vector3 pos = m_SideTextBase.localPosition;
				pos.x = 0.0f;
				pos.y = 0.0f;
				m_SideTextBase.localPosition = pos;
				m_SideTextBase.active = true;
			}
		}
		
		if (m_bAnimBeam) {
			Vector3 pos = m_vBeamPosition;
			// At 60 frames per second each step adds about 0.1 units.
			m_fBeamOffset += 6.0f * m_fDeltaTime;
			if (m_fBeamOffset >= 3.0f) {
				m_fBeamOffset = 3.0f;
				m_bAnimBeam = false;
				m_layers[1].active = false; // disable beam
			}
			pos.y = m_fBeamOffset;
			m_layers[1].transform.localPosition = pos;
		}
	}
}
