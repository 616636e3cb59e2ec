// Stand-in for the engine: random numbers, seedable through Host.Seed.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		internal static void Seed(int seed) { rng = new System.Random(seed); }

		/// A float in [0, 1).
		public static float value { get { return (float)rng.NextDouble(); } }

		/// A float in [min, max].
		public static float Range(float min, float max) { return min + (max - min) * (float)rng.NextDouble(); }

		/// An int in [min, max), or min when max <= min.
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
	}
}
