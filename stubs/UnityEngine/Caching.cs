// Stand-in for Unity's UnityEngine.Caching (engine stand-in, not the real engine).
namespace UnityEngine
{
	public sealed class Caching
	{
		public static bool ready { get { return true; } }
	}
}
