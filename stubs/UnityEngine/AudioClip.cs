// Stand-in for Unity's UnityEngine.AudioClip (engine stand-in, not the real engine). Holds no sound.

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private AudioClip()
		{
		}

		public float length { get; private set; }
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
	}
}
