using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 物品面板
/// The items of a unit's item control in a grid; one is selected, by a click, by Select or by the
/// direction keys (Select_Offset), and each selection is reported through E_OnSelectItemFrame.
/// </summary>
public class UI_ItemPanel : MonoBehaviour
{
    public delegate void D_OnSelectItemFrame(UI_ItemFrame itf);

    public event D_OnSelectItemFrame E_OnSelectItemFrame;

    public RectTransform grid;
    /// <summary>
    /// Frames in a row.
    /// </summary>
    public int column = 5;
    public Vector2 cellSize = new Vector2(100, 120);

    private List<UI_ItemFrame> list = new List<UI_ItemFrame>();
    private int index = -1;

    /// <summary>
    /// Opens the panel with the items ic holds, in its order.
    /// </summary>
    public static UI_ItemPanel Create(SK_ItemControl ic)
    {
        UI_ItemPanel ip = OBJ.CreateUI("UI/Game/UI_ItemPanel").GetComponent<UI_ItemPanel>();
        for (int i = 0; i < ic.list.Count; i++)
        {
            if (ic.list[i] == null)
            {
                continue;
            }
            UI_ItemFrame itf = UI_ItemFrame.Create(ip.grid, ip, ic.list[i]);
            int n = ip.list.Count;
            itf.GetComponent<RectTransform>().anchoredPosition = new Vector2((n % ip.column) * ip.cellSize.x, -(n / ip.column) * ip.cellSize.y);
            itf.SetSelect(false);
            ip.list.Add(itf);
        }
        return ip;
    }

    /// <summary>
    /// Selects the frame of this item; an item not in the panel changes nothing.
    /// </summary>
    public void Select(ItemData id)
    {
        Select(list.FindIndex(itf => itf.id == id));
    }

    /// <summary>
    /// Moves the selection one frame right or left (x) and one row down or up (y), wrapping round.
    /// </summary>
    public void Select_Offset(Vector2 axis)
    {
        if (list.Count <= 0)
        {
            return;
        }
        int step = 0;
        if (axis.x > 0) step += 1;
        else if (axis.x < 0) step -= 1;
        if (axis.y < 0) step += column;
        else if (axis.y > 0) step -= column;
        int i = index < 0 ? 0 : index + step;
        i %= list.Count;
        if (i < 0)
        {
            i += list.Count;
        }
        Select(i);
    }

    void Select(int i)
    {
        if (i < 0 || i >= list.Count)
        {
            return;
        }
        index = i;
        for (int j = 0; j < list.Count; j++)
        {
            list[j].SetSelect(j == i);
        }
        if (E_OnSelectItemFrame != null)
        {
            E_OnSelectItemFrame(list[i]);
        }
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
