/*
 * Drives the menu camera both in the title scene and as an in-game overlay, chosen by m_Loading.
 * Opening the menu sets a fade-in flag and puts the camera offset at -2. Update then shrinks the
 * offset each frame and, once it is close to zero, activates the MenuObject picked by the static
 * m_typeStartMenu and marks the menu active. TurnOff runs the reverse slide until the offset
 * reaches -2, after which Update marks the menu inactive and, in the overlay, hides the camera and
 * frame. Start must run before any TurnOn call, since it finds the menu camera and publishes this
 * manager and shared objects through static fields of MenuObject, MenuButton and SceneServer.
 */
using UnityEngine;
using System.Collections;

public class MenuManager : MonoBehaviour {

    /// <summary>
    /// Vertical local position of the menu camera during a slide: -2 is fully out of view and 0 is
    /// in place. Update moves it between them by multiplication.
    /// </summary>
    private float m_fCameraOffset;

    private Camera m_cameraMenu;
    /// <summary>
    /// Set when a fade-in finishes, or by Start in the overlay, and cleared when a fade-out
    /// finishes. Every TurnOn variant does nothing while it is set, and Update uses it to choose
    /// between its opening and closing logic.
    /// </summary>
    private bool m_bActive;
    private bool m_bFadeIn;
    private bool m_bFadeOut;
    private bool m_bShowStats;

    public MenuObject m_ActivateMenu;
    public MenuButtonBack m_btnBack;
    public PlanetFX m_planetFX;
    public Transform  m_SceneCamera;
    /// <summary>
    /// True when the menu is an overlay in a gameplay scene rather than the title scene. It selects
    /// the pause, frame-layer and camera-hiding paths.
    /// </summary>
    public bool m_Loading;

    public static SceneServer m_SceneServer;
    
    public static int m_nGameMode = 0;

    public MenuObject m_menuMain;
    public MenuObject m_menuDefaultSettings;
    public MenuObject m_menuPhaseStats;
    public MenuObject m_menuLevelStats;
    public MenuObject m_menuFailed;
    public MenuObject m_menuCompleted;
    public MenuObject m_menuContinueGame;
    public MenuObject m_menuPlayerName;
    public MenuObject m_menuQuit;

    /// <summary>
    /// Static so a caller can set it with SetStartMenu before opening. It is read only when a
    /// fade-in completes, so the last value written before then decides which menu is shown. Start
    /// resets it to Main.
    /// </summary>
    private static MenuStartType m_typeStartMenu = MenuStartType.Main;

    public GameObject[] m_FrameLayers;
    public AudioClip[] m_Sounds;

    //graphics/sound changed
    public static bool m_bDetailsChanged;

    public static float m_aspectMultiplier = 1.0f;
    public AspectMultiplier[] m_aspectMultipliers;

    public bool m_ResetBannerAds;
    

    void Awake() {
    
        //scale multiplier according to screen size
        if(Screen.width > 1000 || Screen.height > 1000) {
            // Two steps only: 0.60 when either screen side exceeds 1000 pixels, for example
            // 1024x768, and 0.81 otherwise, for example 960x640.
            m_aspectMultiplier = 0.60f;
        }else{
            m_aspectMultiplier = 0.81f;
        }
        
        
        //iPhoneKeyboard settings
        iPhoneKeyboard.hideInput = false;
        iPhoneKeyboard.autorotateToLandscapeLeft = true;
        iPhoneKeyboard.autorotateToLandscapeRight = true;
        iPhoneKeyboard.autorotateToPortrait = false;
        iPhoneKeyboard.autorotateToPortraitUpsideDown = false;
        
        
        SplashFX.FadeOut();

        Input.ResetInputAxes();

    }

    // Use this for initialization
    void Start () {

        // Volume is stored as a percentage, so with nothing saved the default of 70 gives a
        // listener volume of 0.7.
        AudioListener.volume = PlayerPrefs.GetFloat("optionSFXVol", 70.0f) / 100.0f;

        Time.timeScale = 1.0f;

        // The menu camera must be a child named "Menu Camera", because every method below uses
        // m_cameraMenu.
        Transform tMenuCamera = transform.Find("Menu Camera");
        m_cameraMenu = tMenuCamera.camera;
        
        if(Application.platform == RuntimePlatform.IPhonePlayer) {
            SceneServer.EnablePostprocessing(0.0f, false);
        }

        m_typeStartMenu = MenuStartType.Main;

        if(!m_Loading) {
            m_fCameraOffset = -2.0f;

            tMenuCamera = transform.Find("/Menu/Frame/Planet_shadow");
            MenuObject.m_planetShadow = tMenuCamera;
            tMenuCamera.gameObject.active = false;

            tMenuCamera = transform.Find("/Menu/Frame/PlanetMask");
            MenuObject.m_planetMask = tMenuCamera;
            tMenuCamera.gameObject.active = false;

            Shader.globalMaximumLOD = 200;

            // A missing key reads as 0, which selects the default-settings menu as the start type.
            // A later TurnOnMenu call in Start can replace it.
            if(PlayerPrefs.GetInt("optionDefaultSettings") == 0) {
                m_typeStartMenu = MenuStartType.DefaultSettings;
            }
        }else{
            // Overlay path: the menu counts as already open and the game is paused with timeScale
            // 0. The slides still advance because Update changes the offset per frame, not by
            // deltaTime.
            System.GC.Collect();

            m_bActive = true;

            Time.timeScale = 0.0f;

            m_btnBack.DisableBack();
        }

        // In the overlay the offset is still its default of 0, so the camera starts in place. In
        // the title scene it starts 2 units down.
        Vector3 vMenuCamera = Vector3.zero;
        vMenuCamera.y = m_fCameraOffset;
        m_cameraMenu.transform.localPosition = vMenuCamera;
        
        m_btnBack.m_Menu = m_ActivateMenu;

        // These static references are how menu objects and buttons reach the shared back button,
        // effects, camera and this manager, so they must be set before any menu activates.
        MenuObject.m_btnBack = m_btnBack;

        MenuObject.m_planetFX = m_planetFX;

        MenuObject.m_cameraMenu = m_cameraMenu;

        MenuButton.m_menuManager = this;

        SceneServer.m_MenuManager = this;

        //first start asks for the player name, otherwise check continue
        if(PlayerPrefs.GetInt("firstTimeStart", 1) > 0) {
            // In the overlay this call has no effect, because Start has already marked the menu
            // active.
            TurnOnMenu(MenuStartType.Name);
        }else{

            if(m_menuContinueGame) {

                //show continue option
                if(PlayerPrefs.GetInt("startLevel", 0) > 0 && PlayerPrefs.GetInt("gameLifes", -1) >= 0 && PlayerPrefs.GetInt("gameActivePhase", 0) > 0) {

                    // Continue is offered only when a level, a non-negative life count and an
                    // active phase were all saved. A phase above 5 rolls over: level 3 with phase
                    // 6 is saved as level 4, phase 1, and Continue is shown. Level 10 with phase 6
                    // becomes 11, which is saved but falls back to Main.
                    int level = PlayerPrefs.GetInt("startLevel");
                    int gameActivePhase = PlayerPrefs.GetInt("gameActivePhase", 1);
                    
                    //exceeded number of phases, increase level number
                    if(gameActivePhase > 5) {
                        PlayerPrefs.SetInt("gameActivePhase", 1);

                        level++;

                        PlayerPrefs.SetInt("startLevel", level);
                    }

                    //show continue
                    if(level <= 10) {
                        TurnOnMenu(MenuStartType.Continue);
                    }else{
                        m_typeStartMenu = MenuStartType.Main;
                    }
                }else{
                    m_typeStartMenu = MenuStartType.Main;
                }
            }
        }


        //Mobclix Advertisements
        if(m_ResetBannerAds) {
            MobclixAndroidAdapter.LaunchBannerAds();
        }

        
    }

    /// <summary>
    /// Lets other code choose the menu that the next completed fade-in activates. TurnOn and
    /// TurnOnBG need this because they do not set the start type themselves.
    /// </summary>
    public static void SetStartMenu(MenuStartType menuType) {
        m_typeStartMenu = menuType;
    }
	
    
    public void StartGame() {
        StartCoroutine("StartGameSeq");
    }

    /// <summary>
    /// Fades the scene camera over one second, waits 1.1 seconds so the fade can finish, then loads
    /// the Loading scene. WaitForSeconds follows Time.timeScale, so the wait only ends while time
    /// runs.
    /// </summary>
    IEnumerator StartGameSeq() {
        m_SceneCamera.SendMessage("FadeOut", 1.0f);

        yield return new WaitForSeconds(1.1f);

        Application.LoadLevel("Loading");
        
        yield return 0;
    }

    //turn off camera menu
    public void TurnOff() {
        // Starts the slide-out at -0.01 rather than 0 because the offset only grows by
        // multiplication. At 1.3333334 per frame it passes -2 after 19 frames (-0.01 x 1.3333^19
        // is about -2.36). The slide-out is completed only in Update's active branch.
        m_bFadeOut = true;
        m_fCameraOffset = -0.01f;

        Time.timeScale = 1.0f;

        m_btnBack.DisableBeam();

        //set scene camera on if menu has been loaded
        if(m_Loading) {
            System.GC.Collect();
            // Depth-only clearing lets the menu camera draw over the gameplay view instead of
            // replacing it.
            m_cameraMenu.camera.clearFlags = CameraClearFlags.Depth;
            PlayerSpaceship.m_bMenu = false;
            if(PlayerSpaceship.m_camGUI) {
                PlayerSpaceship.m_camGUI.active = true;
            }
        }
    }

    //turn on camera menu
    public void TurnOnMenu(MenuStartType typeStartMenu) {
        // Ignored while the menu is open. When m_Loading is set, m_FrameLayers must hold at least
        // nine entries.
        if(!m_bActive) {
            m_typeStartMenu = typeStartMenu;

            if(m_Loading) {
                m_FrameLayers[0].active = true;
                m_FrameLayers[1].active = true;
                m_FrameLayers[2].active = true;
                m_FrameLayers[3].active = true;
                m_FrameLayers[4].active = true;
                m_FrameLayers[5].active = true;
                m_FrameLayers[6].active = true;
                m_FrameLayers[7].active = true;
                m_FrameLayers[8].active = true;
            }

            m_cameraMenu.gameObject.active = true;

            //disable scene postprocessing
            if(Application.platform == RuntimePlatform.IPhonePlayer) {
                SceneServer.EnablePostprocessingA(false);
            }

            m_bFadeIn = true;
            m_fCameraOffset = -2.0f;
        }
    }

    //turn on camera menu
    public void TurnOnBG() {
        // Opens like TurnOnMenu but keeps the current start type and sets m_bShowStats.
        if(!m_bActive) {
            if(m_Loading) {
                m_FrameLayers[0].active = true;
                m_FrameLayers[1].active = true;
                m_FrameLayers[2].active = true;
                m_FrameLayers[3].active = true;
                m_FrameLayers[4].active = true;
                m_FrameLayers[5].active = true;
                m_FrameLayers[6].active = true;
                m_FrameLayers[7].active = true;
                m_FrameLayers[8].active = true;
            }

            m_cameraMenu.gameObject.active = true;

            //disable scene postprocessing
            if(Application.platform == RuntimePlatform.IPhonePlayer) {
                SceneServer.EnablePostprocessingA(false);
            }

            m_bShowStats = true;
            m_bFadeIn = true;
            m_fCameraOffset = -2.0f;
        }
    }


    /// <summary>
    /// Opens like the others, also pointing the back button and MenuObject's shared copy at
    /// m_ActivateMenu and clearing m_bShowStats. The start type is left as it was.
    /// </summary>
    public void TurnOn() {
        if(!m_bActive) {
            if(m_Loading) {
                m_FrameLayers[0].active = true;
                m_FrameLayers[1].active = true;
                m_FrameLayers[2].active = true;
                m_FrameLayers[3].active = true;
                m_FrameLayers[4].active = true;
                m_FrameLayers[5].active = true;
                m_FrameLayers[6].active = true;
                m_FrameLayers[7].active = true;
                m_FrameLayers[8].active = true;
            }

            m_btnBack.m_Menu = m_ActivateMenu;
            MenuObject.m_btnBack = m_btnBack;


            m_cameraMenu.gameObject.active = true;

            //disable scene postprocessing
            if(Application.platform == RuntimePlatform.IPhonePlayer) {
                SceneServer.EnablePostprocessingA(false);
            }

            m_bShowStats = false;
            m_bFadeIn = true;
            m_fCameraOffset = -2.0f;
        }
    }
	
	// Update is called once per frame
	void Update () {

        // While closed in the title scene and not already fading in, a touch or the Menu or Return
        // key opens the main menu.
        if(!m_bActive) {

            if(!m_Loading) {
                // While the menu is hidden in the menu scene and no start screen is fading in, any
                // touch or the Menu or Return key opens the main menu.
                if(!m_bFadeIn && (Input.GetMouseButton(0) || Input.GetKeyDown(KeyCode.Menu) || Input.GetKeyDown(KeyCode.Return))) {
                    m_typeStartMenu = MenuStartType.Main;

                    if(!m_bFadeIn) {
                        m_fCameraOffset = -2.0f;
                    }

                    m_cameraMenu.gameObject.active = true;
                   

                    //disable scene postprocessing
                    if(Application.platform == RuntimePlatform.IPhonePlayer) {
                        SceneServer.EnablePostprocessingA(false);
                    }

                    m_bShowStats = false;
                    m_bFadeIn = true;
                }
            }


            if(m_bFadeIn) {
                Vector3 vCamera = Vector3.zero;
                vCamera.y = m_fCameraOffset;
                m_cameraMenu.transform.localPosition = vCamera;

                // Starting from -2 and multiplying by 0.75 at the end of each Update, the offset
                // reaches about -0.0020 after 24 multiplications. That passes the -0.0025
                // threshold, so the menu appears on the 25th frame.
                if(m_fCameraOffset >= -0.0025f) {

                    MenuObject activeMenu = m_ActivateMenu;

                    // Each start type maps to its own menu. A type whose menu is unassigned, or
                    // any unlisted value, falls back to m_ActivateMenu.
                    switch(m_typeStartMenu) {
                        case MenuStartType.Main:
                            activeMenu = m_menuMain;
                            break;

                        case MenuStartType.DefaultSettings:
                            activeMenu = m_menuDefaultSettings;
                            break;
                            
                        case MenuStartType.PhaseStats:
                            activeMenu = m_menuPhaseStats;
                            break;

                        case MenuStartType.LevelStats:
                            activeMenu = m_menuLevelStats;
                            break;

                        case MenuStartType.Failed:
                            activeMenu = m_menuFailed;
                            break;

                        case MenuStartType.Completed:
                            activeMenu = m_menuCompleted;
                            break;

                        case MenuStartType.Continue:
                            activeMenu = m_menuContinueGame;
                            break;
                            
                        case MenuStartType.Name:
                            activeMenu = m_menuPlayerName;
                            break;

                        case MenuStartType.Quit:
                            activeMenu = m_menuQuit;
                            break;
                    }

                    if(activeMenu == null) {
                        activeMenu = m_ActivateMenu;
                    }

                    // The back button now targets the menu actually being shown.
                    m_btnBack.m_Menu = activeMenu;

                    m_fCameraOffset = 0.0f;

                    m_cameraMenu.transform.localPosition = Vector3.zero;

                    m_bFadeIn = false;

                    m_bActive = true;

                    // Checked because m_ActivateMenu itself may be unassigned.
                    if(activeMenu) {
                        activeMenu.gameObject.SetActiveRecursively(true);
                    }
                }
            }else{

                //open quit menu
                if(Input.GetKeyUp(KeyCode.Escape) && Application.loadedLevelName == "Menu_LT") {
                    // Runs only when no fade-in is active and only in the scene named Menu_LT:
                    // releasing Escape opens the quit menu.
                    TurnOnMenu(MenuStartType.Quit);
                }

            }

        }else{

            if(m_bFadeOut) {
                Vector3 vCamera = Vector3.zero;
                vCamera.y = m_fCameraOffset;
                m_cameraMenu.transform.localPosition = vCamera;

                // Snaps the offset to exactly -2, since multiplication overshoots it, before the
                // menu is marked closed.
                if(m_fCameraOffset <= -2.0f) {
                    m_fCameraOffset = -2.0f;

                    vCamera.y = -2.0f;
                    m_cameraMenu.transform.localPosition = vCamera;

                    m_bFadeOut = false;
                    m_bActive = false;

                    //disable menu camera
                    if(m_Loading) {
                        // Only the overlay hides its camera and frame. The title scene keeps the
                        // camera enabled below view.
                        m_cameraMenu.gameObject.active = false;

                        //enable scene postprocessing
                        if(Application.platform == RuntimePlatform.IPhonePlayer) {
                            SceneServer.EnablePostprocessingA(true);
                        }

                        // Only the first frame layer is switched off, along with all of its
                        // children.
                        m_FrameLayers[0].SetActiveRecursively(false);
                    }
                }
            }
        }

        // Both slides are frame-based rather than time-based, so their length in seconds depends
        // on frame rate. The value 1.3333334 is the inverse of 0.75.
        if(m_bFadeIn) {
            m_fCameraOffset *= 0.75f;
        }

        if(m_bFadeOut) {
            m_fCameraOffset *= 1.3333334f;
        }


        //set graphics/sound details
        if(m_bDetailsChanged) {

            // Any code can set the static flag. The change is passed to SceneServer once, and then
            // the flag is cleared.
            SceneServer.DetailsChanged();
            
            m_bDetailsChanged = false;
        }

    }

   
}
