// The scenes the game loads, registered in build order and built in code with only the objects
// and fields that the scripts look up (blank placeholders for art).
using System;
using UnityEngine;

public static partial class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("Splash", Splash);
		// Build index = startLevel: levels 1, 3, 4 and 5; 2 (ICE) is routed to "Loading_LT".
		Engine.RegisterScene("Level1", Level);
		Engine.RegisterScene("Loading_LT", LoadingLT);
		Engine.RegisterScene("Level3", Level);
		Engine.RegisterScene("Level4", Level);
		Engine.RegisterScene("Level5", Level);
		Engine.RegisterScene("Loading", Loading);
		Engine.RegisterScene("Menu_LT", Menu);
		Engine.RegisterScene("Menu_new", Menu);
		Engine.RegisterScene("Congratulations_ICE", CongratulationsICE);
	}

	// A new object under parent (at its origin), with the components of the given types.
	static GameObject Obj(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
		}
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}
}
