/*
 * Plays named one-shot sound effects through the AudioSource on the same object, looking clips up
 * in the sounds array. The most recent Awake sets the static Instance. The enabled flag starts
 * from DataManager's sound setting and then follows EventManager.OnSoundStatusChanged while the
 * component is enabled.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    #region Instance

    static SoundManager _instance;
    public static SoundManager Instance { get { return _instance; } }

    #endregion

    protected AudioSource source;
    protected bool isEnabled = true;
    public SoundItem[] sounds;

    #region Monobehaviour Functions

    void Awake()
    {
        _instance = this;
        source = GetComponent<AudioSource>();
        isEnabled = DataManager.Instance.isSoundEnabled;
    }

    #endregion

    #region Sound Functions

    public void Play(string name, float volume = 1)
    {
        if (!isEnabled)
            return;

        // An unknown name gives a null clip, which the overload below ignores.
        Play(GetSound(name), volume);
    }

    public void Play(AudioClip audio, float volume = 1)
    {
        if (!isEnabled || audio == null)
            return;
        source.PlayOneShot(audio, volume);
    }

    #endregion

    #region Game Utility Function

    [System.Serializable]
    public struct SoundItem {
        public string name;
        public AudioClip sound;
    }

	public AudioClip GetSound(string name){
        foreach (SoundItem sound in sounds)
			if (sound.name == name)
				return sound.sound;
		return null;
	}

    #endregion

    #region Event Functions

    void OnSoundStatusChanged(bool enabled)
    {
        isEnabled = enabled;
    }

    #endregion

    #region Event Register/Unregister Function

    void OnEnable()
    {
        RegisterEvents();
    }

    void OnDisable()
    {
        UnregisterEvents();
    }

    /// <summary>
    /// Unregistering again after OnDisable is harmless, since removing a handler that is not
    /// attached leaves the event unchanged.
    /// </summary>
    void OnDestroy()
    {
        UnregisterEvents();
    }

    protected virtual void RegisterEvents()
    {
        EventManager.OnSoundStatusChanged += OnSoundStatusChanged;
    }

    protected virtual void UnregisterEvents()
    {
        EventManager.OnSoundStatusChanged -= OnSoundStatusChanged;
    }

    #endregion
}
