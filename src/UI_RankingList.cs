using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 排行榜
/// Shows a ranking list: the level, the player's own place when known, then one row per clearance
/// (UI_RankingListInfo: place, name, time).
/// </summary>
public class UI_RankingList : MonoBehaviour
{
    public Text labelText;
    public RectTransform grid;
    public float rowHeight = 40;

    private RankingList rl;
    private int rowCount;

    /// <summary>
    /// closeClick greys the rows and turns off their user menu.
    /// </summary>
    public static UI_RankingList Create(Transform parent, RankingList rl, bool closeClick)
    {
        UI_RankingList ui = OBJ.CreateUI("UI/Game/UI_RankingList", parent).GetComponent<UI_RankingList>();
        UI_Panel.Create(ui.transform);
        ui.Set(rl, closeClick);
        return ui;
    }

    private void Awake()
    {
        UI_NodeManager nm = GetComponent<UI_NodeManager>();
        if (nm != null)
        {
            nm.E_OnClose += Close;
        }
    }

    void Set(RankingList rl, bool closeClick)
    {
        this.rl = rl;
        labelText.text = "排行榜";
        if (rl == null)
        {
            return;
        }
        if (rl.gid != null)
        {
            labelText.text += " - " + rl.gid.name;
        }
        if (rl.playerRanking > 0)
        {
            AddRow().SetText("你的排名：" + rl.playerRanking);
        }
        if (rl.cis == null || rl.cis.Length <= 0)
        {
            AddRow().SetText("暂无排名");
            return;
        }
        for (int i = 0; i < rl.cis.Length; i++)
        {
            if (rl.cis[i] == null)
            {
                continue;
            }
            UI_RankingListInfo rli = AddRow();
            rli.Set(this);
            rli.Set(rl.cis[i]);
            if (closeClick)
            {
                rli.SetButtonActive(false);
            }
        }
    }

    UI_RankingListInfo AddRow()
    {
        UI_RankingListInfo rli = UI_RankingListInfo.Create(grid);
        rli.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -rowCount * rowHeight);
        rowCount++;
        return rli;
    }

    public RankingList GetRankingList()
    {
        return rl;
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
