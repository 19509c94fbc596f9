using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 获得面板
/// Lists what the player just got (an icon and a count each) until it is closed.
/// </summary>
public class UI_UnlockPanel : MonoBehaviour
{
    public RectTransform grid;
    public Button closeButton;
    public float rowHeight = 60;

    private int count;

    public static UI_UnlockPanel Create()
    {
        UI_UnlockPanel up = OBJ.CreateUI("UI/Game/UI_UnlockPanel").GetComponent<UI_UnlockPanel>();
        UI_Panel.Create(up.transform);
        return up;
    }

    private void Awake()
    {
        UI_NodeManager nm = GetComponent<UI_NodeManager>();
        if (nm != null)
        {
            nm.E_OnClose += Close;
            nm.SetCurrentNode(closeButton.GetComponent<UI_Node>(), false);
        }
    }

    /// <summary>
    /// One row: the icon, then the text (if any) and "x" with the count.
    /// </summary>
    public void Add(Sprite icon, string text, int count)
    {
        GameObject frame = OBJ.CreateUI("UI/Game/UI_UnlockPanelFrame", grid);
        frame.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -this.count * rowHeight);
        frame.GetComponent<Image>().sprite = icon;
        frame.GetComponentInChildren<Text>().text = (text != null ? text + " " : string.Empty) + "x" + count;
        this.count++;
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
