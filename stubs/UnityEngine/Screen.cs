// Stand-in for Unity's UnityEngine.Screen: a portrait phone screen of fixed size (engine stand-in, not the real engine).
namespace UnityEngine
{
	public sealed class Screen
	{
		static int _width = 720, _height = 1280;

		public static int width { get { return _width; } }
		public static int height { get { return _height; } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			_width = width;
			_height = height;
		}

		internal static void Reset()
		{
			SetResolution(720, 1280, true);
		}
	}
}
