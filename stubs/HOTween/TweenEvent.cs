// Stand-in for HOTween's Holoville.HOTween.TweenEvent (tween engine plug-in): what a callback with parameters receives.
namespace Holoville.HOTween
{
	public class TweenEvent
	{
		public object[] parms;

		internal TweenEvent(object[] parms)
		{
			this.parms = parms;
		}
	}
}
