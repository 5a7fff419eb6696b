// Stand-in for Unity's UnityEngine.Animation (legacy) (engine stand-in, not the real engine).
// Runs no animation; a play asked for by its clip's name is found, any other is not.

namespace UnityEngine
{
	public sealed class Animation : Behaviour
	{
		public AnimationClip clip { get; set; }

		// False when the clip is not found.
		public bool Play(string animation)
		{
			if (clip == null || clip.name != animation)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			return true;
		}

		public void Stop()
		{
		}
	}
}
