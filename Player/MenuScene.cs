// Scenes "Menu_LT" (after the LT splash) and "Menu_new" (after the full one): the root "Menu" with
// MenuManager, its menu camera with the title, the frame with the planet shadow and mask, the back
// button, the pages with their buttons and sliders, the scene camera and a few background
// asteroids (the device and the settings come from scene 0); art and sounds are blank.
using UnityEngine;

public static partial class Scenes
{
	static void Menu()
	{
		s_font = new Font();
		GameObject root = Obj("Menu", null);
		MenuManager menu = root.AddComponent<MenuManager>();
		Camera cam = Obj("Menu Camera", root.transform, typeof(Camera)).camera;
		cam.orthographic = true; cam.orthographicSize = 4; cam.depth = 2; cam.cullingMask = 1 << 21; cam.clearFlags = CameraClearFlags.Depth;
		menu.m_Sounds = new[] { new AudioClip(), new AudioClip(), new AudioClip() };
		menu.m_btnBack = BackButton(root.transform);

		GameObject frame = Obj("Frame", root.transform);
		Obj("Planet_shadow", frame.transform);
		MenuPlanetMaskFX mask = Obj("PlanetMask", frame.transform, typeof(MeshRenderer)).AddComponent<MenuPlanetMaskFX>();
		mask.renderer.sharedMaterial = new Material((Shader)null);
		mask.m_MaskTextures = new Texture2D[11];
		for (int i = 0; i < 11; i++) mask.m_MaskTextures[i] = new Texture2D(1, 1);

		// The scene camera, the main camera (the camera slider looks it up), fades out as a game starts.
		GameObject scene = Obj("Main Camera", null, typeof(Camera), typeof(CameraAnimator));
		scene.tag = "MainCamera";
		scene.camera.cullingMask = ~(1 << 21);
		GameObject fx = Lit(Obj("CameraFX", scene.transform, typeof(MeshRenderer), typeof(CameraFX)));
		scene.GetComponent<CameraAnimator>().CameraFX = fx.transform;
		menu.m_SceneCamera = scene.transform;

		// The title rides on the menu camera: it shows while the camera is lowered.
		TitleFX title = Lit(MenuText("Title", cam.transform, "PLANET DEFENCE")).AddComponent<TitleFX>();
		title.transform.localPosition = new Vector3(0, 1, 5);
		title.m_Layers = new[] { Lit(Obj("TitleBloom", title.transform, typeof(MeshRenderer))), Lit(MenuText("Touch", title.transform, "TOUCH TO CONTINUE")) };
		title.m_CameraFX = fx;
		title.m_ShowTitle = true;

		Obj("LevelAttributes", null, typeof(LevelAttributes));
		for (int i = 0; i < 3; i++) Obj("Asteroid", null, typeof(SphereCollider), typeof(Rigidbody), typeof(UnitAsteroidMenu));

		MenuObject main = menu.m_menuMain = menu.m_ActivateMenu = MenuPage("Main", root.transform, "BACK");
		MenuObject name = menu.m_menuPlayerName = MenuPage("Name", root.transform, "BACK");
		MenuButtonAt(name, "player", 1, ButtonType.PlayerName).gameObject.name = "PlayerName";
		// OK goes back where the page came from: the main page from PLAYER, the title at the first start.
		MenuButtonAt(name, "OK", 0, ButtonType.Back);

		MenuObject planet = MenuPage("Planet", root.transform, "BACK");
		planet.m_type = MenuType.SelectPlanet;
		PlanetFX planets = menu.m_planetFX = Obj("Planets", planet.transform).AddComponent<PlanetFX>();
		planets.transform.localPosition = new Vector3(0, 2.5f, 0);
		planets.m_Planets = new GameObject[5];
		for (int i = 0; i < 5; i++) planets.m_Planets[i] = MenuText("Planet" + (i + 1), planets.transform, "PLANET " + (i + 1));
		MenuButtonAt(planet, "PREV", 1, ButtonType.PrevVal);
		MenuButtonAt(planet, "NEXT", 0, ButtonType.NextVal);
		MenuButtonAt(planet, "START", -1, ButtonType.StartGame);

		MenuObject difficulty = MenuPage("Difficulty", root.transform, "BACK");
		Opens(MenuButtonAt(difficulty, "NORMAL", 1, ButtonType.DifficultyNormal), planet);
		Opens(MenuButtonAt(difficulty, "HARD", 0, ButtonType.DifficultyHard), planet);
		MenuObject mode = MenuPage("Mode", root.transform, "BACK");
		Opens(MenuButtonAt(mode, "TRAINING", 2, ButtonType.GameTraining), planet);
		Opens(MenuButtonAt(mode, "CASUAL", 1, ButtonType.GameCasual), planet);
		Opens(MenuButtonAt(mode, "ARCADE", 0, ButtonType.GameArcade), difficulty);
		Opens(MenuButtonAt(mode, "SURVIVAL", -1, ButtonType.GameSurvival), planet);
		Opens(MenuButtonAt(mode, "HARDCORE", -2, ButtonType.GameHardcore), planet);

		menu.m_menuContinueGame = MenuPage("Continue", root.transform, "BACK");
		menu.m_menuContinueGame.m_type = MenuType.ContinueGame;
		MenuButtonAt(menu.m_menuContinueGame, "CONTINUE", 0, ButtonType.ContinueGame);

		MenuObject sound = MenuPage("Sound", root.transform, "BACK");
		Slider(sound, "SOUND", 1, "optionSFXVol", SliderType.SFX_SoundFX, ValueType.Percent, 0, 100);
		Slider(sound, "MUSIC", 0, "optionMusicVol", SliderType.SFX_Music, ValueType.Percent, 0, 100);

		MenuObject graphics = MenuPage("Graphics", root.transform, "BACK");
		graphics.m_ScrollMax = 5;
		float y = Options(graphics, 4, OptionType.ParticlesHalf, "PARTICLES HALF", "PARTICLES FULL", "FLARE OFF", "FLARE ON", "SKYBOX OFF", "SKYBOX ON");
		y = Options(graphics, y, OptionType.BloomSoft, "BLOOM SOFT", "BLOOM HARD");
		Slider(graphics, "DETAILS", y--, "optionDetailsLevel", SliderType.GFX_Details, ValueType.String, 0, 3, "LOW", "MEDIUM", "HIGH", "CUSTOM");
		Slider(graphics, "ATMOSPHERES", y--, "optionDetailsAtmospheres", SliderType.GFX_Atmospheres, ValueType.Int, 0, 3);
		Slider(graphics, "PLANETS", y--, "optionDetailsPlanets", SliderType.GFX_Planets, ValueType.Int, 0, 2);
		Slider(graphics, "UNITS", y--, "optionDetailsUnits", SliderType.GFX_Units, ValueType.Int, 0, 2);
		Slider(graphics, "BLOOM", y--, "optionDetailsBloom", SliderType.GFX_Bloom, ValueType.Int, 0, 2);
		Slider(graphics, "BLOOM INTENSITY", y, "optionDetailsBloomIntens", SliderType.GFX_BloomIntens, ValueType.Percent, 0, 100);

		MenuObject stereo = MenuPage("Stereo", root.transform, "BACK");
		stereo.m_ScrollMax = 2;
		y = Options(stereo, 4, OptionType.StereoOff, "3D OFF", "ANAGLYPH", "GRILLI3D", "CYAN", "MAGENTA", "PARALLEL", "CROSSED");
		Slider(stereo, "EYES DISTANCE", y--, "option3DEyesDist", SliderType.Normal, ValueType.Float, 0, 5);
		Slider(stereo, "TARGET DISTANCE", y--, "option3DTargetDist", SliderType.Normal, ValueType.Float, 0, 30);
		MenuButtonAt(stereo, "RESET 3D", y, ButtonType.Reset3D);

		MenuObject gameplay = MenuPage("Gameplay", root.transform, "BACK");
		gameplay.m_ScrollMax = 5;
		y = Options(gameplay, 4, OptionType.AutochangeOff, "AUTOCHANGE OFF", "AUTOCHANGE ON", "RANKING OFF", "RANKING ON", "AUTOPAUSE OFF", "AUTOPAUSE ON");
		y = Options(gameplay, y, OptionType.GuiModePhone, "GUI PHONE", "GUI TABLET");
		Slider(gameplay, "CAMERA ZOOM", y--, "optionCameraZoom", SliderType.GFX_CameraFOV, ValueType.Percent, 50, 150);
		Slider(gameplay, "CAMERA POSITION DELAY", y--, "optionCamPosDelay", SliderType.Normal, ValueType.Float, 0, 100);
		Slider(gameplay, "CAMERA ROTATION DELAY", y--, "optionCamRotDelay", SliderType.Normal, ValueType.Float, 0, 100);
		Slider(gameplay, "JOYSTICK", y--, "optionJoystickSens", SliderType.Normal, ValueType.Float, 0, 100);
		MenuButtonAt(gameplay, "RESET GAMEPLAY", y, ButtonType.ResetGameplay);

		MenuObject options = MenuPage("Options", root.transform, "BACK");
		Opens(MenuButtonAt(options, "SOUND", 1, ButtonType.Normal), sound);
		Opens(MenuButtonAt(options, "GRAPHICS", 0, ButtonType.Normal), graphics);
		Opens(MenuButtonAt(options, "3D", -1, ButtonType.Normal), stereo);
		Opens(MenuButtonAt(options, "GAMEPLAY", -2, ButtonType.Normal), gameplay);

		// The table downloads from the score server as it opens (HighscoresTable.cs).
		MenuObject table = MenuPage("Table", root.transform, "BACK");
		table.m_type = MenuType.HighScores;
		HighscoresTable(table);
		MenuObject scores = MenuPage("Highscores", root.transform, "BACK");
		Opens(MenuButtonAt(scores, "CASUAL", 2, ButtonType.HiscoreCasual), table);
		Opens(MenuButtonAt(scores, "ARCADE NORMAL", 1, ButtonType.HiscoreArcadeNorm), table);
		Opens(MenuButtonAt(scores, "ARCADE HARD", 0, ButtonType.HiscoreArcadeHard), table);
		Opens(MenuButtonAt(scores, "HARDCORE", -1, ButtonType.HiscoreArcadeHardcore), table);
		Opens(MenuButtonAt(scores, "SURVIVAL", -2, ButtonType.HiscoreSurvival), table);

		MenuObject credits = MenuPage("Credits", root.transform, "BACK");
		Credits text = MenuText("CreditsText", credits.transform, "PLANET DEFENCE - THANKS FOR PLAYING").AddComponent<Credits>();
		text.transform.localPosition = new Vector3(0, -4, 0);
		text.m_Speed = 1;

		menu.m_menuQuit = MenuPage("Quit", root.transform, "BACK");
		MenuButtonAt(menu.m_menuQuit, "QUIT", 0, ButtonType.QuitGame);

		Opens(MenuButtonAt(main, "PLAY", 2, ButtonType.Normal), mode);
		Opens(MenuButtonAt(main, "OPTIONS", 1, ButtonType.Normal), options);
		Opens(MenuButtonAt(main, "HIGHSCORES", 0, ButtonType.Normal), scores);
		Opens(MenuButtonAt(main, "CREDITS", -1, ButtonType.Normal), credits);
		Opens(MenuButtonAt(main, "PLAYER", -2, ButtonType.Normal), name);
		Opens(MenuButtonAt(main, "EXIT", -3, ButtonType.Normal), menu.m_menuQuit);

		foreach (MenuObject page in root.GetComponentsInChildren(typeof(MenuObject))) page.gameObject.SetActiveRecursively(false);
	}

	// Gives the renderer of go a material of its own, whose colour the scripts read and fade.
	static GameObject Lit(GameObject go)
	{
		go.renderer.material = new Material((Shader)null);
		return go;
	}

	// Makes b a button that opens page.
	static MenuButton Opens(MenuButton b, MenuObject page)
	{
		b.m_ActivateMenu = page;
		return b;
	}

	// One option button a row from y down, for consecutive option types from first; the next free row.
	static float Options(MenuObject page, float y, OptionType first, params string[] labels)
	{
		foreach (string label in labels) MenuButtonAt(page, label, y--, ButtonType.Option).m_optionType = first++;
		return y;
	}

	// A slider of a page at row y that stores its value under key: the knob (layer 0) runs between
	// the end caps (1, 2), the value shows on 3 (ScrollText), the ticks are 5 and its child, and the
	// label is on 7.
	static MenuButtonSlider Slider(MenuObject page, string label, float y, string key, SliderType type, ValueType val, float min, float max, params string[] names)
	{
		GameObject go = Obj(label, page.transform, typeof(BoxCollider), typeof(Animation));
		go.layer = 21;
		go.transform.localPosition = new Vector3(4, y, 0);
		go.GetComponent<BoxCollider>().size = new Vector3(3, 1, 1);
		go.animation.AddClip(new AnimationClip { length = 0.3f }, "btn_FadeOut");
		go.animation.AddClip(new AnimationClip { length = 0.6f }, "btn_FadeIn");
		MenuButtonSlider s = go.AddComponent<MenuButtonSlider>();
		// An option button to MenuButton: its release keeps the value label (layer 3) on.
		s.m_type = ButtonType.Option; s.m_sliderType = type; s.m_valType = val; s.m_ValMin = min; s.m_ValMax = max; s.m_ParamName = key; s.m_ValNames = names;
		s.m_layers = new GameObject[8];
		s.m_layers[7] = MenuText("label", go.transform, label);
		for (int i = 0; i < 7; i++) s.m_layers[i] = i == 3 ? MenuText(label + " value", go.transform, "") : Obj("layer" + i, go.transform);
		s.m_layers[3].AddComponent<ScrollText>();
		s.m_layers[1].transform.localPosition = new Vector3(-1.2f, 0, 0);
		s.m_layers[2].transform.localPosition = new Vector3(1.2f, 0, 0);
		Ticks(s.m_layers[5]);
		Ticks(Obj("shadow", s.m_layers[5].transform));
		return s;
	}

	static void Ticks(GameObject go)
	{
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
	}
}
