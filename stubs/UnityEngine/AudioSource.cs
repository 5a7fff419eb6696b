// Stand-in for Unity's UnityEngine.AudioSource (engine stand-in, not the real engine).
// Plays no sound; keeps the values set on it and whether it is playing.

namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		private bool _playing;
		private bool _paused;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get; set; }

		public bool isPlaying
		{
			get { return _playing && !_paused; }
		}

		public void Play()
		{
			_playing = clip != null;
			_paused = false;
			time = 0f;
		}

		public void Stop()
		{
			_playing = false;
			_paused = false;
			time = 0f;
		}

		public void Pause()
		{
			_paused = true;
		}

		public void UnPause()
		{
			_paused = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}
	}
}
