// Stand-in for Unity's UnityEngine.Animator (engine stand-in, not the real engine).
// Moves nothing; plays its controller's clips on the simulated clock (the default state, the first clip,
// when it turns on; a state by name on Play), sends the clips' events as they are reached, keeps the
// parameters set.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
		private RuntimeAnimatorController _controller;
		private AnimationClip _clip;
		private float _time;
		// Events at _time itself are still to be sent (a state just entered).
		private bool _entered;
		// On at the last frame, or a state played since it turned on.
		private bool _running;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return _controller; }
			set { _controller = value; _clip = null; _running = false; }
		}

		public float speed { get; set; } = 1f;

		public void Play(string stateName)
		{
			AnimationClip clip = _controller != null ? System.Array.Find(_controller.animationClips, c => c.name == stateName) : null;
			if (clip != null && _on)
				Enter(clip, 0f);
		}

		private void Enter(AnimationClip clip, float time)
		{
			_clip = clip;
			_time = time;
			_entered = true;
			_running = true;
		}

		// The frame's animation update (after Update, before LateUpdate): the clip advances by the frame's
		// time and the events it passes are sent to the scripts of the Animator's object.
		internal void Advance(float deltaTime)
		{
			if (!_on) {
				_running = false;
				return;
			}
			if (!_running) {
				AnimationClip[] clips = _controller != null ? _controller.animationClips : new AnimationClip[0];
				if (clips.Length == 0)
					return;
				Enter(clips[0], 0f);
			}
			if (_clip == null)
				return;
			float from = _time;
			bool entered = _entered;
			_time += deltaTime * speed;
			_entered = false;
			AnimationClip clip = _clip;
			foreach (AnimationEvent e in clip.events) {
				if (e.time < from || e.time == from && !entered || e.time > _time)
					continue;
				SendEvent(e);
				if (_clip != clip || !_on)
					break;
			}
		}

		private void SendEvent(AnimationEvent e)
		{
			bool received = false;
			foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>()) {
				MethodInfo m = Player.FindMethod(mb.GetType(), e.functionName, 1) ?? Player.FindMethod(mb.GetType(), e.functionName, 0);
				if (m == null)
					continue;
				received = true;
				ParameterInfo[] p = m.GetParameters();
				object arg = p.Length == 0 ? null : p[0].ParameterType == typeof(int) ? e.intParameter
					: p[0].ParameterType == typeof(AnimationEvent) ? e : (object)e.stringParameter;
				Player.Call(mb, m, p.Length == 0 ? null : new[] { arg });
			}
			if (!received)
				Debug.LogError("'" + name + "' AnimationEvent '" + e.functionName + "' has no receiver! Are you missing a component?");
		}

		public void SetTrigger(string name)
		{
			_parameters[name] = true;
		}
	}
}
