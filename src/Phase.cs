/*
 * Runs one phase of play. When enabled, it sets the health and speed multipliers on the scene
 * server, activates the first wave and registers itself as the active phase. It then slides the
 * start text in and out over about four seconds, after which it hides the text, unfreezes the
 * multiplier and allows pause. It also hands out powerups from weighted, count-limited lists, with
 * the final entry of m_Powerups acting as the fallback.
 */
using UnityEngine;

public class Phase : MonoBehaviour {

	public float m_HealthMultiplier = 1.0f;
	public float m_SpeedMultiplier = 1.0f;
	
	public GameObject m_FirstWave;
	public Powerup[] m_Powerups;
	public int[] m_PowerupLimits;
	public float[] m_PowerupRatios;
	public Game_Mode m_GameMode;
 
	public float m_fUpdateStep = 0.2f;
	private int m_nNumObjects;
	private float m_fTimeLastUpdate;
	
	private WaveAttributes[] m_waveAttributes;
	private Transform m_StaticObjects;
	private SceneServer sceneServer;

	private static GUITexture m_guiStart = null;
	
	float m_timeStart;
	Vector3 m_vStartTextPosition;
	
	static StartFX m_StartFX;
	
	// Use this for initialization
	void Start () {
		m_waveAttributes = new WaveAttributes[transform.childCount-1];
		int k = 0;
		
		foreach (Transform t in transform)
		{
			WaveAttributes w;
			w = (WaveAttributes)t.GetComponent(typeof(WaveAttributes));
			if (w)
				m_waveAttributes[k++]=w;
		}
		
		m_StaticObjects = transform.Find("/StaticObjects");
		
	}
	
	
	void Awake()
	{
		//Obtener handler del sceneserver
		sceneServer = SceneServer.GetInstance();
		if (!m_StartFX)
			m_StartFX = StartFX.GetInstance();
		
	}
 
	void OnEnable()
	{
		m_fUpdateStep = 1.0f;
		m_fTimeLastUpdate = 0.0f;
		
		if (!sceneServer)
			sceneServer = SceneServer.GetInstance();
		
		// In survival each completed loop adds 20% health and 5% speed. For k = 3, health is 1.6
		// times m_HealthMultiplier and speed is 1.15 times m_SpeedMultiplier, clamped to 1.0..1.9.
		if (SceneServer.m_GameMode == Game_Mode.Survival)
		{
			int k = PlayerPrefs.GetInt("survivalLoop",0);
			print(k);
			
			float mult=1.0f + k*0.2f;
			mult = mult * m_HealthMultiplier;
			sceneServer.SetHealthMultiplier(mult);
		
			mult=1.0f + k*0.05f;
			mult = mult * m_SpeedMultiplier;
			mult = Mathf.Clamp(mult,1.0f, 1.9f);
			
			sceneServer.SetSpeedMultiplier(mult);
			
		}
		else
		{
			sceneServer.SetHealthMultiplier(m_HealthMultiplier);
			sceneServer.SetSpeedMultiplier(m_SpeedMultiplier);
		}
		
		m_timeStart = Time.time;
		m_FirstWave.SetActiveRecursively(true);
		
		//Recupero texto de inicio 
		if (!m_guiStart)
			m_guiStart = GameObject.Find("guiStart").guiTexture;	
		
		if (m_guiStart){ 
			m_StartFX.ShowStart(sceneServer.m_nActivePhase-1);
			
			m_vStartTextPosition = m_guiStart.transform.localPosition;
			m_vStartTextPosition.x = -0.25f;
			m_guiStart.transform.localPosition = m_vStartTextPosition;
		}
		
		//Notificar al sceneserver la fase activa
		sceneServer.ActivatePhase( this );
	}
	
	// Update is called once per frame
	void Update () {
		
		if (m_StartFX.m_bVisible)
		{
			float diff = Time.time - m_timeStart;
			
			// Mathf.Lerp clamps its factor, so the text waits at -0.25 until 0.6 s and reaches the
			// centre, 0.5, at 0.85 s. It holds there, then exits to 1.25 between 3.75 s and 4 s.
			if (diff <= 0.85f)
				m_vStartTextPosition.x = Mathf.Lerp(-0.25f,0.5f,(diff-0.6f)*4.0f);
			else
			if (diff >= 4.0f)
			{
				sceneServer.FreezeMultiplier(false);
				sceneServer.m_bAllowPause = true;
				m_StartFX.Hide();
			}
			else
			if (diff >= 3.75f)
				m_vStartTextPosition.x = Mathf.Lerp(0.5f,1.25f,(diff-3.75f)*4.0f);
			else 
				m_vStartTextPosition.x = 0.5f;
			
			m_guiStart.transform.localPosition = m_vStartTextPosition;
		}
		
		
		m_nNumObjects = sceneServer.m_nUnitLast - sceneServer. m_nStaticUnits/3;
		
	}
	
	public int GetObjectsNum()
	{
		return m_nNumObjects;
	}
	
	
	//Seleccionar un powerup aleatoriamente
	public Powerup RandomizePowerup()
	{
		float ratio = 0;
		float rand = Random.Range(0,1.0f); 
		
		// Ratios accumulate, so with ratios 0.3 and 0.5 a roll of 0.6 picks index 1. An exhausted
		// limit, or a roll past the sum, yields the last entry.
		for(int k=0;k<m_Powerups.Length-1;k++)
		{
			ratio += m_PowerupRatios[k];
			if (rand < ratio)
			{
				if (m_PowerupLimits[k]>0)
				{
					m_PowerupLimits[k]--;
					return m_Powerups[k];
				}
				else
					return m_Powerups[m_Powerups.Length-1];
			}
		}
	
		return m_Powerups[m_Powerups.Length-1];
	}


	//Seleccionar un powerup determinado
	public Powerup ForcePowerup(Powerup powerup)
	{
		for(int k=0;k<m_Powerups.Length-1;k++)
		{
			if (m_Powerups[k]==powerup)
			{
				//En caso de que ya se haya lanzado el limite, enviar un blank
				if (m_PowerupLimits[k]>0)
				{
					m_PowerupLimits[k]--;
					return m_Powerups[k];
				}
				else
					return m_Powerups[m_Powerups.Length-1];
			}
		}
	
		return m_Powerups[m_Powerups.Length-1];
	}	
	
	public void DecLifesPowerups(int num)
	{
		// Life powerup limits shrink by num and may go below zero, which still counts as
		// exhausted.
		for(int k=0;k<m_Powerups.Length-1;k++)
		{
			if (m_Powerups[k].m_type == Powerup_Type.Life)
				m_PowerupLimits[k]-=num;
		}		
	}
}
