using UnityEngine;

/// <summary>
/// 路径节点
/// One node of a path that SK_PathMove follows; SK_PathNode links the nodes into a chain (Next and Last).
/// </summary>
public class PathNode : MonoBehaviour
{
    /// <summary>下一个节点</summary>
    public PathNode Next;
    /// <summary>上一个节点</summary>
    public PathNode Last;

    /// <summary>
    /// The node's world position, which is the position of the unit that carries it.
    /// </summary>
    public Vector2 GetPos()
    {
        return transform.position;
    }
}
