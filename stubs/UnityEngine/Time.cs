// Stand-in for Unity's UnityEngine.Time: a simulated clock advanced by Engine.Step (engine stand-in, not the real engine).
namespace UnityEngine
{
	public class Time
	{
		internal static float _time, _deltaTime, _unscaledTime, _unscaledDeltaTime, _realtime, _fixedTime;
		internal static int _frameCount;
		static float _timeScale = 1f;

		public static float time { get { return _time; } }
		public static float deltaTime { get { return _deltaTime; } }
		public static float unscaledTime { get { return _unscaledTime; } }
		public static float unscaledDeltaTime { get { return _unscaledDeltaTime; } }
		/// <summary>
		/// Follows the simulated clock, not the wall clock as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return _realtime; } }
		public static int frameCount { get { return _frameCount; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float timeScale
		{
			get { return _timeScale; }
			set { _timeScale = value < 0f ? 0f : value; }
		}

		internal static void Reset()
		{
			_time = _deltaTime = _unscaledTime = _unscaledDeltaTime = _realtime = _fixedTime = 0f;
			_frameCount = 0;
			_timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
