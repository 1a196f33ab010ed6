// Replacement for the outside library SoundManager (SoundManager, Audio): small working stand-in. It keeps volumes and what plays on real AudioSources; nothing is heard.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays sounds and music through AudioSources it adds: a sound's source sits on the object it
/// comes from (the manager's own object when none is given), music on the manager's object, which
/// lives across scenes. Playing new music stops the old with a fade. Finished audio is dropped
/// with its source; a scene load drops all audio that is not persistent.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static float globalMusicVolume = 1f;
    public static float globalSoundsVolume = 1f;

    private static SoundManager instance;
    private static readonly Dictionary<int, Audio> musicAudio = new Dictionary<int, Audio>();
    private static readonly Dictionary<int, Audio> soundsAudio = new Dictionary<int, Audio>();

    /// <summary>The manager's object, made on first use and kept across scenes: it updates all audio.</summary>
    internal static Transform Host
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("SoundManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<SoundManager>();
            }
            return instance.transform;
        }
    }

    /// <summary>Plays a sound and returns its id (for GetSoundAudio).</summary>
    public static int PlaySound(AudioClip clip, float volume, bool loop, Transform sourceTransform)
    {
        Transform host = Host;
        Audio audio = new Audio(false, clip, loop, false, volume, 0f, 0f, sourceTransform != null ? sourceTransform : host);
        soundsAudio.Add(audio.id, audio);
        audio.Play();
        return audio.id;
    }

    /// <summary>Stops the music playing (fading out) and plays this clip (fading in); returns its id.</summary>
    public static int PlayMusic(AudioClip clip, float volume, bool loop, bool persist, float fadeInSeconds, float fadeOutSeconds)
    {
        foreach (Audio playing in musicAudio.Values)
        {
            playing.Stop();
        }
        Audio audio = new Audio(true, clip, loop, persist, volume, fadeInSeconds, fadeOutSeconds, Host);
        musicAudio.Add(audio.id, audio);
        audio.Play();
        return audio.id;
    }

    /// <summary>The sound with this id while it is still held; null once it has finished.</summary>
    public static Audio GetSoundAudio(int id)
    {
        Audio audio;
        return soundsAudio.TryGetValue(id, out audio) ? audio : null;
    }

    private void Awake()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        if (instance == this)
        {
            instance = null;
        }
    }

    private void Update()
    {
        UpdateAll(musicAudio);
        UpdateAll(soundsAudio);
    }

    private static void UpdateAll(Dictionary<int, Audio> all)
    {
        foreach (Audio audio in all.Values.ToList())
        {
            audio.Update();
            // Dropped when finished, or when the object its source sat on is gone.
            if (audio.audioSource == null || (!audio.playing && !audio.paused))
            {
                Drop(all, audio);
            }
        }
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        foreach (Audio audio in musicAudio.Values.Where(a => !a.persist).ToList())
        {
            Drop(musicAudio, audio);
        }
        foreach (Audio audio in soundsAudio.Values.Where(a => !a.persist).ToList())
        {
            Drop(soundsAudio, audio);
        }
    }

    private static void Drop(Dictionary<int, Audio> all, Audio audio)
    {
        if (audio.audioSource != null)
        {
            Destroy(audio.audioSource);
        }
        all.Remove(audio.id);
    }
}

/// <summary>One sound or music track of the SoundManager, on its own AudioSource.</summary>
public class Audio
{
    private static int nextId;

    internal readonly int id;
    internal readonly bool isMusic;
    internal readonly bool persist;
    internal bool playing;
    private readonly float fadeInSeconds;
    private readonly float fadeOutSeconds;
    private readonly float targetVolume;
    private float volume;
    private float fadeFrom;
    private float fadeTo;
    private float fadeSeconds;
    private float fadeElapsed;
    private bool stopping;

    public AudioSource audioSource { get; private set; }
    public bool paused { get; private set; }

    internal Audio(bool isMusic, AudioClip clip, bool loop, bool persist, float volume, float fadeInSeconds, float fadeOutSeconds, Transform sourceTransform)
    {
        id = nextId++;
        this.isMusic = isMusic;
        this.persist = persist;
        targetVolume = volume;
        this.fadeInSeconds = fadeInSeconds;
        this.fadeOutSeconds = fadeOutSeconds;
        audioSource = sourceTransform.gameObject.AddComponent<AudioSource>();
        audioSource.clip = clip;
        audioSource.loop = loop;
    }

    internal void Play()
    {
        volume = 0f;
        FadeTo(targetVolume, fadeInSeconds);
        ApplyVolume();
        audioSource.Play();
        playing = audioSource.isPlaying;
        paused = false;
    }

    /// <summary>Fades out over the fade-out time, then stops.</summary>
    internal void Stop()
    {
        stopping = true;
        FadeTo(0f, fadeOutSeconds);
    }

    public void Pause()
    {
        if (audioSource == null)
        {
            return;
        }
        audioSource.Pause();
        paused = true;
    }

    public void Resume()
    {
        if (audioSource == null)
        {
            return;
        }
        audioSource.UnPause();
        paused = false;
        playing = audioSource.isPlaying;
    }

    internal void Update()
    {
        if (audioSource == null)
        {
            return;
        }
        if (volume != fadeTo)
        {
            fadeElapsed += Time.unscaledDeltaTime;
            volume = fadeElapsed >= fadeSeconds ? fadeTo : Mathf.Lerp(fadeFrom, fadeTo, fadeElapsed / fadeSeconds);
        }
        ApplyVolume();
        if (stopping && volume == 0f)
        {
            audioSource.Stop();
            stopping = false;
            paused = false;
        }
        if (!paused)
        {
            playing = audioSource.isPlaying;
        }
    }

    private void FadeTo(float target, float seconds)
    {
        fadeFrom = volume;
        fadeTo = target;
        fadeSeconds = seconds;
        fadeElapsed = 0f;
        if (seconds <= 0f)
        {
            volume = target;
        }
    }

    private void ApplyVolume()
    {
        audioSource.volume = volume * (isMusic ? SoundManager.globalMusicVolume : SoundManager.globalSoundsVolume);
    }
}
