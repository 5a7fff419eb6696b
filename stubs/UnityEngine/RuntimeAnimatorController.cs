// Stand-in for Unity's UnityEngine.RuntimeAnimatorController (engine stand-in, not the real engine).
// An Animator controller asset reduced to its clips, one state a clip named after it; the first is the
// default state. The host builds it as the asset would hold it.

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		private readonly AnimationClip[] _clips;

		public RuntimeAnimatorController(params AnimationClip[] clips)
		{
			_clips = clips;
		}

		public AnimationClip[] animationClips
		{
			get { return (AnimationClip[])_clips.Clone(); }
		}
	}
}
