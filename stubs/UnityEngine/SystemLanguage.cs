// Stand-in for Unity's UnityEngine.SystemLanguage (engine stand-in, not the real engine).

namespace UnityEngine
{
	public enum SystemLanguage
	{
		ChineseSimplified = 40,
	}
}
