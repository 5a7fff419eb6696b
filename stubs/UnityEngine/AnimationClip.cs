// Stand-in for Unity's UnityEngine.AnimationClip (engine stand-in, not the real engine). Holds no curves.

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		public AnimationClip()
		{
		}

		public float length { get; set; }
		public float frameRate { get; set; }
		public bool legacy { get; set; }
	}
}
