// Stand-in for Unity's UnityEngine.AnimationClip (engine stand-in, not the real engine). Holds no curves,
// only its length and its events.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		private List<AnimationEvent> _events = new List<AnimationEvent>();

		public AnimationClip()
		{
		}

		public float length { get; set; }

		public AnimationEvent[] events
		{
			get { return _events.ToArray(); }
			set { _events = new List<AnimationEvent>(value); }
		}

		public void AddEvent(AnimationEvent evt)
		{
			_events.Add(evt);
		}
	}
}
