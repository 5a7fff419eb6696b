// Stand-in for HOTween's Holoville.HOTween.Sequence (tween engine plug-in): tweeners and intervals played one after another.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class Sequence : TweenComponent
	{
		class Item
		{
			public float start;
			public Tweener tweener;
		}

		readonly List<Item> _items = new List<Item>();
		float _duration;
		int _loop;

		public Sequence() : this(new SequenceParms())
		{
		}

		// A sequence waits for Play.
		public Sequence(SequenceParms parms)
		{
			_updateType = parms._updateType;
			_onComplete = parms._onComplete;
			_paused = true;
			HOTween.Add(this);
		}

		// The tweener leaves the running tweens and plays at the end of the sequence.
		public void Append(Tweener tweener)
		{
			HOTween.Remove(tweener);
			_items.Add(new Item { start = _duration, tweener = tweener });
			_duration += tweener.fullDuration;
		}

		public void AppendInterval(float duration)
		{
			_duration += duration;
		}

		public void Play()
		{
			_paused = false;
		}

		internal override bool Has(object target)
		{
			return ReferenceEquals(this, target);
		}

		internal override bool IsTargetDestroyed()
		{
			return false;
		}

		// Kills the sequence's tweeners of target; the sequence plays on without them.
		internal void KillTweenersOf(object target)
		{
			foreach (Item item in _items) {
				if (item.tweener.Has(target))
					item.tweener._killed = true;
			}
		}

		// Every loop restarts from the first item (loopType Yoyo is not played backwards).
		internal override void Goto(float elapsed)
		{
			if (_complete || _killed)
				return;
			_elapsed = elapsed;
			int totalLoops = _loops < 0 ? int.MaxValue : Math.Max(_loops, 1);
			if (_duration <= 0f) {
				// An empty sequence ends at once.
				GotoItems(0f, true);
				_loop = totalLoops;
			} else {
				int loop = (int)Math.Min(elapsed / (double)_duration, totalLoops);
				while (_loop < loop) {
					GotoItems(_duration, true);
					_loop++;
					if (_loop < totalLoops) {
						foreach (Item item in _items)
							item.tweener.Rewind();
					}
				}
			}
			bool done = _loop >= totalLoops;
			if (!done)
				GotoItems(elapsed - _loop * _duration, false);
			if (done) {
				_complete = true;
				if (_onComplete != null)
					_onComplete();
			}
		}

		// At the end of a loop every tweener goes to its own end.
		void GotoItems(float time, bool loopEnd)
		{
			foreach (Item item in _items) {
				if (time < item.start || item.tweener._killed)
					continue;
				if (item.tweener.IsTargetDestroyed()) {
					item.tweener._killed = true;
					continue;
				}
				item.tweener.Goto(loopEnd ? item.tweener.fullDuration : time - item.start);
			}
		}
	}
}
