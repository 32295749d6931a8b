using UnityEngine;
using System.Collections;
using System;
using System.Security.Cryptography;
using System.Text;


public enum OptionsType {
	OFF,
	OFF3D,
	ON3D
}


public enum Game_Mode {
	ArcadeHard = 0,
	Training = 1,
	HardCore = 2,
	Casual = 3,
	ArcadeNormal = 4,
	Survival = 5
}

public class SceneServer : MonoBehaviour {

	//player lifes
	public int nLivesNum = 3;
	
	//stats
	private int nScoreCurrent = 0;
	private int nScorePhase = 0;
	private int nScoreHigh = 0;
	private int nUnitsDestroyed = 0;
	private int nUnitsDestroyedPhase = 0;
	private int nRoundsFired = 0;
	private int nRoundsFiredPhase = 0;
	
	//hud display
	private HUDNumbers m_hudNumScore;
	private HUDNumbers m_hudNumLives;
	private HUDNumbers m_hudRankingPos;
	private GameObject m_hudLives;
	private GameObject m_hudRanking;
	private HUDNumbers m_hudNumMultiplier;
	private Vector3 m_vMultiplierScale;
	private GameObject m_hudMultiplierGauge;
	private MultiplierFX m_hudMultiplierGaugeFX;
	private GameObject m_hudMultiplierX;

	//weapons
	public int m_nActivePhase = 1;
	public int m_nCurrentWeapon = 1;
	public int m_nCurrentMinigunLvl = 1;
	public int m_nMinigunIDX = 1;
	public int m_nCurrentCannonLvl = 1;
	public int m_nCannonIDX = 1;
	public int m_nCurrentBouncerLvl = 1;
	public int m_nBouncerIDX = 1;
	public int m_nCurrentGravityGunLvl = 1;
	public int m_nGravityGunIDX = 1;
	//nuke stuff
	public float m_fNukeRadius = 20.0f;
	public float m_fNukeDamage = 1000.0f;
	public float m_fNukePower = 20.0f;
	public float m_fNukeModifier = 3.0f;
	public AudioClip m_SFXNuke = null;
	public float m_fSFXNukeVolume = 1.0f;
	public Transform m_FXNuke;
	public int m_nNukes = 1;

	private HUDNumbers m_hudNumNukes;

	//limit number of units that can be spawned
	public int m_nMaxUnits = 22;
	//limit number of units that can be spawned during wave
	private float m_fHealthMultiplier = 1.0f;
	private float m_fSpeedMultiplier = 1.0f;
	public int m_nMaxWaveUnits = 32;

	//player ref
	private PlayerSpaceship m_pPlayer;
	
	//fps
	private int m_nLastFPS = 0;
	private float m_fLastFPSTime = 0.0f;
	private int m_nCurrentFrame = 0;

	//counters changed !!!
	private bool bLivesChanged;
	private bool bScoreChanged;
	private bool bNukesChanged;
	
	public bool m_bSpawnBlocked = false;
	public Transform m_StaticObjects;
	public Transform m_FX;

	//debug menu
	private bool bDebugMenu = false;
	private bool bControlsMenu = false;
	private bool bUnitsMenu = false;
	private bool bDetailsMenu = false;
	private bool bLottoMenu = false;
	
	//shaders used in details
	public Shader m_shaderPlanet;
	public Shader m_shaderUnits;
	public Shader m_shaderAtmosphere;
	
	private Phase m_ActivePhase = null;
	
	//containers for weapons
	public Weapon_Type[] m_Weapons;

	public Weapon[] m_WeaponMinigunLvls;
	public Weapon m_WeaponMinigunHardCore;
	public Weapon[] m_WeaponCannonLvls;
	public Weapon m_WeaponCannonHardCore;
	public Weapon[] m_WeaponBouncerLvls;
	public Weapon m_WeaponBouncerHardCore;
	public Weapon[] m_WeaponGravityGunLvls;
	public Weapon m_WeaponGravityHardCore;
	
	
	private CameraScrolling cameraScrolling;
	private LevelAttributes levelAttributes;

	private bool m_bDowngradeWeapon = true;
	private bool m_bWepAutochange = true;
	private bool m_bShowRanking = true;
	private int m_nRankingPos = -1;

	private GameObject m_RStickLaser;
	private GameObject m_RStickMinigun;
	private GameObject m_RStickBouncer;
	private GameObject m_LStick;

	private Transform m_GUI;
	private Transform m_Lights;
	private Camera m_camGUI;

	//debug guitext
	private GUIText m_guiTextDBG;
	private GUIText m_guiTextCtrls;
	private GUIText m_guiTextUnits;
	private GUIText m_guiTextDetails;
	private GUIText m_guiTextSkip;
	private GUIText m_guiTextOff;
	
	//debug fps disabled
	private bool m_bShowFPS = true;
	private Transform m_skybox = null;
	
	private StatsFX m_StatsFX;
	private FailedFX m_FailedFX;
	private float m_fPhaseTime;

	//objs limit
	private int m_nUnitsMax = 200;

	//display scores in middle of the screen, debug 
	private bool m_bShowScores = false;

	//delay hi score popup
	private float m_fRankingPosUpdateTTL = 0.0f;

	private int m_nMaximumLOD = 250;
	
	public HUDText m_baseHUDText;
	public HUDText m_baseHUDTextScore;

	private TrailPool trailPool;
	
	public Unit[] m_sceneUnits;
	public int m_nUnitLast = 0;
	public int m_nStaticUnits = 0;
	public int m_nVisibleUnits = 0;
	
	private BloomFX m_fxBloom;
	private Camera m_cameraBloom;
	private GameObject m_Halo;
	
	//debug enabled state
	private bool m_bDebug = false;
	
	//layers
	private int m_bloomCullingMask;
	private  float m_fBloomIntensivity = 0.5f;
	
	//nuke stuff
	private Color m_colNuke;
	private bool m_bNukeLaunched = false;
	
	//destroy all remaining units on the map
	private float m_DetonateRadius = 999.0f;
	private float m_NukeRadius = 999.0f;
	
	//plane mipmap biasing
	public float m_fMipmapBias = 0.0f;
	
	//Screen shot number
	private int m_nScreenshotNum = 1;
	
	//ref to FX manager
	public FXManager m_fxManager = null;
	
	//help menu
	public static MenuManager m_MenuManager= null;
	public bool m_bGameStarted = false;
	public bool m_bAllowPause;

	public static Game_Mode m_GameMode;

	public static float m_fMusicVolume = 1.0f;
	private float m_fMusicVolumeOld = 1.0f;

	public static string m_PlayerName = "player";

	private int m_nMult2xMin = 13000;
	private int m_nMult3xMin = 30000;
	private int m_nMult4xMin = 56000;
	private int m_nMult5xMin = 93000;
	private int m_nMult5xMax = 186000;

	//multiplier cooldown
	public bool m_bFreezeMultiplier = true;
	private float m_fMultCooldownDelay = 3.05f;
	private float m_fMultCooldownTTL = 0.0f;
	private float m_fMultCooldownSpeed = 0.0f;
	private float m_fMultUpgradeDmgMod = 1.61f;
	private float m_fMultUpgradeDistMod = 1.7f;
	private float m_fMultCooldownPercMod = 0.03f;
	private float m_fMultCooldownValueMod = 600.0f;
	private float m_fMultCooldownResistance = 0.2f;
	private float m_fMultBoostModifier = 0.5f;

	private float m_fMultValueAddedTTL = 0.0f;
	private float m_fMultiplierUpgradeScale = 0.0f;

	private int m_nMultValue = 0;
	public static int m_nMultLevel = 1;

	//active weapons
	private int m_nDowngradeLimit = 1;

	//are we running on ipad
	public static bool m_bAutopause = true;
	public static bool m_bIpad = true;

	//powerup spawning
	private float	m_fSpawnPowerupTimer = 0.0f;
	private int	m_nSpawnPowerupCount = 0;
	public static Powerup	m_RequestedPowerup = null;

	//spawning options
	private float m_fNormalHealthMod = 0.65f;
	private float m_fNormalSpeedMod = 0.85f;
	private float m_fCasualHealthMod = 0.5f;
	private float m_fCasualSpeedMod = 0.8f;
	

	private int[] m_nLotto = new int[] {0, 0, 0, 0, 0, 0};
	
	
	private int m_nDetailsOption = 4;
	private int m_nSkyboxOption = 2;
	private int m_nAtmosphereOption = 3;
	private int m_nPlanetOption = 2;
	private int m_nUnitsOption = 2;
	private int m_nFlareOption = 1;
	private int m_nTimestepOption = 1;
	private int m_nParticlesOption = 2;

	private int m_nBloomOption = 0;
	private int m_nBloom = 0;

	//debug windows layout state
	private new bool useGUILayout;
	
	//used to set all 3 camera layers
	public static void SetCameraLayer(int nLayer)
	{
	}
	
	public static void PresentCameraLayer(int nLayer)
	{
	}
	public static void EnablePostprocessing(float fBloom, bool bGauss)
	{
	}
	public static void EnablePostprocessingA(bool bEnable)
	{
	}
	
	//scene reference
	static SceneServer instance;
	public static SceneServer GetInstance()
	{
		if(!instance)
		{
			instance = FindObjectOfType(typeof(SceneServer)) as SceneServer;
			if(!instance)
			{
				Debug.LogWarning("There needs to be one active SceneServer script on a GameObject in your scene.");
			}
		}

		return instance;
	}
	
	void OnDisable() 
	{
		instance = null;
	}

	//resume phase after restoring from background
	public void Resume()
	{
		m_pPlayer.Resume();
	}

	//called by Units to add itself to array
	public void AddUnit(Unit u)
	{
		if(m_nUnitLast < m_nUnitsMax) {
			u.m_nUnitIdx = m_nUnitLast;
			m_sceneUnits[m_nUnitLast] = u;
			m_nUnitLast++;

			if(u.m_bStaticUnit) m_nStaticUnits++;
		}
	}
	
	//called by Units to remove itself from array
	public void RemoveUnit(Unit u)
	{
		if(u.m_nUnitIdx >= 0) {
			//move last unit to deleted unit position
			
			m_sceneUnits[m_nUnitLast-1].m_nUnitIdx = u.m_nUnitIdx;
			m_sceneUnits[u.m_nUnitIdx] = m_sceneUnits[m_nUnitLast-1];
			m_sceneUnits[m_nUnitLast-1] = null;

			u.m_nUnitIdx = -1;

			if(u.m_bStaticUnit) m_nStaticUnits--;
			m_nUnitLast--;
		}
	}

	//check player collisions with other units
	private void CheckPlayerCollisions()
	{
		//get player position and radius
		float radius = m_pPlayer.m_fBoundingRadius;
		bool bPowerupMode = m_pPlayer.m_collider.isTrigger;
		
		//boost Powerup collision area
		if(bPowerupMode) radius *= 7.5f;

		Vector3 pPos = m_pPlayer.m_vCenter;
		
		m_nVisibleUnits = 0;
	
		Vector3 vDelta = Vector3.zero;
		float dist = 0.0f;
		float distMax = 0.0f;
		Unit u = null;
		
		for(int i = 0; i < m_nUnitLast; i++) {
			u = m_sceneUnits[i];
			if(!u) continue;

			vDelta = u.m_vCenter - pPos;
			dist = vDelta.sqrMagnitude;
			distMax = u.m_fBoundingRadius + radius;
			distMax *= distMax;

			if(dist <= distMax) {
				//send message to powerups or check the hit
				if(u.m_bIsTrigger || bPowerupMode) {
					u.OnPlayerEnter(m_pPlayer);
					UpdateMultiplier(m_pPlayer.m_damage*m_fMultBoostModifier, 1.0f);
				}
				else {
					m_pPlayer.OnCollisionEnterUnit(u);
				}
			}
		}
	}
	
	void FixedUpdate()
	{
		m_fSpawnPowerupTimer -= Time.deltaTime;
		if( ( ( m_GameMode == Game_Mode.ArcadeNormal ) || ( m_GameMode == Game_Mode.ArcadeHard )
			|| ( m_GameMode == Game_Mode.Survival )
		) && !m_bSpawnBlocked && (m_fSpawnPowerupTimer <= 0) && (m_nSpawnPowerupCount > 0) && !m_RequestedPowerup)
		{
			int rnd = UnityEngine.Random.Range(0, 3);
			m_RequestedPowerup = m_ActivePhase.m_Powerups[rnd];

			m_fSpawnPowerupTimer = 30.0f;
			m_nSpawnPowerupCount--;
		}

		CheckPlayerCollisions();
	}
	
	void Awake() 
	{
		m_nRankingPos = 999;

		m_nMult2xMin = 13000;
		m_nMult3xMin = 30000;
		m_nMult4xMin = 56000;
		m_nMult5xMin = 93000;
		m_nMult5xMax = 186000;

		m_fMultCooldownDelay = 3.05f;
		m_fMultUpgradeDmgMod = 1.61f;
		m_fMultUpgradeDistMod = 1.7f;
		m_fMultCooldownPercMod = 0.03f;
		m_fMultCooldownValueMod = 600.0f;
		m_fMultCooldownResistance = 0.2f;
		m_fMultBoostModifier = 0.5f;

		m_GameMode = (Game_Mode)PlayerPrefs.GetInt("gameMode", 0);

		m_bDetailsChanged = false;

		m_bGameStarted = false;
		MenuManager.m_SceneServer = this;

		//details
		m_fBloomIntensivity = 0.5f;

		m_bShowFPS = false;
		m_nMaximumLOD = 200;
		Shader.globalMaximumLOD = m_nMaximumLOD;

		useGUILayout = false;
		m_bDebug = false;

		//scene refs
		m_skybox = transform.Find("/Scene/Skybox");
		
		m_nUnitsMax = 200;
		m_sceneUnits = new Unit[m_nUnitsMax];
		m_nUnitLast = 0;

		//camera
		Transform tCam = transform.Find("/GUI Camera");
		m_camGUI = (Camera)tCam.GetComponent(typeof(Camera));
		

		//lights
		m_Lights = transform.Find("/Main Lights");
		
		//containers for static and dynamic objects
		m_StaticObjects = transform.Find("/StaticObjects");
		SpawnMarker.m_parent = m_StaticObjects;

		m_FX = transform.Find("/FX");

		//gui containers
		m_GUI =  transform.Find("/GUI Camera/GUI");
		
		
		//setup postprocessing
		tCam = transform.Find("/Main Camera/Bloom Camera");
		m_fxBloom = (BloomFX)tCam.GetComponent(typeof(BloomFX));
		m_cameraBloom = (Camera)tCam.GetComponent(typeof(Camera));

		//debug
		m_guiTextDBG = transform.Find("/2D/Texts/dbg").guiText;
		m_guiTextUnits = transform.Find("/2D/Texts/units").guiText;
		m_guiTextDetails = transform.Find("/2D/Texts/details").guiText;
		m_guiTextCtrls = transform.Find("/2D/Texts/ctrls").guiText;
		m_guiTextSkip = transform.Find("/2D/Texts/skip").guiText;
		m_guiTextOff = transform.Find("/2D/Texts/off").guiText;
		
		
		//destroy unused debug texts
		if(!m_bDebug) {
			if(m_guiTextDBG) Destroy(m_guiTextDBG.gameObject);
			if(m_guiTextUnits) Destroy(m_guiTextUnits.gameObject);
			if(m_guiTextDetails) Destroy(m_guiTextDetails.gameObject);
			if(m_guiTextCtrls) Destroy(m_guiTextCtrls.gameObject);
			if(m_guiTextSkip) Destroy(m_guiTextSkip.gameObject);
			if(m_guiTextOff) Destroy(m_guiTextOff.gameObject);
		}

		
		//set camera pointer
		Unit.m_camera = Camera.main.transform;
		ParticleRenderLT.m_Camera = Camera.main.transform;

		trailPool = TrailPool.GetInstance();
		TrailLT.sceneServer = this;

		Unit.sceneServer = this;
		
		//HUD element
		GameObject hud = GameObject.Find("/GUI Camera/GUI/guiMultiplierVal/guiScore");
		m_hudNumScore = (HUDNumbers)hud.GetComponent(typeof(HUDNumbers));

		hud = GameObject.Find("/GUI Camera/GUI/guiMultiplierVal/guiShips/guiLives");
		m_hudNumLives = (HUDNumbers)hud.GetComponent(typeof(HUDNumbers));
		m_hudLives = GameObject.Find("/GUI Camera/GUI/guiMultiplierVal/guiShips");

		hud = GameObject.Find("/GUI Camera/GUI/guiLStickBG/guiNukes");
		m_hudNumNukes = (HUDNumbers)hud.GetComponent(typeof(HUDNumbers));

		hud = GameObject.Find("/GUI Camera/GUI/guiMultiplierVal/guiMultiplier");
		m_hudNumMultiplier = (HUDNumbers)hud.GetComponent(typeof(HUDNumbers));
		m_vMultiplierScale = m_hudNumMultiplier.transform.localScale;
		m_hudMultiplierGauge = GameObject.Find("/GUI Camera/GUI/guiMultiplierVal");
		m_hudMultiplierGaugeFX = (MultiplierFX)m_hudMultiplierGauge.GetComponent(typeof(MultiplierFX));
		m_hudMultiplierX = GameObject.Find("/GUI Camera/GUI/guiMultiplierVal/guiMultiplierX");
		
		hud = GameObject.Find("/GUI Camera/GUI/guiRanking/guiRankingPos");
		m_hudRankingPos = (HUDNumbers)hud.GetComponent(typeof(HUDNumbers));
		m_hudRanking = GameObject.Find("/GUI Camera/GUI/guiRanking");

		m_Halo = GameObject.Find("/Scene/Halo");
	}
	
	Matrix4x4 MultMatrix(Matrix4x4 mtx1, Matrix4x4 mtx2)
	{
		Matrix4x4 rslt = Matrix4x4.zero;
		rslt[0, 0] = mtx1[0, 0] * mtx2[0, 0];
		rslt[0, 1] = mtx1[0, 1] * mtx2[1, 0];
		rslt[0, 2] = mtx1[0, 2] * mtx2[2, 0];

		rslt[1, 0] = mtx1[1, 0] * mtx2[0, 1];
		rslt[1, 1] = mtx1[1, 2] * mtx2[1, 1];
		rslt[1, 2] = mtx1[1, 2] * mtx2[2, 1];

		rslt[2, 0] = mtx1[2, 0] * mtx2[0, 2];
		rslt[2, 1] = mtx1[2, 1] * mtx2[1, 2];
		rslt[2, 2] = mtx1[2, 2] * mtx2[2, 2];
		return rslt;
	}
	
	public void Init() {
		m_nStaticUnits = 0;
		m_nUnitLast = 0;
		m_bAllowPause = false;
		LoadMission();

		if(!cameraScrolling) {
			cameraScrolling = (CameraScrolling)Camera.main.GetComponent(typeof(CameraScrolling));
		}
		if(!levelAttributes) {
			levelAttributes = LevelAttributes.GetInstance();
		}

		//left and right joysticks
		m_LStick = GameObject.Find("guiLStick");
		m_RStickLaser = GameObject.Find("guiR_Laser");
		m_RStickMinigun = GameObject.Find("guiR_Minigun");
		m_RStickBouncer = GameObject.Find("guiR_Bouncer");
		
		ResetInputConf();
		ResetUnitsConf();

		Physics.gravity = Vector3.zero;

		//setup weapons
		m_pPlayer.CreateWeapons(m_Weapons.Length);
		m_pPlayer.m_nCurrentWeapon = m_nCurrentWeapon-1;
		

		//pointers for control debug units
		TrailLT.playerSpaceship = m_pPlayer;

		//boost weapons lvl in arcade mode
		if(m_GameMode == Game_Mode.ArcadeNormal && nScoreCurrent == 0 && PlayerPrefs.GetInt("startLevel") < 3) { 
			m_nCurrentMinigunLvl +=1;
			m_nCurrentBouncerLvl +=1;
			m_nCurrentCannonLvl +=1;
			if(m_nCurrentMinigunLvl > m_WeaponMinigunLvls.Length) { m_nCurrentMinigunLvl = m_WeaponMinigunLvls.Length-1; } //dont pass original gun lvl
			if(m_nCurrentBouncerLvl > m_WeaponBouncerLvls.Length) { m_nCurrentBouncerLvl = m_WeaponBouncerLvls.Length-1; }
			if(m_nCurrentCannonLvl > m_WeaponCannonLvls.Length) { m_nCurrentCannonLvl = m_WeaponCannonLvls.Length-1; }
		}
		if(m_GameMode == Game_Mode.Survival && nScoreCurrent == 0)
		{
			m_nCurrentMinigunLvl += 2;
			m_nCurrentBouncerLvl += 2;
			m_nCurrentCannonLvl += 2;
			if(m_nCurrentMinigunLvl > m_WeaponMinigunLvls.Length) { m_nCurrentMinigunLvl = m_WeaponMinigunLvls.Length - 1; }
			if(m_nCurrentBouncerLvl > m_WeaponBouncerLvls.Length) { m_nCurrentBouncerLvl = m_WeaponBouncerLvls.Length - 1; }
			if(m_nCurrentCannonLvl > m_WeaponCannonLvls.Length) { m_nCurrentCannonLvl = m_WeaponCannonLvls.Length - 1; }
		}

		for(int i=0; i<m_Weapons.Length; i++) {
			switch(m_Weapons[i])
			{
				case Weapon_Type.Minigun:
					m_nMinigunIDX = i;
					if( (m_GameMode == Game_Mode.HardCore) || (m_GameMode == Game_Mode.Casual) )
					  m_pPlayer.m_Weapons[i] = m_WeaponMinigunHardCore;
					else if(m_nCurrentMinigunLvl > 0 && m_nCurrentMinigunLvl <= m_WeaponMinigunLvls.Length )
						m_pPlayer.m_Weapons[i] = m_WeaponMinigunLvls[m_nCurrentMinigunLvl-1];
					break;
				case Weapon_Type.Bouncer:
					m_nBouncerIDX = i;
					if( (m_GameMode == Game_Mode.HardCore) || (m_GameMode == Game_Mode.Casual) )
					  m_pPlayer.m_Weapons[i] = m_WeaponBouncerHardCore;
					else if(m_nCurrentBouncerLvl > 0 && m_nCurrentBouncerLvl <= m_WeaponBouncerLvls.Length )
						m_pPlayer.m_Weapons[i] = m_WeaponBouncerLvls[m_nCurrentBouncerLvl-1];
					break;
				case Weapon_Type.Cannon:
					m_nCannonIDX = i;
					if( (m_GameMode == Game_Mode.HardCore) || (m_GameMode == Game_Mode.Casual) )
					  m_pPlayer.m_Weapons[i] = m_WeaponCannonHardCore;	
					else if(m_nCurrentCannonLvl > 0 && m_nCurrentCannonLvl <= m_WeaponCannonLvls.Length )
						m_pPlayer.m_Weapons[i] = m_WeaponCannonLvls[m_nCurrentCannonLvl-1];	
					break;
			}
		}
		m_bGameStarted = true;

	}
	
	//Use this for initialization
	void Start() {

		//hide menu
		if(m_MenuManager) {
			m_MenuManager.TurnOff();
		}
		
		AudioListener.volume = PlayerPrefs.GetFloat("optionSFXVol", 70.0f) / 100.0f;
		audio.volume = PlayerPrefs.GetFloat("optionMusicVol", 70.0f) / 100.0f;

		m_fMusicVolume = m_fMusicVolumeOld = audio.volume;

		audio.playOnAwake = false;
		audio.ignoreListenerVolume = true;

		if(m_fMusicVolume <= 0.001f) {
			audio.Pause();
		}
		else {
			audio.Play();
		}

		

		//search textures to use in HUD texts
		Transform t = transform.Find("/GUI Camera/Texts/text");
		m_baseHUDText = (HUDText)t.gameObject.GetComponent(typeof(HUDText));

		//search scpre mesh to use in HUD texts
		t = transform.Find("/GUI Camera/Texts/textScore");
		m_baseHUDTextScore = (HUDText)t.gameObject.GetComponent(typeof(HUDText));
		
		//setup fps counter
		m_fLastFPSTime = Time.time;
		m_nCurrentFrame = 0;
		m_nLastFPS = 0;
		
		//set HUD change flags
		bLivesChanged = true;
		bScoreChanged = true;
		bNukesChanged = true;

		//load active phase on startup, useful in debug mode and save corrupted
		if(!Application.isEditor) {
			m_nActivePhase = PlayerPrefs.GetInt("gameActivePhase", 1);
		}

		cameraScrolling = (CameraScrolling)Camera.main.GetComponent(typeof(CameraScrolling));
		levelAttributes = LevelAttributes.GetInstance();

		//try loading
		StartPhase();
		
		//remove used lifepowerup from phase if restrted
		if(m_ActivePhase) {
			m_ActivePhase.DecLifesPowerups( PlayerPrefs.GetInt("gameLifesCollected", 0) );
		}
		
		Trail.m_Camera = Camera.main.transform;
		Trail.m_fCurrentOrbit = levelAttributes.orbitRadius;
		
		//get ref to fx manager
		m_fxManager = FXManager.GetInstance();
		Unit.m_fxManager = m_fxManager;
		Weapon.m_fxManager = m_fxManager;

		//get shader ref, so we can switch quality on the fly
		m_shaderPlanet = levelAttributes.planet.renderer.sharedMaterial.shader;
		m_shaderUnits = levelAttributes.matUnits.shader;
		m_shaderAtmosphere = levelAttributes.atmosphere.renderer.sharedMaterial.shader;

		//save bloom mask
		m_bloomCullingMask = m_cameraBloom.cullingMask;
		Details();

		if(Application.platform == RuntimePlatform.IPhonePlayer) EnablePostprocessingA(true);
	}
	
	private void StartPhase()
	{
		if(m_pPlayer) m_pPlayer.ActivateShield();
		//spawn powerups
		m_fSpawnPowerupTimer = 30.0f;
		m_nSpawnPowerupCount = 10;
		m_RequestedPowerup = null;
		m_updatingRankingPos = false;

		//clear unit lists
		if(m_sceneUnits != null) {
			//probably something messed up
			if(m_nUnitLast > m_sceneUnits.Length) {
				m_nUnitLast = m_sceneUnits.Length;
			}
			for(int i = 0; i < m_nUnitLast; i++) {
				if(m_sceneUnits[i]) {
					Powerup p = m_sceneUnits[i] as Powerup;
					if(p) {
						p.DestroyHUDText();
					}

					Destroy(m_sceneUnits[i].gameObject);
					m_sceneUnits[i] = null;
				}
			}
		}
		m_nUnitLast = 0;

		//reset detonatio radius (for nuke pickup)
		m_DetonateRadius = 999.0f;
		m_NukeRadius = 999.0f;

		//zero phase stats
		nScorePhase = 0;
		nUnitsDestroyedPhase = 0;
		nRoundsFiredPhase = 0;

		m_fPhaseTime = Time.time;

		//if we beat the game
		if(m_nActivePhase > transform.childCount) {
			
			//restart
			m_nActivePhase = 1;
			SaveMission();

			if(Application.platform == RuntimePlatform.IPhonePlayer) {
				EnablePostprocessing(0,false);
				EnablePostprocessingA(false);
			}
			if(m_GameMode == Game_Mode.ArcadeHard) {
				PlayerPrefs.SetInt("unlockedHardcore", 1);
			}
			if (m_GameMode == Game_Mode.Survival)
			{
				int loop = PlayerPrefs.GetInt("survivalLoop",0);
				if (loop < 0)
					loop = 0;
				loop++;
				PlayerPrefs.SetInt("survivalLoop", loop);
			}
			else if(m_GameMode == Game_Mode.Training) {
				PlayerPrefs.SetInt("startLevel", 0);
			}
			else if(m_GameMode == Game_Mode.Casual) {
				//on loop level number must be incremented, so we can
				//go back to level 0 after beating last level
				int o = PlayerPrefs.GetInt("startLevel")+1;
				if(PlayerPrefs.GetInt("unlockedLevelCasual") < o) {
					PlayerPrefs.SetInt("unlockedLevelCasual", o);
				}
				//store next level to start
				PlayerPrefs.SetInt("startLevel", o);
			}
			else {
				//on loop level number must be incremented, so we can
				//go back to level 0 after beating last level
				int o = PlayerPrefs.GetInt("startLevel")+1;
				if(PlayerPrefs.GetInt("unlockedLevel") < o) {
					PlayerPrefs.SetInt("unlockedLevel", o);
				}
				//store next level to start
				PlayerPrefs.SetInt("startLevel", o);
			}
			
			
			if(PlayerPrefs.GetInt("startLevel") == 2) Application.LoadLevel("Loading_LT");
			else Application.LoadLevel("Loading");
		}
		else  {
			//activate next phase
			int i = 1;
			Transform part = null;
			foreach(Transform child in transform) {
				if(i++ == m_nActivePhase) {
					part = child;
					break;
				}
			}

			if(part) {
				Component[] phases = part.gameObject.GetComponents(typeof(Phase));
				Game_Mode modeDesired = m_GameMode;
				//find correct flight mode
				switch(m_GameMode) {
					case Game_Mode.ArcadeHard: modeDesired = Game_Mode.ArcadeHard; break;
					case Game_Mode.Training: modeDesired = Game_Mode.Training; break;
					case Game_Mode.HardCore: modeDesired = Game_Mode.HardCore; break;
			        case Game_Mode.Casual: modeDesired = Game_Mode.HardCore; break;  //use hardcore mode for casual play
					case Game_Mode.ArcadeNormal: modeDesired = Game_Mode.ArcadeHard; break;
					case Game_Mode.Survival: modeDesired = Game_Mode.Training; break;
				}
				
				//iterate
				for(i = 0; i < phases.Length; i++) {
					Phase phase = (Phase)phases[i];
					if(phase.m_GameMode == modeDesired) {
						phase.enabled = true;
					}
					else {
						phase.enabled = false;
					}
				}
				part.gameObject.active = true;
			}
		}
	}
	
	//Phase has been completed
	public void NextPhase() {
		PlayerPrefs.SetInt("gameLifesCollected", 0);

		trailPool.Cleanup();
		
		m_DetonateRadius = 5.0f;
		//block powerup pickups
		m_bSpawnBlocked = true;
		m_pPlayer.ResetBoost();
		
		m_colNuke.r = 1.0f;
		m_colNuke.g = 0.90f;
		m_colNuke.b = 0.6f;
		m_colNuke.a = 1.0f;
		
		StartCoroutine(DetonateNuke());
		StartCoroutine(FinishSequence());

		m_nActivePhase++;
	}
	
	private void SaveMission() 
	{
		PlayerPrefs.SetInt("gameActivePhase", m_nActivePhase);
		PlayerPrefs.SetInt("gameMinigunLvl", m_nCurrentMinigunLvl);
		PlayerPrefs.SetInt("gameBouncerLvl", m_nCurrentBouncerLvl);
		PlayerPrefs.SetInt("gameCannonLvl", m_nCurrentCannonLvl);
		if(nLivesNum >=0) PlayerPrefs.SetInt("gameLifes", nLivesNum);
		PlayerPrefs.SetInt("gameNukes", m_nNukes);
		PlayerPrefs.SetInt("gameScore", nScoreCurrent);
		PlayerPrefs.SetInt("HighScore" + m_GameMode.ToString(), nScoreHigh);
		PlayerPrefs.SetInt("gameDestroyed", nUnitsDestroyed);
		PlayerPrefs.SetInt("gameFired", nRoundsFired);
		PlayerPrefs.Save();
	}
	
	private void LoadMission() 
	{
		m_nMult2xMin = PlayerPrefs.GetInt("Mult2xMin", m_nMult2xMin);
		m_nMult3xMin = PlayerPrefs.GetInt("Mult3xMin", m_nMult3xMin);
		m_nMult4xMin = PlayerPrefs.GetInt("Mult4xMin", m_nMult4xMin);
		m_nMult5xMin = PlayerPrefs.GetInt("Mult5xMin", m_nMult5xMin);
		m_nMult5xMax = PlayerPrefs.GetInt("Mult5xMax", m_nMult5xMin*2);

		m_fMultUpgradeDmgMod = PlayerPrefs.GetFloat("MultUpgradeDmgMod", m_fMultUpgradeDmgMod);
		m_fMultUpgradeDistMod = PlayerPrefs.GetFloat("MultUpgradeDistMod", m_fMultUpgradeDistMod);
		m_fMultCooldownDelay = PlayerPrefs.GetFloat("MultCooldownDelay", m_fMultCooldownDelay);
		m_fMultCooldownPercMod = PlayerPrefs.GetFloat("MultCooldownPercMod", m_fMultCooldownPercMod);
		m_fMultCooldownValueMod = PlayerPrefs.GetFloat("MultCooldownValueMod", m_fMultCooldownValueMod);
		m_fMultCooldownResistance = PlayerPrefs.GetFloat("MultCooldownResistance", m_fMultCooldownResistance);
		m_fMultBoostModifier = PlayerPrefs.GetFloat("MultBoostModifier", m_fMultBoostModifier);

		m_nMultValue = PlayerPrefs.GetInt("MultValue", 0);

		m_fMultCooldownTTL = m_fMultCooldownDelay;
		m_fMultCooldownSpeed = 0.0f;

		int val = PlayerPrefs.GetInt("gameMinigunLvl", m_nCurrentMinigunLvl);
		if(val >= 0) m_nCurrentMinigunLvl = val;

		val = PlayerPrefs.GetInt("gameBouncerLvl", m_nCurrentBouncerLvl);
		if(val >= 0) m_nCurrentBouncerLvl = val;

		val = PlayerPrefs.GetInt("gameCannonLvl", m_nCurrentCannonLvl);
		if(val >= 0) m_nCurrentCannonLvl = val;

		nLivesNum = PlayerPrefs.GetInt("gameLifes", nLivesNum);
		m_nNukes = PlayerPrefs.GetInt("gameNukes", m_nNukes);

		nScoreCurrent = PlayerPrefs.GetInt("gameScore", nScoreCurrent);
		nUnitsDestroyed = PlayerPrefs.GetInt("gameDestroyed", nUnitsDestroyed);
		nRoundsFired = PlayerPrefs.GetInt("gameFired", nRoundsFired);
		m_GameMode = (Game_Mode)PlayerPrefs.GetInt("gameMode", 0);

		m_hudRankingPos.gameObject.active = false;
		m_hudRanking.active = false;

		m_nDowngradeLimit = 1;
		Unit.m_fLandingTimeTotal = 1.25f;

		switch(m_GameMode) {
			case Game_Mode.ArcadeHard:
				m_bDowngradeWeapon = true;
				break;
			case Game_Mode.Training:
				Unit.m_fLandingTimeTotal = 1.4f;
				m_hudNumLives.gameObject.active = false;
				m_hudNumScore.gameObject.active = false;
				m_hudLives.active = false;
				m_hudNumMultiplier.gameObject.active = false;
				m_hudMultiplierGauge.active = false;
				m_hudMultiplierX.active = false;
				m_bDowngradeWeapon = false;
				break;
			case Game_Mode.HardCore:
				m_bDowngradeWeapon = false;
				break;
			case Game_Mode.Casual:
				Unit.m_fLandingTimeTotal = 1.50f;
				m_bDowngradeWeapon = false;
				break;
			case Game_Mode.ArcadeNormal:
				Unit.m_fLandingTimeTotal = 1.4f;
				m_bDowngradeWeapon = true;
				m_nDowngradeLimit = 3;
				break;
			case Game_Mode.Survival:
				m_bDowngradeWeapon = true;
				m_nDowngradeLimit = 3;
				break;
		}
		
		//no network connection
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			m_hudRankingPos.gameObject.active = false;
			m_hudRanking.active = false;
			m_bShowRanking = false;
		}

		nScoreHigh = PlayerPrefs.GetInt("HighScore" + m_GameMode.ToString(), nScoreHigh);
	}

	public void FreezeMultiplier(bool bFreeze)
	{
		m_bFreezeMultiplier = bFreeze;
	}

	IEnumerator FinishSequence() 
	{
		m_bFreezeMultiplier = true;
		m_bAllowPause = false;
		m_pPlayer.UnPauseGame();
		m_pPlayer.SetIndestructible(true);
		m_pPlayer.SetControllable(false);
		m_pPlayer.DisableGunSound();

		
		yield return new WaitForSeconds(2.0f);
		m_GUI.gameObject.SetActiveRecursively(false);
		m_MenuManager.TurnOnMenu(MenuStartType.PhaseStats);
		PlayerSpaceship.m_bMenu = true;
		Color col  = Color.white;
		col.r = 0.8f; col.g = 0.8f; col.a = 1;
		cameraScrolling.Flash(0.5f, col);

		
		float fTime = Time.time-m_fPhaseTime;
		
		//lower score bonus if takes more time
		fTime = 300.0f - fTime;
		fTime = (fTime < 0.0f)?0.0f:fTime;
		fTime = (fTime > 300.0f)?300.0f:fTime;
		
		
		float fRatio = (TrailLT.m_nFired > 0) ? (float)TrailLT.m_nHit / (float)TrailLT.m_nFired : 0.0f;
		fRatio = (fRatio < 0.0f)?0.0f:fRatio;
		fRatio = (fRatio > 1.0f)?1.0f:fRatio;
		TrailLT.m_nHit = TrailLT.m_nFired = 0;

		nScoreCurrent += MenuStats.Setup((int)fTime, nScorePhase, nLivesNum, m_nNukes, fRatio, nScoreCurrent);
		UpdateHighScore();

		bScoreChanged = true;
		SaveMission();

		yield return 0;
	}
	
	
	public void EndStats()
	{
		m_GUI.gameObject.SetActiveRecursively(true);
		m_hudRankingPos.gameObject.active = false;
		m_hudRanking.active = false;
		if(m_GameMode == Game_Mode.Training) {
			m_hudNumLives.gameObject.active = false;
			m_hudNumScore.gameObject.active = false;
			m_hudRankingPos.gameObject.active = false;
			m_hudRanking.active = false;
			m_hudLives.active = false;
			m_hudNumMultiplier.gameObject.active = false;
			m_hudMultiplierGauge.active = false;
			m_hudMultiplierX.active = false;
		}
		
		//no network connection
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			m_hudRankingPos.gameObject.active = false;
			m_hudRanking.active = false;
			m_bShowRanking = false;
		}

		m_pPlayer.UpdateNukesIcon(m_nNukes);
		bNukesChanged = true;
		
		m_pPlayer.ResetBoost();
		m_pPlayer.UpdateWeaponIcons();
		
		if(m_nActivePhase <= transform.childCount) {
			cameraScrolling.FadeIn();
		}
		
		m_ActivePhase.gameObject.SetActiveRecursively(false);
		m_pPlayer.SetIndestructible(false);
		m_bSpawnBlocked = false;
		
		StartPhase();
	}
	
	//Called from trigger powerup
	//makes friendly nuke not taking lives
	public void DetonateNukeShield() {
		m_colNuke.r = 1.0f;
		m_colNuke.g = 1.0f;
		m_colNuke.b = 1.0f;
		m_colNuke.a = 1.0f;

		StartCoroutine(DetonateNuke());
	}	
	
	//User lauches nuke
	public void DetonateNukeC(bool bFree) {
		//don't launch again, and don't bust behind the wall
		if(!bFree) {
			if(!m_bNukeLaunched) {
				m_bNukeLaunched = true;
				
				m_nNukes--;
				m_pPlayer.UpdateNukesIcon(m_nNukes);
				bNukesChanged = true;
				
				m_colNuke.r = 1.0f;
				m_colNuke.g = 1.0f;
				m_colNuke.b = 0.73333335f;
				m_colNuke.a = 1.0f;
				StartCoroutine(DetonateNuke());
			}
		}
		//friendly nuke, don't negate points / lives
		else {
			m_colNuke = Color.red;
			StartCoroutine(DetonateNuke());
		}
	}
	
	//loads input config
	private void ResetInputConf() {
		m_pPlayer.m_fSpeedMax = PlayerPrefs.GetFloat("Speed Max", 3.0f);
		if(m_bIpad) m_pPlayer.vLStickPos.x = PlayerPrefs.GetFloat("Stick PosX", 100.0f);
		else m_pPlayer.vLStickPos.x = PlayerPrefs.GetFloat("Stick PosX", 67.0f);
		
		if(m_bIpad) m_pPlayer.vLStickPos.y = PlayerPrefs.GetFloat("Stick PosY", 100.0f);
		else m_pPlayer.vLStickPos.y = PlayerPrefs.GetFloat("Stick PosY", 67.0f);
		
		m_pPlayer.vRStickPos.x = Screen.width - m_pPlayer.vLStickPos.x;
		m_pPlayer.vRStickPos.y = m_pPlayer.vLStickPos.y;
		m_pPlayer.fRStickRadius = m_pPlayer.fLStickRadius = PlayerPrefs.GetFloat("Stick R", 92.0f);
		m_pPlayer.m_fVelocityModifier = PlayerPrefs.GetFloat("Vmodifier", 0.4f);
		float minradius = PlayerPrefs.GetFloat("optionJoystickSens", 20.0f) / 100.0f;
		minradius = Mathf.Clamp(minradius, 0.0f, 1.0f);
		m_pPlayer.fRStickRadiusMin = m_pPlayer.fLStickRadiusMin = 67.0f - minradius * 20.0f;
	}

	//saves input config
	private void SaveInputConf() {
		PlayerPrefs.SetFloat("Speed Max", m_pPlayer.m_fSpeedMax);
		PlayerPrefs.SetFloat("Stick PosX", m_pPlayer.vLStickPos.x);
		PlayerPrefs.SetFloat("Stick PosY", m_pPlayer.vLStickPos.y);
		PlayerPrefs.SetFloat("Stick R", m_pPlayer.fRStickRadius);
		PlayerPrefs.SetFloat("Stick Rmin", m_pPlayer.fRStickRadiusMin);
		PlayerPrefs.SetFloat("Vmodifier", m_pPlayer.m_fVelocityModifier);
		
	}

	//loads units config
	private void ResetUnitsConf() 
	{
		levelAttributes.asteroidSpeedMax = PlayerPrefs.GetFloat("L"+Application.loadedLevel+" Asteroid Vmax", levelAttributes.asteroidSpeedMax);
		levelAttributes.asteroidSpeedMin = PlayerPrefs.GetFloat("L"+Application.loadedLevel+" Asteroid Vmin", levelAttributes.asteroidSpeedMin);
		levelAttributes.asteroidAccel = PlayerPrefs.GetFloat("L"+Application.loadedLevel+" Asteroid Accel", levelAttributes.asteroidAccel);
		levelAttributes.asteroidDensity = PlayerPrefs.GetFloat("L"+Application.loadedLevel+" Asteroid Dens", levelAttributes.asteroidDensity);
		levelAttributes.asteroidAutoAimSpeed = PlayerPrefs.GetFloat("L"+Application.loadedLevel+" Asteroid Aim", levelAttributes.asteroidAutoAimSpeed);
		
		m_nMaxUnits = PlayerPrefs.GetInt("L"+Application.loadedLevel+" Max Units", m_nMaxUnits);
	}

	//saves units config
	private void SaveUnitsConf() {
		PlayerPrefs.SetFloat("L"+Application.loadedLevel+" Asteroid Vmax", levelAttributes.asteroidSpeedMax);
		PlayerPrefs.SetFloat("L"+Application.loadedLevel+" Asteroid Vmin", levelAttributes.asteroidSpeedMin);
		PlayerPrefs.SetFloat("L"+Application.loadedLevel+" Asteroid Accel", levelAttributes.asteroidAccel);
		PlayerPrefs.SetFloat("L"+Application.loadedLevel+" Asteroid Dens", levelAttributes.asteroidDensity);
		PlayerPrefs.SetFloat("L"+Application.loadedLevel+" Asteroid Aim", levelAttributes.asteroidAutoAimSpeed);
		PlayerPrefs.SetInt("L"+Application.loadedLevel+" Max Units", m_nMaxUnits);
	}
	
	private float RoundBy(float fNum, float fBy)
	{
		float fFactor = 1.0f / fBy;
		fNum *= fFactor;
		fNum += 0.5f;
		fNum = Mathf.Floor(fNum);
		fNum /= fFactor;
		return fNum;
	}

	private void LottoWindow(int windowID) {
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if(GUILayout.Button("Render :)", GUILayout.Width(100))  || m_nLotto[0] == 0) {
			for( int i = 0; i < m_nLotto.Length; i++) {
				bool bNew = false;
				while(!bNew) {
					bNew = true;
					m_nLotto[i] = UnityEngine.Random.Range(1,50);
					for( int j = 0; j < i; j++) {
						if(m_nLotto[i] == m_nLotto[j]) bNew = false;
					}
				}
			}
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		string sRslt = string.Empty;
		for( int i = 0; i < m_nLotto.Length; i++) {
			sRslt += m_nLotto[i].ToString();
			if(i < 5) sRslt += ", ";
		}
		GUILayout.Box(sRslt, GUILayout.Width(200));
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if(GUILayout.Button("Quit", GUILayout.Width(100))) {
			bLottoMenu = false;
			Time.timeScale = 1.0f;
		}
		GUILayout.EndHorizontal();
	}
	
	//show window with options
	private void DebugWindow(int windowID) {
		
		//display weapons levels
		GUILayout.BeginHorizontal();
		GUILayout.Box("Laser lvl", GUILayout.Width(100) );
		float fVal = m_nCurrentCannonLvl;
		float fVal2 = fVal;
		fVal = GUILayout.HorizontalSlider (fVal, 0.0f, m_WeaponCannonLvls.Length);
		if(fVal != fVal2) {
			fVal = RoundBy(fVal, 1.0f);
			m_nCurrentCannonLvl = (int)fVal;
			m_pPlayer.m_Weapons[m_nCannonIDX] = m_WeaponCannonLvls[m_nCurrentCannonLvl-1];
		}
		GUILayout.TextField (fVal.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		

		GUILayout.BeginHorizontal();
		GUILayout.Box("Minigun lvl", GUILayout.Width(100) );
		fVal = m_nCurrentMinigunLvl;
		fVal2 = fVal;
		fVal = GUILayout.HorizontalSlider (fVal, 0.0f, m_WeaponMinigunLvls.Length);
		if(fVal != fVal2) {
			fVal = RoundBy(fVal, 1.0f);
			m_nCurrentMinigunLvl = (int)fVal;
			m_pPlayer.m_Weapons[m_nMinigunIDX] = m_WeaponMinigunLvls[m_nCurrentMinigunLvl-1];
		}
		GUILayout.TextField (fVal.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();

		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Plasma lvl", GUILayout.Width(100) );
		fVal = m_nCurrentBouncerLvl;
		fVal2 = fVal;
		fVal = GUILayout.HorizontalSlider (fVal, 0.0f, m_WeaponBouncerLvls.Length);
		if(fVal != fVal2) {
			fVal = RoundBy(fVal, 1.0f);
			m_nCurrentBouncerLvl = (int)fVal;
			m_pPlayer.m_Weapons[m_nBouncerIDX] = m_WeaponBouncerLvls[m_nCurrentBouncerLvl-1];
		}
		GUILayout.TextField (fVal.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		

		GUILayout.BeginHorizontal();
		GUILayout.Box("God Mode", GUILayout.Width(100) );
		if(m_pPlayer.m_bGodMode) {
			m_pPlayer.m_bGodMode = GUILayout.Toggle (m_pPlayer.m_bGodMode, "on", GUILayout.Width(100));
		}
		else {
			m_pPlayer.m_bGodMode = GUILayout.Toggle (m_pPlayer.m_bGodMode, "off", GUILayout.Width(100));
		}
		GUILayout.EndHorizontal();
		
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Show fps", GUILayout.Width(100) );
		if(m_bShowFPS) {
			m_bShowFPS = GUILayout.Toggle (m_bShowFPS, "on", GUILayout.Width(100));
		}
		else {
			m_bShowFPS = GUILayout.Toggle (m_bShowFPS, "off", GUILayout.Width(100));
		}
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Eyes dist.", GUILayout.Width(100) );
		fVal = GUILayout.HorizontalSlider (cameraScrolling.m_fEyeDistance, -20.0f, 20.0f);
		if(fVal != cameraScrolling.m_fEyeDistance) {
			cameraScrolling.SetupStereo();
			cameraScrolling.UpdateStereo();
			cameraScrolling.m_fEyeDistance = RoundBy(fVal, 0.5f);
		}
		GUILayout.TextField (cameraScrolling.m_fEyeDistance.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Target dist.", GUILayout.Width(100) );
		fVal = GUILayout.HorizontalSlider(cameraScrolling.m_fStereoDepth, 0.0f, 100.0f);
		if(fVal != cameraScrolling.m_fStereoDepth) {
			cameraScrolling.SetupStereo();
			cameraScrolling.UpdateStereo();
			cameraScrolling.m_fStereoDepth = RoundBy(fVal, 1.0f);
		}
		GUILayout.TextField (cameraScrolling.m_fStereoDepth.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		//crossed cameras
		GUILayout.BeginHorizontal();
		GUILayout.Box("Cross cameras", GUILayout.Width(100) );
		bool bCross = cameraScrolling.m_bCrossCameras;
		if(cameraScrolling.m_bCrossCameras) {
			cameraScrolling.m_bCrossCameras = GUILayout.Toggle (cameraScrolling.m_bCrossCameras, "on", GUILayout.Width(100));
		}
		else {
			cameraScrolling.m_bCrossCameras = GUILayout.Toggle (cameraScrolling.m_bCrossCameras, "off", GUILayout.Width(100));
		}
		if(cameraScrolling.m_bCrossCameras!=bCross) {
			cameraScrolling.SetupStereo();
			cameraScrolling.UpdateStereo();
		}
		GUILayout.EndHorizontal();
		
		
		string[] texts = new string[] {"red-cyan", "green-magenta"};
		GUILayout.BeginHorizontal();
		GUILayout.Box("Color mode", GUILayout.Width(100) );
		int iVal = StereoCam.m_nColorMode;
		iVal = GUILayout.SelectionGrid (StereoCam.m_nColorMode, texts, texts.Length);
		if(iVal != StereoCam.m_nColorMode) StereoCam.m_nColorMode = iVal*2;
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Stereoscopy", GUILayout.Width(100) );
		bool bOld = cameraScrolling.m_bStereo;
		if(cameraScrolling.m_bStereo) {
			cameraScrolling.m_bStereo = GUILayout.Toggle (cameraScrolling.m_bStereo, "on", GUILayout.Width(100));
		}
		else {
			cameraScrolling.m_bStereo = GUILayout.Toggle (cameraScrolling.m_bStereo, "off", GUILayout.Width(100));
		}
		if(cameraScrolling.m_bStereo != bOld) {
			cameraScrolling.SetupStereo();
			cameraScrolling.UpdateStereo();
			cameraScrolling.EnableStereo(cameraScrolling.m_bStereo);
			
			int st = 0;
			if(cameraScrolling.m_bStereo) st = 1;
			PlayerPrefs.SetInt("gameStereoscopic", st);
		}
		GUILayout.EndHorizontal();
		
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if(GUILayout.Button("Quit", GUILayout.Width(100))) {
			bDebugMenu = false;
			useGUILayout = false;
			Time.timeScale = 1.0f;
		}
		GUILayout.EndHorizontal();
	}
	private void DetailsSkybox() 
	{
		if(m_nSkyboxOption > 1) m_nSkyboxOption = 1;
		
		switch(m_nSkyboxOption) {
			case 0:
				m_skybox.active = false;
				if(!cameraScrolling.m_bStereo) Camera.main.clearFlags = CameraClearFlags.SolidColor;
				else {
					cameraScrolling.StereoCamClearFlags(CameraClearFlags.SolidColor);
					Camera.main.clearFlags = CameraClearFlags.Nothing;
				}
				break;
			case 1:
				m_skybox.active = true;
				if(!cameraScrolling.m_bStereo) Camera.main.clearFlags = CameraClearFlags.Depth;
				else {
					cameraScrolling.StereoCamClearFlags(CameraClearFlags.Depth);
					Camera.main.clearFlags = CameraClearFlags.Nothing;
				}
				
				
				
				if(!cameraScrolling.m_bStereo) {
					m_skybox.active = false;
					m_skybox.renderer.enabled = false;
					Camera.main.clearFlags = CameraClearFlags.Skybox;
				}
				else {
					m_skybox.active = true;
					m_skybox.renderer.enabled = true;
					Camera.main.clearFlags = CameraClearFlags.Nothing;
				}
				
				break;
			case 2:
				m_skybox.active = true;
				if(!cameraScrolling.m_bStereo) Camera.main.clearFlags = CameraClearFlags.Depth;
				else {
					cameraScrolling.StereoCamClearFlags(CameraClearFlags.Depth);
					Camera.main.clearFlags = CameraClearFlags.Nothing;
				}
				
				break;
		}
	}
	private void DetailsAtmosphere_Bias() {
		if(m_Halo) m_Halo.active = false;
		
		bool bLightsEnable = false;
		switch(m_nAtmosphereOption) {
		case 0:
			levelAttributes.atmosphere.active = false;
			break;
		case 1:
			bLightsEnable = true;
			levelAttributes.atmosphere.active = true;
			if(!cameraScrolling.m_bStereo) if(m_Halo) m_Halo.active = true;
			break;
		case 2:
			if(levelAttributes.AtmosphereForceLights) bLightsEnable = true;
			levelAttributes.atmosphere.active = true;
			if(!cameraScrolling.m_bStereo) if(m_Halo) m_Halo.active = true;
			break;
		case 3:
			bLightsEnable = true;
			levelAttributes.atmosphere.active = true;
			if(!cameraScrolling.m_bStereo) if(m_Halo) m_Halo.active = true;
			break;
		}
		
		foreach(Transform light in m_Lights) {
			Light comp = (Light)light.GetComponent(typeof(Light));
			if(comp) {
				if(bLightsEnable) {
					comp.cullingMask = (1<<9) + (1<<10);
				}
				else {
					comp.cullingMask = (1<<9);
				}
			}
		}
	}
	private void DetailsAtmosphere() {
		if(m_shaderAtmosphere) {
			switch(m_nAtmosphereOption) {
				case 0: 
					break;
				case 1:
					m_shaderAtmosphere.maximumLOD = m_nMaximumLOD - 10;
					break;
				case 2:
					m_shaderAtmosphere.maximumLOD = m_nMaximumLOD;
					break;
				case 3:
					m_shaderAtmosphere.maximumLOD = m_nMaximumLOD;
					break;
			}
		}
	}
	
	
	private void PlanetBias(float fBias) {
		if(levelAttributes.planet) {
			
			//avoid exceptions if no texture
			if(levelAttributes.planet.renderer.sharedMaterial.HasProperty("_MainTex")) 
				levelAttributes.planet.renderer.sharedMaterial.GetTexture("_MainTex").mipMapBias = fBias;
			
			//avoid exceptions if no texture
			if(levelAttributes.planet.renderer.sharedMaterial.HasProperty("_IllumTex")) 
				levelAttributes.planet.renderer.sharedMaterial.GetTexture("_IllumTex").mipMapBias = fBias;
			
			//avoid exceptions if no texture
			if(levelAttributes.planet.renderer.sharedMaterial.HasProperty("_EnvTex")) 
				levelAttributes.planet.renderer.sharedMaterial.GetTexture("_EnvTex").mipMapBias = fBias;
			
			//avoid exceptions if no texture
			if(levelAttributes.planet.renderer.sharedMaterial.HasProperty("_LavaDiffuse")) 
				levelAttributes.planet.renderer.sharedMaterial.GetTexture("_LavaDiffuse").mipMapBias = fBias;
			
			//avoid exceptions if no texture
			if(levelAttributes.planet.renderer.sharedMaterial.HasProperty("_LavaMask")) 
				levelAttributes.planet.renderer.sharedMaterial.GetTexture("_LavaMask").mipMapBias = fBias;
			
			//avoid exceptions if no texture
			if(levelAttributes.planet.renderer.sharedMaterial.HasProperty("_LavaNoise")) 
				levelAttributes.planet.renderer.sharedMaterial.GetTexture("_LavaNoise").mipMapBias = fBias;
		}
	}
	private void DetailsPlanet_Bias() {
		if(levelAttributes.planet) {
			switch(m_nPlanetOption) {
				case 0: //low
					PlanetBias(1);
					break;
				case 1: //medium
					PlanetBias(0);
					break;
				case 2: //high
					PlanetBias(0);
					break;
			}
		}
	}
	private void DetailsPlanet()
	{
		if(m_shaderPlanet) {
			if(cameraScrolling.m_bStereo) {
				switch(m_nPlanetOption) {
					case 0: 
						m_shaderPlanet.maximumLOD = m_nMaximumLOD - 10;
						break;
					case 1:
						m_shaderPlanet.maximumLOD = m_nMaximumLOD - 10;
						break;
					case 2:
						m_shaderPlanet.maximumLOD = m_nMaximumLOD;
						break;
				}
			}
			else {
				switch(m_nPlanetOption) {
					case 0: 
						m_shaderPlanet.maximumLOD = m_nMaximumLOD - 20;
						break;
					case 1:
						m_shaderPlanet.maximumLOD = m_nMaximumLOD - 10;
						break;
					case 2:
						m_shaderPlanet.maximumLOD = m_nMaximumLOD;
						break;
				}
			}
		}
	}
	
	private void DetailsUnits_Bias() {
		switch(m_nUnitsOption) {
			case 0: 
				if(levelAttributes.matUnits) levelAttributes.matUnits.mainTexture.mipMapBias = 1;
				if(levelAttributes.unitsLight) {
					RenderSettings.ambientLight = Color.white;
					levelAttributes.unitsLight.enabled = false;
				}
				break;
			case 1:
				if(levelAttributes.matUnits) levelAttributes.matUnits.mainTexture.mipMapBias = 1;
				if(levelAttributes.unitsLight) {
					RenderSettings.ambientLight = cameraScrolling.m_AmbientLightColor;
					levelAttributes.unitsLight.enabled = true;
				}
				break;
			case 2:
				if(levelAttributes.matUnits) levelAttributes.matUnits.mainTexture.mipMapBias = 0;
				if(levelAttributes.unitsLight) {
					RenderSettings.ambientLight = cameraScrolling.m_AmbientLightColor;
					levelAttributes.unitsLight.enabled = true;
				}
				break;
		}
	}
	
	private void DetailsUnits() {
		if(m_shaderUnits) {
			switch(m_nUnitsOption) {
				case 0: 
					m_shaderUnits.maximumLOD = m_nMaximumLOD - 10;
					break;
				case 1:
					m_shaderUnits.maximumLOD = m_nMaximumLOD;
					break;
				case 2:
					m_shaderUnits.maximumLOD = m_nMaximumLOD;
					break;
			}
		}
	}
	
	private void DetailsFlare() {
		switch(m_nFlareOption) {
			case 0:
				levelAttributes.flareLight.flare = null;
				break;
			case 1:
				levelAttributes.flareLight.flare = levelAttributes.flareAsset;
				break;
		}
	}
	
	private void DetailsTimestep() 
	{
		Time.fixedDeltaTime = 0.05f;
	}

	private static bool m_bDetailsChanged = false;
	public static void DetailsChanged()
	{
		m_bDetailsChanged = true;
	}
	
	private void Details() {
		bool bOldMode = cameraScrolling.m_bStereo;
		
		//update stereoscopy
		int nOpt = PlayerPrefs.GetInt("option3Dmode");
		int nType = PlayerPrefs.GetInt("optionStereoscopy");
		
		if(nOpt == (int)OptionsType.ON3D) {
			StereoCam.m_nColorMode = -1;
			cameraScrolling.m_bStereo = true;
		}
		else if(nOpt == (int)OptionsType.OFF3D) {
			StereoCam.m_nColorMode = nType - 1;
			cameraScrolling.m_bStereo = true;
		}
		else cameraScrolling.m_bStereo = false;



		if(cameraScrolling.m_bStereo || bOldMode) {
			cameraScrolling.SetupStereo();
			cameraScrolling.UpdateStereo();
			cameraScrolling.EnableStereo(cameraScrolling.m_bStereo);
		}
		
		//change crossed cameras mode
		bool bCrossOld = cameraScrolling.m_bCrossCameras;
		int iOption = PlayerPrefs.GetInt("optionStereoCam");
		if(iOption > 0) { cameraScrolling.m_bCrossCameras = true; }
		else { cameraScrolling.m_bCrossCameras = false; }
		
		if(cameraScrolling.m_bCrossCameras != bCrossOld) {
			if( cameraScrolling.m_bCrossCameras ) cameraScrolling.m_fEyeDistance = Mathf.Abs(cameraScrolling.m_fEyeDistance);
			else cameraScrolling.m_fEyeDistance = -Mathf.Abs(cameraScrolling.m_fEyeDistance);
			cameraScrolling.SetupStereo();
			cameraScrolling.UpdateStereo();
		}
		
		float fVal = cameraScrolling.m_fEyeDistance;
		cameraScrolling.m_fEyeDistance = PlayerPrefs.GetFloat("option3DEyesDist");
		if(fVal != cameraScrolling.m_fEyeDistance) { 
			if( cameraScrolling.m_bCrossCameras ) cameraScrolling.m_fEyeDistance = Mathf.Abs(cameraScrolling.m_fEyeDistance);
			else cameraScrolling.m_fEyeDistance = -Mathf.Abs(cameraScrolling.m_fEyeDistance);
			cameraScrolling.SetupStereo();
			cameraScrolling.UpdateStereo();
		}
		
		fVal = cameraScrolling.m_fStereoDepth;
		cameraScrolling.m_fStereoDepth = PlayerPrefs.GetFloat("option3DTargetDist");
		if(fVal != cameraScrolling.m_fStereoDepth) { 
			cameraScrolling.SetupStereo();
			cameraScrolling.UpdateStereo();
		}

		fVal = PlayerPrefs.GetFloat("optionCamPosDelay") / 100.0f;
		fVal = Mathf.Clamp(fVal, 0.0f, 1.0f);
		fVal = (1.0f - fVal);
		cameraScrolling.m_fTransformModifier = 0.5f + fVal * 0.5f;

		fVal = PlayerPrefs.GetFloat("optionCamRotDelay") / 100.0f;
		fVal = Mathf.Clamp(fVal, 0.0f, 1.0f);
		fVal = (1.0f - fVal);
		cameraScrolling.m_fRotationModifier = 0.25f + fVal * 0.5f;

		if(m_pPlayer) {
			fVal = PlayerPrefs.GetFloat("optionJoystickSens", 20.0f) / 100.0f;
			fVal = Mathf.Clamp(fVal, 0.0f, 1.0f);
			m_pPlayer.fRStickRadiusMin = m_pPlayer.fLStickRadiusMin = 67.0f - fVal * 20.0f;
		}
		m_nSkyboxOption = PlayerPrefs.GetInt("optionSkybox");
		m_nAtmosphereOption = PlayerPrefs.GetInt("optionDetailsAtmospheres");
		m_nPlanetOption = PlayerPrefs.GetInt("optionDetailsPlanets");
		m_nUnitsOption = PlayerPrefs.GetInt("optionDetailsUnits");
		m_nFlareOption = PlayerPrefs.GetInt("optionFlare");
		m_nParticlesOption = PlayerPrefs.GetInt("optionParticles");
		m_nBloom = PlayerPrefs.GetInt("optionBloomType");
		m_nBloomOption = PlayerPrefs.GetInt("optionDetailsBloom");
		
		m_fBloomIntensivity = PlayerPrefs.GetFloat("optionDetailsBloomIntens") / 100.0f;
		if(m_nBloom > 0 && m_fBloomIntensivity > 0.0f)
			BloomFX.m_fIntensity = m_fBloomIntensivity;
		else BloomFX.m_fIntensity = 0.0f;
		
		m_bShowScores = false;
		
		int nAutopause = PlayerPrefs.GetInt("optionAutopause", 1);
		if(nAutopause > 0) m_bAutopause = true;
		else m_bAutopause = false;
		int wepAuto = PlayerPrefs.GetInt("optionWepAutochange", 1);
		if(wepAuto > 0) m_bWepAutochange = true;
		else m_bWepAutochange = false;
		
		int show = PlayerPrefs.GetInt("optionRanking", 1);
		if(m_GameMode != Game_Mode.Training) {
			if(show > 0) {
				//no network connection
				if(Application.internetReachability != NetworkReachability.NotReachable ) {
					m_bShowRanking = true;
				}
				else {
					m_bShowRanking = false;
				}
			}
			else {
				m_bShowRanking = false;
				m_hudRankingPos.gameObject.active = false;
				m_hudRanking.active = false;
			}
		}
		else {
			m_bShowRanking = false;
		}

		DetailsSkybox();
		DetailsAtmosphere();
		DetailsAtmosphere_Bias();
		DetailsPlanet();
		DetailsPlanet_Bias();
		DetailsUnits();
		DetailsUnits_Bias();
		DetailsFlare();
		DetailsParticles();
		DetailsBloom();
	}
	
	private void DetailsParticles()
	{
		//update particles lod
		ParticleRenderLT.m_nLOD = m_nParticlesOption;
	}
	private void DetailsBloom()
	{
		//update postprocessing stuff
		switch(m_nBloom) {
			case 0: //off
				if(Application.platform == RuntimePlatform.IPhonePlayer) EnablePostprocessing(0.0f, false);
				m_fxBloom.gameObject.active = false;
				SetGlobalLOD(200);
				m_cameraBloom.cullingMask = 0;
				break;
			case 1: //on
				if(Application.platform == RuntimePlatform.IPhonePlayer) EnablePostprocessing(m_fBloomIntensivity, false);
				m_fxBloom.gameObject.active = true;
				SetGlobalLOD(200);
				break;
			
			case 2: //gauss
				if(!cameraScrolling.m_bStereo) {
					if(Application.platform == RuntimePlatform.IPhonePlayer) EnablePostprocessing(m_fBloomIntensivity, true);
	                m_fxBloom.gameObject.active = true;
					SetGlobalLOD(201);
				}
				else {
					if(Application.platform == RuntimePlatform.IPhonePlayer) EnablePostprocessing(m_fBloomIntensivity, false);
					m_fxBloom.gameObject.active = true;
					SetGlobalLOD(200);
				}
				break;
		}

		switch(m_nBloomOption) {
			case 0: m_cameraBloom.cullingMask = (1<<0)+(1<<11)+(1<<12)+(1<<15); break;
			case 1: m_cameraBloom.cullingMask = (1<<9)+(1<<10); break;
			case 2: m_cameraBloom.cullingMask = m_bloomCullingMask; break;
		}
	}
	
	public void SetGlobalLOD(int nLOD) {
		Shader.globalMaximumLOD = nLOD;
		m_nMaximumLOD = nLOD;
		DetailsAtmosphere();
		DetailsPlanet();
		DetailsUnits();
	}
	
	//show window with multiplier tuning
	private void DetailsWindow(int windowID) {
		float fVal = 0.0f;
		float fOld = 0.0f;
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("2x min.", GUILayout.Width(100) );
		fOld = m_nMult2xMin;
		fVal = GUILayout.HorizontalSlider (fOld, 0.0f, 100000.0f);
		if(fOld != fVal) { m_nMult2xMin = (int)(RoundBy(fVal, 1000.0f) + 0.5f); PlayerPrefs.SetInt("Mult2xMin", m_nMult2xMin); }
		GUILayout.TextField (m_nMult2xMin.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("3x min.", GUILayout.Width(100) );
		fOld = m_nMult3xMin;
		fVal = GUILayout.HorizontalSlider (fOld, 0.0f, 100000.0f);
		if(fOld != fVal) { m_nMult3xMin = (int)(RoundBy(fVal, 1000.0f) + 0.5f); PlayerPrefs.SetInt("Mult3xMin", m_nMult3xMin); }
		GUILayout.TextField (m_nMult3xMin.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("4x min.", GUILayout.Width(100) );
		fOld = m_nMult4xMin;
		fVal = GUILayout.HorizontalSlider (fOld, 0.0f, 100000.0f);
		if(fOld != fVal) { m_nMult4xMin = (int)(RoundBy(fVal, 1000.0f) + 0.5f); PlayerPrefs.SetInt("Mult4xMin", m_nMult4xMin); }
		GUILayout.TextField (m_nMult4xMin.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("5x min.", GUILayout.Width(100) );
		fOld = m_nMult5xMin;
		fVal = GUILayout.HorizontalSlider (fOld, 0.0f, 100000.0f);
		if(fOld != fVal) {
			m_nMult5xMin = (int)(RoundBy(fVal, 1000.0f) + 0.5f);
			PlayerPrefs.SetInt("Mult5xMin", m_nMult5xMin);
			PlayerPrefs.SetInt("Mult5xMax", m_nMult5xMin*2);
		}
		GUILayout.TextField (m_nMult5xMin.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Upgr. Dmg mod.", GUILayout.Width(100) );
		fVal = GUILayout.HorizontalSlider (m_fMultUpgradeDmgMod, 0.0f, 2.0f);
		if(m_fMultUpgradeDmgMod != fVal) { m_fMultUpgradeDmgMod = RoundBy(fVal, 0.01f); PlayerPrefs.SetFloat("MultUpgradeDmgMod", m_fMultUpgradeDmgMod); }
		GUILayout.TextField (m_fMultUpgradeDmgMod.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Upgr. Dist. mod.", GUILayout.Width(100) );
		fVal = GUILayout.HorizontalSlider (m_fMultUpgradeDistMod, 0.0f, 2.0f);
		if(m_fMultUpgradeDistMod != fVal) { m_fMultUpgradeDistMod = RoundBy(fVal, 0.01f); PlayerPrefs.SetFloat("MultUpgradeDistMod", m_fMultUpgradeDistMod); }
		GUILayout.TextField (m_fMultUpgradeDistMod.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Cooldown delay", GUILayout.Width(100) );
		fVal = GUILayout.HorizontalSlider (m_fMultCooldownDelay, 0.0f, 10.0f);
		if(m_fMultCooldownDelay != fVal) { m_fMultCooldownDelay = RoundBy(fVal, 0.01f); PlayerPrefs.SetFloat("MultCooldownDelay", m_fMultCooldownDelay); }
		GUILayout.TextField (m_fMultCooldownDelay.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Cool. Perc. mod.", GUILayout.Width(100) );
		fVal = GUILayout.HorizontalSlider (m_fMultCooldownPercMod, 0.0f, 1.0f);
		if(m_fMultCooldownPercMod != fVal) { m_fMultCooldownPercMod = RoundBy(fVal, 0.01f); PlayerPrefs.SetFloat("MultCooldownPercMod", m_fMultCooldownPercMod); }
		GUILayout.TextField (m_fMultCooldownPercMod.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Cool. Val. mod.", GUILayout.Width(100) );
		fVal = GUILayout.HorizontalSlider (m_fMultCooldownValueMod, 0.0f, 10000.0f);
		if(m_fMultCooldownValueMod != fVal) { m_fMultCooldownValueMod = RoundBy(fVal, 100.0f); PlayerPrefs.SetFloat("MultCooldownValueMod", m_fMultCooldownValueMod); }
		GUILayout.TextField (m_fMultCooldownValueMod.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Boost mod.", GUILayout.Width(100) );
		fVal = GUILayout.HorizontalSlider (m_fMultBoostModifier, 0.0f, 1.0f);
		if(m_fMultBoostModifier != fVal) { m_fMultBoostModifier = RoundBy(fVal, 0.01f); PlayerPrefs.SetFloat("MultBoostModifier", m_fMultBoostModifier); }
		GUILayout.TextField (m_fMultBoostModifier.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		if(GUILayout.Button("Quit", GUILayout.Width(100))) {
			bDetailsMenu = false;
			useGUILayout = false;
			Time.timeScale = 1.0f;
		}
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
	}

	
	//show window with options
	private void DetailsWindow2(int windowID) {
		string[] texts = new string[] {"low", "medium", "high", "ultra high", "custom"};
		
		float btnLen = 71.0f;
		
		//transformations
		GUILayout.BeginHorizontal();
		GUILayout.Box("Detail Level", GUILayout.Width(100) );
		int iVal = m_nDetailsOption;
		iVal = GUILayout.SelectionGrid (iVal, texts, texts.Length, GUILayout.Width(texts.Length*btnLen));
		if(m_nDetailsOption != iVal) { m_nDetailsOption = iVal; Details();}
		GUILayout.EndHorizontal();
		
		texts = new string[] {"off", "clear", "box"};
		GUILayout.BeginHorizontal();
		GUILayout.Box("Skybox", GUILayout.Width(100) );
		iVal = m_nSkyboxOption;
		iVal = GUILayout.SelectionGrid (iVal, texts, texts.Length, GUILayout.Width(texts.Length*btnLen));
		if(m_nSkyboxOption != iVal) { m_nDetailsOption = 4; m_nSkyboxOption = iVal; DetailsSkybox(); }
		GUILayout.EndHorizontal();
		
		texts = new string[] {"off", "low", "medium", "high"};
		GUILayout.BeginHorizontal();
		GUILayout.Box("Clouds", GUILayout.Width(100) );
		iVal = m_nAtmosphereOption;
		iVal = GUILayout.SelectionGrid (iVal, texts, texts.Length, GUILayout.Width(texts.Length*btnLen));
		if(m_nAtmosphereOption != iVal) { m_nDetailsOption = 4; m_nAtmosphereOption = iVal; DetailsAtmosphere(); DetailsAtmosphere_Bias();}
		GUILayout.EndHorizontal();
		
		texts = new string[] {"low", "medium", "high"};
		GUILayout.BeginHorizontal();
		GUILayout.Box("Planet", GUILayout.Width(100) );
		iVal = m_nPlanetOption;
		iVal = GUILayout.SelectionGrid (iVal, texts, texts.Length, GUILayout.Width(texts.Length*btnLen));
		if(m_nPlanetOption != iVal) { m_nDetailsOption = 4; m_nPlanetOption = iVal; DetailsPlanet(); DetailsPlanet_Bias(); }
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Units", GUILayout.Width(100) );
		iVal = m_nUnitsOption;
		iVal = GUILayout.SelectionGrid (iVal, texts, texts.Length, GUILayout.Width(texts.Length*btnLen));
		if(m_nUnitsOption != iVal) { m_nDetailsOption = 4; m_nUnitsOption = iVal; DetailsUnits();DetailsUnits_Bias();}
		GUILayout.EndHorizontal();
		
		texts = new string[] {"off", "on"};
		GUILayout.BeginHorizontal();
		GUILayout.Box("Flare", GUILayout.Width(100) );
		iVal = m_nFlareOption;
		iVal = GUILayout.SelectionGrid (iVal, texts, texts.Length, GUILayout.Width(texts.Length*btnLen));
		if(m_nFlareOption != iVal) { m_nDetailsOption = 4; m_nFlareOption = iVal; DetailsFlare();}
		GUILayout.EndHorizontal();
		
		texts = new string[] {"off", "half", "full"};
		GUILayout.BeginHorizontal();
		GUILayout.Box("Particles", GUILayout.Width(100) );
		iVal = m_nParticlesOption;
		iVal = GUILayout.SelectionGrid (iVal, texts, texts.Length, GUILayout.Width(texts.Length*btnLen));
		if(m_nParticlesOption != iVal) { m_nDetailsOption = 4; 
			m_nParticlesOption = iVal; DetailsParticles();}
		GUILayout.EndHorizontal();
		
		texts = new string[] {"off", "units", "planet", "all"};
		GUILayout.BeginHorizontal();
		GUILayout.Box("Bloom", GUILayout.Width(100) );
		iVal = m_nBloomOption;
		iVal = GUILayout.SelectionGrid (iVal, texts, texts.Length, GUILayout.Width(texts.Length*btnLen));
		if(m_nBloomOption != iVal) { m_nDetailsOption = 4; m_nBloomOption = iVal; DetailsBloom(); PlayerPrefs.SetInt("gameOptionBloom", m_nBloomOption);
		}
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Bloom Inten.", GUILayout.Width(100) );
		float fVal = m_fBloomIntensivity;
		fVal = GUILayout.HorizontalSlider (fVal, 0.0f, 1.0f);
		if(fVal != m_fBloomIntensivity) { fVal = RoundBy(fVal,0.01f); m_fBloomIntensivity = fVal;
			DetailsBloom();
		}
		GUILayout.TextField (fVal.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		if(GUILayout.Button("Quit", GUILayout.Width(100))) {
			bDetailsMenu = false;
			useGUILayout = false;
			Time.timeScale = 1.0f;
		}
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
	}


	private void UnitsWindow(int windowID) {
		GUILayout.BeginHorizontal();
		GUILayout.Box("Asteroid Vmax", GUILayout.Width(100) );
		float fVal = levelAttributes.asteroidSpeedMax;
		levelAttributes.asteroidSpeedMax = GUILayout.HorizontalSlider (levelAttributes.asteroidSpeedMax, 0.0f, 10.0f);
		if(levelAttributes.asteroidSpeedMax != fVal) { levelAttributes.asteroidSpeedMax = RoundBy(levelAttributes.asteroidSpeedMax,0.1f); }
		GUILayout.TextField (levelAttributes.asteroidSpeedMax.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Asteroid Vmin", GUILayout.Width(100) );
		fVal = levelAttributes.asteroidSpeedMin;
		levelAttributes.asteroidSpeedMin = GUILayout.HorizontalSlider (levelAttributes.asteroidSpeedMin, 0.0f, 10.0f);
		if(levelAttributes.asteroidSpeedMin != fVal) { levelAttributes.asteroidSpeedMin = RoundBy(levelAttributes.asteroidSpeedMin,0.1f); }
		GUILayout.TextField (levelAttributes.asteroidSpeedMin.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Asteroid accel", GUILayout.Width(100) );
		fVal = levelAttributes.asteroidAccel;
		levelAttributes.asteroidAccel = GUILayout.HorizontalSlider (levelAttributes.asteroidAccel, 0.0f, 10.0f);
		if(levelAttributes.asteroidAccel != fVal) { levelAttributes.asteroidAccel = RoundBy(levelAttributes.asteroidAccel,0.01f); }
		GUILayout.TextField (levelAttributes.asteroidAccel.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Asteroid density", GUILayout.Width(100) );
		fVal = levelAttributes.asteroidDensity;
		levelAttributes.asteroidDensity = GUILayout.HorizontalSlider (levelAttributes.asteroidDensity, 0.0f, 10.0f);
		if(levelAttributes.asteroidDensity != fVal) { levelAttributes.asteroidDensity = RoundBy(levelAttributes.asteroidDensity,0.1f); }
		GUILayout.TextField (levelAttributes.asteroidDensity.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Asteroid aim spd.", GUILayout.Width(100) );
		fVal = levelAttributes.asteroidAutoAimSpeed;
		levelAttributes.asteroidAutoAimSpeed = GUILayout.HorizontalSlider (levelAttributes.asteroidAutoAimSpeed, 0.0f, 10.0f);
		if(levelAttributes.asteroidAutoAimSpeed != fVal) { levelAttributes.asteroidAutoAimSpeed = RoundBy(levelAttributes.asteroidAutoAimSpeed,0.05f); }
		GUILayout.TextField (levelAttributes.asteroidAutoAimSpeed.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Max units", GUILayout.Width(100) );
		float fVal1 = m_nMaxUnits;
		fVal = fVal1;
		fVal1 = GUILayout.HorizontalSlider (fVal1, 0.0f, 50.0f);
		if(fVal1 != fVal) { fVal1 = RoundBy(fVal1,1.0f); m_nMaxUnits = (int)fVal1; }
		GUILayout.TextField (fVal1.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Global scale", GUILayout.Width(100) );
		fVal = Unit.m_fGlobalScale;
		fVal = GUILayout.HorizontalSlider (Unit.m_fGlobalScale, 1.0f, 2.0f);
		if(Unit.m_fGlobalScale != fVal) { Unit.m_fGlobalScale = RoundBy(fVal,0.05f); }
		GUILayout.TextField (Unit.m_fGlobalScale.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Normal dmg mod.", GUILayout.Width(100) );
		fVal = GUILayout.HorizontalSlider (m_fNormalHealthMod, 0.0f, 1.0f);
		if(m_fNormalHealthMod!=fVal) { m_fNormalHealthMod = RoundBy(fVal,0.05f); }
		GUILayout.TextField (m_fNormalHealthMod.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Normal spd mod.", GUILayout.Width(100) );
		fVal = GUILayout.HorizontalSlider (m_fNormalSpeedMod, 0.0f, 1.0f);
		if(m_fNormalSpeedMod!=fVal) {m_fNormalSpeedMod = RoundBy(fVal,0.05f); }
		GUILayout.TextField (m_fNormalSpeedMod.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Box("Casual dmg mod.", GUILayout.Width(100) );
		fVal = GUILayout.HorizontalSlider (m_fCasualHealthMod, 0.0f, 1.0f);
		if(m_fCasualHealthMod!=fVal) { m_fCasualHealthMod = RoundBy(fVal,0.05f); }
		GUILayout.TextField (m_fCasualHealthMod.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Casual spd mod.", GUILayout.Width(100) );
		fVal = GUILayout.HorizontalSlider (m_fCasualSpeedMod, 0.0f, 1.0f);
		if(m_fCasualSpeedMod!=fVal) {m_fCasualSpeedMod = RoundBy(fVal,0.05f); }
		GUILayout.TextField (m_fCasualSpeedMod.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();

		GUILayout.FlexibleSpace();
		
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
		if(GUILayout.Button("Reset", GUILayout.Width(100))) {
			ResetUnitsConf();
		}
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		if(GUILayout.Button("Save", GUILayout.Width(100))) {
			SaveUnitsConf();
		}
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		if(GUILayout.Button("Quit", GUILayout.Width(100))) {
			bUnitsMenu = false;
			useGUILayout = false;
			Time.timeScale = 1.0f;
		}
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();	
	}

	private void ControlsWindow(int windowID) {
		GUILayout.BeginHorizontal();
		GUILayout.Box("Speed max", GUILayout.Width(100) );
		float fVal = m_pPlayer.m_fSpeedMax;
		m_pPlayer.m_fSpeedMax = GUILayout.HorizontalSlider (m_pPlayer.m_fSpeedMax, 0.0f, 10.0f);
		if(m_pPlayer.m_fSpeedMax != fVal) { m_pPlayer.m_fSpeedMax = RoundBy(m_pPlayer.m_fSpeedMax,0.1f); }
		GUILayout.TextField (m_pPlayer.m_fSpeedMax.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Stick X offset", GUILayout.Width(100) );
		fVal = m_pPlayer.vLStickPos.x;
		m_pPlayer.vLStickPos.x = GUILayout.HorizontalSlider (m_pPlayer.vLStickPos.x, 0.0f, 120.0f);
		if(m_pPlayer.vLStickPos.x != fVal) { m_pPlayer.vLStickPos.x = RoundBy(m_pPlayer.vLStickPos.x,1.0f);
			m_pPlayer.vRStickPos.x = 480.0f - m_pPlayer.vLStickPos.x;
		}
		GUILayout.TextField (m_pPlayer.vLStickPos.x.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Stick Y offset", GUILayout.Width(100) );
		fVal = m_pPlayer.vLStickPos.y;
		m_pPlayer.vLStickPos.y = GUILayout.HorizontalSlider (m_pPlayer.vLStickPos.y, 0.0f, 120.0f);
		if(m_pPlayer.vLStickPos.y != fVal) { m_pPlayer.vLStickPos.y = RoundBy(m_pPlayer.vLStickPos.y,1.0f);
			m_pPlayer.vRStickPos.y = m_pPlayer.vLStickPos.y;
		}
		GUILayout.TextField (m_pPlayer.vLStickPos.y.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Stick R max", GUILayout.Width(100) );
		fVal = m_pPlayer.fLStickRadius;
		m_pPlayer.fLStickRadius = GUILayout.HorizontalSlider (m_pPlayer.fLStickRadius, 0.0f, 120.0f);
		if(m_pPlayer.fLStickRadius!=fVal) { m_pPlayer.fLStickRadius = RoundBy(m_pPlayer.fLStickRadius,1.0f);
			m_pPlayer.fRStickRadius = m_pPlayer.fLStickRadius;
		}
		GUILayout.TextField (m_pPlayer.fLStickRadius.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Stick R min", GUILayout.Width(100) );
		fVal = m_pPlayer.fLStickRadiusMin;
		m_pPlayer.fLStickRadiusMin = GUILayout.HorizontalSlider (m_pPlayer.fLStickRadiusMin, 0.0f, 120.0f);
		if(m_pPlayer.fLStickRadiusMin!=fVal) { m_pPlayer.fLStickRadiusMin = RoundBy(m_pPlayer.fLStickRadiusMin,1.0f);
			m_pPlayer.fRStickRadiusMin = m_pPlayer.fLStickRadiusMin;
		}
		GUILayout.TextField (m_pPlayer.fLStickRadiusMin.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Box("Velocity modifier", GUILayout.Width(100) );
		fVal = m_pPlayer.m_fVelocityModifier;
		m_pPlayer.m_fVelocityModifier = GUILayout.HorizontalSlider (m_pPlayer.m_fVelocityModifier, 0.0f, 1.0f);
		if(m_pPlayer.m_fVelocityModifier != fVal) { m_pPlayer.m_fVelocityModifier = RoundBy(m_pPlayer.m_fVelocityModifier,0.01f); }
		GUILayout.TextField (m_pPlayer.m_fVelocityModifier.ToString(), GUILayout.Width(50));
		GUILayout.EndHorizontal();

		GUILayout.FlexibleSpace();
		
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
		if(GUILayout.Button("Reset", GUILayout.Width(100))) {
			ResetInputConf();
		}
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		if(GUILayout.Button("Save", GUILayout.Width(100))) {
			SaveInputConf();
		}
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		if(GUILayout.Button("Quit", GUILayout.Width(100))) {
			bControlsMenu = false;
			useGUILayout = false;
			Time.timeScale = 1.0f;
		}
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();	
	}
	
	// Update is called once per frame
	void Update () {

		//make screen shot
		if(Input.GetButtonDown("Jump")) {
			Application.CaptureScreenshot("Screenshot.png");
		}
		
		if(m_bDetailsChanged) {
			Details();
			m_bDetailsChanged = false;
		}
		
		if(m_fMusicVolume != m_fMusicVolumeOld) {
			if(m_fMusicVolume <= 0.001f && m_fMusicVolumeOld > 0.001f) {
				audio.Pause();
			}
			else if(m_fMusicVolumeOld <= 0.001f && m_fMusicVolume > 0.001f) {
				audio.Play();
			}
			
			audio.volume = m_fMusicVolume;
			m_fMusicVolumeOld = m_fMusicVolume;
		}
		
		if(m_bShowRanking && !m_updatingRankingPos) {
			if(m_fRankingPosUpdateTTL <= 0.0f) {
				m_fRankingPosUpdateTTL = 20.0f;
				UpdateRankingPos();
			}
			else  {
				m_fRankingPosUpdateTTL -= Time.deltaTime;
			}
		}
		
		if(m_bShowFPS) {
			m_hudNumScore.SetVal(m_nLastFPS);
			m_hudNumScore.gameObject.active = true;
		}
		else if(bScoreChanged) {
			bScoreChanged = false;
			m_hudNumScore.SetVal(nScoreCurrent);
		}
		
		if(bLivesChanged) {
			bLivesChanged = false;
			
			if(nLivesNum >= 0) {
				m_hudNumLives.SetVal(nLivesNum);
				PlayerPrefs.SetInt("gameLifes", nLivesNum);
			}
			else {
				m_hudNumLives.SetVal(0);
			}
		}
		
		if(bNukesChanged) {
			bNukesChanged = false;

			if(m_nNukes > 0) {
				m_hudNumNukes.SetVal(m_nNukes);
			}
			else {
				m_hudNumNukes.Disable();
			}
		}
		
		float time = Time.time;
		if(m_bShowFPS) {
			float deltaTime = time - m_fLastFPSTime;
			if(deltaTime >= 1.0f) {
				float calcFPS = (float)m_nCurrentFrame / deltaTime + 0.5f;
				m_nLastFPS = (int)calcFPS;
				m_nCurrentFrame = 0;
		        m_fLastFPSTime = time;
			}
			
			m_nCurrentFrame++;
		}

		//detonate inside
		if(m_NukeRadius < 35.0f) {
			Vector3 vIPos = m_pPlayer.transform.position;
			Vector3 vDist = Vector3.zero;
			float fSqrNukeRadius = m_NukeRadius * m_NukeRadius;
			Unit col = null;
			float fSObjectDist = 35.0f * 35.0f;

			for(int i = 0; i < m_nUnitLast; i++) {
				col = m_sceneUnits[i];

				if(col && col.iHealth > 0 && col.m_bDestructable && col.m_bAllowRam) {
					vDist = col.transform.position - vIPos;
					if(vDist.sqrMagnitude <= fSqrNukeRadius) {
						float fDist = Mathf.Clamp01( (fSObjectDist - vDist.sqrMagnitude) / fSObjectDist ); 
						int damage = (int)(m_fNukeDamage * fDist);
						col.ApplyNukeDamage(damage);
						
						if(m_pPlayer.IsControllable()) {
							UpdateMultiplier(damage, fDist);
						}
					}
				}
			}
			
			m_NukeRadius += (60.0f) * Time.deltaTime;
		}

		//detonate explosives
		if(m_DetonateRadius < 200.0f) {
		
			foreach (Transform child in m_StaticObjects) {
				Unit unit = (Unit)child.gameObject.GetComponent(typeof(Unit));
				if(unit && unit.m_fTTL > 0.5f) unit.m_fTTL = 0.5f;
			}
			
			Vector3 vIPos = m_pPlayer.transform.position;
			Vector3 vDist = Vector3.zero;
			float fSqrNukeRadius = m_DetonateRadius * m_DetonateRadius;
			Unit col = null;
			for(int i = 0; i < m_nUnitLast; i++) {
				col = m_sceneUnits[i];
				
				if(col) {
					vDist = col.transform.position - vIPos;
					if(vDist.sqrMagnitude <= fSqrNukeRadius) {
						col.gameObject.SendMessage("SetHealth", 0, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			
			m_DetonateRadius += (40.0f) * Time.deltaTime;
		}

		//display debug area
		if(m_bDebug && !useGUILayout && Input.GetMouseButtonDown(0)) {
			Vector3 vM = Input.mousePosition;
			
			if(m_guiTextDBG.HitTest(vM)) {
				bDebugMenu = true;
				bControlsMenu = false;
				bUnitsMenu = false;
				bDetailsMenu = false;
				useGUILayout = true;
			}
			else if(m_guiTextUnits.HitTest(vM)) {
				bDebugMenu = false; 
				bControlsMenu = false; 
				bUnitsMenu = true; 
				bDetailsMenu = false;
				useGUILayout = true;
			}
			else if(m_guiTextDetails.HitTest(vM)) {
				bDebugMenu = false; 
				bControlsMenu = false; 
				bUnitsMenu = false; 
				bDetailsMenu = true;
				useGUILayout = true;
			}
			else if(m_guiTextCtrls.HitTest(vM)) {
				bDebugMenu = false; 
				bControlsMenu = true; 
				bUnitsMenu = false; 
				bDetailsMenu = false;
				useGUILayout = true;
			}
			else if(m_guiTextSkip.HitTest(vM)) {
				Transform finishSeq = m_ActivePhase.transform.Find("Finish");
				finishSeq.active = true;
			}
			else if(m_guiTextOff.HitTest(vM)) {
				useGUILayout = false;
				m_bDebug = false;
				if(m_guiTextDBG) Destroy(m_guiTextDBG.gameObject);
				if(m_guiTextUnits) Destroy(m_guiTextUnits.gameObject);
				if(m_guiTextDetails) Destroy(m_guiTextDetails.gameObject);
				if(m_guiTextCtrls) Destroy(m_guiTextCtrls.gameObject);
				if(m_guiTextSkip) Destroy(m_guiTextSkip.gameObject);
				if(m_guiTextOff) Destroy(m_guiTextOff.gameObject);
			}
		}
		
		if(m_GameMode != Game_Mode.Training) {
			float fVal = 0.0f;
			int nGaugeDir = 0;
			
			//check limits and change multiplier level
			int oldLevel = m_nMultLevel;
			m_nMultValue = Mathf.Clamp(m_nMultValue, 0, m_nMult5xMax);
			if(m_nMultValue > m_nMult5xMin) {
				m_nMultLevel = 5;
			}
			else if(m_nMultValue > m_nMult4xMin) {
				m_nMultLevel = 4;
			}
			else if(m_nMultValue > m_nMult3xMin) {
				m_nMultLevel = 3;
			}
			else if(m_nMultValue > m_nMult2xMin) {
				m_nMultLevel = 2;
			}
			else {
				m_nMultLevel = 1;
			}
			if(oldLevel > m_nMultLevel) {
				m_fMultiplierUpgradeScale = -0.5f;
				if(m_hudMultiplierGaugeFX.m_DowngradeSound) AudioSource.PlayClipAtPoint(m_hudMultiplierGaugeFX.m_DowngradeSound, Vector3.zero);
				switch(oldLevel) {
					case 5: m_nMultValue = (int)((m_nMult5xMin-m_nMult4xMin) * 0.95f); m_nMultValue += m_nMult4xMin; break;
					case 4: m_nMultValue = (int)((m_nMult4xMin-m_nMult3xMin) * 0.95f); m_nMultValue += m_nMult3xMin; break;
					case 3: m_nMultValue = (int)((m_nMult3xMin-m_nMult2xMin) * 0.95f); m_nMultValue += m_nMult2xMin; break;
					case 2: m_nMultValue = (int)(m_nMult2xMin * 0.95f); break;
				}
			}
			else if(oldLevel < m_nMultLevel) {
				m_fMultiplierUpgradeScale = 0.5f;
				if(m_hudMultiplierGaugeFX.m_UpgradeSound) AudioSource.PlayClipAtPoint(m_hudMultiplierGaugeFX.m_UpgradeSound, Vector3.zero);
			}
			
			//animate multiplier icon
			if(m_fMultiplierUpgradeScale > float.Epsilon) {
				m_fMultiplierUpgradeScale -= Time.deltaTime;
				if(m_fMultiplierUpgradeScale <= float.Epsilon) { m_fMultiplierUpgradeScale = 0.0f; }
				m_hudNumMultiplier.SetScale( (1.0f + 1.0f*Mathf.Sin(m_fMultiplierUpgradeScale * 2.0f * Mathf.PI)) );
			}
			else if(m_fMultiplierUpgradeScale < float.Epsilon) {
				m_fMultiplierUpgradeScale +=Time.deltaTime;
				if(m_fMultiplierUpgradeScale >= -float.Epsilon) { m_fMultiplierUpgradeScale = 0.0f; }
				m_hudNumMultiplier.SetScale( (1.0f + 0.75f*Mathf.Sin(m_fMultiplierUpgradeScale * 2.0f * Mathf.PI)) );
			}
			
			//cool down the multiplier
			if(!m_bFreezeMultiplier) {
				if(m_fMultCooldownTTL > 0.0f) {
					m_fMultCooldownTTL -= Time.deltaTime;
					if(m_fMultCooldownTTL < 0.0f) m_fMultCooldownTTL = 0.0f;
				}
				else {
					m_nMultValue -= (int)(m_fMultCooldownValueMod * Time.deltaTime + 0.5f);
					m_nMultValue -= (int)((float)m_nMultValue * m_fMultCooldownPercMod * Time.deltaTime + 0.5f);
				}
			}
			
			switch(m_nMultLevel) {
				case 5: fVal = (float)(m_nMultValue-m_nMult5xMin) / (float)(m_nMult5xMax-m_nMult5xMin);break;
				case 4: fVal = (float)(m_nMultValue-m_nMult4xMin) / (float)(m_nMult5xMin-m_nMult4xMin);break;
				case 3: fVal = (float)(m_nMultValue-m_nMult3xMin) / (float)(m_nMult4xMin-m_nMult3xMin);break;
				case 2: fVal = (float)(m_nMultValue-m_nMult2xMin) / (float)(m_nMult3xMin-m_nMult2xMin);break;
				case 1: fVal = (float)(m_nMultValue) / (float)(m_nMult2xMin);break;
			}

			//update gui bars
			m_hudNumMultiplier.SetVal(m_nMultLevel);

			nGaugeDir = 0;
			if(m_fMultValueAddedTTL > 0.0f) {
				m_fMultValueAddedTTL -= Time.deltaTime;
				nGaugeDir = 1;
			}
			else if(!m_bFreezeMultiplier && m_fMultCooldownTTL <= 0.0f) {
				nGaugeDir = -1;
			}

			//update gui bar
			m_hudMultiplierGaugeFX.SetVal(fVal, nGaugeDir);
		}
	}
	
	public void LaunchFailed() {
		m_MenuManager.TurnOnMenu(MenuStartType.Failed);
		MenuFailed.Setup(nScoreCurrent);
		
		m_bAllowPause = false;
		m_bSpawnBlocked = true;
		m_pPlayer.UnPauseGame();
		m_GUI.gameObject.SetActiveRecursively(false);
		PlayerSpaceship.m_bMenu = true;
		m_bShowRanking = false; // the next ranking answer would show the HUD over the game over page
		
		UpdateHighScore();
		
		// Saved first, so the reset below is what stays.
		SaveMission();
		
		int restartLevel = PlayerPrefs.GetInt("startLevel", 0);
		PlayerPrefs.SetInt("restartLevel", restartLevel);
		PlayerPrefs.SetInt("startLevel", 0);
		PlayerPrefs.SetInt("gameLifes", -1);
		PlayerPrefs.SetInt("gameActivePhase", 0);
	}
	
	public PlayerSpaceship GetPlayer() {
		return m_pPlayer;
	}
	public void SetPlayer(PlayerSpaceship p) {
		m_pPlayer = p;
	}
	
	public void BulletsCounter() {
		nRoundsFired++;
		nRoundsFiredPhase++;
	}
	public void DestroyedUnitsCounter() {
		nUnitsDestroyed++;
		nUnitsDestroyedPhase++;
	}
	
	//first param is armor damage ammount, other is time
	public void UpdateMultiplier(float fDamage, float fLifeTime) {
		float fModifiedLifetime = fLifeTime - m_fMultCooldownResistance;
		float fMult = fModifiedLifetime * m_fMultCooldownDelay;
		if(fMult > 0.0f) {
			m_fMultValueAddedTTL = 0.1f;
			m_nMultValue += (int)(fDamage * m_fMultUpgradeDmgMod * fLifeTime + 0.5f);
			m_fMultCooldownTTL += fMult;
			if(m_fMultCooldownTTL > m_fMultCooldownDelay) {
				m_fMultCooldownTTL = m_fMultCooldownDelay;
			}
			if(m_fMultCooldownTTL < m_fMultValueAddedTTL ) {
				m_fMultValueAddedTTL = m_fMultCooldownTTL;
			}
		}
	}
	
	public void AddScore(int score, Vector3 vPos) {
		if(!m_bSpawnBlocked) {
			score *= m_nMultLevel;
			bScoreChanged = true;
			nScoreCurrent += score;
			nScorePhase += score;

			//Debug stuff
			if(m_bShowScores) {
				HUDText textinst = (HUDText)Instantiate(m_baseHUDTextScore);
				textinst.SetScore(score);
				textinst.SetPosition(vPos);
				textinst.transform.parent = m_baseHUDTextScore.transform.parent;
				textinst.transform.position = m_baseHUDTextScore.transform.position;
			}
		}
	}
	
	public void AddBonusScore(int score, Vector3 vPos) {
		if(!m_bSpawnBlocked) {
			score *= m_nMultLevel;
			bScoreChanged = true;
			nScoreCurrent += score;
			nScorePhase += score;
		}
	}
	
	public void ResetMutiplier() {
		m_nMultValue = 0;
		m_nMultLevel = 1;
		m_fMultCooldownTTL = 0.0f;
	}
	
	public void DecLives() {
		if(m_GameMode != Game_Mode.Training) {
			bLivesChanged = true;
			nLivesNum--;
		}
	}
	
	//called from player powerup
	public void AddLife() {
		PlayerPrefs.SetInt("gameLifesCollected", PlayerPrefs.GetInt("gameLifesCollected", 0)+1);
		bLivesChanged = true;
		nLivesNum++;
	}
	

	public void DowngradeMinigun() {
		if(m_GameMode == Game_Mode.HardCore || m_GameMode == Game_Mode.Casual) return;
		
		if(m_nCurrentMinigunLvl > m_nDowngradeLimit) {
			m_pPlayer.m_Weapons[m_nMinigunIDX] = m_WeaponMinigunLvls[(--m_nCurrentMinigunLvl)-1];
		}
	}
	
	public void DowngradeCannon() {
		if(m_GameMode == Game_Mode.HardCore || m_GameMode == Game_Mode.Casual) return;
		
		if(m_nCurrentCannonLvl > m_nDowngradeLimit) {
			m_pPlayer.m_Weapons[m_nCannonIDX] = m_WeaponCannonLvls[(--m_nCurrentCannonLvl)-1];
		}
	}
	
	public void DowngradeBouncer() {
		if(m_GameMode == Game_Mode.HardCore || m_GameMode == Game_Mode.Casual) return;
		
		if(m_nCurrentBouncerLvl > m_nDowngradeLimit) {
			m_pPlayer.m_Weapons[m_nBouncerIDX] = m_WeaponBouncerLvls[(--m_nCurrentBouncerLvl)-1];
		}
	}

	public void UpgradeMinigun() {
		if(m_GameMode == Game_Mode.HardCore || m_GameMode == Game_Mode.Casual) return;
		
		if(m_bWepAutochange ) m_pPlayer.m_nCurrentWeapon = m_nCurrentWeapon = m_nMinigunIDX;
		if(m_nCurrentMinigunLvl < m_WeaponMinigunLvls.Length) m_pPlayer.m_Weapons[m_nMinigunIDX] = m_WeaponMinigunLvls[(++m_nCurrentMinigunLvl)-1];
		else {
			m_pPlayer.SetPowerDmg(11, 3);
			m_pPlayer.m_nCurrentWeapon = m_nCurrentWeapon = m_nMinigunIDX;
		}
		
		m_pPlayer.WeaponChanged();
		m_pPlayer.UpdateWeaponIcons();
	}
	
	public void UpgradeCannon() {
		if(m_GameMode == Game_Mode.HardCore || m_GameMode == Game_Mode.Casual) return;
		
		if(m_bWepAutochange) m_pPlayer.m_nCurrentWeapon = m_nCurrentWeapon = m_nCannonIDX;
		if(m_nCurrentCannonLvl < m_WeaponCannonLvls.Length) m_pPlayer.m_Weapons[m_nCannonIDX] = m_WeaponCannonLvls[(++m_nCurrentCannonLvl)-1];
		else {
			m_pPlayer.SetPowerDmg(11, 3);
			m_pPlayer.m_nCurrentWeapon = m_nCurrentWeapon = m_nCannonIDX;
		}
		
		m_pPlayer.WeaponChanged();
		m_pPlayer.UpdateWeaponIcons();
	}
	
	public void UpgradeBouncer() {
		if(m_GameMode == Game_Mode.HardCore || m_GameMode == Game_Mode.Casual) return;
		
		if(m_bWepAutochange) m_pPlayer.m_nCurrentWeapon = m_nCurrentWeapon = m_nBouncerIDX;
		if(m_nCurrentBouncerLvl < m_WeaponBouncerLvls.Length) m_pPlayer.m_Weapons[m_nBouncerIDX] = m_WeaponBouncerLvls[(++m_nCurrentBouncerLvl)-1];
		else {
			m_pPlayer.SetPowerDmg(11, 3);
			m_pPlayer.m_nCurrentWeapon = m_nCurrentWeapon = m_nBouncerIDX;
		}
		
		m_pPlayer.WeaponChanged();
		m_pPlayer.UpdateWeaponIcons();
	}
	public void UpgradeGravityGun() {
		if(m_GameMode == Game_Mode.HardCore || m_GameMode == Game_Mode.Casual) return;

		if(m_bWepAutochange) m_pPlayer.m_nCurrentWeapon = m_nCurrentWeapon = m_nGravityGunIDX;
		if(m_nCurrentGravityGunLvl < m_WeaponGravityGunLvls.Length) m_pPlayer.m_Weapons[m_nGravityGunIDX] = m_WeaponGravityGunLvls[(++m_nCurrentGravityGunLvl)-1];
		else {
			m_pPlayer.SetPowerDmg(11, 3);
			m_pPlayer.m_nCurrentWeapon = m_nCurrentWeapon = m_nGravityGunIDX;
		}

		m_pPlayer.WeaponChanged();
		m_pPlayer.UpdateWeaponIcons();
	}
	
	public void DowngradeWeapon(int num) {
		
		if(m_bDowngradeWeapon) {
			if(num == m_nMinigunIDX) {
				DowngradeMinigun();
			}
			else if(num == m_nCannonIDX) {
				DowngradeCannon();
			}
			else if(num == m_nBouncerIDX) {
				DowngradeBouncer();
			}
		}
	}
	
	public void UpgradeWeapon(int num) {
		if(num == m_nMinigunIDX) {
			UpgradeMinigun();
		}
		else if(num == m_nCannonIDX) {
			UpgradeCannon();
		}
		else if(num == m_nBouncerIDX) {
			UpgradeBouncer();
		}
		else if(num == m_nGravityGunIDX) {
			UpgradeGravityGun();
		}
	}
	
	public int GetWeaponLevel(int num) {
		if(m_GameMode == Game_Mode.HardCore || m_GameMode == Game_Mode.Casual) return 1;
		if(num == m_nMinigunIDX) {
			return m_nCurrentMinigunLvl;
		}
		else if(num == m_nCannonIDX) {
			return m_nCurrentCannonLvl;
		}
		else if(num == m_nBouncerIDX) {
			return m_nCurrentBouncerLvl;
		}
		else if(num == m_nGravityGunIDX)
		{
			return m_nCurrentGravityGunLvl;
		}
		return 0;
	}
	
	public void UpgradeWeaponByType(Weapon_Type nType) {
		switch(nType) {
			case Weapon_Type.Minigun: UpgradeMinigun(); break;
			case Weapon_Type.Cannon: UpgradeCannon(); break;
			case Weapon_Type.Bouncer: UpgradeBouncer(); break;
		}
	}
	
	//change armor modifier
	public void SetHealthMultiplier( float fMult ) {
		m_fHealthMultiplier = fMult;
		switch(m_GameMode) {
			case Game_Mode.Casual: m_fHealthMultiplier *= m_fCasualHealthMod; break;
			case Game_Mode.ArcadeNormal: m_fHealthMultiplier *= m_fNormalHealthMod; break;
		}
	}
	public float GetHealthMultiplier() {
		return m_fHealthMultiplier;
	}
	
	public void SetSpeedMultiplier( float fMult ) {
		m_fSpeedMultiplier = fMult;
		switch(m_GameMode) {
			case Game_Mode.Casual: m_fSpeedMultiplier *= m_fCasualSpeedMod; break;
			case Game_Mode.ArcadeNormal: m_fSpeedMultiplier *= m_fNormalSpeedMod; break;
		}
	}
	
	public float GetSpeedMultiplier() {
		return m_fSpeedMultiplier;
	}
	
	public void AddNuke() {
		m_nNukes++;
		bNukesChanged = true;
		m_pPlayer.UpdateNukesIcon(m_nNukes);
	}
	
	public int GetNukesNum() {
		return m_nNukes;
	}
	
	public void ActivatePhase(Phase phase) {
		m_ActivePhase = phase;
	}
	
	public Powerup RandomizePowerup() {
		return m_ActivePhase.RandomizePowerup();
	}
	
	public Powerup ForcePowerup(Powerup powerup) {
		return m_ActivePhase.ForcePowerup(powerup);
	}
	
	IEnumerator DetonateNuke() {
		m_NukeRadius = 5.0f;
		Vector3 vPos = m_pPlayer.transform.position;
		if(m_SFXNuke) AudioSource.PlayClipAtPoint(m_SFXNuke, vPos, m_fSFXNukeVolume);
		
		cameraScrolling.ShakeCamera(2.0f, 3.0f, 5.4f);
		cameraScrolling.Flash(1.0f, m_colNuke);
		
		Vector3 vDist = Vector3.zero;
		float fDist = 0.0f;
		float fSqrNukeRadius = m_fNukeRadius * m_fNukeRadius;
		
		Unit col = null;
		for(int i = 0; i < m_nUnitLast; i++) {
			col = m_sceneUnits[i];

			if(col) {
			if(col.m_bDestructable && !col.m_bAllowRam) {
			  if(col.gameObject.layer != 15) {
				vDist = col.transform.position - vPos;
					fDist = vDist.sqrMagnitude;
					
					if(fDist <= fSqrNukeRadius) {
						fDist = (fSqrNukeRadius - fDist) / fSqrNukeRadius;
						fDist = Mathf.Clamp(fDist,0.0f,1.0f);
						int damage = (int)(m_fNukeDamage * fDist);
						
						if(m_pPlayer.IsControllable()) {
							UpdateMultiplier(damage, fDist);
						}
						
						col.ApplyNukeDamage(damage);
					}
			  }
			}
			}
		}

		//got nuke special lt unit and nuke, detonate backwall, so trail units can come in
		trailPool.OnNuke();
		
		yield return new WaitForSeconds(0.5f);
		System.GC.Collect();
		m_bNukeLaunched = false;
		yield return 0;
	}
	
	public Vector3 GetPlayerPosition() {
		return m_pPlayer.transform.position;
	}

	public Quaternion GetPlayerAngularPos() {
		return m_pPlayer.GetAngularPos();
	}
	
	public void CamFXExplode(float fPower, float fModifier, float fDistance) {
		float fVal = Mathf.Clamp(25.0f - fDistance,0.0f, 25.0f) / 25.0f;
		float fIntens = fPower*fModifier*0.01f*fVal;
		cameraScrolling.Flash(fVal, fIntens);
	}

	public static void SetMusicVolume(float fVolume)
	{
		m_fMusicVolume = fVolume;
	}
	
	private void DebugFrametime() {
		float a = Time.realtimeSinceStartup;
		nScoreCurrent = (int)((Time.realtimeSinceStartup-a)*1000);
	}

	private void UpdateRankingPos()
	{
		if(m_GameMode != Game_Mode.Training && !m_bFreezeMultiplier && Application.internetReachability != NetworkReachability.NotReachable) {
			StartCoroutine(UpdateRankingPosC());
		}
	}

	private bool m_updatingRankingPos = false;

	IEnumerator UpdateRankingPosC() {
		int nMode = (int)m_GameMode;
		if((GameSettings.instance != null) && (GameSettings.instance.m_GameType == Game_Type.ICE))
		{
			nMode+=10;
		}	
		m_updatingRankingPos = true;

		
		string highscore_url = "http://www.scores.example/rankingpos1.php?score="+nScoreCurrent+"&game="+nMode;
		// Start a download of the given URL
		WWW download = new WWW(highscore_url);
		download.threadPriority = ThreadPriority.Low;
		// Wait for download to complete
		yield return download;
		
		if (download.error != null) {
			print ("Error downloading:\n " + download.error); 
		} else {
			string[] lines = download.data.Split("\n".ToCharArray()[0]);
			int number;
			if(lines.Length > 0 && lines[0].Length > 0 && int.TryParse(lines[0], out number)) {
				m_nRankingPos = number;
				m_hudRankingPos.SetVal(m_nRankingPos);

				if(!m_hudRanking.active) {
					m_hudRanking.active = true;
					m_hudRankingPos.gameObject.active = true;
				}
			}
		}
		
		m_updatingRankingPos = false;
	}
	
	private void UpdateHighScore() {
		if(m_GameMode != Game_Mode.Training) {
			StartCoroutine(UpdateHiScoreC());
		}
	}
	
	IEnumerator UpdateHiScoreC() {
		int nMode = (int)m_GameMode;

		int ok = 10;
		#if UNITY_IPHONE
		if(iPhoneUtils.isApplicationGenuine) {
			ok = 9;
		}
		else ok = 8;
		#endif

		int platform = 0;
		switch(Application.platform) {
			case RuntimePlatform.IPhonePlayer: platform = 0; break;
			case RuntimePlatform.Android: platform = 1; break;
			case RuntimePlatform.OSXPlayer: platform = 2; break;
			case RuntimePlatform.WindowsPlayer: platform = 3; break;
			case RuntimePlatform.OSXWebPlayer: platform = 4; break;
			case RuntimePlatform.WindowsWebPlayer: platform = 5; break;
			default: platform = 99; break;
		}

		int nModeHS = nMode;
		if(GameSettings.instance.m_GameType == Game_Type.ICE)
		{
			nModeHS += 10;
		}		
		string name = PlayerPrefs.GetString("playerName", "player");
		string id = SystemInfo.deviceUniqueIdentifier;
		string crc = GetMD5HashString("<HASH_PREFIX>" + nModeHS + name + id + nScoreCurrent + "<HASH_SUFFIX>");

		string highscore_url = "http://www.scores.example/upload_hiscore.php?playerName="+WWW.EscapeURL(name)+"&score="+nScoreCurrent + "&crc="+crc+ "&game="+nModeHS + "&id="+id + "&sum=" + ok + "&dev=" + platform;
		
		// Start a download of the given URL
		WWW download = new WWW(highscore_url);
		download.threadPriority = ThreadPriority.Low;
		
		yield return 0;
	}

	private string GetMD5HashString(string unhashed)
	{
		// encode as ASCII
		var bytes = Encoding.ASCII.GetBytes(unhashed);
		
		using (var mcsp = MD5.Create())
		{
			var data = mcsp.ComputeHash(bytes);
			var sb = new StringBuilder();
			for (int i = 0; i < data.Length; i++)
			{
				sb.Append(data[i].ToString("x2"));
			}
			return sb.ToString();
		}
	}
}
