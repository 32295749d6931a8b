// The scenes the game loads, registered in build order and built in code with only the objects
// and fields that the scripts look up (blank placeholders for art).
using System;
using UnityEngine;

public static partial class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("Splash", Splash);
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
