// Stand-in for Unity's UnityEngine.Behaviour (engine stand-in, not the real engine).
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool _enabled = true;
		// True between the OnEnable and OnDisable calls.
		internal bool _on;

		public bool enabled
		{
			get { return _enabled; }
			set {
				if (_enabled == value)
					return;
				_enabled = value;
				if (!_dead && _gameObject != null)
					Player.Refresh(this);
			}
		}
	}
}
