using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 音乐管理
/// Plays the background music (one at a time, looped) and the sounds, at the volumes of the settings
/// (PlayerPrefs "[音乐大小]" and "[音效大小]"). The game's built-in clips are the lists of its view
/// (Resources/Tool/MusicManager); Get finds one by name. Made once and kept over scene changes.
/// The clips are placeholders: nothing is heard.
/// </summary>
public class MusicManager : MonoBehaviour
{
    /// <summary>
    /// The built-in music (index 6: the main menu's).
    /// </summary>
    public List<AudioClip> musicAudioClipList = new List<AudioClip>();
    /// <summary>
    /// The built-in sounds.
    /// </summary>
    public List<AudioClip> soundAudioClipList = new List<AudioClip>();

    static MusicManager instance;

    AudioSource bgmSource;
    AudioSource lastCreatedAudioSource;
    AudioSource soundSource;
    /// <summary>
    /// The sounds playing (each its own source) and when they end (real time).
    /// </summary>
    Dictionary<AudioSource, float> soundEndDic = new Dictionary<AudioSource, float>();
    float musicVolume = 1f;
    float soundVolume = 1f;

    public float MusicVolume
    {
        get { return musicVolume; }
    }

    public float SoundVolume
    {
        get { return soundVolume; }
    }

    public static MusicManager GetInstance()
    {
        if (!instance)
        {
            GameObject go = OBJ.Create("Tool/MusicManager");
            if (go == null)
            {
                go = new GameObject("MusicManager");
            }
            go.name = "MusicManager";
            MusicManager mm = go.GetComponent<MusicManager>();
            instance = mm ? mm : go.AddComponent<MusicManager>();
            DontDestroyOnLoad(go);
        }
        return instance;
    }

    private void Awake()
    {
        instance = this;
        musicVolume = PlayerPrefs.GetFloat(UI_SetMenu.MUSIC_SIZE_KEY, 1f);
        soundVolume = PlayerPrefs.GetFloat(UI_SetMenu.SOUND_SIZE_KEY, 1f);
        NameClips(musicAudioClipList);
        NameClips(soundAudioClipList);
        bgmSource = gameObject.AddComponent<AudioSource>();
        bgmSource.playOnAwake = false;
        bgmSource.loop = true;
        bgmSource.volume = musicVolume;
        soundSource = gameObject.AddComponent<AudioSource>();
        soundSource.playOnAwake = false;
        soundSource.volume = soundVolume;
    }

    /// <summary>
    /// A clip made from a resource path is named by the path; it goes by its last part.
    /// </summary>
    static void NameClips(List<AudioClip> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].name != null)
            {
                int s = list[i].name.LastIndexOf('/');
                if (s >= 0)
                {
                    list[i].name = list[i].name.Substring(s + 1);
                }
            }
        }
    }

    private void Update()
    {
        if (soundEndDic.Count == 0)
        {
            return;
        }
        List<AudioSource> ended = null;
        foreach (KeyValuePair<AudioSource, float> p in soundEndDic)
        {
            if (!p.Key || (!p.Key.loop && Time.unscaledTime >= p.Value))
            {
                if (ended == null)
                {
                    ended = new List<AudioSource>();
                }
                ended.Add(p.Key);
            }
        }
        if (ended != null)
        {
            for (int i = 0; i < ended.Count; i++)
            {
                Delete(ended[i]);
            }
        }
    }

    #region 音乐

    /// <summary>
    /// Plays clip as the background music (the one playing stops); the same clip already playing goes on.
    /// </summary>
    public static void AddBGMusic(AudioClip clip, bool loop = true)
    {
        MusicManager mm = GetInstance();
        if (clip == null)
        {
            return;
        }
        if (mm.bgmSource.clip == clip && mm.bgmSource.isPlaying)
        {
            return;
        }
        mm.bgmSource.Stop();
        mm.bgmSource.clip = clip;
        mm.bgmSource.loop = loop;
        mm.bgmSource.volume = mm.musicVolume;
        mm.bgmSource.Play();
    }

    /// <summary>
    /// The source of the background music.
    /// </summary>
    public static AudioSource GetCurrentBGMusic()
    {
        return GetInstance().bgmSource;
    }

    /// <summary>
    /// Pauses a source (StartPlaying goes on from there).
    /// </summary>
    public static void StopPlaying(AudioSource source)
    {
        if (source)
        {
            source.Pause();
        }
    }

    public static void StartPlaying(AudioSource source)
    {
        if (source && source.clip != null)
        {
            source.UnPause();
        }
    }

    public static void SetMusicVolume(float volume)
    {
        MusicManager mm = GetInstance();
        mm.musicVolume = Mathf.Clamp01(volume);
        mm.bgmSource.volume = mm.musicVolume;
    }

    #endregion

    #region 音效

    /// <summary>
    /// Plays a sound on a source of its own (LastCreatedAudioSource; Delete stops it), which goes away when
    /// the sound ends. only: the same sound still playing is stopped first.
    /// </summary>
    public static AudioSource CreateSound(AudioClip clip, bool only = true)
    {
        if (clip == null)
        {
            return null;
        }
        MusicManager mm = GetInstance();
        if (only)
        {
            List<AudioSource> same = new List<AudioSource>();
            foreach (AudioSource s in mm.soundEndDic.Keys)
            {
                if (s && s.clip == clip)
                {
                    same.Add(s);
                }
            }
            for (int i = 0; i < same.Count; i++)
            {
                Delete(same[i]);
            }
        }
        AudioSource source = mm.gameObject.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.clip = clip;
        source.volume = mm.soundVolume;
        source.Play();
        mm.soundEndDic[source] = Time.unscaledTime + clip.length;
        mm.lastCreatedAudioSource = source;
        return source;
    }

    /// <summary>
    /// Plays a sound once on the shared sound source. only: not while a sound of its own plays it.
    /// </summary>
    public static void PlaySound(AudioClip clip, bool only = true)
    {
        if (clip == null)
        {
            return;
        }
        MusicManager mm = GetInstance();
        if (only)
        {
            foreach (AudioSource s in mm.soundEndDic.Keys)
            {
                if (s && s.clip == clip)
                {
                    return;
                }
            }
        }
        mm.soundSource.volume = mm.soundVolume;
        mm.soundSource.PlayOneShot(clip);
    }

    /// <summary>
    /// The source the last CreateSound made.
    /// </summary>
    public static AudioSource LastCreatedAudioSource()
    {
        return GetInstance().lastCreatedAudioSource;
    }

    /// <summary>
    /// Stops a sound made by CreateSound and removes its source.
    /// </summary>
    public static void Delete(AudioSource source)
    {
        MusicManager mm = GetInstance();
        mm.soundEndDic.Remove(source);
        if (mm.lastCreatedAudioSource == source)
        {
            mm.lastCreatedAudioSource = null;
        }
        if (source)
        {
            source.Stop();
            if (source != mm.bgmSource && source != mm.soundSource)
            {
                Destroy(source);
            }
        }
    }

    public static void SetSoundVolume(float volume)
    {
        MusicManager mm = GetInstance();
        mm.soundVolume = Mathf.Clamp01(volume);
        mm.soundSource.volume = mm.soundVolume;
        foreach (AudioSource s in mm.soundEndDic.Keys)
        {
            if (s)
            {
                s.volume = mm.soundVolume;
            }
        }
    }

    #endregion

    /// <summary>
    /// The built-in clip of that name (sounds first, then music), or null.
    /// </summary>
    public static AudioClip Get(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        MusicManager mm = GetInstance();
        for (int i = 0; i < mm.soundAudioClipList.Count; i++)
        {
            if (mm.soundAudioClipList[i] != null && mm.soundAudioClipList[i].name == name)
            {
                return mm.soundAudioClipList[i];
            }
        }
        for (int i = 0; i < mm.musicAudioClipList.Count; i++)
        {
            if (mm.musicAudioClipList[i] != null && mm.musicAudioClipList[i].name == name)
            {
                return mm.musicAudioClipList[i];
            }
        }
        return null;
    }
}
