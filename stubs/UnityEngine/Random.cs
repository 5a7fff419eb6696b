// Stand-in for Unity's UnityEngine.Random (engine stand-in, not the real engine).

namespace UnityEngine
{
	public sealed class Random
	{
		private static int _seed = System.Environment.TickCount;
		private static System.Random _random = new System.Random(_seed);

		// [0, 1], both ends included.
		public static float value
		{
			get { return (float)(_random.Next(0, 16777217) / 16777216.0); }
		}

		// min and max included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min included, max excluded; returns min when max <= min.
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			return _random.Next(min, max);
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = (float)(_random.NextDouble() * 2.0 - 1.0);
				float angle = (float)(_random.NextDouble() * 2.0 * System.Math.PI);
				float r = Mathf.Sqrt(1f - z * z);
				return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
			}
		}
	}
}
