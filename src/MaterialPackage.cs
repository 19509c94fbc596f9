/*
 * Finds sprite material packages on disk and loads their images into the sprite manager. A folder
 * counts as a package when it has a Sprite/MP subfolder and readable game info. Each package
 * becomes a MaterialPackageInfo appended to one shared list, which the lookup methods clear and
 * return. LoadAll reads every file in a folder through a single FileLoader. SetMaterialPackage
 * builds a selection panel with a download entry, a default entry and the internal packages.
 */
using UnityEngine;
using System.Collections.Generic;

using Newtonsoft.Json;      // 必须添加这一行

using System.IO;

/// <summary>
/// 素材包类（单例模式）
/// 负责加载玩家自定义素材
/// 
/// 素材包示例
/// 示例素材包/
///          - Audio/
///               - BGM/
///                    示例背景音乐图.png
///               - SE/
///                    示例音效.png
///          - Texture/
///               - Normal/
///                    示例图片.png
///          
/// </summary>
public class MaterialPackage
{
    /// <summary>
    /// 素材包信息类（需移除附属组件）
    /// </summary>
    public class MaterialPackageInfo
    {
        public string type;             // 素材类型
        public string name;             // 名字
        public string path;             // 相对路径
        public bool isInternal;         // 是否为内部文件

        /// <summary>
        /// Source of ID and version; the JsonIgnore properties below are all derived from it and
        /// path.
        /// </summary>
        public GameInfoData gid;        // gid 


        public MaterialPackageInfo()
        {

        }

        /// <summary>
        /// 获取完整路径
        /// </summary>
        [JsonIgnore]
        public string FullPath
        {
            get
            {
                // Example: with ID "42" and path "Sprite/MP", this gives
                // <MaterialPackagePath>/<GameFilePrefix>42/Sprite/MP. It is rebuilt from the ID,
                // not from the folder the package was found in.
                return GameInfoPath + "/" + path;
            }
        }


        /// <summary>
        /// 获取游戏信息文件路径
        /// </summary>
        [JsonIgnore]
        public string GameInfoPath
        {
            get
            {
                return Data.MaterialPackagePath + "/" + Data.GameFilePrefix + ID;
            }
        }


        /// <summary>
        /// 获取ID
        /// </summary>
        [JsonIgnore]
        public string ID
        {
            get
            {
                // Without game info the ID is empty, so GameInfoPath ends in the bare prefix.
                if (gid == null) return string.Empty;

                return gid.id;
            }
        }

        /// <summary>
        /// 判断当前版本是否存在
        /// </summary>
        [JsonIgnore]
        public bool IsExists
        {
            get
            {
                // Re-reads the info file on every access. The result is true only when the file
                // exists and its ver is at least the recorded one, e.g. recorded 3 and on-disk 4
                // gives true. this.gid must not be null here.
                GameInfoData gid = GameFile.GetGameInfoData(GameInfoPath);

                return gid != null && gid.ver >= this.gid.ver;
            }
        }

    }



    public const string TYPE_SPRITE = "Sprite";       // 图片类型

    private static MaterialPackage instance = null;     // instance

    /// <summary>
    /// A single shared list: every GetMPIList_Sprite call appends to it and returns this same
    /// object, so a list a caller holds changes on later calls.
    /// </summary>
    private List<MaterialPackageInfo> mpiList = new List<MaterialPackageInfo>();      // MaterialPackageInfo 列表



    public MaterialPackage()
    {
        
    }

    /// <summary>
    /// 获取素材包路径
    /// </summary>
    public string GetMaterialPackagePath(string type, string name = null)
    {
        if (type == null) type = string.Empty;

        return Data.MaterialPackagePath;
    }

    /// <summary>
    /// 获取实例
    /// </summary>
    public static MaterialPackage GetInstance()
    {
        if (instance == null)
        {
            instance = new MaterialPackage();
        }

        return instance;
    }


    /// <summary>
    /// 清空 MaterialPackageInfo 列表
    /// </summary>
    public void ClearMPIList()
    {
        mpiList.Clear();
    }


    /// <summary>
    /// 获取所有图片素材包信息
    /// </summary>
    /// <param name="path">目录.</param>
    public List<MaterialPackageInfo> GetAllMPIList_Sprite(string path = null)
    {
        // Clearing first keeps repeated calls from duplicating entries; with a path, internal
        // packages come before external ones in the returned list.
        ClearMPIList();

        if (path == null)
        {
            return GetInternalMPIList_Sprite();
        }

        GetInternalMPIList_Sprite();
        return GetMPIList_Sprite(path, false);
    }

    /// <summary>
    /// 获取所有内部图片素材包信息
    /// </summary>
    public List<MaterialPackageInfo> GetInternalMPIList_Sprite()
    {
        return GetMPIList_Sprite(GetMaterialPackagePath(TYPE_SPRITE), true);
    }

    /// <summary>
    /// 获取所有图片素材包信息
    /// </summary>
    /// <param name="path">目录.</param>
    public List<MaterialPackageInfo> GetMPIList_Sprite(string path, bool isInternal = false)
    {
        // Relative folder a package must contain; it also becomes each info's path.
        string mpPath = "Sprite/MP";            // 素材包路径

        // DirectoryInfo.GetDirectories throws if the folder does not exist, so path must name an
        // existing directory.
        DirectoryInfo directoryInfo = new DirectoryInfo(path);

        // 获取文件夹列表
        DirectoryInfo[] files = directoryInfo.GetDirectories();

        if (files != null)
        {
            for (int i = 0; i < files.Length; i++)
            {             
                // 判断是否是素材包
                DirectoryInfo dtInfo = new DirectoryInfo(Path.Combine(files[i].FullName, mpPath));

                if (dtInfo.Exists == false)
                {
                    continue;
                }


                // 获取游戏信息文件
                GameInfoData gid = GameFile.GetGameInfoData(files[i].FullName);
                if(gid == null)
                {
                    // 未找到关卡信息文件则跳过
                    continue;
                }


                // 添加到素材包信息列表
                MaterialPackageInfo info = new MaterialPackageInfo();

                info.type = TYPE_SPRITE;
                info.path = mpPath;
                info.name = gid.name;
                // Marks which scan found the package, since internal and external entries share
                // one list.
                info.isInternal = isInternal;

                info.gid = gid;



                mpiList.Add(info);
            }
        }




        return mpiList;
    }

    /// <summary>
    /// 加载所有素材
    /// </summary>
    /// <param name="path">素材包路径</param>
    public FileLoader LoadAll(string path)
    {
        // 清空素材包精灵
        SpriteManager.ClearMPSprite();

        FileLoader fl = FileLoader.Create();
        
        // Sprites are cleared and a loader is created even when path is null or missing, so
        // callers always get a loader and the old package sprites are gone.
        if (path == null) return fl;
        
        // 如果路径不存在则直接返回加载器
        DirectoryInfo directoryInfo = new DirectoryInfo(path);
        if (directoryInfo.Exists == false) return fl;
        
        // 获取文件列表
        FileInfo[] files = directoryInfo.GetFiles();
        if(files != null)
        {
            // Every file in the folder goes to Load regardless of extension; subfolders are not
            // searched.
            for(int i=0;i<files.Length; i++)
            {
                // 读取二进制图片文件的2进制数据
                Load(files[i].FullName, fl);
            }
        }

        return fl;
    }

    /// <summary>
    /// 加载素材
    /// </summary>
    /// <param name="path">Path.</param>
    /// <param name="fl">Fl.</param>
    public void Load(string path, FileLoader fl = null)
    {
        // Without a shared loader, a fresh one is created for this single file.
        if (fl == null) fl = FileLoader.Create();

        SpriteData sd = new SpriteData();
        // The file name without its extension becomes both name and id: .../Spike.png yields
        // Spike, so two files that differ only in extension share an id.
        sd.name = Path.GetFileNameWithoutExtension(path);
        sd.id = sd.name;
        sd.addToSMList = true;


        // sd receives the loaded sprite through the SetSprite callback.
        fl.LoadSprite(path, sd.SetSprite);       // 开始读取文件(用法参考 LoadAll(string path) )
    }

    /// <summary>
    /// 设置素材包
    /// </summary>
    public void SetMaterialPackage(UI_SelectBoxPanel.D_OnSelect callback)
    {
        GameData gd = GameData.GetInstance();

        // 创建一个UI_SelectBoxPanel界面
        UI_SelectBoxPanel sbp = UI_SelectBoxPanel.Create("素材包");

        


        // 下载
        UI_SelectBox sb = sbp.Add("下载");
        // The download entry carries a search whose single rule filters on path with the 素材 term.
        GameSearchInfo gsi = new GameSearchInfo();
        gsi.AddSearchRules(new SearchRules("path", "c", "素材"));
        sb.SetValue(gsi);



        // 素材包名字
        sbp.Add("默认");
        // Called without a path, so only internal packages are listed; the 默认 entry above carries
        // no value.
        List<MaterialPackageInfo> mpi_Sprite = GetInstance().GetAllMPIList_Sprite();
        for (int i = 0; i < mpi_Sprite.Count; i++)
        {
            // Each package entry carries its MaterialPackageInfo as the value passed back through
            // the callback.
            sbp.Add(mpi_Sprite[i].name).SetValue(mpi_Sprite[i]);
        }




        // 添加回调
        sbp.E_OnSelect = callback;


        // 添加 取消 按钮
        sbp.AddCanacel();
    }
    
}
