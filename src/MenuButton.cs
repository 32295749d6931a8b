/*
 * Drives one menu button. It switches its layer GameObjects on and off to show idle, pressed,
 * selected, hidden or locked looks, plays its fade clips by hand, and on release performs the
 * action chosen by its ButtonType. Game settings, the chosen game mode and per-run counters live
 * in PlayerPrefs. SetOption writes them and RefreshOption reads them back to light the button
 * whose value is stored. The owning MenuObject, set by FadeIn, is told to fade out, step values,
 * change mode or react to option changes. The static MenuManager starts games and supplies the
 * press sound. UpdateAnim, called from Update each frame, scrubs the fade clips against real time,
 * which Time.timeScale does not affect.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Show and Hide set indices 0 to 7 of m_layers, so it needs at least eight entries. Layer 7 must
/// carry the TextMesh used as the label.
/// </summary>
public class MenuButton : MonoBehaviour {           // el botón de menú en sí

    /// <summary>
    /// Gates OptionOn, OptionOff, OnPressed and the mouse-up reset in Update. Hide clears it; Show
    /// and OnEnable set it.
    /// </summary>
    public bool m_bVisible = true;

    /// <summary>
    /// When false, Show turns into Hide, so the button stays hidden whenever it would be shown.
    /// </summary>
    public bool m_bShowInLT = true;

	public MenuObject m_ActivateMenu;				// menú al que se ha de desactivar
	public GameObject[] m_layers;					// objetos de los layers de este botón

	/// <summary>
	/// Captured in Awake from the starting local position. OnEnable starts from it with x moved to
	/// 5, and UpdateAnim pins y back to it on every call.
	/// </summary>
	public Vector3 m_vPosition;						// posición en reposo

	/// <summary>
	/// Subtracted from the elapsed real time in UpdateAnim, so the sampled clip time starts below
	/// zero and reaches zero only after this many seconds.
	/// </summary>
	public float m_fDelay;							// retardo para esta animación

	/// <summary>
	/// Assigned by FadeIn. Most actions in OnReleased and SetOption call into it, so it is expected
	/// to be set before the button is released.
	/// </summary>
	public MenuObject m_Menu;						// menú al que está asignado

	public Transform m_transform;					// Transform de este gameObject

	public ButtonType m_type;						// tipo de botón
    public OptionType m_optionType;                     // opción seleccionada
	/// <summary>
	/// Static, so one MenuManager is shared by every MenuButton. OnPressed plays its first sound,
	/// and StartGame and ContinueGame call StartGame on it.
	/// </summary>
	public static MenuManager m_menuManager;			// apuntador al MenuManager

	/// <summary>
	/// Seconds of Time.realtimeSinceStartup. Set by RelaunchFadeIn, OnEnable and FadeOut, but not
	/// by FadeIn.
	/// </summary>
	public double m_fAnimStartTime;					// momento en el que se activó la animación de este botón

	/// <summary>
	/// Each fade entry point sets one of these two flags and clears the other. UpdateAnim clears
	/// each flag once its clip time passes its limit.
	/// </summary>
	private bool m_bFadeIn;							// aparecer
	private bool m_bFadeOut;						// desaparecer

    private bool m_bEditName;
    /// <summary>
    /// Opened on first start in OnEnable and by the PlayerName action. Update copies its text while
    /// it is visible, and OnDisable closes it if still active.
    /// </summary>
    private TouchScreenKeyboard m_Keyboard;

    /// <summary>
    /// Read in OnEnable. The iOS and Desktop values hide the button and deactivate it along with
    /// its children.
    /// </summary>
    public ShowFlag m_Show;

    /// <summary>
    /// Restarts the appear animation at once: the delay is zeroed and the start time reset to now,
    /// so UpdateAnim scrubs from time zero.
    /// </summary>
    public void RelaunchFadeIn() {
        m_fDelay = 0f;
        // Inactive objects are skipped, and their fade flags stay as they were.
        if(gameObject.active) {
            m_fAnimStartTime = Time.realtimeSinceStartup;
            // The clip named btn_FadeOut is the appear clip here. Speed 0 keeps the animation
            // system from advancing it, leaving UpdateAnim to set its time.
            animation.Play("btn_FadeOut");
		    animation["btn_FadeOut"].speed = 0f;
            Show();
            m_bFadeIn = true;
			m_bFadeOut = false;
        }
    }

    /// <summary>
    /// Resets the button each time it becomes active. Buttons with a platform flag shut themselves
    /// off. The others return to the idle look, move to x = 5 and load the stored player name or
    /// locked state.
    /// </summary>
    void OnEnable() {
        m_bVisible = true;
        // Both the iOS and Desktop flags hide and deactivate the object; any other ShowFlag value
        // goes on to the reset below.
        if(m_Show == ShowFlag.iOS) {
            Hide();
            gameObject.SetActiveRecursively(false);
            return;
        } else if(m_Show == ShowFlag.Desktop) {
            Hide();
            gameObject.SetActiveRecursively(false);
            return;
        }
        // Idle look: layer 1 on, layers 3 to 5 off. OptionOff and the mouse-up branch of Update
        // use the same pattern.
        m_layers[1].active = true;
		m_layers[3].active = false;
		m_layers[4].active = false;
		m_layers[5].active = false;	
		var targetPos = m_vPosition;
		// Only x changes; y and z keep the rest position captured in Awake.
		targetPos.x = 5f;
		m_fAnimStartTime = Time.realtimeSinceStartup;
		transform.localPosition = targetPos;
        TextMesh tmesh = (TextMesh)m_layers[7].GetComponent(typeof(TextMesh));
        if(tmesh) {
            // The color is set on the font's material, not on this label alone.
            tmesh.font.material.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        }            
        if(m_type == ButtonType.PlayerName) {
            // Falls back to "player" when no name has been stored.
            SceneServer.m_PlayerName = PlayerPrefs.GetString("playerName", "player");
            tmesh.text = SceneServer.m_PlayerName;
            tmesh.font.material.color = new Color(0.5f, 0.5f, 0.5f, 1f);
            // firstTimeStart defaults to 1, so the keyboard opens on the very first enable. The
            // flag is then stored as 0, so later enables skip this.
            if(PlayerPrefs.GetInt("firstTimeStart", 1) > 0) {
                PlayerPrefs.SetInt("firstTimeStart", 0);
                m_Keyboard = TouchScreenKeyboard.Open(SceneServer.m_PlayerName);
            }
        } else if(m_type == ButtonType.GameHardcore) {
            // Hardcore keeps its locked look until unlockedHardcore is stored as nonzero.
            if(PlayerPrefs.GetInt("unlockedHardcore", 0) == 0) {
                Hide();
            }
        }
    }

    void OnDisable() {
        if(m_Keyboard != null && m_Keyboard.active) {
            m_Keyboard.active = false;
        }
        m_bEditName = false;
    }

	/// <summary>
	/// Caches the transform and rest position. For an object that starts enabled, Awake runs before
	/// OnEnable, which reads m_vPosition.
	/// </summary>
	void Awake() {
        m_transform = transform;
		m_vPosition = m_transform.localPosition;
        var bc = (BoxCollider)collider;
        if(bc) {
            // Buttons scaled below 1 on y get their box collider grown by 0.2 on every axis. For
            // example, size (1,1,1) becomes (1.2,1.2,1.2).
            if(m_transform.localScale.y < 1f) {
                bc.size = bc.size + Vector3.one*0.2f;
            }
        }
	}

	/// <summary>
	/// Selected look: layer 1 off, layers 3 to 5 on. It matches OnPressed without the sound. It is
	/// skipped while hidden, so the layers of a hidden button stay as Hide left them.
	/// </summary>
	void OptionOn() {
        if(m_bVisible) {
            m_layers[1].active = false;
		    m_layers[3].active = true;
		    m_layers[4].active = true;
		    m_layers[5].active = true;	
        }
	}

	/// <summary>
	/// Idle look, the reverse of OptionOn, also skipped while hidden.
	/// </summary>
	void OptionOff() {
        if(m_bVisible) {
            m_layers[1].active = true;
		    m_layers[3].active = false;
		    m_layers[4].active = false;
		    m_layers[5].active = false;	
        }
	}

    void SetDetails(bool bLow) {
    }

	/// <summary>
	/// Stores the PlayerPrefs value that this button's m_optionType stands for, then calls
	/// OptionChanged on the owning menu for every option type, Normal included.
	/// </summary>
	void SetOption() {
		switch(m_optionType) {
			case OptionType.Normal:
				break;
            case OptionType.ParticlesHalf:
				PlayerPrefs.SetInt("optionParticles", 1);
				// Changing particles, flare, skybox or bloom also stores optionDetailsLevel 4.
				PlayerPrefs.SetInt("optionDetailsLevel", 4);
                break;
            case OptionType.ParticlesFull:
				PlayerPrefs.SetInt("optionParticles", 2);
				PlayerPrefs.SetInt("optionDetailsLevel", 4);
                break;
            case OptionType.FlareOff:
				PlayerPrefs.SetInt("optionFlare", 0);
				PlayerPrefs.SetInt("optionDetailsLevel", 4);
                break;
            case OptionType.FlareOn:
				PlayerPrefs.SetInt("optionFlare", 1);
				PlayerPrefs.SetInt("optionDetailsLevel", 4);
                break;
            case OptionType.SkyboxOff:
				PlayerPrefs.SetInt("optionSkybox", 0);
				PlayerPrefs.SetInt("optionDetailsLevel", 4);
                break;
            case OptionType.SkyboxOn:
				PlayerPrefs.SetInt("optionSkybox", 1);
				PlayerPrefs.SetInt("optionDetailsLevel", 4);
                break;
            case OptionType.StereoOff:
				// SetDetails runs only when the stored 3D mode actually changes: false for modes 0
				// and 2, true for mode 1.
				if(PlayerPrefs.GetInt("option3Dmode") != 0) {
					SetDetails(false);
				}
				PlayerPrefs.SetInt("option3Dmode", 0);
				break;
			case OptionType.StereoAnaglyph:
				if(PlayerPrefs.GetInt("option3Dmode") != 1) {
					SetDetails(true);
				}
				PlayerPrefs.SetInt("option3Dmode", 1);
				// Anaglyph keeps an existing cyan or magenta choice and stores 1 only when none is
				// set; GetInt returns 0 for a missing key.
				if(PlayerPrefs.GetInt("optionStereoscopy") == 0) {
					PlayerPrefs.SetInt("optionStereoscopy", 1);
				}
				break;
			case OptionType.StereoGrilli3D:
				if(PlayerPrefs.GetInt("option3Dmode") != 2) {
					SetDetails(false);
				}
				PlayerPrefs.SetInt("option3Dmode", 2);
				break;
			// Cyan and Magenta both store 3D mode 1 and differ only in optionStereoscopy, 1 or 2.
			// RefreshOption checks both keys.
			case OptionType.StereoCyan:
				if(PlayerPrefs.GetInt("option3Dmode") != 1) {
					SetDetails(true);
				}
				PlayerPrefs.SetInt("option3Dmode", 1);
				PlayerPrefs.SetInt("optionStereoscopy", 1);
				break;
			case OptionType.StereoMagenta:
				if(PlayerPrefs.GetInt("option3Dmode") != 1) {
					SetDetails(true);
				}
				PlayerPrefs.SetInt("option3Dmode", 1);
				PlayerPrefs.SetInt("optionStereoscopy", 2);
				break;
			case OptionType.StereoParallel:
				// Parallel and Crossed change only optionStereoCam and leave the 3D mode alone.
				PlayerPrefs.SetInt("optionStereoCam", 0);
				break;
			case OptionType.StereoCrossed:
				PlayerPrefs.SetInt("optionStereoCam", 1);
				break;
			case OptionType.BloomSoft:
				PlayerPrefs.SetInt("optionDetailsLevel", 4);
				PlayerPrefs.SetInt("optionBloomType", 0);
                break;
            case OptionType.BloomHard:
				PlayerPrefs.SetInt("optionDetailsLevel", 4);
				PlayerPrefs.SetInt("optionBloomType", 1);
                break;

			// orbital
			case OptionType.AutochangeOff:
				PlayerPrefs.SetInt("optionWepAutochange", 0);
				break;
			case OptionType.AutochangeOn:
				PlayerPrefs.SetInt("optionWepAutochange", 1);
				break;

			// genericGame
			case OptionType.RankingOff:
				PlayerPrefs.SetInt("optionRanking", 0);
				break;
			case OptionType.RankingOn:
				PlayerPrefs.SetInt("optionRanking", 1);
				break;
			case OptionType.AutopauseOff:
				PlayerPrefs.SetInt("optionAutopause", 0);
				break;
			case OptionType.AutopauseOn:
				PlayerPrefs.SetInt("optionAutopause", 1);
				break;

			// gui
			case OptionType.GuiModePhone:
				PlayerPrefs.SetInt("optionGuiMode", 0);
				// The GUI mode is also pushed to Device straight away, not just stored.
				Device.m_instance.SetTablet(false);
				break;
			case OptionType.GuiModeTablet:
				PlayerPrefs.SetInt("optionGuiMode", 1);
				Device.m_instance.SetTablet(true);
				break;
		}
        m_Menu.OptionChanged();
	}

    public virtual void RefreshOption() {           // fuerza el aspecto del botón para que refleje el estado actual del juego
        // Each option type maps to one PlayerPrefs key and value. The button shows the selected
        // look when the stored value matches and the idle look otherwise, so buttons sharing a key
        // act like a radio group.
        if(m_type == ButtonType.Option) {
            switch(m_optionType) {
                case OptionType.Normal:
                    break;
                case OptionType.ParticlesHalf:
					// Keys read without a default return 0 when missing, so the Off or zero-valued
					// button lights on a fresh install.
					if(PlayerPrefs.GetInt("optionParticles") == 1) {
						OptionOn();
					} else {
						OptionOff();
					}
                    break;
                case OptionType.ParticlesFull:
					if(PlayerPrefs.GetInt("optionParticles") == 2) {
						OptionOn();
					} else {
						OptionOff();
					}
                    break;
                case OptionType.FlareOff:
					if(PlayerPrefs.GetInt("optionFlare") == 0) {
						OptionOn();
					} else {
						OptionOff();
					}
                    break;
                case OptionType.FlareOn:
					if(PlayerPrefs.GetInt("optionFlare") == 1) {
						OptionOn();
					} else {
						OptionOff();
					}
                    break;
                case OptionType.SkyboxOff:
					if(PlayerPrefs.GetInt("optionSkybox") == 0) {
						OptionOn();
					} else {
						OptionOff();
					}
                    break;
                case OptionType.SkyboxOn:
					// SkyboxOn accepts any value of 1 or more, while SkyboxOff needs exactly 0.
					// For a stored 2, only SkyboxOn lights.
					if(PlayerPrefs.GetInt("optionSkybox") >= 1) {
						OptionOn();
					} else {
						OptionOff();
					}
                    break;
                case OptionType.StereoOff:
					if(PlayerPrefs.GetInt("option3Dmode") == 0) {
						OptionOn();
					} else {
						OptionOff();
					}
					break;
				case OptionType.StereoAnaglyph:
					if(PlayerPrefs.GetInt("option3Dmode") == 1) {
						OptionOn();
					} else {
						OptionOff();
					}
					break;
				case OptionType.StereoGrilli3D:
					if(PlayerPrefs.GetInt("option3Dmode") == 2) {
						OptionOn();
					} else {
						OptionOff();
					}
					break;
				case OptionType.StereoCyan:
					// Cyan needs both optionStereoscopy 1 and 3D mode 1. With mode 1 stored,
					// Anaglyph lights together with whichever of Cyan or Magenta matches.
					if(PlayerPrefs.GetInt("optionStereoscopy") == 1 && PlayerPrefs.GetInt("option3Dmode") == 1) {
						OptionOn();
					} else {
						OptionOff();
					}
					break;
				case OptionType.StereoMagenta:
					if(PlayerPrefs.GetInt("optionStereoscopy") == 2 && PlayerPrefs.GetInt("option3Dmode") == 1) {
						OptionOn();
					} else {
						OptionOff();
					}
					break;
				case OptionType.StereoParallel:
					if(PlayerPrefs.GetInt("optionStereoCam") == 0) {
						OptionOn();
					} else {
						OptionOff();
					}
					break;
				case OptionType.StereoCrossed:
					if(PlayerPrefs.GetInt("optionStereoCam") == 1) {
						OptionOn();
					} else {
						OptionOff();
					}
					break;
                case OptionType.BloomSoft:
					if(PlayerPrefs.GetInt("optionBloomType") == 0) {
						OptionOn();
					} else {
						OptionOff();
					}
                    break;
                case OptionType.BloomHard:
					if(PlayerPrefs.GetInt("optionBloomType") == 1) {
						OptionOn();
					} else {
						OptionOff();
					}
                    break;

                // orbital
				case OptionType.AutochangeOff:
					// The default of 1 here means the On buttons light when the key is missing.
					// For example, AutochangeOn is selected before any choice is stored.
					if(PlayerPrefs.GetInt("optionWepAutochange", 1) == 0) {
						OptionOn();
					} else {
						OptionOff();
					}
				break;
				case OptionType.AutochangeOn:
					if(PlayerPrefs.GetInt("optionWepAutochange", 1) == 1) {
						OptionOn();
					} else {
						OptionOff();
					}
				break;

				// genericGame
				case OptionType.RankingOff:
					if(PlayerPrefs.GetInt("optionRanking", 1) == 0) {
						OptionOn();
					} else {
						OptionOff();
					}
				break;
				case OptionType.RankingOn:
					if(PlayerPrefs.GetInt("optionRanking", 1) == 1) {
						OptionOn();
					} else {
						OptionOff();
					}
				break;
				case OptionType.AutopauseOff:
					if(PlayerPrefs.GetInt("optionAutopause", 1) == 0) {
						OptionOn();
					} else {
						OptionOff();
					}
				break;
				case OptionType.AutopauseOn:
					if(PlayerPrefs.GetInt("optionAutopause", 1) == 1) {
						OptionOn();
					} else {
						OptionOff();
					}
				break;

				// gui
				case OptionType.GuiModePhone:
					// GUI mode defaults to 0, so Phone is selected until Tablet is stored.
					if(PlayerPrefs.GetInt("optionGuiMode", 0) == 0) {
						OptionOn();
					} else {
						OptionOff();
					}
				break;
				case OptionType.GuiModeTablet:
					if(PlayerPrefs.GetInt("optionGuiMode", 0) == 1) {
						OptionOn();
					} else {
						OptionOff();
					}
				break;
            }
            // Runs after every refresh of an option button, the Normal case included, but never
            // for other button types.
            SceneServer.DetailsChanged();
        }
    }

	/// <summary>
	/// Unlike RelaunchFadeIn, it does not reset m_fAnimStartTime, so the new delay counts from the
	/// last recorded start time.
	/// </summary>
	public void FadeIn(float fDelay, MenuObject menu) {    // el objeto debe hacer su animación para aparecer
		m_Menu = menu;
		m_fDelay = fDelay;
        if(gameObject.active) {
		    // Parks the appear clip, named btn_FadeOut, at speed 0 so UpdateAnim can scrub it.
		    animation.Play("btn_FadeOut");
		    animation["btn_FadeOut"].speed = 0f;
		    m_bFadeIn = true;
			m_bFadeOut = false;
        }
	}

	/// <summary>
	/// Waits m_fDelay seconds of scaled time, then parks the appear clip at speed 0.
	/// </summary>
	IEnumerator FadeInC() {
		yield return new WaitForSeconds(m_fDelay);
		animation.Play("btn_FadeOut");
		animation["btn_FadeOut"].speed = 0f;
		yield return 0;
	}

	/// <summary>
	/// Parks the disappear clip, named btn_FadeIn, at speed 0 and restarts the clock. m_fDelay
	/// keeps the value from the last FadeIn or RelaunchFadeIn.
	/// </summary>
	public void FadeOut() {		// el objeto debe hacer su animación para desaparecer
        if(gameObject.active) {
		    animation.Play("btn_FadeIn");
		    animation["btn_FadeIn"].speed = 0f;
			m_fAnimStartTime = Time.realtimeSinceStartup;
			m_bFadeIn = false;
			m_bFadeOut = true;
        }
	}
	/// <summary>
	/// Waits m_fDelay seconds of scaled time, then parks the disappear clip at speed 0.
	/// </summary>
	IEnumerator fadeoutC() {
		yield return new WaitForSeconds(m_fDelay);
		animation.Play("btn_FadeIn");
		animation["btn_FadeIn"].speed = 0f;
		yield return 0;
	}

	public void Hide() {				// ocultar el botón
        m_bVisible = false;
        // StartGame and GameHardcore stay drawn in a locked look with their label set to LOCKED.
        // Every other type turns all eight layers off.
        if(m_type == ButtonType.StartGame || m_type == ButtonType.GameHardcore) {
            m_layers[0].active = true;
		    m_layers[1].active = false;
		    m_layers[2].active = true;
		    m_layers[3].active = false;
		    m_layers[4].active = false;
		    m_layers[5].active = false;	
		    m_layers[6].active = true;	
		    m_layers[7].active = true;
            var tmesh = (TextMesh)m_layers[7].GetComponent(typeof(TextMesh));
            tmesh.text = "LOCKED";
        } else {
		    m_layers[0].active = false;
		    m_layers[1].active = false;
		    m_layers[2].active = false;
		    m_layers[3].active = false;
		    m_layers[4].active = false;
		    m_layers[5].active = false;	
		    m_layers[6].active = false;
            m_layers[7].active = false;
        }
	}

	/// <summary>
	/// Restores the idle look: layers 0, 1, 2, 6 and 7 on, layers 3 to 5 off. It also puts back the
	/// START or HARDCORE label that Hide replaced.
	/// </summary>
	public void Show() {				// mostrar el botón
        if(!m_bShowInLT) {
            Hide();
            return;
        }
        m_bVisible = true;
		m_layers[0].active = true;
		m_layers[1].active = true;
		m_layers[2].active = true;
		m_layers[3].active = false;
		m_layers[4].active = false;
		m_layers[5].active = false;	
		m_layers[6].active = true;		
		m_layers[7].active = true;
        if(m_type == ButtonType.StartGame) {
            var tmesh = (TextMesh)m_layers[7].GetComponent(typeof(TextMesh));
            tmesh.text = "START";
        }
        if(m_type == ButtonType.GameHardcore) {
            var tmesh = (TextMesh)m_layers[7].GetComponent(typeof(TextMesh));
            tmesh.text = "HARDCORE";
        }

	}

    /// <summary>
    /// Reads the mode already stored in gameMode, defaulting to HardCore, and stores its starting
    /// lives and nukes, so callers store gameMode first. Casual gives 10 lives and 5 nukes;
    /// Training gives 99 and 3. A mode not listed leaves both keys unchanged, while survivalLoop is
    /// reset for every mode.
    /// </summary>
    void SetupGameMode() {
        Game_Mode gameMode = (Game_Mode)PlayerPrefs.GetInt("gameMode", (int)Game_Mode.HardCore);
        PlayerPrefs.SetInt("survivalLoop", 0);
        switch(gameMode) {
            case Game_Mode.ArcadeHard:
                PlayerPrefs.SetInt("gameLifes", 3);
                PlayerPrefs.SetInt("gameNukes", 3);
                break;
            case Game_Mode.Training:
                PlayerPrefs.SetInt("gameLifes", 99);
                PlayerPrefs.SetInt("gameNukes", 3);
                break;
            case Game_Mode.HardCore:
                PlayerPrefs.SetInt("gameLifes", 3);
                PlayerPrefs.SetInt("gameNukes", 3);
                break;
            case Game_Mode.Casual:
                PlayerPrefs.SetInt("gameLifes", 10);
                PlayerPrefs.SetInt("gameNukes", 5);
                break;
            case Game_Mode.ArcadeNormal:
                PlayerPrefs.SetInt("gameLifes", 6);
                PlayerPrefs.SetInt("gameNukes", 5);
                break;
            case Game_Mode.Survival:
                PlayerPrefs.SetInt("gameLifes", 10);
                PlayerPrefs.SetInt("gameNukes", 5);
                break;
        }
    }
	
	/// <summary>
	/// Mode and hiscore actions store gameMode, pass the mode to the menu through SetGameMode and
	/// fade the menu out.
	/// </summary>
	public void OnReleased() {			// hace la función para la que se ha diseñado el botón
        // -1 means no hiscore table was picked. Only the Hiscore cases set a mode value, which is
        // handled after the switch.
        int nHiscores = -1;
		switch(m_type) {
			case ButtonType.Normal:		// un botón normal, solo requiere desactivar el menú actual (y ya se ocupa solo a qué menú tiene que navegar)
				m_Menu.FadeOutSequence();
				break;
			case ButtonType.Back:		// retorna al menú anteriormente activo (que se desactiva solo)
                if(m_Menu.m_type == MenuType.HighScores) {
                    m_Menu.RestoreScroll();
                }
				m_Menu.FadeOutSequence();
				break;
			case ButtonType.NextVal:	// botón + de un valor iterativo
				m_Menu.NextElement();
				break;
			case ButtonType.PrevVal:	// botón - de un valor iterativo
				m_Menu.PrevElement();
				break;
			case ButtonType.StartGame:	// el botón principal lobby y empezar el juego
				// Starts a fresh run: phase 1, weapon levels -1, and score and stat counters
				// zeroed before the manager starts the game.
				PlayerPrefs.SetInt("gameActivePhase", 1);
				PlayerPrefs.SetInt("gameMinigunLvl", -1);
				PlayerPrefs.SetInt("gameBouncerLvl", -1);
				PlayerPrefs.SetInt("gameCannonLvl", -1);

				PlayerPrefs.SetInt("Active Phase", 1);
				PlayerPrefs.SetInt("gameScore", 0);
				PlayerPrefs.SetInt("gameDestroyed", 0);
				PlayerPrefs.SetInt("gameHits", 0);
				PlayerPrefs.SetInt("gameFired", 0);
				PlayerPrefs.SetInt("gameLifesCollected", 0);
                PlayerPrefs.SetInt("MultValue", 0);

				m_menuManager.StartGame();
				m_Menu.FadeOutSequence();
				break;
			case ButtonType.ContinueGame:	// el botón principal lobby y empezar el juego
				m_menuManager.StartGame();
				m_Menu.FadeOutSequence();
				break;

			// Training stores 99 lives directly and skips SetupGameMode, so gameNukes keeps its
			// earlier value.
			case ButtonType.GameTraining:	// el botón de seleccionar modo de juego entrenamiento
				PlayerPrefs.SetInt("gameLifes", 99);
				PlayerPrefs.SetInt("gameMode", (int)Game_Mode.Training);
				PlayerPrefs.SetInt("gameActivePhase", 0);
				m_Menu.SetGameMode((int)Game_Mode.Training);
				m_Menu.FadeOutSequence();
				break;
			case ButtonType.GameHardcore:	// el botón de seleccionar modo de juego hardcore
				// gameMode is written before SetupGameMode because that method reads this key.
				PlayerPrefs.SetInt("gameMode", (int)Game_Mode.HardCore);
                SetupGameMode();
				PlayerPrefs.SetInt("gameActivePhase", 0);
				m_Menu.SetGameMode((int)Game_Mode.HardCore);
				m_Menu.FadeOutSequence();
				break;
            case ButtonType.GameArcade:	// el botón de seleccionar modo de juego arcade
                PlayerPrefs.SetInt("gameMode", (int)Game_Mode.ArcadeHard);
                PlayerPrefs.SetInt("gameActivePhase", 0);
                SetupGameMode();
                m_Menu.SetGameMode((int)Game_Mode.ArcadeHard);
                m_Menu.FadeOutSequence();
                break;   
            case ButtonType.GameSurvival:	// el botón de seleccionar modo de juego supervivencia
                PlayerPrefs.SetInt("gameMode", (int)Game_Mode.Survival);
                PlayerPrefs.SetInt("gameActivePhase", 0);
				SetupGameMode();
                m_Menu.SetGameMode((int)Game_Mode.Survival);
                m_Menu.FadeOutSequence();
                break; 	
			case ButtonType.GameCasual:	// el botón de seleccionar modo casual
				PlayerPrefs.SetInt("gameMode", (int)Game_Mode.Casual);
                SetupGameMode();
                PlayerPrefs.SetInt("gameActivePhase", 0);
				m_Menu.SetGameMode((int)Game_Mode.Casual);
				m_Menu.FadeOutSequence();
				break;
            case ButtonType.DifficultyNormal:   // botón para seleccionar dificultad normal
                PlayerPrefs.SetInt("gameMode", (int)Game_Mode.ArcadeNormal);
                SetupGameMode();
                PlayerPrefs.SetInt("gameActivePhase", 0);
				m_Menu.SetGameMode((int)Game_Mode.ArcadeNormal);
				m_Menu.FadeOutSequence();
                break;
            case ButtonType.DifficultyHard:     // botón para seleccionar dificultad 
                PlayerPrefs.SetInt("gameMode", (int)Game_Mode.ArcadeHard);
                SetupGameMode();
                PlayerPrefs.SetInt("gameActivePhase", 0);
				m_Menu.SetGameMode((int)Game_Mode.ArcadeHard);
				m_Menu.FadeOutSequence();
                break;   
			case ButtonType.Option:		// botón para cambiar algún parámetro del juego (luego actualiza)
				SetOption();
				break;

			case ButtonType.Reset3D:		// botón para restablecer los parámetros 3D (luego actualiza)
				// Stores the 3D defaults, then SetOption also applies this button's m_optionType
				// and calls OptionChanged.
				PlayerPrefs.SetInt("optionStereoCam", 1);
				PlayerPrefs.SetFloat("option3DEyesDist", 2.6f);
				PlayerPrefs.SetFloat("option3DTargetDist", 16f);
				SetOption();
				break;

			case ButtonType.ResetGameplay:		// botón para restablecer los parámetros de juego (luego actualiza)
				PlayerPrefs.SetInt("optionRanking", 1);
				PlayerPrefs.SetInt("optionWepAutochange", 1);
				PlayerPrefs.SetFloat("optionCamPosDelay", 50f);
				PlayerPrefs.SetFloat("optionCamRotDelay", 50f);
				PlayerPrefs.SetFloat("optionJoystickSens", 20f);
				SetOption();
				break;

			case ButtonType.HighscoresErrorOK:		// botón para aceptar el error de los records y reintentar la descarga
                if(m_Menu) {
                    m_Menu.RestoreScroll();
                }
                // Sets the highscore download state back to its start.
                Highscores.SetState(STATE_DownloadHighscores.Start);
				break;

			case ButtonType.PlayerName:		// botón para editar el nombre del jugador
                // Update copies the keyboard text into the name each frame while the keyboard is
                // visible.
                m_Keyboard = TouchScreenKeyboard.Open(SceneServer.m_PlayerName, TouchScreenKeyboardType.ASCIICapable, false);
                m_bEditName = true;
				break;

            case ButtonType.RestartGame:    // botón para recomenzar el juego desde el principio del nivel
                // A startLevel of 0 or less is replaced by restartLevel. For example, startLevel 0
                // and restartLevel 4 give 4.
                if(PlayerPrefs.GetInt("startLevel", 0) <= 0) {
                    PlayerPrefs.SetInt("startLevel", PlayerPrefs.GetInt("restartLevel", 0));
                }
				PlayerPrefs.SetInt("gameActivePhase", 1);
				PlayerPrefs.SetInt("gameMinigunLvl", -1);
				PlayerPrefs.SetInt("gameBouncerLvl", -1);
				PlayerPrefs.SetInt("gameCannonLvl", -1);
				// Refills lives and nukes for the mode already stored in gameMode.
				SetupGameMode();
				PlayerPrefs.SetInt("gameScore", 0);
				PlayerPrefs.SetInt("gameDestroyed", 0);
				PlayerPrefs.SetInt("gameHits", 0);
				PlayerPrefs.SetInt("gameFired", 0);
				var sceneServer = SceneServer.GetInstance();
                sceneServer.ResetMutiplier();
				PlayerPrefs.SetInt("MultValue", 0);
                AdWhirlAdapter.LaunchBannerAds();
                Application.LoadLevel("Loading");
                break;
            case ButtonType.ReturnToMainMenu:   // retorna al menú principal, eso implica cargar la escena del lobby
                PlayerPrefs.SetInt("startLevel", 0);
                // Time.timeScale goes back to 1 before the lobby scene loads, so scaled time runs
                // normally there.
                Time.timeScale = 1f;
				Application.LoadLevel("Loading_LT");
                break;
            case ButtonType.QuitGame:			// salir del juego, cerrando la aplicación
				// PlayerPrefs are written to disk before the application closes.
				PlayerPrefs.Save();
	            Application.Quit();
                break;
            case ButtonType.HiscoreCasual:		// botón para mostrar los records del juego casual
				nHiscores = (int)Game_Mode.Casual;
				break;
            case ButtonType.HiscoreArcadeNorm:	// botón para mostrar los records del juego arcade
				nHiscores = (int)Game_Mode.ArcadeNormal;
				break;
            case ButtonType.HiscoreArcadeHard:		// botón para mostrar los records del juego arcade con dificultad
				nHiscores = (int)Game_Mode.ArcadeHard;
				break;
            case ButtonType.HiscoreArcadeHardcore:	// botón para mostrar los records del juego hardcore
				nHiscores = (int)Game_Mode.HardCore;
				break;
            case ButtonType.HiscoreSurvival:		// botón para mostrar los records del juego supervivencia
				nHiscores = (int)Game_Mode.Survival;
				break;
        }
        // Shared tail for the Hiscore cases: the selected mode becomes the highscore mode and the
        // stored game mode, then the menu fades out.
        if(nHiscores >= 0) {
	        Highscores.m_nMode = nHiscores;
	        PlayerPrefs.SetInt("gameMode", nHiscores);
	        m_Menu.SetGameMode(nHiscores);
			m_Menu.FadeOutSequence();
        }
	}

	/// <summary>
	/// Plays the manager's first sound at the world origin and shows the pressed look, only while
	/// the button is visible.
	/// </summary>
	void OnPressed() {					// lo utilizamos para cambiar el color del botón y que sea más evidente su estado de pulsado
        if(m_bVisible) {
		    AudioSource.PlayClipAtPoint(m_menuManager.m_Sounds[0], Vector3.zero);
		    m_layers[1].active = false;
		    m_layers[3].active = true;
		    m_layers[4].active = true;
		    m_layers[5].active = true;	
        }
	}

	void FixedUpdate() {
		// For Blade buttons, layer 0 is moved to world x 0.15 and y 0, keeping its z.
		if(m_type == ButtonType.Blade) {
			var position = transform.position;
			position.x = 0.15f;
			position.y = 0f;
			m_layers[0].transform.position = position;
		}
	}

    
    /// <summary>
    /// Sets whichever fade clip is running to elapsed real seconds minus the delay. It enables the
    /// state, samples once and disables it again, so only these manual samples pose the button.
    /// </summary>
    public void UpdateAnim() { // actualiza la animación del botón
        if(m_bFadeOut) {
            var time = (float)(Time.realtimeSinceStartup - m_fAnimStartTime - m_fDelay);
            // The disappear clip stops once its time is past 0.6 and the appear clip once past
            // 0.3. With delay 0.1, the appear clip is sampled at 0.31 about 0.41 s after the
            // start, and the next call finds 0.31 > 0.3 and ends it.
            if(animation["btn_FadeIn"].time <= 0.6f) {
                animation["btn_FadeIn"].enabled = true;
                animation["btn_FadeIn"].time = time;
                animation.Sample();
                animation["btn_FadeIn"].enabled = false;
            } else {
                m_bFadeOut = false;
                // The time is reset to 0 so the next fade starts below the limit.
                animation["btn_FadeIn"].time = 0f;
            }
        }
        if(m_bFadeIn) {
            var time = (float)(Time.realtimeSinceStartup - m_fAnimStartTime - m_fDelay);
            if(animation["btn_FadeOut"].time <= 0.3f) {
                animation["btn_FadeOut"].enabled = true;
                animation["btn_FadeOut"].time = time;
                animation.Sample();
                animation["btn_FadeOut"].enabled = false;
            } else {
                m_bFadeIn = false;
                animation["btn_FadeOut"].time = 0f;
            }
        }
		// y is pinned to the rest y on every call, undoing any vertical movement from the sampled
		// clips.
		var position = m_transform.localPosition;
		position.y = m_vPosition.y;
		m_transform.localPosition = position;
    }

    void Update() { // actualiza el estado del botón
        // if was editing iphone name, retrieve new name;
        if(m_type == ButtonType.PlayerName) {
            // While the keyboard is shown, its text is cut to 16 characters and copied to
            // SceneServer, the label and playerName every frame. The button is held in its pressed
            // look meanwhile.
            if(m_Keyboard != null && iPhoneKeyboard.visible) {
                if(m_Keyboard.text.Length > 16) {
                    m_Keyboard.text = m_Keyboard.text.Substring(0, 16);
                }
                var tmesh = (TextMesh)m_layers[7].GetComponent(typeof(TextMesh));
                SceneServer.m_PlayerName = m_Keyboard.text;
                tmesh.text = SceneServer.m_PlayerName;
                PlayerPrefs.SetString("playerName", SceneServer.m_PlayerName);
		        m_layers[1].active = false;
		        m_layers[3].active = true;
		        m_layers[4].active = true;
		        m_layers[5].active = true;	
            }
        } else if(Input.GetMouseButtonUp(0) && m_bVisible) {
            if(m_type == ButtonType.Option) {
                m_Menu.OptionChanged();
            } else {
                m_layers[1].active = true;
		        m_layers[3].active = false;
		        m_layers[4].active = false;
		        m_layers[5].active = false;	
            }
		}
        UpdateAnim();
        
		if(m_type == ButtonType.Blade) {
			// Blade buttons spin layer 2 by 14.3241 degrees around z every frame, so the spin
			// speed follows the frame rate.
			m_layers[2].transform.rotation *= Quaternion.Euler(0f, 0f, 14.3241f);
		}
    }
}
