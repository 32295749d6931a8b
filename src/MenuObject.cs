/*
 * Drives one menu screen. On enable it resets its scroll position, slides a shared side-text panel
 * in and fades in its child buttons with staggered delays. Each frame, Update maps Escape and
 * left-mouse presses to buttons through a layer-21 raycast, and turns drags that miss a button
 * into vertical scrolling with decay and a springy pull back inside limits. After a button is
 * released, a fade-out starts; 0.5 s later it activates the target menu and deactivates this one.
 * Static fields hold the camera, back button and planet objects shared by all instances, and the
 * back button's m_ActivateMenu/m_ParentMenu links form the navigation chain. Planet choice, option
 * clamping, level-loading coroutines and a checksummed high-score request all persist through
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using System.Text;

public class MenuObject : MonoBehaviour
{
  /// <summary>
  /// Shared by every instance; Update casts its button rays through this camera, and the
  /// SelectPlanet screen switches its clear flags on enable and fade-out.
  /// </summary>
  public static Camera		m_cameraMenu;
  /// <summary>
  /// Gates all input and scrolling in Update; OnEnable sets it and FadeOutSequence clears it.
  /// </summary>
  bool				m_bButtonCheck;
  /// <summary>
  /// Collider that received the press; a release only activates a button if the ray hits this same
  /// collider.
  /// </summary>
  Collider			m_colliderPressed;
  /// <summary>
  /// The button whose m_ActivateMenu is shown when the fade-out completes, so it must be assigned
  /// before FadeOutMenu runs.
  /// </summary>
  MenuButton			m_btnPressed;
  public Transform		m_SideText;
  public MenuObject		m_ParentMenu;
  /// <summary>
  /// Its m_ActivateMenu tracks the menu currently shown, and going back walks up through
  /// m_ParentMenu.
  /// </summary>
  public static MenuButtonBack	m_btnBack;
  public MenuType	m_type;
  bool				m_bSlideSideOutText;
  bool				m_bSlideSideInText;
  bool				m_bDisableBackFX;
  /// <summary>
  /// Offsets from m_vStartPosition.y that bound vertical scrolling.
  /// </summary>
  public float		m_ScrollMin,m_ScrollMax;
  /// <summary>
  /// World units added per frame, derived from drag distance over half the screen height.
  /// </summary>
  float				m_fScrollSpeed;
  float				m_fScrollPrevPos;
  bool				m_bIsScrolling;
  /// <summary>
  /// Captured in Awake after the banner offset, so the scroll limits include that offset.
  /// </summary>
  Vector3			m_vStartPosition;

  public static PlanetFX	m_planetFX;
  public static Transform	m_planetShadow, m_planetMask;
  /// <summary>
  /// Kept in the range 1..5 by NextElement and PrevElement.
  /// </summary>
  int				m_nSelectedLevel = 1;
  /// <summary>
  /// Uses realtimeSinceStartup, which Time.timeScale does not affect, so slides and fades still run
  /// when the game is paused.
  /// </summary>
  double			m_fPrevUpdateTime;
  double			m_fFadeStartTime;
  public float			m_fDeltaTime;
  bool				m_bFadeOut;
  float				m_ScrollMaxBackup;
  public string		m_textBack;
  /// <summary>
  /// While set, Update returns at once; set for LoadingLevel in OnEnable and cleared at the end of
  /// LoadNextLevelLT.
  /// </summary>
  bool				m_bLoading;

  public bool m_bIgnoreBannerOffset;

  void Start ()
  {


  }
  
  /// <summary>
  /// Read by PlanetChanged to choose which unlock key limits the Start button.
  /// </summary>
  public void SetGameMode(int nGameMode)
  {
    MenuManager.m_nGameMode = nGameMode;
  }
  
  public void SlideInBack()
  {
    m_bSlideSideInText = true;
  }

  void Awake()
  {
    // With banners shown, the menu moves down 0.1 and the side text moves up 0.1 before the start
    // position is recorded.
    if( GameSettings.instance!=null && GameSettings.instance.m_DisplayBanners && !m_bIgnoreBannerOffset ) {
      float fOffset = 0.1f;
      Vector3 v = transform.localPosition;
      v.y -= fOffset;
      transform.localPosition = v;

      if( m_SideText!=null ) {
	      v = m_SideText.localPosition;
	      v.y += fOffset;
	      m_SideText.localPosition = v;
      }
    }

    m_vStartPosition = transform.position;
    transform.localScale = Vector3.one*MenuManager.m_aspectMultiplier;
  }
	
	/// <summary>
	/// Snaps back to the scroll-min position and broadcasts RewindText to any children that accept
	/// it. It disables back, starts the side-text slide-out unless back effects are off, and stamps
	/// the time that Update waits 0.5 s from.
	/// </summary>
	void FadeOutMenu () 
	{
	  Vector3 v = transform.localPosition;
	  v.y = m_vStartPosition.y + m_ScrollMin;
	  transform.localPosition = v;
	    
    transform.BroadcastMessage("RewindText",SendMessageOptions.DontRequireReceiver);

	  m_btnBack.DisableBack();
	  if( !m_bDisableBackFX ) {
	    m_bSlideSideOutText = true;
	  }

	  m_bFadeOut = true;
	  m_fFadeStartTime = Time.realtimeSinceStartup;
	}  
	
  /// <summary>
  /// Applies the same momentum and edge pull as the scroll step in Update, but damps by about 0.81
  /// and pulls back 25% of the overshoot per call.
  /// </summary>
  void FixedUpdateZ()
  {
    if( m_bButtonCheck ) {
      if( m_fScrollSpeed<float.Epsilon || m_fScrollSpeed>-float.Epsilon ) {  
	      Vector3 v = transform.position;
	      v.y += m_fScrollSpeed;
	      m_fScrollSpeed *= 0.80999994f;
			
	      if( v.y<m_vStartPosition.y+m_ScrollMin ) {
		      float fDelta = v.y - (m_vStartPosition.y+m_ScrollMin);
		      v.y -= fDelta*0.25f;
	      }
	      else if( v.y>m_vStartPosition.y+m_ScrollMax ) {
		      float fDelta = -v.y + m_vStartPosition.y+m_ScrollMax;
		      v.y += fDelta*0.25f;
	      }
	      transform.position = v;
	    }
	  }
  }

  void Update ()
  {
    // While a level loads, no input, slide or fade handling happens.
    if( m_bLoading ) return;

    float fTime = Time.realtimeSinceStartup;
    m_fDeltaTime = (float)(fTime-m_fPrevUpdateTime);
    m_fPrevUpdateTime = fTime;

    Vector3 v;

    // Slide-out drops the side text at 6 units/s until y reaches -2, clearing both slide flags so
    // the slide-in cannot resume.
    if( m_bSlideSideOutText ) {
      v = m_SideText.localPosition;
      v.x = 0.0f;
      m_SideText.active = true;
      v.y -= 6 * m_fDeltaTime;
      if( v.y<=-2.0f ) { 
		    m_bSlideSideOutText = false;
		    m_bSlideSideInText = false;
		    v.y = -2.0f;
		  }
		  m_SideText.localPosition = v;
    }
    else if( m_bSlideSideInText ) {
      // Slide-in also lowers y from the 2.0 set in OnEnable, reaching 0 in about 0.33 s. It then
      // parks the text at x -2, hides it and re-enables back, except when back effects are off or
      // this is a loading menu.
      v = m_SideText.localPosition;
      v.y -= 6 * m_fDeltaTime;
      if( v.y<=0.0f ) { 
		    m_bSlideSideInText = false;
		    v.y = 0.0f;
		    v.x = -2.0f;
		    m_SideText.localPosition = v;
		    m_SideText.active = false;
		    if( !m_bDisableBackFX && m_type!=MenuType.Loading && m_type!=MenuType.LoadingLevel ) {
		      m_btnBack.EnableBack();
		    }
	    }
	    else {
	      m_SideText.localPosition = v;
	      m_SideText.active = true;
	    }
    }



    if( m_bButtonCheck ) {
      // Releasing Escape acts as releasing the back button: it runs the back logic, then fades out
      // the buttons.
      if( Input.GetKeyUp(KeyCode.Escape)==true ) {
	      m_btnBack.OnReleased();
	      m_btnPressed = m_btnBack;
       	BtnBackPressed();
	      m_colliderPressed = null;
        FadeOutSequence();
      }
      // Pressing Escape shows the back button pressed and cancels a drag.
      if( Input.GetKeyDown(KeyCode.Escape)==true ) {
	      m_btnBack.OnPressed();
	      m_colliderPressed = m_btnBack.collider;
	      m_bIsScrolling = false;
      }
	    if( Input.GetMouseButtonUp(0)==true ) {
	      m_bIsScrolling = false;
	      Ray ray = m_cameraMenu.ScreenPointToRay (Input.mousePosition);
	      RaycastHit hit;
        // Only colliders on layer 21 within 20 units are tested.
        int nLayerMask =1 << 21;
	      if( Physics.Raycast(ray.origin, ray.direction, out hit, 20.0f, nLayerMask) ) {
		      if( m_colliderPressed==hit.collider ) {
		        MenuButton btnButton = (MenuButton)hit.collider.gameObject.GetComponent(typeof(MenuButton));
		        if( btnButton ) {
		          btnButton.OnReleased();
		          m_btnPressed = btnButton;
		          // A Back button runs the back logic. Any other button with a target menu records
		          // this menu as its parent, points the back button at the target and fades out.
		          if( btnButton.m_type==ButtonType.Back ) {
		            BtnBackPressed();
		          }
		          else if( btnButton.m_ActivateMenu ) {
		            // Forward navigation plays the same clip, index 2, as BtnBackPressed.
		            AudioSource.PlayClipAtPoint(MenuButton.m_menuManager.m_Sounds[2],Vector3.zero);
		            btnButton.m_ActivateMenu.m_ParentMenu = this;
		            m_btnBack.m_ActivateMenu = btnButton.m_ActivateMenu;
		            m_btnBack.m_Menu = btnButton.m_ActivateMenu;
		            FadeOutMenu();
		          }
		        }
		      }
		      m_colliderPressed = null;
	      }
	    }
	    // A press counts only on a visible button; otherwise it starts a drag from the current
	    // mouse y.
	    if( Input.GetMouseButtonDown(0)==true ) {
	      bool bButtonHit = false;
	      Ray ray = m_cameraMenu.ScreenPointToRay (Input.mousePosition);
	      RaycastHit hit;
				int nLayerMask = 1 << 21;
	      if( Physics.Raycast(ray.origin, ray.direction, out hit, 20.0f, nLayerMask) ) {
		      MenuButton btnButton = (MenuButton)hit.collider.gameObject.GetComponent(typeof(MenuButton));
		      if( btnButton && btnButton.m_bVisible ) {
		        m_colliderPressed = hit.collider;
		        hit.collider.SendMessage("OnPressed",SendMessageOptions.RequireReceiver);
		        m_bIsScrolling = false;
		        bButtonHit = true;
		      }
	      }
	      if( !bButtonHit && !m_bIsScrolling ) {
		      m_bIsScrolling = true;
		      m_fScrollPrevPos = Input.mousePosition.y;
	      }
	    }
	    // Example: with Screen.height 800, a 40-pixel move upward sets the speed to 40/400 = 0.1
	    // units per frame.
	    if( m_bIsScrolling && Input.GetMouseButton(0)==true ) {
	      float fPos = Input.mousePosition.y;
	      if( fPos!=m_fScrollPrevPos ) {
		      float fDelta = fPos-m_fScrollPrevPos;
		      m_fScrollPrevPos = fPos;
		      m_fScrollSpeed = (fDelta)/(((float)Screen.height)*0.5f);
	      }
	    }
      // Speed decays to 80% each frame. Past a limit, 30% of the overshoot is undone: start y 0,
      // min -1, v.y -1.5 gives fDelta -0.5, so v.y becomes -1.35.
      if( m_fScrollSpeed<float.Epsilon || m_fScrollSpeed>-float.Epsilon ) {  
	      v = transform.position;
	      v.y += m_fScrollSpeed;
	      m_fScrollSpeed *= 0.8f;
			
	      if( v.y<m_vStartPosition.y+m_ScrollMin ) {
		      float fDelta = v.y - (m_vStartPosition.y+m_ScrollMin);
		      v.y -= fDelta*0.3f;
	      }
	      else if( v.y>m_vStartPosition.y+m_ScrollMax ) {
		      float fDelta = -v.y + m_vStartPosition.y+m_ScrollMax;
		      v.y += fDelta*0.3f;
	      }
	      transform.position = v;
	    }
	  }
	  
	  // After 0.5 s the SelectPlanet camera and shadow changes from OnEnable are undone.
	  // Activating the target menu runs its OnEnable, and then this menu is deactivated.
	  if( m_bFadeOut && Time.realtimeSinceStartup-m_fFadeStartTime>=0.5 ) {
      m_bSlideSideOutText = false;
      if( m_type==MenuType.SelectPlanet ) {
	      m_cameraMenu.clearFlags = CameraClearFlags.Depth;
	      m_planetShadow.gameObject.active = false;
      }
	  
	    if( m_btnPressed.m_ActivateMenu!=null ) {
	      m_btnPressed.m_ActivateMenu.gameObject.SetActiveRecursively(true);
      }
	    gameObject.SetActiveRecursively(false);
	  }
	  
	  // The loading screen deactivates itself once the menu camera has descended to y -0.05 or
	  // lower.
	  if( m_type==MenuType.LoadingLevel ) {
	    v = m_cameraMenu.transform.position;
	    if( v.y<=-0.05f ) {
	      gameObject.SetActiveRecursively(false);
      }
	  }
  }

  /// <summary>
  /// ContinueGame clears the saved phase and start level and returns to the main start menu;
  /// PhaseCompleted ends stats. The back target then moves up one parent; with no parent left, back
  /// is disabled and the parent object is turned off.
  /// </summary>
  void BtnBackPressed()
  {
    if( m_type==MenuType.ContinueGame ) {
      PlayerPrefs.SetInt("gameActivePhase",0);
      PlayerPrefs.SetInt("startLevel",0);
      MenuManager.SetStartMenu(MenuStartType.Main);
    }
    if( m_type==MenuType.PhaseCompleted ) {
      SceneServer.GetInstance().EndStats();
    }
    AudioSource.PlayClipAtPoint(MenuButton.m_menuManager.m_Sounds[2],Vector3.zero);
    m_btnPressed = m_btnBack;
    if( m_btnBack.m_ActivateMenu ) {
      // The parent was recorded when this menu was opened forward from a button in Update.
      m_btnBack.m_ActivateMenu = m_btnBack.m_ActivateMenu.m_ParentMenu;
    }
    m_btnBack.m_Menu = m_btnBack.m_ActivateMenu;
    if( m_btnBack.m_ActivateMenu==null ) {
	    m_btnBack.DisableBack();
	    m_bDisableBackFX = true;
	    transform.parent.SendMessage("TurnOff"); //main menu
	  }
    FadeOutMenu();
  }
  
  /// <summary>
  /// foreach over a Transform visits only direct children, so only buttons parented directly to
  /// this menu fade.
  /// </summary>
  public void FadeOutSequence()
  {
    m_bButtonCheck = false;
    
    foreach(Transform t in transform) {
      MenuButton btn = (MenuButton)t.gameObject.GetComponent(typeof(MenuButton));
      if( btn )
        btn.FadeOut();
    }
  }

  public void NextElement()
  {
    int nMaxLevels = 5;
    // Upper bound is 5, matching the checks in PlanetChanged.
    if( m_nSelectedLevel<nMaxLevels ) {
      m_nSelectedLevel+=1;
      PlanetChanged();
    } 
  }
  
  public void PrevElement()
  {
    if( m_nSelectedLevel>1 ) {
      m_nSelectedLevel-=1;
      PlanetChanged();
    } 
  }
  
  /// <summary>
  /// Launches the mask effect, shows the chosen planet and saves it as startLevel. It then hides
  /// the previous arrow at level 1, the next arrow at level 5, and Start when the level is not
  /// unlocked.
  /// </summary>
  void PlanetChanged()
  {
    m_planetMask.gameObject.active = true;
    m_planetMask.SendMessage("LaunchFX",SendMessageOptions.DontRequireReceiver);
    m_planetFX.SetPlanet(m_nSelectedLevel);
    PlayerPrefs.SetInt("startLevel",m_nSelectedLevel);
    
    // Hide arrows if on limit
    foreach(Transform t in transform) {
      MenuButton btn = (MenuButton)t.gameObject.GetComponent(typeof(MenuButton));
      if( btn ) {
        int nMaxLevels = 5;
        if( btn.m_type==ButtonType.PrevVal ) {
          if( m_nSelectedLevel==1 ) {
            btn.Hide();
          }
          else {
            btn.Show();
          }
        } 
        if( btn.m_type==ButtonType.NextVal ) {
          if( m_nSelectedLevel==nMaxLevels ) {
            btn.Hide();
          }
          else {
            btn.Show();
          }
        } 
        if( btn.m_type==ButtonType.StartGame ) {
          // Casual uses the casual key, HardCore the larger of both keys, other modes the plain
          // key. Missing keys read 0 and clamp to 1, so level 1 stays startable. Example: HardCore
          // with casual 3 and plain 2 gives limit 3, so selecting 4 hides Start.
          int nLimit = 1;
          if( MenuManager.m_nGameMode==(int)Game_Mode.Casual ) {
            nLimit = PlayerPrefs.GetInt("unlockedLevelCasual");
          }
          else if( MenuManager.m_nGameMode==(int)Game_Mode.HardCore ) {
            nLimit = Mathf.Max( PlayerPrefs.GetInt("unlockedLevelCasual"), PlayerPrefs.GetInt("unlockedLevel") );
          }
          else {
            nLimit = PlayerPrefs.GetInt("unlockedLevel");
          }
          nLimit = Mathf.Clamp(nLimit,1,nMaxLevels);
          if( m_nSelectedLevel>nLimit ) {
            btn.Hide();
          }
          else {
            btn.Show();
          }
        }
      }
    }
  }

  /// <summary>
  /// Undoes the HighScores lock from OnEnable; called after a successful score download.
  /// </summary>
  public void RestoreScroll()
  {
    m_ScrollMax = m_ScrollMaxBackup;
  }

  void OnEnable()
  {
    // Backed up before HighScores zeroes the max, so the list cannot scroll until scores arrive.
    m_ScrollMaxBackup = m_ScrollMax;
    // Hi scores off
    if( m_type==MenuType.HighScores ) {
      m_ScrollMax = 0.0f;
    }
    m_bFadeOut = false;
    m_fPrevUpdateTime = Time.realtimeSinceStartup;
    m_fDeltaTime = 0.0f;	    
    m_bDisableBackFX = false;
    m_bSlideSideInText = true;
    Vector3 v = transform.localPosition;
    v.y = m_vStartPosition.y + m_ScrollMin;
    transform.localPosition = v;
    m_fScrollPrevPos = m_ScrollMin;
    m_bIsScrolling = false;
    float fBtnDelay = 0.0f;
    float fBtnManualDelay = 0.15f;
    m_bButtonCheck = true;
    m_bSlideSideOutText = false;
    // Every menu drives the back button's side text, captioned from the menu the back button now
    // targets.
    if( m_btnBack ) {
      m_SideText = m_btnBack.m_SideText;
      m_btnBack.SetBackText(m_btnBack.m_Menu.m_textBack);
    }
    v = m_SideText.localPosition;
    // Starting at y 2 gives the slide-in its descent; the position is written after the switch so
    // the PhaseCompleted x change applies.
    v.y=2.0f;
    
    switch(m_type) {
      case MenuType.SelectPlanet:
        m_cameraMenu.clearFlags = CameraClearFlags.Nothing;
        m_planetShadow.gameObject.active = true;
        PlanetChanged();
        break;
      case MenuType.HighScores:
        StartCoroutine("UpdateHiScore");
        break;
      case MenuType.PhaseCompleted:
        // Only training slides the side text in; otherwise it is placed at x 0 and hidden.
        if( SceneServer.m_GameMode==Game_Mode.Training ) {
 		      m_bSlideSideInText = true;
		    }
		    else {
          m_bSlideSideInText = false;
          v.x = 0.0f;
		      m_SideText.active = false;
		    }
		    break;
	    // Game over shows no side text and keeps back disabled.
	    case MenuType.GameOver:
        m_bSlideSideInText = false;
        m_bDisableBackFX = true;
        break;
    }
    m_SideText.localPosition = v;
    // Each button more than 0.1 lower than the previous one adds 0.15 s, so a row shares a delay.
    // Buttons below -1.8 get none and restart the count. Example: y 0.5, 0.5, 0.2, -0.1 gives 0,
    // 0, 0.15, 0.3 s.
    float fLastButtonYPos = 999.0f;
    bool bFirstButton = true;
    foreach(Transform t in transform) {
      MenuButton btn = (MenuButton)t.gameObject.GetComponent(typeof(MenuButton));
      if( btn ) {
        v = t.localPosition;
        if( !bFirstButton && v.y<fLastButtonYPos-0.1f ) {
          fBtnDelay+=fBtnManualDelay;
        }
        if( v.y<-1.8f ) { // beyond visible area
          fBtnDelay = 0.0f;
        }
        btn.FadeIn(fBtnDelay,this);
        fLastButtonYPos = v.y;
        bFirstButton = false;
      }
    }
    OptionChanged();
    if( m_type==MenuType.LoadingLevel ) {
      m_bLoading = true;
      StartCoroutine("LoadNextLevelLT");
    }
  }
  
  /// <summary>
  /// Waits a frame, then reads startLevel. A saved phase above 5 resets the phase to 1: ArcadeHard
  /// unlocks hardcore, Survival counts a loop, and other modes advance the level. Levels above 10
  /// wrap to 0. Level 0 restores timeScale and loads Loading_LT, level 2 loads Loading_LT by name,
  /// and others load additively by index.
  /// </summary>
  IEnumerator LoadNextLevelLT()
	{
    yield return 0;
    m_nSelectedLevel = PlayerPrefs.GetInt("startLevel");
    int nPhase = PlayerPrefs.GetInt("gameActivePhase",1);
    int nMaxLevels=5;
    if( nPhase>nMaxLevels ) {
      PlayerPrefs.SetInt("gameActivePhase",1);
      if( PlayerPrefs.GetInt("gameMode",0)==(int)Game_Mode.ArcadeHard ) {
        PlayerPrefs.SetInt("unlockedHardcore",1);
      }
      if( PlayerPrefs.GetInt("gameMode",0)==(int)Game_Mode.Survival ) {
        int survivalLoop=PlayerPrefs.GetInt("survivalLoop",0);
        survivalLoop+=1;
        PlayerPrefs.SetInt("survivalLoop",survivalLoop);
      }
      else {
        m_nSelectedLevel+=1;
      }
      PlayerPrefs.SetInt("startLevel",m_nSelectedLevel);
    }
    
    if( m_nSelectedLevel>10 ) {
      m_nSelectedLevel = 0;
    }
    if( m_nSelectedLevel>0 ) {
      if( m_nSelectedLevel==2 ) {
        Application.LoadLevel("Loading_LT");
      }
      else {
        Application.LoadLevelAdditive(m_nSelectedLevel);
      }
    }
    else {
	    Time.timeScale = 1.0f;
	    Application.LoadLevel("Loading_LT");
	  }
    // Lets Update resume after the load request.
    m_bLoading = false;
    yield return 0;
	}
  

  /// <summary>
  /// Like LoadNextLevelLT, but levels past 5 continue in HardCore. Example: level 6 below HardCore
  /// becomes 1 with gameMode HardCore and loads index 2. At HardCore or above, Congratulations
  /// loads instead.
  /// </summary>
  IEnumerator LoadNextLevel()
	{
    yield return 0;
    m_nSelectedLevel = PlayerPrefs.GetInt("startLevel");
    int nPhase = PlayerPrefs.GetInt("gameActivePhase",1);
    int nMaxLevels=5;
    if( nPhase>nMaxLevels ) {
      PlayerPrefs.SetInt("gameActivePhase",1);
      m_nSelectedLevel+=1;
      PlayerPrefs.SetInt("startLevel",m_nSelectedLevel);
    }
    
    if( m_nSelectedLevel>10 ) {
      m_nSelectedLevel = 0;
    }
    if( m_nSelectedLevel>nMaxLevels ) {
      if( PlayerPrefs.GetInt("gameMode",0)>=(int)Game_Mode.HardCore ) {
	      Time.timeScale = 1.0f;
	      Application.LoadLevel("Congratulations");
		    yield break;
      }
      m_nSelectedLevel-=nMaxLevels;
      PlayerPrefs.SetInt("gameMode",(int)Game_Mode.HardCore);
      PlayerPrefs.SetInt("startLevel",m_nSelectedLevel);
    }
    if( m_nSelectedLevel>0 ) {
      Application.LoadLevelAdditive(m_nSelectedLevel+1);
    }
    else {
	    Time.timeScale = 1.0f;
	    Application.LoadLevel("Menu_LT");
	  }
    m_bLoading = false;
    yield return 0;
	}
	
	/// <summary>
	/// Forces stored options into range; a missing particle setting becomes 1 and a stereoscopy
	/// value of 5 becomes 2.
	/// </summary>
	public void ClampOptions()
	{
    int nParticles = PlayerPrefs.GetInt("optionParticles");
    nParticles = Mathf.Clamp(nParticles,1,2);
    PlayerPrefs.SetInt ("optionParticles",nParticles);
    
    nParticles = PlayerPrefs.GetInt("optionFlare");
    nParticles = Mathf.Clamp(nParticles,0,1);
    PlayerPrefs.SetInt ("optionFlare",nParticles);

    nParticles = PlayerPrefs.GetInt("optionSkybox");
    nParticles = Mathf.Clamp(nParticles,0,1);
    PlayerPrefs.SetInt("optionSkybox",nParticles);

    nParticles = PlayerPrefs.GetInt("optionStereoscopy");
    nParticles = Mathf.Clamp(nParticles,0,2);
    PlayerPrefs.SetInt("optionStereoscopy",nParticles);

    nParticles = PlayerPrefs.GetInt("optionStereoCam");
    nParticles = Mathf.Clamp(nParticles,0,1);
    PlayerPrefs.SetInt("optionStereoCam",nParticles);
  }

	/// <summary>
	/// Clamps first, so each direct child button refreshes from in-range values.
	/// </summary>
	public void OptionChanged()
	{
    ClampOptions();
	  foreach(Transform t in transform) {
      MenuButton btn = (MenuButton)t.gameObject.GetComponent(typeof(MenuButton));
      if( btn ) {
        btn.RefreshOption();
      }
    }
  }

  /// <summary>
  /// Server mode adds 10 for the ICE game type, while local keys and lists stay indexed by the
  /// plain mode. The request carries the stored name, score and device id with a checksum, then is
  /// polled for up to 10 s after a 1.25 s wait.
  /// </summary>
  IEnumerator UpdateHiScore()
  {
      Highscores.SetState(STATE_DownloadHighscores.Checkin);
      int nMode = Highscores.m_nMode;
      int nModeHS = nMode;
      if( GameSettings.instance.m_GameType==Game_Type.ICE ) {
        nModeHS+=10;
      }
      string name = PlayerPrefs.GetString("HighPlayer" + nMode.ToString(),"player");
      string id = SystemInfo.deviceUniqueIdentifier;
      int score = PlayerPrefs.GetInt("HighScore" + nMode.ToString(),0);
      // Checksum is the MD5 hex of the server mode, name, id and score, concatenated between two
      // fixed strings.
      string crc = GetMD5HashString("SALT_PREFIX_PLACEHOLDER" + nModeHS + name + id + score + "SALT_SUFFIX_PLACEHOLDER");

      string highscore_url = "http://scores.example/hiscore1.php?playerName=" + WWW.EscapeURL(name) + "&score=" + score + "&crc=" + crc + "&game=" + nModeHS + "&id=" + id;
      WWW download = new WWW(highscore_url);
      yield return new WaitForSeconds(1.25f);
      Highscores.m_bTimeout = false;
      float fTime = Time.time;
      while(!download.isDone && fTime+10.0f>Time.time) {
        yield return new WaitForFixedUpdate();
      }
      // Marks a timeout when the 10 s window ran out rather than the download finishing.
      if( fTime+10.0f<=Time.time ) {
        Highscores.m_bTimeout = true;
      }

      bool success = false;
      // On error or timeout the list is rebuilt locally and flagged updated, so the screen still
      // fills.
      if (download.error != null || Highscores.m_bTimeout) {
        Highscores.BuildNames();
        GameSettings.instance.m_HighScoreList[nMode].m_bUpdatedHiscores = true;
        Highscores.SetState(STATE_DownloadHighscores.Failed);
      }
      else {
        try {

          int line_end = download.data.IndexOf("\n");
          if (line_end == 32) {
            string hash = download.data.Substring(0, line_end);
            string buffer = download.data.Substring(line_end + 1);

            string[] lines = buffer.Split("\n"[0]);

            string hash2 = GetMD5HashString(buffer);
            if (lines.Length > 2 && hash2 == hash) {
              HighScorePlayer playerStats = GameSettings.instance.m_HighScorePlayer[nMode];
              HighScoreList topScores = GameSettings.instance.m_HighScoreList[nMode];

              playerStats.m_sRankingName = lines[0];
              playerStats.m_nRankingPos = int.Parse(lines[1]);
              playerStats.m_nRankingScore = int.Parse(lines[2]);

              int i = 0;

              int nPlayerIdx = 0;
              int nMax = lines.Length;
              if( nMax>204 ) {
                 nMax = 204;   
              }
              for (int j = 0; j < nMax; j++) {
                if (i++ >= 4) {
                  if( i%2>0 ) {
                    topScores.m_Element[nPlayerIdx].m_sName = lines[j];
                  }
                  else {
                    topScores.m_Element[nPlayerIdx].m_nScore = int.Parse(lines[j]);
                    nPlayerIdx++;
                  }
                }
              }
              topScores.m_nEntrys = nPlayerIdx;
              topScores.m_bUpdatedHiscores = true;

              // Server values overwrite the locally stored score, rank and name for this mode.
              PlayerPrefs.SetInt("HighScore" + nMode.ToString(), playerStats.m_nRankingScore);
              PlayerPrefs.SetInt("HighRanking" + nMode.ToString(), playerStats.m_nRankingPos);
              PlayerPrefs.SetString("HighPlayer" + nMode.ToString(), playerStats.m_sRankingName);

              Highscores.SetState(STATE_DownloadHighscores.Success);
              RestoreScroll();
              success = true;
            }
          }
        } catch {
          // If probelms occur, make sure that highscores are rebuild from the internal list
        }

        if (!success) {
          Highscores.BuildNames();
          GameSettings.instance.m_HighScoreList[nMode].m_bUpdatedHiscores = true;
          Highscores.SetState(STATE_DownloadHighscores.Failed);
        }

        download = null;
      }

      yield return 0;
  }
  
	/// <summary>
	/// ASCII encoding turns any non-ASCII character into '?' before hashing. Two lowercase hex
	/// digits per byte give the 32 characters the response check expects.
	/// </summary>
	string GetMD5HashString( string unhashed )
	{
    byte[] bytesToBeEncrypted = Encoding.ASCII.GetBytes(unhashed);
    MD5 md5CryptoProvider = MD5.Create();
    byte[] hashedBytes = md5CryptoProvider.ComputeHash(bytesToBeEncrypted);
 
    StringBuilder sb = new StringBuilder();
    for (int i = 0; i < hashedBytes.Length; i++) {
	    sb.Append(hashedBytes[i].ToString("x2"));
    }
    return sb.ToString();
	}
}
