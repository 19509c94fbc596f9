using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// 压缩工具
/// Unpacks a zip archive (the bundled game files, StreamingAssets/GameFile.zip) into a folder, keeping
/// its folder structure; a callback can skip entries and is told of each entry and of the end.
/// </summary>
public static class ZipTool
{
    /// <summary>
    /// The box that shows the unpacking (made by the caller); closed when an unpacking ends well.
    /// </summary>
    public static UI_InfoBox unzipIB;

    /// <summary>
    /// 解压回调
    /// </summary>
    public abstract class UnzipCallback
    {
        /// <summary>
        /// Before an entry is written; false skips it.
        /// </summary>
        public virtual bool OnPreUnzip(ZipEntry _entry)
        {
            return true;
        }

        /// <summary>
        /// After an entry was written.
        /// </summary>
        public virtual void OnPostUnzip(ZipEntry _entry)
        {
        }

        /// <summary>
        /// When the unpacking ended, well or not.
        /// </summary>
        public virtual void OnFinished(bool _result)
        {
        }
    }

    /// <summary>
    /// Unpacks the zip archive in bytes into outputPath (files of the same name are replaced). Returns
    /// true when it is unpacked; an archive that cannot be read throws (the box shows the error).
    /// </summary>
    public static bool UnzipFile(byte[] bytes, string outputPath, string password = null, UnzipCallback callback = null)
    {
        if (bytes == null || bytes.Length == 0 || string.IsNullOrEmpty(outputPath))
        {
            if (callback != null)
            {
                callback.OnFinished(false);
            }
            throw new Exception("没有可以解压的文件！");
        }

        string root = Path.GetFullPath(outputPath);
        string rootPrefix = root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        int count = 0;
        try
        {
            Directory.CreateDirectory(root);
            using (MemoryStream ms = new MemoryStream(bytes))
            using (ZipInputStream zis = new ZipInputStream(ms))
            {
                if (!string.IsNullOrEmpty(password))
                {
                    zis.Password = password;
                }
                ZipEntry entry;
                while ((entry = zis.GetNextEntry()) != null)
                {
                    if (callback != null && !callback.OnPreUnzip(entry))
                    {
                        continue;
                    }
                    string name = entry.Name.Replace('\\', '/').TrimStart('/');
                    if (name.Length == 0)
                    {
                        continue;
                    }
                    string path = Path.GetFullPath(Path.Combine(root, name));
                    // An entry may not leave the folder it is unpacked into.
                    if (!path.StartsWith(rootPrefix) && path != root)
                    {
                        continue;
                    }
                    if (entry.IsDirectory)
                    {
                        Directory.CreateDirectory(path);
                    }
                    else
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        using (FileStream fs = File.Create(path))
                        {
                            zis.CopyTo(fs);
                        }
                    }
                    count++;
                    if (callback != null)
                    {
                        callback.OnPostUnzip(entry);
                    }
                }
            }
        }
        catch (Exception)
        {
            if (callback != null)
            {
                callback.OnFinished(false);
            }
            throw;
        }

        bool result = count > 0;
        if (callback != null)
        {
            callback.OnFinished(result);
        }
        if (unzipIB)
        {
            if (result)
            {
                unzipIB.SetMinShowTime(0);
                unzipIB.Close();
                unzipIB = null;
            }
            else
            {
                unzipIB.SetLabel("解压游戏发生错误！");
                unzipIB.SetContent("压缩包中没有文件！");
                unzipIB.SetMinShowTime(0);
            }
        }
        return result;
    }
}
