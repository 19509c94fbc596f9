/*
 * Describes one level: its grid extent as four edge offsets, two reference id strings, placed
 * units and paths. Each edge has a serialized editor value and a JSON-ignored _Game value. The
 * capitalized properties pick the _Game value whenever Scene.IsGameScene is true, and GetSize and
 * GetCenter work only through those properties.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 关卡数据
/// </summary>
public class LevelData : ObjectData
{
    [Info(Name = "加载模式")]
    public LoadMode lm;
    public enum LoadMode
    {
        [Info(Name = "默认")]
        None,
        [Info(Name = "普通")]
        Common,
        [Info(Name = "死亡重新载入")]
        DeathReload,
        [Info(Name = "死亡重置单位")]
        DeathReUnit,
    }

    /// <summary>
    /// 是否是初始关卡
    /// </summary>
    public bool isInit;
    [JsonIgnore]
    public List<PlayerMessage.PMInfo> pmiList;
    public int x = 1;
    public int y = 1;
    public int leftOffset = 0;
    /// <summary>
    /// Game-scene edges default to 0, so until they are assigned, a level measures (0, 0) in the
    /// game scene.
    /// </summary>
    [JsonIgnore]
    public int leftOffset_Game = 0;
    public int rightOffset = 30;
    [JsonIgnore]
    public int rightOffset_Game = 0;
    public int upOffset = 20;
    [JsonIgnore]
    public int upOffset_Game = 0;
    public int downOffset = 0;
    [JsonIgnore]
    public int downOffset_Game = 0;
    public string gbdID;
    public string adID;
    //单位实体
    public PlaceUnitDataArray puda;
    public PathDataArray pda;

    [JsonIgnore]
    public int LeftOffset
    {
        get
        {
            if (Scene.IsGameScene)
            {
                return leftOffset_Game;
            }
            else
            {
                return leftOffset;
            }
        }
    }
    [JsonIgnore]
    public int RightOffset
    {
        get
        {
            if (Scene.IsGameScene)
            {
                return rightOffset_Game;
            }
            else
            {
                return rightOffset;
            }
        }
    }
    [JsonIgnore]
    public int UpOffset
    {
        get
        {
            if (Scene.IsGameScene)
            {
                return upOffset_Game;
            }
            else
            {
                return upOffset;
            }
        }
    }
    [JsonIgnore]
    public int DownOffset
    {
        get
        {
            if (Scene.IsGameScene)
            {
                return downOffset_Game;
            }
            else
            {
                return downOffset;
            }
        }
    }

    public LevelData()
    {
        name = "New Level";
    }

    /// <summary>
    /// Width is right minus left and height is up minus down; with the editor defaults 0, 30, 20
    /// and 0, this gives (30, 20).
    /// </summary>
    public Vector2 GetSize()
    {
        return new Vector2(-LeftOffset + RightOffset, UpOffset - DownOffset);
    }

    /// <summary>
    /// 得到中心点
    /// </summary>
    /// <returns></returns>
    public Vector2 GetCenter()
    {
        // Midpoint of the two edge pairs; the defaults give ((0 + 30) / 2, (20 + 0) / 2) = (15,
        // 10).
        return new Vector2(LeftOffset + RightOffset, UpOffset + DownOffset) * 0.5f;
    }
}
