// Stand-in for HOTween's Holoville.HOTween.UpdateType (tween engine plug-in).
namespace Holoville.HOTween
{
	public enum UpdateType
	{
		// Advanced by Time.deltaTime.
		Update,
		// Advanced by Time.unscaledDeltaTime.
		TimeScaleIndependentUpdate
	}
}
