using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏信息面板
/// The list of official levels: one UI_GameInfoBox per level, picked by a click or by the keys
/// (nm). Picking raises E_OnSelect. Closing only hides the panel; Show brings it back as it was.
/// </summary>
public class UI_GameInfoPanel : MonoBehaviour
{
    public delegate void D_OnSelect(UI_GameInfoBox gib);

    public event D_OnSelect E_OnSelect;

    public RectTransform grid;
    public UI_NodeManager nm;
    /// <summary>
    /// Boxes in a row.
    /// </summary>
    public int column = 4;
    public Vector2 cellSize = new Vector2(400, 300);

    private List<UI_GameInfoBox> list = new List<UI_GameInfoBox>();

    public static UI_GameInfoPanel Create()
    {
        UI_GameInfoPanel gip = OBJ.CreateUI("UI/UI_GameInfoPanel").GetComponent<UI_GameInfoPanel>();
        UI_Panel.Create(gip.transform);
        return gip;
    }

    private void Awake()
    {
        nm.E_OnClose += Close;
    }

    /// <summary>
    /// Adds a box for the level, after the ones before.
    /// </summary>
    public UI_GameInfoBox Add(GameInfo gi)
    {
        UI_GameInfoBox gib = UI_GameInfoBox.Create(grid);
        int n = list.Count;
        gib.GetComponent<RectTransform>().anchoredPosition = new Vector2((n % column) * cellSize.x, -(n / column) * cellSize.y);
        gib.Set(gi);
        gib.E_OnSelect += OnSelect;
        list.Add(gib);
        if (nm.currentNode == null)
        {
            nm.SetCurrentNode(gib.GetComponent<UI_Node>(), false);
        }
        return gib;
    }

    void OnSelect(UI_GameInfoBox gib)
    {
        if (E_OnSelect != null)
        {
            E_OnSelect(gib);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
