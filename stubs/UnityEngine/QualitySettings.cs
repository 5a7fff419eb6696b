// Stand-in for Unity's UnityEngine.QualitySettings (engine stand-in, not the real engine).

namespace UnityEngine
{
	public sealed class QualitySettings : Object
	{
		public static ColorSpace activeColorSpace
		{
			get { return ColorSpace.Gamma; }
		}
	}
}
