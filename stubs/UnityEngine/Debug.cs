// Stand-in for the Unity engine's Debug: each line goes to Engine.Log and to the host.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Write(Convert.ToString(message), false); }
		public static void LogWarning(object message) { Write("Warning: " + message, false); }
		public static void LogError(object message) { Write("Error: " + message, true); }
		public static void LogException(Exception e) { Write("Exception: " + e, true); }

		static void Write(string line, bool error)
		{
			Engine.Log.Add(line);
			if (Engine.OnLog != null) Engine.OnLog(line, error);
		}
	}
}
