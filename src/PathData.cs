/*
 * Path record with an ID, a loop flag and nodes that each store one VectorData position.
 */
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 路径数据
/// </summary>
public class PathData
{
    public string ID;
    public bool isLoop;
    public PathNodeData[] pndArray;
    public PathData() { }
}

public class PathDataArray
{
    public PathDataArray() { }
}

public class PathNodeData
{
    public VectorData pos;

    public PathNodeData() { }
}
