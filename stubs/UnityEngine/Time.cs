// Stand-in for the Unity engine's Time, on a clock that only the host advances, so that a run
// repeats exactly. Inside FixedUpdate, time and deltaTime are those of the fixed step.
namespace UnityEngine
{
	public static class Time
	{
		static float s_time, s_deltaTime, s_real, s_fixedTime;
		static bool s_inFixed;
		static float s_timeScale = 1f;

		public static float fixedDeltaTime = 0.02f;
		public static float time { get { return s_inFixed ? s_fixedTime : s_time; } }
		public static float deltaTime { get { return s_inFixed ? fixedDeltaTime : s_deltaTime; } }
		public static float realtimeSinceStartup { get { return s_real; } }
		public static float timeScale { get { return s_timeScale; } set { s_timeScale = value < 0 ? 0 : value; } }

		internal static void Reset() { s_time = s_deltaTime = s_real = s_fixedTime = 0; s_inFixed = false; s_timeScale = 1f; fixedDeltaTime = 0.02f; }

		internal static void Advance(float realSeconds)
		{
			s_real += realSeconds;
			s_deltaTime = realSeconds * s_timeScale;
			s_time += s_deltaTime;
		}

		// Starts the next fixed step when one is due by the scaled clock.
		internal static bool BeginFixed()
		{
			if (fixedDeltaTime <= 0 || s_fixedTime + fixedDeltaTime > s_time + 1e-6f) return false;
			s_fixedTime += fixedDeltaTime;
			s_inFixed = true;
			return true;
		}
		internal static void EndFixed() { s_inFixed = false; }
	}
}
