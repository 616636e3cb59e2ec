// Stand-in for the engine: frame time. Each frame advances a fixed step; timeScale scales deltaTime and time.
namespace UnityEngine
{
	public static class Time
	{
		/// Unscaled seconds a frame lasts; the host may change it.
		public static float frameStep = 1f / 60f;

		public static float timeScale = 1f;
		public static float deltaTime { get; private set; }
		public static float time { get { return (float)scaledTime; } }
		public static float realtimeSinceStartup { get { return (float)realTime; } }
		public static int frameCount { get; private set; }
		public static float timeSinceLevelLoad { get { return (float)(scaledTime - levelLoadTime); } }

		static double scaledTime, realTime, levelLoadTime;

		internal static void Advance()
		{
			frameCount++;
			realTime += frameStep;
			deltaTime = frameStep * timeScale;
			scaledTime += (double)frameStep * timeScale;
		}

		internal static void LevelLoaded() { levelLoadTime = scaledTime; }

		internal static void Reset()
		{
			timeScale = 1f;
			deltaTime = 0f;
			scaledTime = 0;
			realTime = 0;
			frameCount = 0;
			levelLoadTime = 0;
		}
	}
}
