using System.IO;
using UnityEngine;

/// <summary>
/// 精灵数据: the game's own pictures, the image files of its Sprite/ folder (not Sprite/MP). LoadData loads the
/// pictures of the game's sprite material package (if it uses one), then every file there, keeping the saved
/// entry of that id or adding one, and reports the end through E_OnLoadDataEnd.
/// </summary>
public class SpriteDataArray : DataArray
{
    private GameData gd;

    public SpriteDataArray()
    {
        SetType<SpriteData>();
        da = new SpriteData[0];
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
            MaterialPackage.MaterialPackageInfo mpi = g.gid.GetMaterialPackage(MaterialPackage.TYPE_SPRITE);
            if (mpi != null)
            {
                MaterialPackage.GetInstance().LoadAll(mpi.FullPath);
            }
            string dir = g.gid.GetSpriteFilePath(false);
            FileInfo[] files = FileLoader.GetFiles(dir, FileLoader.ImageExtensions);
            for (int i = 0; i < files.Length; i++)
            {
                string id = Path.GetFileNameWithoutExtension(files[i].Name);
                bool b = closeNullError;
                closeNullError = true;
                SpriteData sd = GetData<SpriteData>(id);
                closeNullError = b;
                if (sd == null)
                {
                    sd = new SpriteData();
                    sd.id = id;
                    sd.name = id;
                    da = Tool.ArrayAddObject(GetDataArray<SpriteData>(), sd);
                }
                sd.path = files[i].Name;
                sd.addToSMList = true;
                fl.LoadSprite(files[i].FullName, sd.SetSprite);
            }
        }
        fl.De_OnAllLoadEnd = OnLoadDataEnd;
        fl.LoadEndDetection();
    }

    /// <summary>
    /// Adds a loaded sprite, replacing the entry of the same id.
    /// </summary>
    public void AddSpriteData(SpriteData sd)
    {
        if (sd == null)
        {
            return;
        }
        SpriteData[] a = GetDataArray<SpriteData>();
        for (int i = 0; i < a.Length; i++)
        {
            if (a[i] == sd)
            {
                return;
            }
            if (a[i].id == sd.id)
            {
                a[i] = sd;
                return;
            }
        }
        da = Tool.ArrayAddObject(a, sd);
    }

    /// <summary>
    /// The loaded sprite of that id, or null (without logging).
    /// </summary>
    public Sprite GetSprite(string id)
    {
        bool b = closeNullError;
        closeNullError = true;
        SpriteData sd = GetData<SpriteData>(id);
        closeNullError = b;
        return sd != null ? sd.GetSprite() : null;
    }
}
