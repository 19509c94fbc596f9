/*
 * Holds all levels and the default level extent, whose defaults match LevelData's edge defaults.
 * SetInitLevelData keeps at most one level flagged as the initial one. Save refreshes each fully
 * created level's placed-unit data from the running level objects.
 */
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 地图集合，这个将会保存到存档内
/// </summary>
public class LevelDataArray : DataArray
{
    /// <summary>
    /// Rebuilt from the base storage on each read, so cache it in loops as SetInitLevelData does.
    /// </summary>
    [JsonIgnore]
    public LevelData[] ldArray { get { return GetDataArray<LevelData>(); } }
    [Info(Name="关卡默认大小(右上)")]
    public VectorData levelDefSize_RU = new VectorData(30, 20);
    [Info(Name = "关卡默认大小(左下)")]
    public VectorData levelDefSize_LD = new VectorData(0, 0);

    public LevelDataArray()
    {
        SetType<LevelData>();
        da = new LevelData[0];
    }

    /// <summary>
    /// 设置一个关卡为初始关卡，若ld为空，就设置为第一个关卡为初始关卡
    /// </summary>
    /// <param name="ld"></param>
    public LevelData SetInitLevelData(LevelData ld = null)
    {
        // All flags are cleared first; when ld is given but is not the same reference as any
        // stored level, no level stays flagged and null is returned.
        var tld = ldArray;
        for (int i = 0; i < tld.Length; i++)
        {
            tld[i].isInit = false;
        }

        if (ld == null)
        {
            if (tld.Length > 0)
            {
                tld[0].isInit = true;
                return tld[0];
            }
        }
        else
        {
            for (int i = 0; i < tld.Length; i++)
            {
                if (tld[i] == ld)
                {
                    tld[i].isInit = true;
                    return tld[i];
                }
            }
        }

        return null;
    }

    public void Save()
    {
        var level = LevelManager.GetAllLevel();
        for (int i = 0; i < level.Length; i++)
        {
            // Levels still being created are skipped and keep their previous puda.
            if (!level[i].IsCreateEnd)
            {
                continue;
            }
            level[i].ld.puda = PlaceUnitDataArray.Create(level[i]);
        }
    }

    public static LevelDataArray Set()
    {
        return null;
    }

    public static LevelDataArray Create()
    {
        return null;
    }
}
