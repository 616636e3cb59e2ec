// Stand-in for the engine: the screen, sized by the host.
namespace UnityEngine
{
	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;
	}

	public static class Screen
	{
		/// <summary>Screen width in pixels; the host may set it.</summary>
		public static int width { get; set; } = 800;
		/// <summary>Screen height in pixels; the host may set it.</summary>
		public static int height { get; set; } = 600;
		public static bool fullScreen { get; set; }
		public static bool showCursor { get; set; } = true;

		/// <summary>The desktop resolution; the host may set it.</summary>
		public static Resolution currentResolution = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}
}
