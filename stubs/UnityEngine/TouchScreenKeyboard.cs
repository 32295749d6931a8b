// Stand-in for the Unity engine's soft keyboard, in its new (TouchScreenKeyboard) and old
// (iPhoneKeyboard) forms: Open shows it, the host types into its text and closes it.
namespace UnityEngine
{
	public sealed class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard s_current;
		public string text;
		public bool active;

		public static TouchScreenKeyboard Open(string text) { return Open(text, TouchScreenKeyboardType.Default, true); }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection)
		{
			s_current = new TouchScreenKeyboard { text = text ?? "", active = true };
			return s_current;
		}

		/// <summary>The keyboard on screen, if any.</summary>
		public static TouchScreenKeyboard Current { get { return s_current != null && s_current.active ? s_current : null; } }
		/// <summary>The host types: each character is added, a backspace takes the last one off.</summary>
		public static void Type(string typed)
		{
			if (Current == null) return;
			foreach (char ch in typed)
				s_current.text = ch == '\b' ? (s_current.text.Length > 0 ? s_current.text.Substring(0, s_current.text.Length - 1) : "") : s_current.text + ch;
		}
		public static void Close() { if (Current != null) s_current.active = false; }
	}

	public enum TouchScreenKeyboardType { Default, ASCIICapable }

	public static class iPhoneKeyboard
	{
		public static bool hideInput, autorotateToLandscapeLeft, autorotateToLandscapeRight, autorotateToPortrait, autorotateToPortraitUpsideDown;
		public static bool visible { get { return TouchScreenKeyboard.Current != null; } }
	}
}
