// Stand-in for HOTween's Holoville.HOTween.TweenParms (tween engine plug-in): the settings of one tween, chained.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public class TweenParms
	{
		internal readonly List<KeyValuePair<string, object>> _props = new List<KeyValuePair<string, object>>();
		internal EaseType _easeType = EaseType.EaseOutQuad;
		internal float _delay;
		internal int _loops = 1;
		internal LoopType _loopType = LoopType.Restart;
		internal bool _autoKill = true;
		internal int _intId = -1;
		internal Action _onStart, _onUpdate, _onComplete;

		// Tweens the field or property propName of the target to endValue.
		public TweenParms Prop(string propName, object endValue)
		{
			_props.Add(new KeyValuePair<string, object>(propName, endValue));
			return this;
		}

		public TweenParms Ease(EaseType easeType)
		{
			_easeType = easeType;
			return this;
		}

		public TweenParms Delay(float delay)
		{
			_delay = delay;
			return this;
		}

		// loops -1 repeats forever.
		public TweenParms Loops(int loops)
		{
			_loops = loops;
			return this;
		}

		public TweenParms Loops(int loops, LoopType loopType)
		{
			_loops = loops;
			_loopType = loopType;
			return this;
		}

		// A tween that is not auto-killed stays on its end value when done, until killed.
		public TweenParms AutoKill(bool active)
		{
			_autoKill = active;
			return this;
		}

		public TweenParms IntId(int intId)
		{
			_intId = intId;
			return this;
		}

		public TweenParms OnStart(TweenDelegate.TweenCallback function)
		{
			_onStart = () => function();
			return this;
		}

		public TweenParms OnUpdate(TweenDelegate.TweenCallback function)
		{
			_onUpdate = () => function();
			return this;
		}

		public TweenParms OnUpdate(TweenDelegate.TweenCallbackWParms function, params object[] funcParms)
		{
			_onUpdate = () => function(new TweenEvent(funcParms));
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback function)
		{
			_onComplete = () => function();
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms function, params object[] funcParms)
		{
			_onComplete = () => function(new TweenEvent(funcParms));
			return this;
		}

		// Sends methodName to the game object's components when done.
		public TweenParms OnComplete(GameObject sendMessageTarget, string methodName)
		{
			_onComplete = () => sendMessageTarget.SendMessage(methodName);
			return this;
		}
	}
}
