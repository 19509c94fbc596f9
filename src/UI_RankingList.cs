using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 排行榜
/// Shows a ranking list: the level, the player's own place when known, then one row per clearance
/// (UI_RankingListInfo: place, name, time). For a level that it knows, 观看录像 lets rows be chosen, then starts the
/// level in replay mode with the chosen players' recordings.
/// </summary>
public class UI_RankingList : MonoBehaviour
{
    public Text labelText;
    public RectTransform grid;
    public float rowHeight = 40;
    public GameObject playbackButton;
    public Text playbackText;

    private RankingList rl;
    private int rowCount;
    private List<UI_RankingListInfo> rows = new List<UI_RankingListInfo>();
    private List<string> chosen;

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
        playbackButton.SetActive(rl != null && rl.gid != null && rl.cis != null && rl.cis.Length > 0 && !closeClick);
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
            rows.Add(rli);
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

    /// <summary>
    /// 观看录像: the first click turns the rows to choosing; the next plays the chosen recordings.
    /// </summary>
    public void OnClickPlayback()
    {
        if (chosen == null)
        {
            chosen = new List<string>();
            foreach (UI_RankingListInfo rli in rows)
            {
                rli.De_OnSelect = OnSelectRow;
            }
            labelText.text = "选择要观看的录像";
            playbackText.text = "开始回放";
        }
        else if (chosen.Count > 0)
        {
            Game.gli.uRecArray = chosen.ToArray();
            StartPlayback(null);
        }
    }

    void OnSelectRow(UI_RankingListInfo rli)
    {
        chosen.Remove(rli.GetUserID());
        if (rli.isSelect)
        {
            chosen.Add(rli.GetUserID());
        }
    }

    /// <summary>
    /// Starts the level in replay mode, downloading it first when there is no local copy.
    /// </summary>
    void StartPlayback(UI_ServerDownPanel sdp)
    {
        rl.gid.LoadLocalPath();
        if (rl.gid.LocalPath == null)
        {
            UI_ServerDownPanel.Create_ID(rl.gid.id, StartPlayback);
            return;
        }
        Game.LoadGame(new GameInfo { gid = rl.gid }, GameLoadInfo.GameLoadMode.Custom, GameMode.Playback);
        Close();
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
