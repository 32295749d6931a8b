/*
 * Shows the game-over panel, which slides up into place and, outside Training mode, counts the
 * stored score up row by row. When the last row is done it asks the parent menu to slide in its
 * back control. Setup stores the score in static arrays that Init creates on first use, so it can
 * run before the panel is enabled. OnEnable resets position and counters, sets the heading text
 * and caches and hides each summary row. FixedUpdate grows the running count on every other
 * physics step, while Update, in real time, moves the panel and calls UpdateScore to show the
 * count and advance rows.
 */
using System;
using UnityEngine;

public class MenuFailed : MonoBehaviour
{
	public float m_Speed = 10.0f;
	public float m_RewingSpeed = 100.0f;
	
	private Vector3 m_vStartPosition;
	private Transform m_transform;
	private float m_fScrollOffset;
	private bool m_bRewind;
	private bool m_bSlideIn;

	private TextMesh m_TextMesh;
	private TextMesh m_TextMesh_shadow;

	// score summary
	public GameObject[] m_LayersText;
	/// <summary>
	/// Static so Setup can fill them without an instance; Init creates them with one entry each,
	/// indexed by row alongside m_LayersText.
	/// </summary>
	private static TextMesh[] m_LayersText_text;
	private static TextMesh[] m_LayersText_shadow;
	private static String[] m_sLayersText;

	public GameObject[] m_LayersVal;
	private static TextMesh[] m_LayersVal_text;
	private static TextMesh[] m_LayersVal_shadow;
	private static String[] m_sLayersVal;

	private static int[] m_Scores;

	private double m_fPrevUpdateTime;
	public float m_fDeltaTime;
	public AudioClip m_SFXScoreCount;
	public AudioClip m_SFXScoreDone;

	private int m_nCurrentLayer;
	private float m_fCurrentScore;

	private bool m_bSkipFrame = true;

	private MenuObject m_Menu;

	/// <summary>
	/// Cached by GetInstance and cleared in OnDisable, so the next call searches the scene again.
	/// </summary>
	private static MenuFailed instance;

	public static MenuFailed GetInstance()
	{
		if (!instance) {
			instance = FindObjectOfType(typeof(MenuFailed)) as MenuFailed;
			if (!instance) {
				Debug.LogWarning("There needs to be one active MenuFailed script on a GameObject in your scene.");
			}
		}
		
		return instance;
	}
	
	void OnDisable()
	{
		instance = null;
	}

	/// <summary>
	/// Creates each array only when null, so a score stored by Setup survives later calls from
	/// OnEnable.
	/// </summary>
	private static void Init()
	{
		if (m_LayersText_shadow == null) {
			m_LayersText_shadow = new TextMesh[1];
		}
		if (m_LayersVal_shadow == null) {
			m_LayersVal_shadow = new TextMesh[1];
		}

		if (m_LayersText_text == null) {
			m_LayersText_text = new TextMesh[1];
		}
		if (m_LayersVal_text == null) {
			m_LayersVal_text = new TextMesh[1];
		}

		if (m_sLayersText == null) {
			m_sLayersText = new String[1];
		}
		if (m_sLayersVal == null) {
			m_sLayersVal = new String[1];
		}

		if (m_Scores == null) {
			m_Scores = new Int32[1];
		}
	}

	private void OnEnable()
	{
		Vector3 pos = m_vStartPosition;
		// Panel starts at local y -4.1 and Update slides it up to its Awake position.
		pos.y = -4.1f;
		
		m_bSlideIn = true;
		m_bRewind = false;
		m_fScrollOffset = 0.0f;
		m_transform.localPosition = pos;

		m_nCurrentLayer = 0;
		m_fCurrentScore = 0.0f;

		m_fPrevUpdateTime = Time.realtimeSinceStartup;

		Init();
		
		// setup texts
		String szText = "GAME OVER";
		TextMesh tm = (TextMesh)gameObject.GetComponent(typeof(TextMesh));
		if (tm) {
			tm.text = szText;
		}
		foreach (Transform child in transform) {
			tm = (TextMesh)child.gameObject.GetComponent(typeof(TextMesh));
			if (tm) {
				tm.text = szText;
			}
		}
		
		// m_LayersVal is indexed with the same i, so it needs at least as many entries as
		// m_LayersText.
		for (int i = 0; i < m_LayersText.Length; ++i) {
			if (m_LayersText[i]) {
				m_LayersText[i].renderer.enabled = false;

				m_LayersText_text[i] = (TextMesh)m_LayersText[i].GetComponent(typeof(TextMesh));
				
				foreach (Transform child in m_LayersText[i].transform) {
					// The row's shadow text comes from its last child that is iterated.
					m_LayersText_shadow[i] = (TextMesh)child.gameObject.GetComponent(typeof(TextMesh));
					child.renderer.enabled = false;
				}
			}
			
			if (m_LayersVal[i]) {
				m_LayersVal[i].renderer.enabled = false;

				m_LayersVal_text[i] = (TextMesh)m_LayersVal[i].GetComponent(typeof(TextMesh));
				
				foreach (Transform child in m_LayersVal[i].transform) {
					m_LayersVal_shadow[i] = (TextMesh)child.gameObject.GetComponent(typeof(TextMesh));
					child.renderer.enabled = false;
				}
			}
		}
	}

	public void SetText(String sText)
	{
		m_TextMesh.text = sText;
		if (m_TextMesh_shadow) {
			m_TextMesh_shadow.text = sText;
		}
	}

	void Awake()
	{
		m_Menu = (MenuObject)transform.parent.gameObject.GetComponent(typeof(MenuObject));
		m_TextMesh = (TextMesh)gameObject.GetComponent(typeof(TextMesh));
		foreach (Transform child in transform) {
			m_TextMesh_shadow = (TextMesh)child.gameObject.GetComponent(typeof(TextMesh));
		}
		
		// setup
		m_bSlideIn = true;
		m_bRewind = false;
		m_fScrollOffset = 0.0f;
		m_transform = transform;
		m_vStartPosition = m_transform.localPosition;
	}

	private void RewindText()
	{
		m_bRewind = true;
	}
	
	private void FixedUpdate()
	{
		// Flipping before the test runs the count step on every second FixedUpdate call.
		m_bSkipFrame = !m_bSkipFrame;
		if (m_bSkipFrame) return;

		if (SceneServer.m_GameMode != Game_Mode.Training) {
			if (m_nCurrentLayer < m_LayersText.Length) {
				if (m_fCurrentScore <= 0.0f) {
					// Seeded at a tenth of the target, then grown 25% per step: a target of 200
					// starts at 20 and passes 200 after 11 steps at 232.8. A zero or negative
					// target seeds 1.0, so the row finishes on the next UpdateScore.
					m_fCurrentScore = m_Scores[m_nCurrentLayer] * 0.1f;
					if (m_fCurrentScore <= 0.0f) {
						m_fCurrentScore = 1.0f;
					}
				} else {
					AudioSource.PlayClipAtPoint(m_SFXScoreCount, Vector3.zero);
					m_fCurrentScore *= 1.25f;
				}
			}
		}
	}

	private void UpdateScore()
	{
		if (m_nCurrentLayer < m_LayersText.Length) {
			m_LayersText_text[m_nCurrentLayer].renderer.enabled = true;
			m_LayersText_shadow[m_nCurrentLayer].renderer.enabled = true;
			m_LayersVal_text[m_nCurrentLayer].renderer.enabled = true;
			m_LayersVal_shadow[m_nCurrentLayer].renderer.enabled = true;

			Int32 nCurScore = (Int32)m_fCurrentScore;
			// Once the truncated count reaches the target, the exact target is shown, and zeroing
			// the count makes FixedUpdate seed the next row.
			if (nCurScore >= m_Scores[m_nCurrentLayer]) {
				m_fCurrentScore = 0.0f;
				String szScore = m_Scores[m_nCurrentLayer].ToString();
				m_LayersVal_text[m_nCurrentLayer].text = szScore;
				m_LayersVal_shadow[m_nCurrentLayer].text = szScore;
				m_nCurrentLayer++;
				AudioSource.PlayClipAtPoint(m_SFXScoreDone, Vector3.zero);
				// After the last row the parent menu slides in its back control.
				if (m_nCurrentLayer >= m_LayersText.Length) {
					m_Menu.SlideInBack();
				}
			} else {
				String szScore = nCurScore.ToString();
				m_LayersVal_text[m_nCurrentLayer].text = szScore;
				m_LayersVal_shadow[m_nCurrentLayer].text = szScore;
			}
		}
	}

	private void Update()
	{
		double fCurTime = Time.realtimeSinceStartup;
		// Real-time delta keeps the slide moving regardless of the game time scale.
		m_fDeltaTime = (float)(fCurTime - m_fPrevUpdateTime);
		m_fPrevUpdateTime = fCurTime;

		Vector3 newPosition = m_transform.localPosition;
		if (m_bRewind) {
			newPosition.y += m_RewingSpeed * m_fDeltaTime;
		} else {
			if (m_bSlideIn) {
				if (newPosition.y < m_vStartPosition.y) {
					// Slide-in runs at half the rewind speed, 50 units per second by default, and
					// stops exactly at the start y.
					newPosition.y += m_RewingSpeed * m_fDeltaTime * 0.5f;
					if (newPosition.y >= m_vStartPosition.y) {
						newPosition.y = m_vStartPosition.y;
						m_bSlideIn = false;
					}
				}
			}
		}

		if (SceneServer.m_GameMode != Game_Mode.Training) {
			UpdateScore();
		}
	
		m_transform.localPosition = newPosition;
	}

	/// <summary>
	/// Calls Init first, so it can run before any panel is enabled; the score goes into row 0.
	/// </summary>
	public static void Setup(Int32 score)
	{
		Init();
		m_Scores[0] = score;
	}
}
