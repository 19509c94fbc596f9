/*
 * Integer grid coordinate that converts to world space through Tool.GridPosToWorldPos.
 */
using UnityEngine;

/// <summary>
/// 网格坐标数据
/// </summary>
public class GridVectorData
{
    public int x;
    public int y;
    public int z;

    public GridVectorData()
    {

    }

    /// <summary>
    /// The int casts truncate toward zero, so (2.7, -1.5, 0.9) becomes (2, -1, 0).
    /// </summary>
    public static GridVectorData Create(Vector3 v)
    {
        return new GridVectorData { x = (int)v.x, y = (int)v.y, z = (int)v.z };
    }

    /// <summary>
    /// 将自身数值转成世界坐标并返回2维向量
    /// </summary>
    /// <returns></returns>
    public Vector2 ToVector2()
    {
        // z is dropped here, and only x and y are converted.
        return Tool.GridPosToWorldPos(new Vector2(x, y));
    }
    /// <summary>
    /// 将自身数值转成世界坐标并返回3维向量
    /// </summary>
    /// <returns></returns>
    public Vector3 ToVecotr3()
    {
        return Tool.GridPosToWorldPos(new Vector3(x, y, z));
    }
}
