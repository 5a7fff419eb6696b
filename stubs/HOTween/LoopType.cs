// Stand-in for HOTween's Holoville.HOTween.LoopType (tween engine plug-in).
namespace Holoville.HOTween
{
	public enum LoopType
	{
		Restart,
		Yoyo
	}
}
