// Stands in for UnityEngine.Time: simulated time, a fixed step each frame, so runs are repeatable (real time is that time too).
namespace UnityEngine
{
	public static class Time
	{
		static double s_Time;
		static float s_Delta;
		static int s_Frame;

		public static float time { get { return (float)s_Time; } }
		public static float deltaTime { get { return s_Delta; } }
		public static float realtimeSinceStartup { get { return (float)s_Time; } }
		public static int frameCount { get { return s_Frame; } }

		internal static void Advance(float step) { s_Frame++; s_Delta = step; s_Time += step; }
		internal static void Reset() { s_Time = 0; s_Delta = 0; s_Frame = 0; }
	}
}
