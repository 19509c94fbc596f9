using System.Collections.Generic;
using System.IO;

/// <summary>
/// Finding game files on disk.
/// </summary>
public static class GameFile
{
    // Official game id -> folder, from the last scan of the official folder.
    private static Dictionary<string, string> officialDic = new Dictionary<string, string>();

    /// <summary>
    /// The GameInfoData of the game in this folder, or null.
    /// </summary>
    public static GameInfoData GetGameInfoData(string gamePath)
    {
        return GameEditor.GameFileToData<GameInfoData>(gamePath);
    }

    /// <summary>
    /// The folder of the official game with this id (any AG_* folder under Data.GameFilePath_Official), or null.
    /// </summary>
    public static string GetOfficialLevelLocalPath(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }
        string path;
        if (officialDic.TryGetValue(id, out path) && Directory.Exists(path))
        {
            return path;
        }
        // A miss scans again: the official folder is unpacked while the game runs.
        officialDic.Clear();
        if (Directory.Exists(Data.GameFilePath_Official))
        {
            foreach (string dir in Directory.GetDirectories(Data.GameFilePath_Official, Data.GameFilePrefix + "*", SearchOption.AllDirectories))
            {
                string d = dir.Replace("\\", "/");
                GameInfoData gid = GetGameInfoData(d);
                if (gid != null && gid.ID != null && !officialDic.ContainsKey(gid.ID))
                {
                    officialDic.Add(gid.ID, d);
                }
            }
        }
        return officialDic.TryGetValue(id, out path) ? path : null;
    }
}
