// Stands in for UnityEngine.Random: a seeded generator so runs are repeatable (max exclusive for ints, inclusive for floats).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Rng = new System.Random(1);
		public static void InitState(int seed) { s_Rng = new System.Random(seed); }
		public static int Range(int min, int max) { return max <= min ? min : s_Rng.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)s_Rng.NextDouble() * (max - min); }
	}
}
