// Stand-in for HOTween's Holoville.HOTween.EaseType (tween engine plug-in): the eases the game names.
namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseInSine,
		EaseOutSine,
		EaseInOutSine,
		EaseInExpo,
		EaseOutExpo,
		// The ease of a tween that names none.
		EaseOutQuad
	}
}
