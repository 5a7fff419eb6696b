// Stand-in for HOTween's Holoville.HOTween.Core.TweenDelegate (tween engine plug-in): the callback types.
namespace Holoville.HOTween.Core
{
	public class TweenDelegate
	{
		public delegate void TweenCallback();
		public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
	}
}
