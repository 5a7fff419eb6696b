// Stand-in for what HOTween's Tweener and Sequence share (tween engine plug-in); no caller names it.
using System;

namespace Holoville.HOTween.Core
{
	public abstract class TweenComponent
	{
		internal float _elapsed;
		internal bool _started, _complete, _killed, _paused;
		internal bool _autoKill = true;
		internal int _intId = -1;
		internal int _loops = 1;
		internal LoopType _loopType = LoopType.Restart;
		internal UpdateType _updateType = HOTween.defUpdateType;
		internal Action _onStart, _onUpdate, _onComplete;

		// loops -1 repeats forever.
		public int loops
		{
			get { return _loops; }
			set { _loops = value; }
		}

		public LoopType loopType
		{
			get { return _loopType; }
			set { _loopType = value; }
		}

		// Moves to the given time since the start (delay included), calling the callbacks passed on the way.
		internal abstract void Goto(float elapsed);

		// Back to the start of the first loop, for a sequence that restarts.
		internal virtual void Rewind()
		{
			_elapsed = 0f;
			_complete = false;
		}

		// True for a tween of target, or for target itself.
		internal abstract bool Has(object target);

		// True when the tween's target is a destroyed engine object.
		internal abstract bool IsTargetDestroyed();
	}
}
