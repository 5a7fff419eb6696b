// Stand-in for HOTween's Holoville.HOTween.SequenceParms (tween engine plug-in): the settings of a sequence, chained.
using System;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class SequenceParms
	{
		internal UpdateType _updateType = HOTween.defUpdateType;
		internal Action _onComplete;

		public SequenceParms UpdateType(UpdateType updateType)
		{
			_updateType = updateType;
			return this;
		}

		public SequenceParms OnComplete(TweenDelegate.TweenCallback function)
		{
			_onComplete = () => function();
			return this;
		}

		public SequenceParms OnComplete(TweenDelegate.TweenCallbackWParms function, params object[] funcParms)
		{
			_onComplete = () => function(new TweenEvent(funcParms));
			return this;
		}
	}
}
