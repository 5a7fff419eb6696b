// Stand-in for Unity's UnityEngine.BoxCollider2D (engine stand-in, not the real engine). Keeps the values set on it.

namespace UnityEngine
{
	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
	}
}
