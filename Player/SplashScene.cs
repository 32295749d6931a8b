// Scene 0: the splash, with the device and settings singletons that every later scene uses.
using UnityEngine;

public static partial class Scenes
{
	static void Splash()
	{
		Obj("Device", null, typeof(Device));
		Obj("GameSettings", null, typeof(GameSettings));
		if (Settings.Splash == "full")
		{
			SplashFull();
			return;
		}
		GameObject loading = Obj("Loading", null, typeof(GUITexture));
		GameObject splash = Obj("Splash", null, typeof(GUITexture));
		splash.guiTexture.color = new Color(0.5f, 0.5f, 0.5f, 0f);
		splash.AddComponent<SplashFX_LT>().m_Loading = loading;
	}

	// The full build's splash (--splash full), which loads "Menu_new": nine layers, where 7 fades in
	// and out, 3 slides, 5 scrolls, 4, 6 and 8 animate (6 pulses with its clip) and 0 drops in last.
	static void SplashFull()
	{
		SplashFX fx = Obj("Splash", null).AddComponent<SplashFX>();
		fx.m_fLoadDelay = 4;
		fx.m_Layers = new GameObject[9];
		for (int i = 0; i < 9; i++)
		{
			fx.m_Layers[i] = Obj("Layer" + i, fx.transform, typeof(MeshRenderer), typeof(Animation));
			fx.m_Layers[i].renderer.material = new Material((Shader)null) { color = new Color(1, 1, 1, 0) };
		}
		fx.m_Layers[6].animation.clip = new AnimationClip { name = "pulse", length = 1, wrapMode = WrapMode.Loop };
	}
}
