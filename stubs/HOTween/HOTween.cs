// Stand-in for HOTween's Holoville.HOTween.HOTween (tween engine plug-in): starts, finds and advances the tweens.
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public class HOTween
	{
		public static UpdateType defUpdateType = UpdateType.Update;

		static readonly List<TweenComponent> _tweens = new List<TweenComponent>();
		static HOTweenUpdater _updater;

		public static void Init(bool permanentInstance, bool renameInstanceToCountTweens, bool allowOverwriteManager)
		{
		}

		// Without the overwrite manager a new tween of a property leaves the older ones running.
		public static void EnableOverwriteManager(bool active)
		{
		}

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			Tweener tweener = new Tweener(target, duration, parms, false);
			Add(tweener);
			return tweener;
		}

		public static Tweener From(object target, float duration, TweenParms parms)
		{
			Tweener tweener = new Tweener(target, duration, parms, true);
			Add(tweener);
			return tweener;
		}

		// Kills the given tween or sequence, or every tween of the given target; they stay where they are.
		public static int Kill(object target)
		{
			int count = 0;
			foreach (TweenComponent tween in _tweens) {
				if (tween.Has(target)) {
					tween._killed = true;
					count++;
				}
				Sequence sequence = tween as Sequence;
				if (sequence != null)
					sequence.KillTweenersOf(target);
			}
			_tweens.RemoveAll(tween => tween._killed);
			return count;
		}

		public static int Kill(int intId)
		{
			int count = 0;
			foreach (TweenComponent tween in _tweens) {
				if (tween._intId == intId) {
					tween._killed = true;
					count++;
				}
			}
			_tweens.RemoveAll(tween => tween._killed);
			return count;
		}

		public static int Pause(int intId)
		{
			return SetPaused(tween => tween._intId == intId, true);
		}

		public static int Play(int intId)
		{
			return SetPaused(tween => tween._intId == intId, false);
		}

		// Plays the given tween or sequence, or every tween of the given target.
		public static int Play(object target)
		{
			return SetPaused(tween => tween.Has(target), false);
		}

		static int SetPaused(System.Predicate<TweenComponent> match, bool paused)
		{
			int count = 0;
			foreach (TweenComponent tween in _tweens) {
				if (match(tween)) {
					tween._paused = paused;
					count++;
				}
			}
			return count;
		}

		// The updater object is made with the first tween, and again if it was destroyed.
		internal static void Add(TweenComponent tween)
		{
			_tweens.Add(tween);
			if (_updater == null) {
				GameObject go = new GameObject("HOTween");
				Object.DontDestroyOnLoad(go);
				_updater = go.AddComponent<HOTweenUpdater>();
			}
		}

		internal static void Remove(TweenComponent tween)
		{
			_tweens.Remove(tween);
		}

		// The tweens end with the object that drives them.
		internal static void Clear()
		{
			_tweens.Clear();
		}

		// Called once a frame: advances every running tween by its clock's step.
		internal static void Update()
		{
			foreach (TweenComponent tween in _tweens.ToArray()) {
				if (tween._killed || tween._paused || tween._complete)
					continue;
				if (tween.IsTargetDestroyed()) {
					tween._killed = true;
					continue;
				}
				float step = tween._updateType == UpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
				tween.Goto(tween._elapsed + step);
			}
			_tweens.RemoveAll(tween => tween._killed || (tween._complete && tween._autoKill));
		}
	}

	// The hidden object whose Update drives the tweens.
	class HOTweenUpdater : MonoBehaviour
	{
		void Update()
		{
			HOTween.Update();
		}

		void OnDestroy()
		{
			HOTween.Clear();
		}
	}
}
