using System;

namespace Ixtefen.Tweens
{
	/// <summary>
	/// Easing curves: t runs from 0 to 1 and so does the result.
	/// </summary>
	public static class Tweens
	{
		public static float CircEaseOut(float t)
		{
			t -= 1f;
			return (float)Math.Sqrt(1f - t * t);
		}
	}
}
