using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 音频数据: a sound of a game (its Audio/ folder); id is the file name without its extension, path the file
/// name inside the folder.
/// </summary>
public class AudioData : ObjectData
{
    public string path;

    private AudioClip clip;

    public AudioData()
    {
        name = "自定义音频";
    }

    public void SetAudioClip(AudioClip clip)
    {
        this.clip = clip;
        if (clip != null && id != null)
        {
            clip.name = id;
        }
    }

    public AudioClip GetAudioClip()
    {
        return clip;
    }
}
