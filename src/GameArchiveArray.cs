using UnityEngine;

/// <summary>
/// 游戏存档数组的读写
/// Every archive slot of a game is kept as one JSON entry in PlayerPrefs under
/// "[GameArchive]" + the game's id (ExtendedGameInfoData.id), so a cloud save can restore it by key.
/// </summary>
public class GameArchiveArray
{
    const string KEY_PREFIX = "[GameArchive]";

    /// <summary>
    /// 读取游戏的存档数组，没有存档时为空
    /// </summary>
    public static GameArchiveArrayData Load(GameData gd)
    {
        return Load(GetGameID(gd));
    }

    /// <summary>
    /// 读取游戏ID的存档数组，没有存档时为空
    /// </summary>
    public static GameArchiveArrayData Load(string gameID)
    {
        if (gameID == null)
        {
            return null;
        }
        return InternalData.Load<GameArchiveArrayData>(GetKey(gameID));
    }

    /// <summary>
    /// 写入游戏ID的存档数组（没有任何存档时删除该项），返回写入的JSON
    /// </summary>
    public static string Save(string gameID, GameArchiveArrayData gaa)
    {
        if (gameID == null)
        {
            return null;
        }
        string key = GetKey(gameID);
        if (gaa == null || gaa.IsEmpty())
        {
            InternalData.Delete(key);
            PlayerPrefs.Save();
            return null;
        }
        string json = InternalData.Save(key, gaa);
        PlayerPrefs.Save();
        return json;
    }

    /// <summary>
    /// 存档在PlayerPrefs中的键
    /// </summary>
    public static string GetKey(string gameID)
    {
        return KEY_PREFIX + gameID;
    }

    /// <summary>
    /// 存档所属的游戏ID：扩展信息的ID，没有时为游戏信息的ID
    /// </summary>
    public static string GetGameID(GameData gd)
    {
        if (gd == null)
        {
            return null;
        }
        if (gd.egid != null && !string.IsNullOrEmpty(gd.egid.id))
        {
            return gd.egid.id;
        }
        if (gd.gid != null && !string.IsNullOrEmpty(gd.gid.id))
        {
            return gd.gid.id;
        }
        return null;
    }
}
