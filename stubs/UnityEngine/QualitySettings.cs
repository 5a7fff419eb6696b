// Stand-in for Unity's UnityEngine.QualitySettings (engine stand-in, not the real engine).

namespace UnityEngine
{
	public sealed class QualitySettings : Object
	{
		private static int _level = 0;
		private static readonly string[] _names = new string[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

		public static ColorSpace activeColorSpace
		{
			get { return ColorSpace.Gamma; }
		}

		public static string[] names
		{
			get { return (string[])_names.Clone(); }
		}

		public static int GetQualityLevel()
		{
			return _level;
		}

		public static void SetQualityLevel(int index)
		{
			SetQualityLevel(index, true);
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			_level = Mathf.Clamp(index, 0, _names.Length - 1);
		}
	}
}
