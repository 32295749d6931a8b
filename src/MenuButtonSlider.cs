/*
 * Drives a settings slider that reads and writes one PlayerPrefs entry named by m_ParamName. The
 * value is stored as an int, a rounded float, a rounded percent, or an index into m_ValNames.
 * Start measures the track between layers 1 and 2, both in local units and in screen x through the
 * menu camera. OnPressed, then LateUpdate while a pressed element is set, map mouse x to a 0..1
 * slider position; UpdateValue turns that into a stored value and UpdateSliderPos places the knob
 * on layer 0. UpdateValue also applies side effects picked by m_sliderType and plays a tick when
 * the value changes, while GetValue goes the other way, from stored preference to text and knob.
 */
using System;
using UnityEngine;

public class MenuButtonSlider : MenuButton
{
	public SliderType m_sliderType;
	public ValueType m_valType;
	public float m_ValMin;
	public float m_ValMax = 1.0f;
	public String[] m_ValNames;
	public String m_ParamName;

	/// <summary>
	/// Whole-number bounds, rounded from m_ValMin and m_ValMax in Start.
	/// </summary>
	private int m_nValMin, m_nValMax;

	/// <summary>
	/// Normalized knob position, 0 at the layer 1 end and 1 at the layer 2 end.
	/// </summary>
	private float m_fSliderPos;
	/// <summary>
	/// Screen x of the two track ends, used to map mouse x.
	/// </summary>
	private float m_fSliderMin, m_fSliderMax;
	private float m_fTouchPos;
	private Vector3 m_vSliderStartPos;
	private Vector3 m_vSliderPos;
	private float m_fSliderLength;
	/// <summary>
	/// Countdown in menu seconds; while above zero, value changes make no sound.
	/// </summary>
	private float m_fSwitchTTL;

	private int m_nElementPressed = -1; // -1: none, 0: slider, 1: left, 2: right
	/// <summary>
	/// The -1 values differ from any normal result, so the first update after a press counts as a
	/// change.
	/// </summary>
	private float m_fPrevVal = -1.0f;
	private int m_nPrevVal = -1;

	private ScrollText m_Text;

	// ordered values
	private MeshFilter m_meshFilterVline;
	private Material m_matVLine;
	private MeshFilter m_meshFilterVlineShadow;
	private Material m_matVLineShadow;
	/// <summary>
	/// Local offset of the shadow child from the divider template, reused when drawing each
	/// divider.
	/// </summary>
	private Vector3 m_vShadowOffset;

	private Vector3 m_vBaseScale;

	void OnEnable()
	{
		// The divider template stays hidden; LateUpdate draws copies of its mesh instead.
		m_layers[5].SetActiveRecursively(false);
		GetValue();
		UpdateSliderPos();
		
		m_nElementPressed = -1;
		
		// Skipped while m_transform is unset; Start assigns it and applies the same x 4 offset
		// itself.
		if (m_transform) {
			Vector3 pos = m_vPosition;
			pos.x = 4.0f;
			m_transform.localPosition = pos;
		}
		
		m_fAnimStartTime = Time.realtimeSinceStartup;
	}

	private void GetValue()
	{
		if (m_valType == ValueType.Int) {
			int nPref = PlayerPrefs.GetInt(m_ParamName, 0);
			nPref = Mathf.Clamp(nPref, m_nValMin, m_nValMax);
			m_Text.SetText(nPref.ToString());
			m_fSliderPos = Mathf.InverseLerp(m_nValMin, m_nValMax, nPref);
		} else if (m_valType == ValueType.Float) {
			float fPref = PlayerPrefs.GetFloat(m_ParamName, 0.0f);
			fPref = Mathf.Clamp(fPref, m_ValMin, m_ValMax);
			// Ranges whose maximum is above 10 round to whole numbers, smaller ones to tenths;
			// with max 5, a stored 0.37 shows as 0.4.
			if (m_ValMax > 10.0f) {
				fPref = RoundBy(fPref, 1.0f);
			} else {
				fPref = RoundBy(fPref, 0.1f);
			}
			m_Text.SetText(fPref.ToString());
			m_fSliderPos = Mathf.InverseLerp(m_ValMin, m_ValMax, fPref);
		} else if (m_valType == ValueType.Percent) {
			float fPref = PlayerPrefs.GetFloat(m_ParamName, 0.0f);
			fPref = Mathf.Clamp(fPref, m_ValMin, m_ValMax);
			fPref = RoundBy(fPref, 1.0f);
			m_Text.SetText(fPref.ToString() + "%");
			m_fSliderPos = Mathf.InverseLerp(m_ValMin, m_ValMax, fPref);
		} else if (m_valType == ValueType.String) {
			int nPref = PlayerPrefs.GetInt(m_ParamName, 0);
			// Also capped at the last label index so m_ValNames[nPref] stays in range.
			nPref = Mathf.Clamp(nPref, m_nValMin, Mathf.Min(m_nValMax, m_ValNames.Length - 1));
			m_Text.SetText(m_ValNames[nPref]);
			m_fSliderPos = Mathf.InverseLerp(m_nValMin, m_nValMax, nPref);
		}
	}

	/// <summary>
	/// Rounds to the nearest multiple of fBy, halves going up: 0.37 by 0.1 gives 3.7, then 4.2,
	/// floor 4, then 0.4.
	/// </summary>
	private float RoundBy(float fNum, float fBy)
	{
		float fInvBy = 1.0f / fBy;
		fNum *= fInvBy;
		fNum += 0.5f;
		fNum = Mathf.Floor(fNum);
		fNum /= fInvBy;
		return fNum;
	}

	private void UpdateValue()
	{
		bool bValChanged = false;
		// Int and String sliders then snap the knob to the chosen step: range 0..4 at position 0.6
		// gives 2.4, rounds to 2 and moves the knob back to 0.5.
		float fVal = Mathf.Lerp(m_ValMin, m_ValMax, m_fSliderPos);
		int nVal = Mathf.RoundToInt(fVal);
		if (m_valType == ValueType.Int) {
			m_Text.SetText(nVal.ToString());
			PlayerPrefs.SetInt(m_ParamName, nVal);
			m_fSliderPos = Mathf.InverseLerp(m_nValMin, m_nValMax, nVal);
			if (m_nPrevVal != nVal) {
				bValChanged = true;
			}
		} else if (m_valType == ValueType.Float) {
			if (m_ValMax > 10.0f) {
				fVal = RoundBy(fVal, 1.0f);
			} else {
				fVal = RoundBy(fVal, 0.1f);
			}
			m_Text.SetText(fVal.ToString());
			PlayerPrefs.SetFloat(m_ParamName, fVal);
			// Rounding first makes nearby positions yield equal values, so this exact compare only
			// fires on a real step.
			if (m_fPrevVal != fVal) {
				bValChanged = true;
			}
		} else if (m_valType == ValueType.Percent) {
			fVal = RoundBy(fVal, 1.0f);
			m_Text.SetText(fVal.ToString() + "%");
			PlayerPrefs.SetFloat(m_ParamName, fVal);
			if (m_fPrevVal != fVal) {
				bValChanged = true;
			}
		} else if (m_valType == ValueType.String) {
			// For String sliders Start set m_ValMax to the last label index, so nVal stays within
			// m_ValNames.
			m_Text.SetText(m_ValNames[nVal]);
			PlayerPrefs.SetInt(m_ParamName, nVal);
			m_fSliderPos = Mathf.InverseLerp(m_nValMin, m_nValMax, nVal);
			if (m_nPrevVal != nVal) {
				bValChanged = true;
			}
		}

		// Any single graphics option stores optionDetailsLevel 3 and re-reads this slider through
		// RefreshOption, which also calls SceneServer.DetailsChanged.
		if (m_sliderType == SliderType.GFX_Atmospheres || m_sliderType == SliderType.GFX_Planets || m_sliderType == SliderType.GFX_Units ||
		    m_sliderType == SliderType.GFX_Bloom || m_sliderType == SliderType.GFX_BloomIntens) {
			PlayerPrefs.SetInt("optionDetailsLevel", 3);
			RefreshOption();
		}

		if (m_sliderType == SliderType.SFX_SoundFX) {
			// The value is read as a percent: 75 sets the volume to 0.75.
			AudioListener.volume = fVal / 100.0f;
		}
		
		if (m_sliderType == SliderType.SFX_Music) {
			SceneServer.SetMusicVolume(fVal / 100.0f);
		}

		if (m_sliderType == SliderType.GFX_CameraFOV) {
			CameraScrolling cs = (CameraScrolling)Camera.main.GetComponent(typeof(CameraScrolling));
			if (cs) {
				cs.ResetZoom();
			}
		}

		// Writes a whole preset of graphics preferences for levels 0 to 2; any other value writes
		// nothing but still refreshes.
		if (m_sliderType == SliderType.GFX_Details) {
			switch (nVal) {
			case 0: // Low
				PlayerPrefs.SetInt("optionSkybox", 0);
				PlayerPrefs.SetInt("optionDetailsAtmospheres", 1);
				PlayerPrefs.SetInt("optionDetailsPlanets", 0);
				PlayerPrefs.SetInt("optionDetailsUnits", 0);
				PlayerPrefs.SetInt("optionFlare", 0);
				PlayerPrefs.SetInt("optionParticles", 1);
				PlayerPrefs.SetInt("optionBloomType", 0);
				PlayerPrefs.SetInt("optionDetailsBloom", 0);
				PlayerPrefs.SetFloat("optionDetailsBloomIntens", 50.0f);
				break;
			case 1: // Medium
				PlayerPrefs.SetInt("optionSkybox", 2);
				PlayerPrefs.SetInt("optionDetailsAtmospheres", 2);
				PlayerPrefs.SetInt("optionDetailsPlanets", 1);
				PlayerPrefs.SetInt("optionDetailsUnits", 1);
				PlayerPrefs.SetInt("optionFlare", 1);
				PlayerPrefs.SetInt("optionParticles", 1);
				PlayerPrefs.SetInt("optionBloomType", 0);
				PlayerPrefs.SetInt("optionDetailsBloom", 0);
				PlayerPrefs.SetFloat("optionDetailsBloomIntens", 50.0f);
				break;
			case 2: // High
				PlayerPrefs.SetInt("optionSkybox", 2);
				PlayerPrefs.SetInt("optionDetailsAtmospheres", 3);
				PlayerPrefs.SetInt("optionDetailsPlanets", 2);
				PlayerPrefs.SetInt("optionDetailsUnits", 2);
				PlayerPrefs.SetInt("optionFlare", 1);
				PlayerPrefs.SetInt("optionParticles", 2);
				PlayerPrefs.SetInt("optionBloomType", 0);
				PlayerPrefs.SetInt("optionDetailsBloom", 0);
				PlayerPrefs.SetFloat("optionDetailsBloomIntens", 50.0f);
				break;
			}
			RefreshOption();
		}

		// After a tick the countdown starts at 0.1 s, so dragging across many steps quickly gives
		// at most one tick per 0.1 s.
		if (bValChanged && m_fSwitchTTL <= 0.0f) {
			m_fSwitchTTL = 0.1f;
			AudioSource.PlayClipAtPoint(m_menuManager.m_Sounds[1], Vector3.zero);
		}

		m_fPrevVal = fVal;
		m_nPrevVal = nVal;
	}

	void Start()
	{
		// Scale given back to every element that is not being pressed.
		m_vBaseScale = new Vector3(2.0f, 2.0f, 1.0f);

		m_nElementPressed = -1;
		
		m_transform = transform;
		m_vPosition = m_transform.localPosition;

		// Range comes from the label count: three labels give 0..2.
		if (m_valType == ValueType.String) {
			m_nValMin = 0;
			m_nValMax = m_ValNames.Length - 1;
			m_ValMin = m_nValMin;
			m_ValMax = m_nValMax;
		}
		
		// Adding 0.5 before truncating rounds non-negative bounds to the nearest int: 2.6 becomes
		// 3.
		m_nValMin = (int)(m_ValMin + 0.5f);
		m_nValMax = (int)(m_ValMax + 0.5f);

		Vector3 vSliderStart = m_layers[1].transform.localPosition;
		Vector3 vSliderEnd = m_layers[2].transform.localPosition;
		m_vSliderStartPos = vSliderStart;
		// Local length places the knob, while the screen x of both ends maps the mouse; the ends
		// are measured here before the slider moves to x 4.
		m_fSliderLength = vSliderEnd.x - vSliderStart.x;

		vSliderStart = m_layers[1].transform.position;
		vSliderEnd = m_layers[2].transform.position;

		vSliderStart = MenuObject.m_cameraMenu.WorldToScreenPoint(vSliderStart);
		m_fSliderMin = vSliderStart.x;
		vSliderEnd = MenuObject.m_cameraMenu.WorldToScreenPoint(vSliderEnd);
		m_fSliderMax = vSliderEnd.x;
		
		Vector3 vPos = m_vPosition;
		vPos.x = 4.0f;
		m_transform.localPosition = vPos;
		
		m_Menu.OptionChanged();
	}

	void Awake()
	{
		m_Text = (ScrollText)m_layers[3].gameObject.GetComponent(typeof(ScrollText));
		if (m_valType == ValueType.String) {
			// If layer 5 has several children, the last one's mesh, material and offset are the
			// ones kept.
			m_meshFilterVline = (MeshFilter)m_layers[5].GetComponent(typeof(MeshFilter));
			m_matVLine = m_layers[5].renderer.sharedMaterial;

			foreach (Transform child in m_layers[5].transform) {
				m_meshFilterVlineShadow = (MeshFilter)child.GetComponent(typeof(MeshFilter));
				m_matVLineShadow = child.renderer.sharedMaterial;
				m_vShadowOffset = child.localPosition;
			}
		}

		BoxCollider coll = (BoxCollider)collider;
		if (coll) {
			// Grows the collider by 0.2 on every axis.
			coll.size += Vector3.one * 0.2f;
		}
	}

	public void OnReleased()
	{
	}

	public override void RefreshOption()
	{
		GetValue();
		UpdateSliderPos();
		
		SceneServer.DetailsChanged();
	}

	private void UpdateTouchPos()
	{
		m_fTouchPos = Input.mousePosition.x;
		// Example: ends at screen x 100 and 300 and the mouse at 250 give 0.75; the mouse at 105
		// gives 0.025, which snaps to 0 and marks the left end.
		m_fTouchPos = (m_fTouchPos - m_fSliderMin) / (m_fSliderMax - m_fSliderMin);
		m_fTouchPos = Mathf.Clamp(m_fTouchPos, 0.0f, 1.0f);

		if (m_fTouchPos < 0.05f) {
			m_nElementPressed = 1; // first
			m_fSliderPos = m_fTouchPos = 0.0f;
		} else if (m_fTouchPos > 0.95f) {
			m_nElementPressed = 2; // last
			m_fSliderPos = m_fTouchPos = 1.0f;
		} else {
			m_nElementPressed = 0; // middle
			m_fSliderPos = m_fTouchPos;
		}
	}

	/// <summary>
	/// Clearing the countdown and last values makes the first value on a press always play the
	/// tick.
	/// </summary>
	private void OnPressed()
	{
		m_fSwitchTTL = 0.0f;
		m_fPrevVal = -1.0f;
		m_nPrevVal = -1;

		UpdateTouchPos();
		UpdateValue();
		
		UpdateSliderPos();
	}

	private void UpdateSliderPos()
	{
		m_vSliderPos = m_vSliderStartPos;
		
		// The knob stays between 7.5% and 92.5% of the track; position 0 draws it at 0.075 times
		// the length.
		float fPos = Mathf.Clamp(m_fSliderPos, 0.075f, 1.0f - 0.075f);
		m_vSliderPos.x += fPos * m_fSliderLength;

		Vector3 pos = m_layers[0].transform.localPosition;
		pos.x = m_vSliderPos.x;
		m_layers[0].transform.localPosition = pos;
	}

	private void UpdateScale()
	{
		// Only called with the index 0 to 2; every other element is reset to base scale each
		// frame.
		if (m_nElementPressed != 0) {
			m_layers[0].transform.localScale = m_vBaseScale;
		}
		
		if (m_nElementPressed != 1) {
			m_layers[1].transform.localScale = m_vBaseScale;
		}
		
		if (m_nElementPressed != 2) {
			m_layers[2].transform.localScale = m_vBaseScale;
		}
		
		Vector3 vScale = m_layers[m_nElementPressed].transform.localScale;
		if (vScale.x < 4.0f) {
			// Dividing by 0.81 grows the pressed element about 23% a frame: 2, 2.47, 3.05, 3.76,
			// then capped at 4 on the fourth frame; y follows x.
			vScale.x /= 0.80999994f;
			if (vScale.x >= 4.0f) {
				vScale.x = 4.0f;
			}
			vScale.y = vScale.x;
		}
		m_layers[m_nElementPressed].transform.localScale = vScale;
	}

	private void LateUpdate()
	{
		// Release resets all three elements and clears the pressed index, which stops tracking
		// below.
		if (Input.GetMouseButtonUp(0) && m_nElementPressed > -1) {
			m_layers[0].transform.localScale = m_vBaseScale;
			m_layers[1].transform.localScale = m_vBaseScale;
			m_layers[2].transform.localScale = m_vBaseScale;
			m_nElementPressed = -1;
		}

		if (m_fSwitchTTL > 0.0f) {
			// Counts down with the menu's own delta time.
			m_fSwitchTTL -= m_Menu.m_fDeltaTime;
		}
		
		if (m_nElementPressed > -1 && m_nElementPressed <= 2) {
			UpdateScale();

			UpdateTouchPos();
			m_fSliderPos = m_fTouchPos;
			UpdateValue();
			
			UpdateSliderPos();
		}
		
		UpdateAnim();

		if (m_valType == ValueType.String) {
			Vector3 vSliderStart = m_layers[1].transform.position;
			// Spacing is the track length over m_nValMax in world units; four labels give max 3
			// and draw two dividers at one third and two thirds.
			float fScaleX = m_fSliderLength / m_nValMax * transform.lossyScale.x;
			Quaternion quat = m_layers[5].transform.rotation;
			Vector3 scale = m_layers[5].transform.localScale;
			for (int i = 0; i < m_nValMax - 1; ++i) {
				vSliderStart.x += fScaleX;
				Matrix4x4 t = Matrix4x4.TRS(vSliderStart, quat, scale);
				// Graphics.DrawMesh draws for the current frame only, so the dividers are
				// re-issued on every LateUpdate.
				Graphics.DrawMesh(m_meshFilterVline.sharedMesh, t, m_matVLine, 21);

				t = Matrix4x4.TRS(vSliderStart + m_vShadowOffset, quat, scale);
				Graphics.DrawMesh(m_meshFilterVlineShadow.sharedMesh, t, m_matVLineShadow, 21);
			}
		}
	}
}
