// Stand-in for Unity's UnityEngine.Collider2D (engine stand-in, not the real engine). No physics runs.

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
	}
}
