// Stand-in for Unity's UnityEngine.Input, driven by the host's and tests' calls on Engine (engine stand-in, not the real engine).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Input
	{
		// Presses asked for by the host for the next frame; held during that frame, released the frame after.
		internal static readonly HashSet<KeyCode> _queuedKeys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>(), _held = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();
		internal static readonly HashSet<int> _queuedButtons = new HashSet<int>();
		static readonly HashSet<int> _buttonDown = new HashSet<int>(), _buttonHeld = new HashSet<int>(), _buttonUp = new HashSet<int>();
		internal static Vector3 _mousePosition;

		public static bool multiTouchEnabled { get; set; } = true;

		public static Vector3 mousePosition { get { return _mousePosition; } }
		/// <summary>
		/// Always zero in this stub, unlike Unity, which reads the device's accelerometer.
		/// </summary>
		public static Vector3 acceleration { get { return Vector3.zero; } }
		/// <summary>
		/// One while mouse button 0 is held, else zero, in this stub, unlike Unity, which counts
		/// touches on the screen and does not count a mouse press as a touch.
		/// </summary>
		public static int touchCount { get { return _buttonHeld.Contains(0) ? 1 : 0; } }

		public static bool GetKey(KeyCode key) { return _held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
		public static bool GetMouseButton(int button) { return _buttonHeld.Contains(button); }
		public static bool GetMouseButtonDown(int button) { return _buttonDown.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return _buttonUp.Contains(button); }

		internal static void NextFrame()
		{
			Advance(_queuedKeys, _down, _held, _up);
			Advance(_queuedButtons, _buttonDown, _buttonHeld, _buttonUp);
		}

		static void Advance<T>(HashSet<T> queued, HashSet<T> down, HashSet<T> held, HashSet<T> up)
		{
			up.Clear();
			up.UnionWith(held);
			up.ExceptWith(queued);
			down.Clear();
			down.UnionWith(queued);
			down.ExceptWith(held);
			held.Clear();
			held.UnionWith(queued);
			queued.Clear();
		}

		internal static void Reset()
		{
			foreach (var set in new[] { _queuedKeys, _down, _held, _up })
				set.Clear();
			foreach (var set in new[] { _queuedButtons, _buttonDown, _buttonHeld, _buttonUp })
				set.Clear();
			_mousePosition = Vector3.zero;
			multiTouchEnabled = true;
		}
	}
}
