// Scene 0: the splash, with the device and settings singletons that every later scene uses.
using UnityEngine;

public static partial class Scenes
{
	static void Splash()
	{
		Obj("Device", null, typeof(Device));
		Obj("GameSettings", null, typeof(GameSettings));
		GameObject loading = Obj("Loading", null, typeof(GUITexture));
		GameObject splash = Obj("Splash", null, typeof(GUITexture));
		splash.guiTexture.color = new Color(0.5f, 0.5f, 0.5f, 0f);
		splash.AddComponent<SplashFX_LT>().m_Loading = loading;
	}
}
