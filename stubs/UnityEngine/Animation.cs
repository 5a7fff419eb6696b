// Stand-in for Unity's UnityEngine.Animation (legacy) (engine stand-in, not the real engine).
// Runs no animation; keeps its clips and which of them was asked to play until it is stopped.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animation : Behaviour, IEnumerable
	{
		private List<AnimationState> _states = new List<AnimationState>();

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;

		public AnimationState this[string name]
		{
			get { return GetState(name); }
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in _states)
					if (state.playing)
						return true;
				return false;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			_states.Add(new AnimationState(clip, newName));
		}

		public void RemoveClip(string clipName)
		{
			_states.RemoveAll(s => s.name == clipName);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState state = GetState(name);
			return state != null ? state.clip : null;
		}

		public int GetClipCount()
		{
			return _states.Count;
		}

		public bool Play()
		{
			return clip != null && Play(clip.name);
		}

		// Plays the named clip and stops the others; false when the clip is not found.
		public bool Play(string animation)
		{
			AnimationState state = GetState(animation);
			if (state == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState s in _states)
				s.playing = s == state;
			state.enabled = true;
			state.time = 0f;
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState state in _states)
			{
				state.playing = false;
				state.enabled = false;
				state.time = 0f;
			}
		}

		public void Stop(string name)
		{
			AnimationState state = GetState(name);
			if (state != null)
			{
				state.playing = false;
				state.enabled = false;
				state.time = 0f;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = GetState(name);
			return state != null && state.playing;
		}

		public IEnumerator GetEnumerator()
		{
			return _states.GetEnumerator();
		}

		private AnimationState GetState(string name)
		{
			if (clip != null && clip.name == name && _states.Find(s => s.name == name) == null)
				_states.Add(new AnimationState(clip, name));
			return _states.Find(s => s.name == name);
		}
	}
}
