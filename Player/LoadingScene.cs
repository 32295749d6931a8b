// Scene "Loading": the in-game menu, over which the loading page loads the level additively by
// its index (startLevel). A MenuManager with m_Loading on, its menu camera (not the main camera)
// and frame layers, the back button, and the pages: loading, pause with options, phase stats,
// game over and quit.
using UnityEngine;

public static partial class Scenes
{
	static Font s_font;

	static void Loading()
	{
		s_font = new Font();
		GameObject root = Obj("Menu", null);
		MenuManager menu = root.AddComponent<MenuManager>();
		menu.m_Loading = true;
		Camera cam = Obj("Menu Camera", root.transform, typeof(Camera)).camera;
		cam.orthographic = true; cam.orthographicSize = 4; cam.depth = 2; cam.cullingMask = 1 << 21; cam.clearFlags = CameraClearFlags.Depth;
		menu.m_FrameLayers = new GameObject[9];
		for (int i = 0; i < 9; i++) menu.m_FrameLayers[i] = Obj("Frame" + i, root.transform);
		menu.m_Sounds = new[] { new AudioClip(), new AudioClip(), new AudioClip() };
		menu.m_btnBack = BackButton(root.transform);

		MenuObject loading = MenuPage("Loading", root.transform, "");
		loading.m_type = MenuType.LoadingLevel;
		loading.m_SideText = MenuText("SideText", loading.transform, "").transform;
		menu.m_ActivateMenu = loading;

		MenuObject options = MenuPage("Options", root.transform, "BACK");
		MenuButtonAt(options, "AUTOCHANGE OFF", 1, ButtonType.Option).m_optionType = OptionType.AutochangeOff;
		MenuButtonAt(options, "AUTOCHANGE ON", 0, ButtonType.Option).m_optionType = OptionType.AutochangeOn;
		MenuButtonAt(options, "SKYBOX OFF", -1, ButtonType.Option).m_optionType = OptionType.SkyboxOff;
		MenuButtonAt(options, "SKYBOX ON", -2, ButtonType.Option).m_optionType = OptionType.SkyboxOn;
		menu.m_menuMain = MenuPage("Pause", root.transform, "RESUME");
		MenuButtonAt(menu.m_menuMain, "OPTIONS", 1, ButtonType.Normal).m_ActivateMenu = options;
		MenuButtonAt(menu.m_menuMain, "MAIN MENU", 0, ButtonType.ReturnToMainMenu);

		menu.m_menuPhaseStats = MenuPage("PhaseStats", root.transform, "CONTINUE");
		menu.m_menuPhaseStats.m_type = MenuType.PhaseCompleted;
		MenuStats stats = Obj("Stats", menu.m_menuPhaseStats.transform, typeof(MenuStats)).GetComponent<MenuStats>();
		stats.m_LayersText = new GameObject[6];
		stats.m_LayersVal = new GameObject[6];
		for (int i = 0; i < 6; i++)
			foreach (GameObject g in new[] { stats.m_LayersText[i] = MenuText("Line" + i, stats.transform, ""), stats.m_LayersVal[i] = MenuText("Val" + i, stats.transform, "") })
				MenuText("Shadow", g.transform, "");

		menu.m_menuFailed = MenuPage("GameOver", root.transform, "");
		menu.m_menuFailed.m_type = MenuType.GameOver;
		MenuFailed failed = MenuText("GameOverText", menu.m_menuFailed.transform, "").AddComponent<MenuFailed>();
		failed.m_LayersText = new[] { MenuText("ScoreText", menu.m_menuFailed.transform, "SCORE") };
		failed.m_LayersVal = new[] { MenuText("ScoreVal", menu.m_menuFailed.transform, "") };
		foreach (GameObject g in new[] { failed.m_LayersText[0], failed.m_LayersVal[0] }) MenuText("Shadow", g.transform, "");
		failed.m_SFXScoreCount = failed.m_SFXScoreDone = new AudioClip();
		MenuButtonAt(menu.m_menuFailed, "RESTART", -1, ButtonType.RestartGame);
		MenuButtonAt(menu.m_menuFailed, "MAIN MENU", -2, ButtonType.ReturnToMainMenu);

		menu.m_menuQuit = MenuPage("Quit", root.transform, "BACK");
		MenuButtonAt(menu.m_menuQuit, "QUIT", 1, ButtonType.QuitGame);
		MenuButtonAt(menu.m_menuQuit, "MAIN MENU", 0, ButtonType.ReturnToMainMenu);
		foreach (MenuObject page in new[] { options, menu.m_menuMain, menu.m_menuPhaseStats, menu.m_menuFailed, menu.m_menuQuit })
			page.gameObject.SetActiveRecursively(false);
	}

	// Scene "Loading_LT": it sends the game on to the menu, or to the congratulations after level 2.
	static void LoadingLT() { Obj("Loading_LT", null, typeof(Loading_LT)); }

	static GameObject MenuText(string name, Transform parent, string text)
	{
		GameObject go = Obj(name, parent, typeof(MeshFilter), typeof(MeshRenderer), typeof(TextMesh));
		TextMesh t = go.GetComponent<TextMesh>();
		t.text = text; t.font = s_font;
		return go;
	}

	// A page of the menu, inactive until the menu opens it, in front of the menu camera.
	static MenuObject MenuPage(string name, Transform root, string back)
	{
		GameObject go = Obj(name, root);
		go.transform.localPosition = new Vector3(0, 0, 5);
		MenuObject page = go.AddComponent<MenuObject>();
		page.m_textBack = back;
		return page;
	}

	// A button of a page at row y, with its eight layers (the label on the last) and the fade
	// clips; it rests at x 5 of its page, where the menu camera still shows it.
	static MenuButton MenuButtonAt(MenuObject page, string label, float y, ButtonType type)
	{
		GameObject go = Obj(label, page.transform, typeof(BoxCollider), typeof(Animation));
		go.layer = 21;
		go.transform.localPosition = new Vector3(0, y, 0);
		go.animation.AddClip(new AnimationClip(), "btn_FadeOut");
		go.animation.AddClip(new AnimationClip(), "btn_FadeIn");
		MenuButton b = go.AddComponent<MenuButton>();
		b.m_type = type;
		b.m_layers = new GameObject[8];
		for (int i = 0; i < 7; i++) b.m_layers[i] = Obj("layer" + i, go.transform);
		b.m_layers[7] = MenuText("label", go.transform, label);
		return b;
	}

	// The back button with its side label, which shows the page's back text.
	static MenuButtonBack BackButton(Transform root)
	{
		GameObject go = Obj("Back", root, typeof(MeshRenderer), typeof(BoxCollider));
		go.layer = 21;
		go.transform.localPosition = new Vector3(-4.5f, -3, 5);
		MenuButtonBack b = go.AddComponent<MenuButtonBack>();
		b.m_type = ButtonType.Back;
		b.m_layers = new GameObject[5];
		for (int i = 0; i < 5; i++) b.m_layers[i] = Obj("layer" + i, go.transform);
		b.m_SideText = MenuText("SideText", go.transform, "").transform;
		b.m_SideTextBase = MenuText("SideTextBase", go.transform, "").transform;
		return b;
	}
}
