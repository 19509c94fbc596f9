using System;
using UnityEngine;

/// <summary>
/// 游戏存档
/// Loads, saves and clears the archive (GameArchiveData) of a game. Archives are kept per game id
/// (ExtendedGameInfoData.id) and per slot (GameData.GameArchiveKey; a game without a slot key,
/// as in world mode or a game opened from UI_GameInfo, uses slot 0), in the game's
/// GameArchiveArray entry of PlayerPrefs.
/// </summary>
public class GameArchive
{
    /// <summary>
    /// 保存时是否同时同步到服务器（云存档）
    /// </summary>
    public static bool useServerSave = false;

    /// <summary>
    /// 只有游戏时间超过该值(秒)的存档才会同步到服务器
    /// </summary>
    const float SERVER_SAVE_MIN_TIME = 600f;

    /// <summary>
    /// 云存档：本设备的存档键
    /// </summary>
    const string USER_SAVE_KEY = "[UserSaveKey]";

    /// <summary>
    /// 读取游戏数据当前存档位的存档，没有时为空
    /// </summary>
    public static GameArchiveData Load(GameData gd)
    {
        if (gd == null)
        {
            return null;
        }
        return Load(gd.Gli.loadMode, GameArchiveArray.GetGameID(gd), GetIndex(gd));
    }

    /// <summary>
    /// 读取游戏（扩展信息的ID）的存档，没有时为空
    /// </summary>
    public static GameArchiveData Load(GameLoadInfo.GameLoadMode lm, ExtendedGameInfoData egid)
    {
        if (egid == null)
        {
            return null;
        }
        return Load(lm, egid.id, 0);
    }

    static GameArchiveData Load(GameLoadInfo.GameLoadMode lm, string gameID, int index)
    {
        // Multiplayer runs never read local archives, as they never write them (Game.SaveGame).
        if (lm == GameLoadInfo.GameLoadMode.MP)
        {
            return null;
        }
        GameArchiveArrayData gaa = GameArchiveArray.Load(gameID);
        if (gaa == null)
        {
            return null;
        }
        return gaa.Get(index);
    }

    /// <summary>
    /// 保存游戏数据的存档(gd.Gad)到当前存档位
    /// </summary>
    public static void Save(GameData gd)
    {
        string gameID = GameArchiveArray.GetGameID(gd);
        if (gameID == null)
        {
            Debug.LogError("保存存档失败：没有游戏ID");
            return;
        }
        GameArchiveData gad = gd.Gad;
        try
        {
            GameArchiveArrayData gaa = GameArchiveArray.Load(gameID);
            if (gaa == null)
            {
                gaa = GameArchiveArrayData.Create();
            }
            gaa.Set(GetIndex(gd), gad);
            string json = GameArchiveArray.Save(gameID, gaa);
            gd.gameArchiveDataArray = gaa;

            if (useServerSave && json != null && gad != null && gad.time > SERVER_SAVE_MIN_TIME)
            {
                ServerSave(GameArchiveArray.GetKey(gameID), json);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("保存存档失败：" + e.Message);
        }
    }

    /// <summary>
    /// 清除游戏数据当前存档位的存档
    /// </summary>
    public static void Clear(GameData gd)
    {
        string gameID = GameArchiveArray.GetGameID(gd);
        if (gameID == null)
        {
            return;
        }
        GameArchiveArrayData gaa = GameArchiveArray.Load(gameID);
        if (gaa != null)
        {
            gaa.Set(GetIndex(gd), null);
            GameArchiveArray.Save(gameID, gaa);
        }
        gd.gameArchiveDataArray = gaa;
        // The next read of gd.Gad (and of the game's cached archive, which the game saves on quit)
        // then finds no archive and starts a new one.
        gd.Gad = null;
        Game.CacheGameArchiveData = null;
    }

    /// <summary>
    /// 游戏（扩展信息的ID）是否有存档
    /// </summary>
    public static bool ArchiveIsExists(string egidId)
    {
        GameArchiveArrayData gaa = GameArchiveArray.Load(egidId);
        return gaa != null && gaa.Get(0) != null;
    }

    /// <summary>
    /// 同步一项存档到服务器：只有已登录、且本设备为该账号的云同步设备时才会发送
    /// </summary>
    public static void ServerSave(string key, string json)
    {
        if (key == null || json == null)
        {
            return;
        }
        UserInfo ui = User.GetUserInfo();
        if (ui == null)
        {
            return;
        }
        string deviceKey = InternalData.Load<string>(USER_SAVE_KEY);
        if (string.IsNullOrEmpty(deviceKey) || deviceKey != ui.key)
        {
            return;
        }
        JsonTI jti = new JsonTI();
        jti.type = "[SAVE_UP]";
        jti.userID = User.GetUserID();
        jti.label = key;
        jti.content = json;
        ClientControl.Send(jti);
    }

    /// <summary>
    /// 存档位：GameArchiveKey，没有时为0
    /// </summary>
    static int GetIndex(GameData gd)
    {
        int index;
        if (gd.GameArchiveKey != null && int.TryParse(gd.GameArchiveKey, out index) && index >= 0)
        {
            return index;
        }
        return 0;
    }
}
