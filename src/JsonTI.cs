using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// One message to or from the game's server (ClientControl): the request's type and arguments, and the reply's
/// data. Sent as one JSON line; fields left null are not written. A reply whose error is set failed.
/// </summary>
public class JsonTI
{
    public string type;
    public string content;
    public string[] contents;
    public string label;
    public string url;
    public string error;
    public string userID;
    public UserInfo userInfo;

    public GameInfoData gid;
    public ServerInfo si;
    public ServerGameInfo sgi;
    public ClearanceInfo ci;
    public RankingList rl;
    public UnitRECInfo uri;
    public UnitRECInfo[] uris;

    public GetGameFileOptions ggfo;
    public GameFileFindInfo gffi;
    public GameSearchInfo gsi;
    public UI_GameFielSelectPanel.ServerClassificationInfo[] scis;
    public GameDirectoryInfoArray gdia;
    public GameFileInfoArray gfia;
    public GameFileInfo gfi;
    public FileTransferInfo fti;
    public InfoData[] ids;
    public InfoData infoData;

    public AchievementSystem.AchievementInfoArray aia;
    public ServerSaveDataArray ssda;

    /// <summary>
    /// Any other reply data, read with GetData.
    /// </summary>
    public object data;

    /// <summary>
    /// Paging of a server folder listing ("[GAGF]", "[FAGF]").
    /// </summary>
    public class GetGameFileOptions
    {
        public string path;
        public int index;
        public int count;
        public string sort;
    }

    /// <summary>
    /// One entry of a file transfer ("[GFT_ID]", "[GFT_DATA]"): a folder, or a file given as bytes or as text.
    /// FullPath is relative to the download folder; schedule is the transfer's progress, 0..1.
    /// </summary>
    public class FileTransferInfo
    {
        public string FullPath;
        public float schedule;
        public bool isDirectory;
        public byte[] data;
        public string value;
        public string lastWriteTime;
    }

    /// <summary>
    /// The cloud save of an account ("[SAVE]"): PlayerPrefs strings by key.
    /// </summary>
    public class ServerSaveDataArray
    {
        public ServerSaveData[] ssds;
    }

    public class ServerSaveData
    {
        public string key;
        public string json;
    }

    public bool IsError()
    {
        return error != null;
    }

    public string GetErrorText()
    {
        if (error == null)
        {
            return string.Empty;
        }
        return error;
    }

    /// <summary>
    /// The reply data as T; default(T) when there is none or it does not fit T.
    /// </summary>
    public T GetData<T>()
    {
        if (data == null)
        {
            return default(T);
        }
        if (data is T)
        {
            return (T)data;
        }
        try
        {
            JToken token = data as JToken;
            if (token == null)
            {
                token = JToken.FromObject(data);
            }
            if (token.Type == JTokenType.Null)
            {
                return default(T);
            }
            return token.ToObject<T>();
        }
        catch (Exception e)
        {
            Debug.Log("读取服务器数据错误：" + e.Message);
            return default(T);
        }
    }
}
