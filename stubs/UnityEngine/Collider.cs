// Stand-in for Unity's UnityEngine.Collider (engine stand-in, not the real engine). No physics runs.

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}
}
