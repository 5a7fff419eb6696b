// Stand-in for Unity's UnityEngine.SystemInfo: a fixed, unnamed Android phone (engine stand-in, not the real engine).
namespace UnityEngine
{
	public sealed class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return "0123456789abcdef0123456789abcdef"; } }
		public static bool supportsImageEffects { get { return true; } }
	}
}
