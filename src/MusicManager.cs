using UnityEngine;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;

/// <summary>
/// 背景音乐管理。
/// 播放控制OnFadeOutDidFinish、UpdateVolume。
/// 开关控制OnMusicStatusChanged、OnEnable、OnDisable。
/// 单例、销毁Instance、Dispose。
/// </summary>
public class MusicManager : MonoBehaviour
{
    #region Inner classes.
    [System.Serializable]
    public struct MusicItem 
    {
        public string name; // Music alias name...
        public AudioClip sound; // Reference to main 'musics'...
    }
    #endregion

    // A reference for the AudioSource...
    private AudioSource source;

    // The default volume...
    private float defaultVolume;

    // Is it muted?
    private bool isMuted;

    // And is it enabled?
    private bool isEnabled = true;

    // The current volume!
    [NonSerialized]
    public float _volume;

    // Currently playing music name...
    private string playingMusicName = null;

    // A list of musics...
    public MusicItem[] musics;
 
	// Instance
	private static MusicManager _instance;
    public static MusicManager Instance
    {
		get
        {
			return _instance;
        }
    }

	void Awake()
    {
		if(_instance == null)
        {
			_instance = this;
			Init();
		}
	}

	void Init()
    {
		// Requires an AudioSource on the same GameObject. Its starting volume becomes the default
		// for Play calls without a volume.
		source = GetComponent<AudioSource>();

        // Save the default volume for being used later..
		defaultVolume = source.volume;

        // Get values from DataManager...
        isEnabled = DataManager.Instance.isMusicEnabled;
	}

	// Play a music...
	public void Play(string name, float volume=-1f, float fadeInDuration=0f)
    {
        // Check the cases...
        if(name == null || playingMusicName == name)
            return;

        // Set currently playing music to name...
        playingMusicName = name;

        // Get the current music..
        AudioClip audioClip = GetMusic(name);
        if(audioClip == null)
            return;

        HOTween.Kill(this);
        // Set the current music...
        source.clip = audioClip;

        // Use the default volume if none is given...
        float to = volume==-1f ? defaultVolume : volume;

        // With music disabled the clip and volume are prepared but not started;
        // OnMusicStatusChanged(true) plays it later.
        if(!isEnabled)
        {
            SetVolume(to);
            return;
        }
        if(fadeInDuration == 0f)
        {
            SetVolume(to);
            source.Play();
        }
        else
        {
            // Fade-in tweens the _volume field by name, and UpdateVolume pushes each step to the
            // source.
            SetVolume(0f);	
            source.Play();
            HOTween.To(this, fadeInDuration, new TweenParms().Prop("_volume", to).OnUpdate(new TweenDelegate.TweenCallback(UpdateVolume)));
        }
    }
    
    // Stop it...
    public void Stop(float fadeOutDuration = 0f)
    {
        // Stopping while disabled only forgets the name, since the source was already stopped when
        // music was turned off.
        if(playingMusicName == null)
            return;

        // If music is not enabled, just forget the current music...
        if(!isEnabled)
        {
            playingMusicName = null;
            return;
        }
        if(fadeOutDuration == 0f)
        {
            source.Stop();
            playingMusicName = null;
        }
        else
        {
            // The tween leaves _volume at 0 after fading out, so UnMute restores 0 until the next
            // Play sets a volume.
            HOTween.To(this, fadeOutDuration, new TweenParms().Prop("_volume", 0).OnUpdate(new TweenDelegate.TweenCallback(UpdateVolume)).OnComplete(new TweenDelegate.TweenCallback(OnFadeOutDidFinish)));
        }
    }
    
     void UpdateVolume()
     {
        SetVolume(_volume);
     }

    // A tiny utility function to control current volume easier!
    void SetVolume(float volume)
     {
        // _volume is always updated, even when muted, so UnMute can restore the latest volume.
        _volume = volume;

        // We don't want to heart volume, change it only if it is not muted. Othervise,
        // just change the current volume variable..
        if(!isMuted)
        {
             source.volume = volume;
        }
     }
    
    // Utility methods to mute or unmute..
    public void Mute()
    {
        if(isMuted)
            return;
        
        isMuted = true;
        // Muting silences the source directly and leaves _volume alone.
        source.volume = 0;
    }
    
    public void UnMute() 
    {
        if(!isMuted)
            return;
        
        isMuted = false;
        source.volume = _volume;
    }
    
    // This function will be called when fading out...
    void OnFadeOutDidFinish()
    {
        source.Stop();
        playingMusicName = null;
    }

    // A tiny utility function to retrieve music from musics...
    AudioClip GetMusic(string name)
    {
        foreach(MusicItem i in musics)
        {
            if(i.name == name)
                return i.sound;
        }
        return null;
    }
    
    public void SetPitch(float value, float fadeDuration = 0f)
    {
        if(fadeDuration == 0f)
        {
            source.pitch = value; 
        }
        else
        {
            // The pitch tween targets the AudioSource's pitch property by name.
            HOTween.To(source, fadeDuration, new TweenParms().Prop("pitch", value));
        }
    }

    // On music status changed...
    void OnMusicStatusChanged( bool enabled )
    {
        // The state change does not run when music is toggled to the value it already has, since
        // Play and Stop are not affected.
        if(enabled)
        {
            if(playingMusicName!=null)
                source.Play();
        }
        else
        {
            if(playingMusicName!=null)
                source.Stop();
        }
        isEnabled = enabled;
    }
    
    void OnEnable()
    {
        // Subscribes only while enabled; OnDisable and OnDestroy both unsubscribe, and removing a
        // handler twice does no harm.
        EventManager.OnMusicStatusChanged += OnMusicStatusChanged;
    }
    
    void OnDisable()
    {
       UnregisterEvents();
    }
    
    void OnDestroy()
    {
        UnregisterEvents();
        Dispose();
    }
    
    void UnregisterEvents()
    {
        EventManager.OnMusicStatusChanged -= OnMusicStatusChanged;
    }
    
    void Dispose()
    {
        // Clears the singleton only if this object is the registered instance.
        if(_instance == this)
            _instance = null;
    }
}
