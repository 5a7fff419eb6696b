// Stand-in for Unity's UnityEngine.Screen: a portrait phone screen of fixed size (engine stand-in, not the real engine).
namespace UnityEngine
{
	public sealed class Screen
	{
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
	}
}
