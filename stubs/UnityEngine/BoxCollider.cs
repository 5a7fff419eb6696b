// Stand-in for Unity's UnityEngine.BoxCollider (engine stand-in, not the real engine). Keeps the values set on it.

namespace UnityEngine
{
	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}
}
