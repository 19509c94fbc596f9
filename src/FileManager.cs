using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Text files and file lists.
/// </summary>
public static class FileManager
{
    /// <summary>
    /// Makes the next GetAllFileInfo call also list the files of all subfolders; that call clears it again.
    /// </summary>
    public static bool findAll = false;

    /// <summary>
    /// The text of a file, or null when it does not exist.
    /// </summary>
    public static string Read(string path)
    {
        if (path == null || !File.Exists(path))
        {
            return null;
        }
        return File.ReadAllText(path, Encoding.UTF8);
    }

    /// <summary>
    /// Writes the text to a file, making its folder first.
    /// </summary>
    public static void Writer(string path, string text)
    {
        try
        {
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            File.WriteAllText(path, text ?? string.Empty, new UTF8Encoding(false));
        }
        catch (Exception e)
        {
            Debug.LogError("文件写入失败:" + path + " " + e.Message);
        }
    }

    /// <summary>
    /// The files in path (with findAll, those of all its subfolders too), sorted by full name; hidden files
    /// (hidden, or named ".*") only with includeHidden. Null when path does not exist.
    /// </summary>
    public static FileInfo[] GetAllFileInfo(string path, bool includeHidden)
    {
        bool all = findAll;
        findAll = false;
        if (path == null || !Directory.Exists(path))
        {
            return null;
        }
        FileInfo[] files = new DirectoryInfo(path).GetFiles("*", all ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
        List<FileInfo> list = new List<FileInfo>();
        foreach (FileInfo fi in files)
        {
            if (includeHidden || ((fi.Attributes & FileAttributes.Hidden) == 0 && !fi.Name.StartsWith(".")))
            {
                list.Add(fi);
            }
        }
        list.Sort((a, b) => string.CompareOrdinal(a.FullName, b.FullName));
        return list.ToArray();
    }
}
