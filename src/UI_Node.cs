using UnityEngine;

/// <summary>
/// 界面节点
/// One stop of keyboard or gamepad navigation inside a UI_NodeManager. The links name the node
/// reached by each direction; a node without a link in that direction hands over to the next (or
/// previous) node of its manager. A disabled or hidden node is skipped.
/// </summary>
[DisallowMultipleComponent]
public class UI_Node : MonoBehaviour
{
    public UI_Node up;
    public UI_Node down;
    public UI_Node left;
    public UI_Node right;

    /// <summary>
    /// Grows the node while it is the current one (when its manager allows it too).
    /// </summary>
    public bool useNodeScale = true;

    /// <summary>
    /// How much a current node grows.
    /// </summary>
    const float NodeScale = 1.1f;

    private Vector3 initScale = Vector3.one;
    private bool isScale;

    private void Awake()
    {
        initScale = transform.localScale;
    }

    /// <summary>
    /// Whether navigation may stop here.
    /// </summary>
    internal bool CanSelect()
    {
        return this && enabled && gameObject.activeInHierarchy;
    }

    /// <summary>
    /// The link in a direction: 0 up, 1 down, 2 left, 3 right.
    /// </summary>
    internal UI_Node GetLink(int dir)
    {
        switch (dir)
        {
            case 0: return up;
            case 1: return down;
            case 2: return left;
            default: return right;
        }
    }

    /// <summary>
    /// Grows or restores the node. The size it had before growing is kept, so an animation that
    /// changed it in between is not undone.
    /// </summary>
    internal void SetScale(bool be)
    {
        if (be == isScale)
        {
            return;
        }
        if (be)
        {
            initScale = transform.localScale;
            transform.localScale = initScale * NodeScale;
        }
        else
        {
            transform.localScale = initScale;
        }
        isScale = be;
    }

    private void OnDisable()
    {
        SetScale(false);
    }
}
