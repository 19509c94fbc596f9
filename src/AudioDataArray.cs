using System.IO;
using UnityEngine;

/// <summary>
/// 音频数据: the game's own sounds, the sound files of its Audio/ folder. LoadData loads every file there, keeping
/// the saved entry of that id or adding one, and reports the end through E_OnLoadDataEnd.
/// </summary>
public class AudioDataArray : DataArray
{
    private GameData gd;

    public AudioDataArray()
    {
        SetType<AudioData>();
        da = new AudioData[0];
    }

    /// <summary>
    /// The game whose folder LoadData reads (set by GameEditor; else the current game).
    /// </summary>
    internal void SetGameData(GameData gd)
    {
        this.gd = gd;
    }

    public override void LoadData()
    {
        ClearInternalData();
        LoadInternalData();
        GameData g = gd != null ? gd : GameData.GetInstance();
        FileLoader fl = FileLoader.Create();
        if (g != null && g.gid != null)
        {
            FileInfo[] files = FileLoader.GetFiles(g.gid.GetAudioFilePath(false), FileLoader.AudioExtensions);
            for (int i = 0; i < files.Length; i++)
            {
                string id = Path.GetFileNameWithoutExtension(files[i].Name);
                bool b = closeNullError;
                closeNullError = true;
                AudioData ad = GetData<AudioData>(id);
                closeNullError = b;
                if (ad == null)
                {
                    ad = new AudioData();
                    ad.id = id;
                    ad.name = id;
                    da = Tool.ArrayAddObject(GetDataArray<AudioData>(), ad);
                }
                ad.path = files[i].Name;
                fl.LoadAudioClip(files[i].FullName, ad.SetAudioClip);
            }
        }
        fl.De_OnAllLoadEnd = OnLoadDataEnd;
        fl.LoadEndDetection();
    }

    /// <summary>
    /// The game's own sound of that id, else the game's built-in sound of that name (MusicManager.Get).
    /// </summary>
    public AudioClip GetAudioClip(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }
        bool b = closeNullError;
        closeNullError = true;
        AudioData ad = GetData<AudioData>(id);
        closeNullError = b;
        if (ad != null && ad.GetAudioClip() != null)
        {
            return ad.GetAudioClip();
        }
        return MusicManager.Get(id);
    }
}
