// Stand-in for Unity's UnityEngine.AudioListener (engine stand-in, not the real engine).

namespace UnityEngine
{
	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
