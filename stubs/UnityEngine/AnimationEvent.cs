// Stand-in for Unity's UnityEngine.AnimationEvent (engine stand-in, not the real engine).

namespace UnityEngine
{
	public sealed class AnimationEvent
	{
		public string functionName { get; set; }
		public int intParameter { get; set; }
		public string stringParameter { get; set; }
		public float time { get; set; }
	}
}
