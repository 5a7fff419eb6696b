using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;

/// <summary>
/// Delayed calls on the tween clock, so that they follow the tweens' update type (time scale
/// independent or not). A call whose object was destroyed meanwhile is dropped.
/// </summary>
public static class HOTweenTools {

	public static void Invoke (TweenDelegate.TweenCallback callback, float delay, UpdateType updateType) {
		Sequence sequence = new Sequence(new SequenceParms().UpdateType(updateType).OnComplete(() => {
			if (IsAlive(callback.Target)) callback();
		}));
		sequence.AppendInterval(delay);
		sequence.Play();
	}

	public static void Invoke1 (Action<object> callback, object arg, float delay, UpdateType updateType) {
		Sequence sequence = new Sequence(new SequenceParms().UpdateType(updateType).OnComplete(() => {
			if (IsAlive(callback.Target)) callback(arg);
		}));
		sequence.AppendInterval(delay);
		sequence.Play();
	}

	private static bool IsAlive (object target) {
		UnityEngine.Object obj = target as UnityEngine.Object;
		return ReferenceEquals(obj, null) || obj != null;
	}
}
