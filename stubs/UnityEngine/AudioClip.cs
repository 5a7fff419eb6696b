// Stand-in for Unity's UnityEngine.AudioClip (engine stand-in, not the real engine). Holds no sound.

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private AudioClip()
		{
		}
	}
}
