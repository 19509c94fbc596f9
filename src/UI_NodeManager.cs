using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 界面节点管理
/// Keyboard and gamepad control of a window: the arrow keys move the current node between the
/// UI_Nodes below this object, the confirm key presses the current node's button, and the escape
/// key raises E_OnClose. Only the manager enabled last answers keys, so a dialog takes them from
/// the window under it until it closes.
/// </summary>
[DisallowMultipleComponent]
public class UI_NodeManager : MonoBehaviour
{
    static List<UI_NodeManager> nmList = new List<UI_NodeManager>();

    /// <summary>
    /// How many managers are enabled, i.e. how many windows take keys; 0 means none is open.
    /// </summary>
    public static int NMCount
    {
        get
        {
            nmList.RemoveAll(nm => nm == null);
            return nmList.Count;
        }
    }

    public delegate void D_OnNode(UI_Node n);

    /// <summary>
    /// Raised when a key (or SetCurrentNode with callback) makes a node current.
    /// </summary>
    public event D_OnNode E_OnUseKeySelectNode;
    /// <summary>
    /// Raised after the confirm key pressed the current node.
    /// </summary>
    public event D_OnNode E_OnUseKeyConfirmNode;
    /// <summary>
    /// Raised by the escape key.
    /// </summary>
    public event Data.D_Void E_OnClose;

    public UI_Node currentNode;
    /// <summary>
    /// While set, keys are ignored.
    /// </summary>
    public bool CloseKeyControl;
    /// <summary>
    /// Grows the current node; turn it off while something else animates the nodes' size.
    /// </summary>
    public bool useNodeScale = true;

    private UI_Node scaleNode;
    private int enableFrame = -1;

    private void OnEnable()
    {
        nmList.Remove(this);
        nmList.Add(this);
        // A key that opened this window in this frame must not also act inside it.
        enableFrame = Time.frameCount;
    }

    private void OnDisable()
    {
        nmList.Remove(this);
        if (scaleNode)
        {
            scaleNode.SetScale(false);
        }
        scaleNode = null;
    }

    /// <summary>
    /// Whether this manager is the one that answers keys.
    /// </summary>
    bool IsCurrentNodeManager()
    {
        nmList.RemoveAll(nm => nm == null);
        return nmList.Count > 0 && nmList[nmList.Count - 1] == this;
    }

    /// <summary>
    /// Makes a node current; with isCallback the change is reported through E_OnUseKeySelectNode
    /// as if a key had made it.
    /// </summary>
    public void SetCurrentNode(UI_Node node, bool isCallback = true)
    {
        currentNode = node;
        UpdateNodeScale();
        if (node != null && isCallback && E_OnUseKeySelectNode != null)
        {
            E_OnUseKeySelectNode(node);
        }
    }

    private void Update()
    {
        UpdateNodeScale();

        if (CloseKeyControl || !IsCurrentNodeManager() || Time.frameCount == enableFrame)
        {
            return;
        }

        if (XInput.IsPressKey(KeyCode.UpArrow))
        {
            Move(0);
        }
        else if (XInput.IsPressKey(KeyCode.DownArrow))
        {
            Move(1);
        }
        else if (XInput.IsPressKey(KeyCode.LeftArrow))
        {
            Move(2);
        }
        else if (XInput.IsPressKey(KeyCode.RightArrow))
        {
            Move(3);
        }
        else if (XInput.IsPressConfirmKey())
        {
            Confirm();
        }
        else if (XInput.IsPressEscKey())
        {
            if (E_OnClose != null)
            {
                E_OnClose();
            }
        }
    }

    /// <summary>
    /// Moves the current node: 0 up, 1 down, 2 left, 3 right.
    /// </summary>
    void Move(int dir)
    {
        UI_Node node = GetNextNode(currentNode, dir);
        if (node != null)
        {
            SetCurrentNode(node, true);
        }
    }

    /// <summary>
    /// Presses the current node's button (or flips its toggle), then reports the node.
    /// </summary>
    void Confirm()
    {
        UI_Node node = currentNode;
        if (node == null || !node.CanSelect())
        {
            return;
        }
        Button button = node.GetComponent<Button>();
        if (button != null && button.enabled && button.interactable)
        {
            button.onClick.Invoke();
        }
        Toggle toggle = node.GetComponent<Toggle>();
        if (toggle != null && toggle.enabled && toggle.interactable)
        {
            toggle.isOn = !toggle.isOn;
        }
        if (E_OnUseKeyConfirmNode != null)
        {
            E_OnUseKeyConfirmNode(node);
        }
    }

    /// <summary>
    /// The node's link in that direction (skipping hidden or disabled nodes along the same
    /// direction), else the next node below this manager for down and right, the previous one for
    /// up and left. With no current node the first node is chosen.
    /// </summary>
    UI_Node GetNextNode(UI_Node from, int dir)
    {
        List<UI_Node> nodes = new List<UI_Node>();
        foreach (UI_Node n in GetComponentsInChildren<UI_Node>())
        {
            if (n.CanSelect())
            {
                nodes.Add(n);
            }
        }
        if (nodes.Count == 0)
        {
            return null;
        }
        int index = from != null ? nodes.IndexOf(from) : -1;
        if (index < 0)
        {
            return nodes[0];
        }

        UI_Node link = from.GetLink(dir);
        for (int i = 0; link != null && !link.CanSelect() && i < nodes.Count + 8; i++)
        {
            link = link.GetLink(dir);
        }
        if (link != null && link.CanSelect())
        {
            return link;
        }

        int step = dir == 1 || dir == 3 ? 1 : -1;
        return nodes[(index + step + nodes.Count) % nodes.Count];
    }

    /// <summary>
    /// Grows the current node and restores the one grown before.
    /// </summary>
    void UpdateNodeScale()
    {
        UI_Node want = null;
        if (useNodeScale && currentNode != null && currentNode.useNodeScale && currentNode.CanSelect())
        {
            want = currentNode;
        }
        if (scaleNode == want)
        {
            return;
        }
        if (scaleNode)
        {
            scaleNode.SetScale(false);
        }
        if (want)
        {
            want.SetScale(true);
        }
        scaleNode = want;
    }
}
