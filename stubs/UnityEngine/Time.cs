// Stands in for UnityEngine.Time: simulated time, a fixed step each frame, so runs are repeatable.
namespace UnityEngine
{
	public static class Time
	{
		static double s_Time, s_Real;
		static float s_Delta;
		static int s_Frame;
		public static float timeScale = 1f;

		public static float time { get { return (float)s_Time; } }
		public static float deltaTime { get { return s_Delta; } }
		public static float realtimeSinceStartup { get { return (float)s_Real; } }
		public static int frameCount { get { return s_Frame; } }

		internal static void Advance(float step)
		{
			s_Frame++;
			s_Real += step;
			s_Delta = step * timeScale;
			s_Time += s_Delta;
		}
		internal static void Reset() { s_Time = s_Real = 0; s_Delta = 0; s_Frame = 0; timeScale = 1f; }
	}
}
