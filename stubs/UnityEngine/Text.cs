// Stand-in for the Unity engine's text and GUI types: TextMesh, Font, GUIText and GUITexture (with
// a hit test on their screen rects), GUISkin and GUILayout; plain data holders, nothing is drawn.
using System;

namespace UnityEngine
{
	public sealed class Font : Object
	{
		public Material material = new Material((Shader)null) { name = "Font Material" };
	}

	public sealed class TextMesh : Component
	{
		public string text = "";
		public Font font;
	}

	// A GUI element's anchor point is its transform.position read as a viewport point: x and y in
	// 0..1 of Screen.width and Screen.height, in pixels from the bottom left.
	public class GUIElement : Behaviour
	{
		internal Vector2 ScreenPoint()
		{
			Vector3 p = transform.position;
			return new Vector2(p.x * Screen.width, p.y * Screen.height);
		}
		internal virtual Rect ScreenRect() { Vector2 p = ScreenPoint(); return new Rect(p.x, p.y, 0, 0); }

		public bool HitTest(Vector3 screenPosition)
		{
			Rect r = ScreenRect();
			return screenPosition.x >= r.x && screenPosition.x < r.x + r.width && screenPosition.y >= r.y && screenPosition.y < r.y + r.height;
		}
	}

	public sealed class GUITexture : GUIElement
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Texture texture;
		public Rect pixelInset;

		internal override Rect ScreenRect()
		{
			Vector2 p = ScreenPoint();
			return new Rect(p.x + pixelInset.x, p.y + pixelInset.y, pixelInset.width, pixelInset.height);
		}
	}

	// The text's rect is approximate: 10 pixels wide per character of its longest line and 20 high
	// per line, hanging from the anchor point at its upper left.
	public sealed class GUIText : GUIElement
	{
		public string text = "";

		internal override Rect ScreenRect()
		{
			string[] lines = (text ?? "").Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Math.Max(longest, l.Length);
			float w = 10f * longest, h = 20f * lines.Length;
			Vector2 p = ScreenPoint();
			return new Rect(p.x, p.y - h, w, h);
		}
	}

	public sealed class GUISkin : Object { }

	public sealed class GUILayoutOption { }

	// Immediate-mode layout: nothing is drawn and no control is ever used, so each returns what it was given.
	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void FlexibleSpace() { }
		public static void Box(string text, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return selected; }
	}
}
