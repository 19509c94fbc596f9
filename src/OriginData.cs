using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 原点数据
/// </summary>
public class OriginData
{
    /// <summary>
    /// 原点的世界坐标位置
    /// </summary>
    public VectorData originPos;

    /// <summary>
    /// originPos is a world position, not a grid cell.
    /// </summary>
    public OriginData()
    {

    }
}
