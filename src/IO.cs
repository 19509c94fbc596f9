using System;
using System.IO;

/// <summary>
/// Folder helpers for the game files.
/// </summary>
public static class IO
{
    public static bool DirectoryExists(string path)
    {
        return path != null && Directory.Exists(path);
    }

    /// <summary>
    /// The last part of a path: "a/b/AG_x" and "a\b\AG_x\" give "AG_x".
    /// </summary>
    public static string GetPathLastName(string path)
    {
        if (path == null)
        {
            return null;
        }
        path = path.Replace("\\", "/").TrimEnd('/');
        int i = path.LastIndexOf('/');
        return i < 0 ? path : path.Substring(i + 1);
    }

    /// <summary>
    /// The folders in path (Data.GameFilePath when null) that match searchPattern (all when null), sorted by
    /// name. The folder is made when it does not exist yet (with Data.GameFilePath its 素材包 folder too), so
    /// the game's folders exist from the start.
    /// </summary>
    public static DirectoryInfo[] GetAllGameDirectory(string path, string searchPattern = null)
    {
        if (path == null)
        {
            path = Data.GameFilePath;
            Directory.CreateDirectory(Data.MaterialPackagePath);
        }
        DirectoryInfo di = new DirectoryInfo(path);
        if (!di.Exists)
        {
            di.Create();
        }
        DirectoryInfo[] dis = searchPattern == null ? di.GetDirectories() : di.GetDirectories(searchPattern);
        Array.Sort(dis, (a, b) => string.CompareOrdinal(a.Name, b.Name));
        return dis;
    }
}
