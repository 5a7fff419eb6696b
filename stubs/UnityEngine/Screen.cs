// Stand-in for Unity's UnityEngine.Screen: a portrait phone screen of fixed size (engine stand-in, not the real engine).
namespace UnityEngine
{
	public sealed class Screen
	{
		static int _width = 720, _height = 1280;

		public static int width { get { return _width; } }
		public static int height { get { return _height; } }
		public static float dpi { get { return 320f; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			_width = width;
			_height = height;
		}

		internal static void Reset()
		{
			SetResolution(720, 1280, true);
			orientation = ScreenOrientation.Portrait;
			sleepTimeout = SleepTimeout.SystemSetting;
		}
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
		Landscape = 3
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
