// Stand-in for Unity's UnityEngine.SystemInfo: a fixed, unnamed Android phone (engine stand-in, not the real engine).
namespace UnityEngine
{
	public sealed class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return "0123456789abcdef0123456789abcdef"; } }
		public static string deviceModel { get { return "Stand-in Phone"; } }
		public static string deviceName { get { return "Stand-in Phone"; } }
		public static string operatingSystem { get { return "Android OS 6.0 / API-23"; } }
		public static int systemMemorySize { get { return 2048; } }
		public static bool supportsImageEffects { get { return true; } }
	}
}
