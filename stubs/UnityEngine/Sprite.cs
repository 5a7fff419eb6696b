// Stand-in for Unity's UnityEngine.Sprite (engine stand-in, not the real engine).

namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		private Rect _rect;
		private Vector2 _pivot;
		private float _pixelsPerUnit = 100f;

		private Sprite()
		{
		}

		// pivot is relative to the rect (0..1), as in Unity.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite sprite = new Sprite();
			sprite._rect = rect;
			sprite._pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			sprite._pixelsPerUnit = pixelsPerUnit;
			return sprite;
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		// Local bounds in units: the rect scaled by pixelsPerUnit, placed around the pivot.
		public Bounds bounds
		{
			get
			{
				Vector2 size = new Vector2(_rect.width, _rect.height) / _pixelsPerUnit;
				Vector2 center = (new Vector2(_rect.width, _rect.height) * 0.5f - _pivot) / _pixelsPerUnit;
				return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0.2f));
			}
		}
	}
}
