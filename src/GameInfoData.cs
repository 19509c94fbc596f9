/*
 * Describes one game file: its title, author, ids, versions and attached material packages, plus
 * location state (file name, directory, copy target, local and server paths) held in private
 * fields. GetFileFullPath joins the directory and file name, and the permission and category
 * properties test that full path for fixed folder names. LoadLocalPath finds where a game with
 * this id sits on disk by trying several folders in order, and records the hit through LocalPath,
 * which also updates the new full path.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 游戏信息数据
/// </summary>
public class GameInfoData
{
    /// <summary>
    /// These defaults are what IsDefInfo compares against.
    /// </summary>
    public String name = "New Game";
    public String author = "未知作者";
    public String gt;
    public String gd;
    public String gp;
    public String user;
    public String id_O;
    public String user_O;

    [JsonIgnore]
    public GameFileInfo gfi;
    [Info(Name = "允许其他玩家查看关卡")]
    public bool openView = false;
    public int ver;
    public float gVer;
    [Info(Name = "游玩所需最低游戏版本")]
    public float mVer;
    public string id;
    public MaterialPackage.MaterialPackageInfo[] mpis = null;

    private string fileName;//文件名
    private string filePath;//路径，不包括文件名部分
    private string fullPath_New;//完整路径
    private string copyFilePath;// 复刻目标关卡路径
    private string label;
    private bool isLocatedOnTheServer = false;
    private string localPath = null;
    private string serverFullPath = null;
    private bool isGameWorld = false;

    /// <summary>
    /// 判断是否为默认信息
    /// </summary>
    /// <returns></returns>
    public bool IsDefInfo()
    {
        // Any single default or empty field counts. For example, a custom name with the author
        // still "未知作者" returns true.
        if (name == "New Game" || author == "未知作者" ||
                gt == null || gt == String.Empty ||
                 gd == null || gd == String.Empty)
        {
            // 游戏标题 / 游戏描述不能为空
            return true;
        }
        return false;
    }

    [JsonIgnore]
    public string ID
    {
        get
        {
            // When no id is held, reads the ExtendedGameInfoData stored at GetFileFullPath and
            // caches its id. If that read fails, the id stays unset.
            if (id == null || id == string.Empty)
            {
                ExtendedGameInfoData egid = GameEditor.GameFileToData<ExtendedGameInfoData>(GetFileFullPath(), null);
                if (egid != null)
                {
                    id = egid.id;
                }
            }
            return id;
        }
    }

    /// <summary>
    /// 添加素材包信息
    /// </summary>
    /// <param name="mpi"></param>
    public void AddMaterialPackage(MaterialPackage.MaterialPackageInfo mpi)
    {
        if (mpi == null) { return; }
        if (mpis == null)
        {
            mpis = new MaterialPackage.MaterialPackageInfo[1] { mpi };
        }
        else
        {
            // One entry per type is kept: a matching type is replaced in place, and only a new
            // type is appended.
            for (int i = 0; i < mpis.Length; i++)
            {
                if (mpis[i].type == mpi.type)
                {
                    mpis[i] = mpi;
                    return;
                }
            }
            mpis = Tool.ArrayAddObject(mpis, mpi);
        }
    }
    /// <summary>
    /// 移除素材包信息
    /// </summary>
    /// <param name="type">类型</param>
    public void RemoveMaterialPackage(String type)
    {
        if (mpis == null) { return; }
        List<MaterialPackage.MaterialPackageInfo> list = new List<MaterialPackage.MaterialPackageInfo>();
        // Rebuilds the array from the non-null entries whose type differs from the one given.
        for (int i = 0; i < mpis.Length; i++)
        {
            if (mpis[i] == null)
            {
                continue;
            }
            if (mpis[i].type != type)
            {
                list.Add(mpis[i]);
            }
        }
        if (list.Count <= 0)
        {
            mpis = null;
        }
        mpis = list.ToArray();
        list.Clear();
        list = null;
    }
    /// <summary>
    /// 获取指定素材包信息
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public MaterialPackage.MaterialPackageInfo GetMaterialPackage(string type)
    {
        if (mpis == null)
        {
            return null;
        }
        // Returns the first entry of the given type.
        for (int i = 0; i < mpis.Length; i++)
        {
            if (mpis[i].type == type)
            {
                return mpis[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 获取文件名
    /// </summary>
    /// <returns>文件名</returns>
    public String GetFileName()
    {
        return fileName;
    }
    /// <summary>
    /// 设置复刻目标关卡路径
    /// </summary>
    public void SetCopyFilePath(string path)
    {
        copyFilePath = path;
    }
    /// <summary>
    /// 获取复刻目标关卡路径
    /// </summary>
    /// <returns></returns>
    public string GetCopyFilePath()
    {
        return copyFilePath;
    }
    /// <summary>
    /// 将File名设置为null
    /// </summary>
    public void SetFileNameToNull()
    {
        fileName = null;
    }
    /// <summary>
    /// 获取本地文件完整路径
    /// </summary>
    /// <returns></returns>
    public string GetLocalFileName()
    {
        // Prefers the last segment of LocalPath, and otherwise uses the stored file name.
        if (LocalPath != null)
        {
            return IO.GetPathLastName(LocalPath);
        }
        return fileName;
    }
    /// <summary>
    /// 设置新的文件完整路径
    /// </summary>
    /// <param name="path"></param>
    public void SetFileFullPath_New(string path)
    {
        fullPath_New = path;
    }
    /// <summary>
    /// 获取新的完整文件路径
    /// </summary>
    /// <returns></returns>
    public String GetFileFullPath_New()
    {
        return fullPath_New;
    }
    /// <summary>
    /// 设置文件名称
    /// </summary>
    /// <param name="value">文件名称</param>
    public void SetFileName(String value)
    {
        if (value == null)
        {
            return;
        }
        // Adds Data.GameFilePrefix when it appears nowhere in the name. For example, "Test"
        // becomes the prefix followed by "Test", while a name already containing the prefix is
        // kept. Null is ignored.
        if (value.IndexOf(Data.GameFilePrefix) < 0)
        {
            value = Data.GameFilePrefix + value;
        }
        fileName = value;
    }
    /// <summary>
    /// 设置文件路径
    /// </summary>
    /// <param name="value">文件路径(不包括文件名)</param>
    public void SetFilePath(String value)
    {
        if (value == null)
        {
            return;
        }
        // Backslashes become forward slashes, so the "/" joins in GetFileFullPath produce one
        // separator style.
        value = value.Replace("\\", "/");
        filePath = value;
    }
    /// <summary>
    /// 获取文件路径
    /// </summary>
    /// <returns>路径(不包括文件名)</returns>
    public String GetFilePath()
    {
        return filePath;
    }
    public void SetLabel(string label)
    {
        this.label = label;
    }
    public String GetLabel()
    {
        return label;
    }

    [JsonIgnore]
    public bool IsLocatedOnTheServer { get { return isLocatedOnTheServer; } set { isLocatedOnTheServer = value; } }
    [JsonIgnore]
    public string LocalPath
    {
        get { return localPath; }
        set
        {
            // Setting the local path also sets fullPath_New to the same value.
            localPath = value;
            SetFileFullPath_New(localPath);
        }
    }
    [JsonIgnore]
    public bool IsBelvanexPath
    {
        get
        {
            if (GetFileFullPath() == null)
            {
                return false;
            }
            // True when the full path contains the folder name "官方".
            return GetFileFullPath().Contains("官方");
        }
    }
    [JsonIgnore]
    public bool IsCPPath
    {
        get
        {
            if (GetFileFullPath() == null)
            {
                return false;
            }
            // Matches paths under "自定义挑战" except those containing "AG_CP".
            return GetFileFullPath().Contains("自定义挑战") && !GetFileFullPath().Contains("AG_CP");
        }
    }
    [JsonIgnore]
    public bool CanEdit
    {
        // Checks run in order. A user allowed to edit levels always may. A game with a stored
        // owner requires that owner to be logged in. A game with no path is editable. Otherwise
        // the path must lie under Data.GameFileSavePath and contain no "-".
        get
        {
            if (User.GetUserInfo() != null && User.GetUserInfo().CanEditLevel())
            {
                return true;
            }
            if (user != null)
            {
                if (User.GetUserInfo() == null)
                {
                    return false;
                }
                return user == User.GetUserInfo().id;
            }
            if (GetFileFullPath() == null)
            {
                return true;
            }
            return !GetFileFullPath().Contains("-") && GetFileFullPath().Contains(Data.GameFileSavePath);
        }
    }
    [JsonIgnore]
    public bool IsWorldLevelPath
    {
        get
        {
            if (GetFileFullPath() == null)
            {
                return false;
            }
            return GetFileFullPath().Contains("官方") && GetFileFullPath().Contains("世界关卡");
        }
    }
    public void SetServerFullPath(string path)
    {
        serverFullPath = path;
    }
    public string GetServerFullPath()
    {
        return serverFullPath;
    }
    /// <summary>
    /// 获取文件完整路径
    /// </summary>
    /// <returns>文件完整路径(包括文件名)</returns>
    public String GetFileFullPath()
    {
        // Joins whichever parts exist. For example, path "A/B" with name "G" gives "A/B/G", and a
        // missing path gives just "G".
        if (GetFileName() == null)
        {
            return GetFilePath();
        }
        if (GetFilePath() == null)
        {
            return GetFileName();
        }
        return GetFilePath() + "/" + GetFileName();
    }

    public string GetSMPFilePath(bool autoCreate = true)
    {
        // Same as GetSpriteFilePath.
        return GetSpriteFilePath(autoCreate);
    }
    public string GetSpriteFilePath(bool autoCreate = true)
    {
        if (GetFileFullPath() == null)
        {
            return null;
        }
        // The Sprite folder sits inside the game's own folder, and it is created when autoCreate
        // is set and the folder is absent. The audio path below works the same way.
        String path = GetFileFullPath() + "/Sprite";
        if (autoCreate && !System.IO.Directory.Exists(path))
        {
            System.IO.Directory.CreateDirectory(path);
        }
        return path;
    }
    public String GetAudioFilePath(bool autoCreate = true)
    {
        if (GetFileFullPath() == null)
        {
            return null;
        }
        String path = GetFileFullPath() + "/Audio";
        if (autoCreate && !System.IO.Directory.Exists(path))
        {
            System.IO.Directory.CreateDirectory(path);
        }
        return path;
    }

    [JsonIgnore]
    public bool IsGameWorld { get { return isGameWorld; } set { isGameWorld = value; } }

    public void LoadLocalPath()
    {
        // Tries, in order: an already set path, the official level path, ServerDownloadPath/AG_id,
        // MaterialPackagePath/AG_id, then the cached game folder.
        if (LocalPath != null)
        {
            return;
        }
        LocalPath = GameFile.GetOfficialLevelLocalPath(id);
        if (LocalPath != null)
        {
            return;
        }
        string np1 = Data.ServerDownloadPath + "/AG_" + id;
        string np2 = Data.ServerDownloadPath + "/缓存游戏/AG_缓存游戏";
        bool b1 = IO.DirectoryExists(np1);
        if (!b1)
        {
            np1 = Data.MaterialPackagePath + "/AG_" + id;
            b1 = IO.DirectoryExists(np1);
        }
        GameInfoData gid2 = null;
        if (!b1)
        {
            if (IO.DirectoryExists(np2))
            {
                gid2 = GameEditor.GameFileToData<GameInfoData>(np2, null);
                // The cached game folder is used only when the game it holds has this same id.
                if (gid2 != null && gid2.id != id)
                {
                    gid2 = null;
                }
            }
        }
        if (b1 || gid2 != null)
        {

            if (b1)
            {
                LocalPath = np1;
            }
            else
            {
                LocalPath = np2;
            }
        }
        else
        {
            // When nothing matches, LocalPath and therefore fullPath_New are set to null.
            LocalPath = null;
        }
    }
}
