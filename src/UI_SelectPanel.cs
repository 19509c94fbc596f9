using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A list (or a row of tabs) of UI_SelectFrame entries of which one at a time is selected.
/// Entries are made from the view at framePath under the grid, or made by the caller and handed to
/// Add. List may be reordered by the caller; Sort then applies its order to the screen.
/// </summary>
public class UI_SelectPanel : MonoBehaviour
{
    /// <summary>
    /// Parent of the entries; the first grid below the panel when not set.
    /// </summary>
    public GridLayoutGroup grid;
    /// <summary>
    /// View of the entries that Add(string) makes.
    /// </summary>
    public string framePath = "UI/UI_SelectFrame";
    /// <summary>
    /// Select the first entry once entries have been added to an empty panel and nothing was
    /// selected by the end of that frame.
    /// </summary>
    public bool autoSelect = true;
    /// <summary>
    /// Clicking the selected entry again deselects it.
    /// </summary>
    public bool canCancel;
    /// <summary>
    /// Clicking the selected entry again raises E_OnSelect again (a list of buttons).
    /// </summary>
    public bool canRepeat;
    /// <summary>
    /// Text colour given to entries as they are added; a zero alpha keeps the view's colour.
    /// </summary>
    public Color fontColor_New = new Color(0, 0, 0, 0);

    public delegate void D_OnSelect(UI_SelectFrame sf);
    public delegate void D_OnSelect_C(UI_SelectFrame sf, bool isCancel);

    /// <summary>
    /// Raised when an entry is selected.
    /// </summary>
    public event D_OnSelect E_OnSelect;
    /// <summary>
    /// Raised when an entry is selected (isCancel false) or deselected through CancelSelect (true).
    /// </summary>
    public event D_OnSelect_C E_OnSelect_C;
    /// <summary>
    /// Raised when an entry is clicked twice quickly.
    /// </summary>
    public event D_OnSelect E_OnDoubleClick;

    private List<UI_SelectFrame> list = new List<UI_SelectFrame>();
    private UI_SelectFrame currentSelectFrame;
    private UI_SelectFrame lastSelectFrame;
    private int lastSelectIndex = -1;
    private bool pendingAutoSelect;

    /// <summary>
    /// The entries in their order.
    /// </summary>
    public List<UI_SelectFrame> List
    {
        get { return list; }
    }

    /// <summary>
    /// Index of the most recently selected entry at the time it was selected.
    /// </summary>
    public int LastSelectIndex
    {
        get
        {
            if (currentSelectFrame != null)
            {
                return list.IndexOf(currentSelectFrame);
            }
            return lastSelectIndex;
        }
    }

    private void Awake()
    {
        if (grid == null)
        {
            grid = GetComponentInChildren<GridLayoutGroup>(true);
        }
    }

    private void LateUpdate()
    {
        if (pendingAutoSelect)
        {
            pendingAutoSelect = false;
            if (autoSelect && currentSelectFrame == null)
            {
                AutoSelect();
            }
        }
    }

    Transform FrameParent
    {
        get
        {
            if (grid == null)
            {
                grid = GetComponentInChildren<GridLayoutGroup>(true);
            }
            if (grid != null)
            {
                return grid.transform;
            }
            return transform;
        }
    }

    #region 添加与删除

    /// <summary>
    /// Adds an entry showing text, with text as its value.
    /// </summary>
    public UI_SelectFrame Add(string text)
    {
        GameObject go = OBJ.CreateUI(framePath, FrameParent);
        UI_SelectFrame sf = go.GetComponent<UI_SelectFrame>();
        sf.OnAwake();
        sf.Set(text);
        Add(sf);
        return sf;
    }

    /// <summary>
    /// Adds an entry showing text whose object is value and whose value is value when it is a
    /// string (null for none).
    /// </summary>
    public UI_SelectFrame Add(string text, object value)
    {
        UI_SelectFrame sf = Add(text);
        sf.obj = value;
        sf.value = value as string;
        return sf;
    }

    /// <summary>
    /// Adds an entry made by the caller.
    /// </summary>
    public UI_SelectFrame Add(UI_SelectFrame sf)
    {
        if (sf == null || list.Contains(sf))
        {
            return sf;
        }
        if (list.Count <= 0)
        {
            pendingAutoSelect = true;
        }
        if (sf.transform.parent != FrameParent)
        {
            sf.transform.SetParent(FrameParent, false);
        }
        sf.panel = this;
        if (fontColor_New.a > 0)
        {
            sf.SetTextColor(fontColor_New);
        }
        sf.SetSelected(false);
        list.Add(sf);
        return sf;
    }

    /// <summary>
    /// Removes and destroys an entry.
    /// </summary>
    public void Remove(UI_SelectFrame sf)
    {
        if (sf == null)
        {
            return;
        }
        Forget(sf);
        sf.panel = null;
        Destroy(sf.gameObject);
    }

    /// <summary>
    /// Removes and destroys every entry.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null)
            {
                list[i].panel = null;
                Destroy(list[i].gameObject);
            }
        }
        list.Clear();
        currentSelectFrame = null;
        lastSelectFrame = null;
        pendingAutoSelect = false;
    }

    void Forget(UI_SelectFrame sf)
    {
        if (currentSelectFrame == sf)
        {
            lastSelectIndex = list.IndexOf(sf);
            currentSelectFrame = null;
        }
        if (lastSelectFrame == sf)
        {
            lastSelectFrame = null;
        }
        list.Remove(sf);
    }

    /// <summary>
    /// An entry destroyed by someone else leaves the list.
    /// </summary>
    public void OnFrameDestroy(UI_SelectFrame sf)
    {
        if (list.Contains(sf))
        {
            Forget(sf);
        }
    }

    #endregion

    #region 选择

    /// <summary>
    /// Selects the entry at index; an index outside the list deselects.
    /// </summary>
    public void Select(int index)
    {
        if (index < 0 || index >= list.Count)
        {
            SelectToNull();
            lastSelectIndex = index;
            return;
        }
        Select(list[index]);
    }

    /// <summary>
    /// Selects the first entry whose value is value; nothing happens when there is none.
    /// </summary>
    public void Select(string value)
    {
        if (value == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].value == value)
            {
                Select(list[i]);
                return;
            }
        }
    }

    /// <summary>
    /// Selects an entry of this panel and raises E_OnSelect. The selected entry again: raised again
    /// when canRepeat, deselected when canCancel.
    /// </summary>
    public void Select(UI_SelectFrame sf)
    {
        if (sf == null || !list.Contains(sf))
        {
            return;
        }
        pendingAutoSelect = false;

        if (sf == currentSelectFrame)
        {
            if (canRepeat)
            {
                RaiseSelect(sf);
            }
            else if (canCancel)
            {
                CancelSelect();
            }
            return;
        }

        if (!sf.CanSelect())
        {
            return;
        }

        if (currentSelectFrame != null)
        {
            currentSelectFrame.SetSelected(false);
            lastSelectFrame = currentSelectFrame;
        }
        currentSelectFrame = sf;
        lastSelectIndex = list.IndexOf(sf);
        sf.SetSelected(true);

        RaiseSelect(sf);
    }

    void RaiseSelect(UI_SelectFrame sf)
    {
        if (E_OnSelect != null)
        {
            E_OnSelect(sf);
        }
        if (E_OnSelect_C != null)
        {
            E_OnSelect_C(sf, false);
        }
    }

    /// <summary>
    /// With canCancel, deselects the current entry and raises E_OnSelect_C with isCancel.
    /// </summary>
    public void CancelSelect()
    {
        if (!canCancel || currentSelectFrame == null)
        {
            return;
        }
        UI_SelectFrame sf = currentSelectFrame;
        SelectToNull();
        if (E_OnSelect_C != null)
        {
            E_OnSelect_C(sf, true);
        }
    }

    /// <summary>
    /// Deselects without raising anything.
    /// </summary>
    public void SelectToNull()
    {
        pendingAutoSelect = false;
        if (currentSelectFrame != null)
        {
            currentSelectFrame.SetSelected(false);
            lastSelectFrame = currentSelectFrame;
            lastSelectIndex = list.IndexOf(currentSelectFrame);
            currentSelectFrame = null;
        }
    }

    /// <summary>
    /// When nothing is selected, selects the entry last selected if it is still there and can be
    /// selected, else the first one that can.
    /// </summary>
    public void AutoSelect()
    {
        if (currentSelectFrame != null)
        {
            return;
        }
        if (lastSelectIndex >= 0 && lastSelectIndex < list.Count && list[lastSelectIndex].CanSelect())
        {
            Select(list[lastSelectIndex]);
            return;
        }
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].CanSelect())
            {
                Select(list[i]);
                return;
            }
        }
    }

    public void OnDoubleClickFrame(UI_SelectFrame sf)
    {
        if (E_OnDoubleClick != null)
        {
            E_OnDoubleClick(sf);
        }
    }

    public UI_SelectFrame GetCurrentSelectFrame()
    {
        return currentSelectFrame;
    }

    /// <summary>
    /// The entry that was selected before the current one.
    /// </summary>
    public UI_SelectFrame GetLastSelectFrame()
    {
        return lastSelectFrame;
    }

    #endregion

    #region 顺序

    public UI_SelectFrame GetSelectFrame(int index)
    {
        if (index < 0 || index >= list.Count)
        {
            return null;
        }
        return list[index];
    }

    public int GetSelectFrameCount()
    {
        return list.Count;
    }

    /// <summary>
    /// Position of an entry in List, -1 when it is not there.
    /// </summary>
    public int GetSelectFrameIndex(UI_SelectFrame sf)
    {
        if (sf == null)
        {
            return -1;
        }
        return list.IndexOf(sf);
    }

    /// <summary>
    /// Moves an entry to index (clamped to the list) and applies the order; select also selects
    /// it.
    /// </summary>
    public void SetSelectFrameIndex(UI_SelectFrame sf, int index, bool select)
    {
        if (sf == null || !list.Contains(sf))
        {
            return;
        }
        list.Remove(sf);
        index = Mathf.Clamp(index, 0, list.Count);
        list.Insert(index, sf);
        Sort();
        if (select)
        {
            Select(sf);
        }
    }

    /// <summary>
    /// Applies the order of List to the entries on screen and to the keyboard links.
    /// </summary>
    public void Sort()
    {
        list.RemoveAll(sf => sf == null);
        for (int i = 0; i < list.Count; i++)
        {
            list[i].transform.SetSiblingIndex(i);
        }
        NodeSort();
    }

    /// <summary>
    /// Links the entries' nodes in List order for keyboard and gamepad: up and left to the one
    /// before, down and right to the one after.
    /// </summary>
    public void NodeSort()
    {
        UI_Node last = null;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == null || list[i].node == null)
            {
                continue;
            }
            UI_Node n = list[i].node;
            n.up = last;
            n.left = last;
            n.down = null;
            n.right = null;
            if (last != null)
            {
                last.down = n;
                last.right = n;
            }
            last = n;
        }
    }

    #endregion
}
