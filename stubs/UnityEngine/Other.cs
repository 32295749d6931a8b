// Stand-in for the Unity engine's AssetBundle and Gizmos: a type that only exists, and drawing that does nothing.
namespace UnityEngine
{
	public sealed class AssetBundle : Object { }

	public static class Gizmos
	{
		public static void DrawIcon(Vector3 center, string name) { }
	}
}
