/*
 * Shows one ranking entry (rank, name, time) as a clickable row that works in one of two modes,
 * chosen by whether De_OnSelect is set. With a handler, a click toggles isSelect, tints the row
 * and passes the row to the handler. Without one, a click on an entry with a user id opens a
 * select-box panel. Its choice opens the user panel, opens a report input, or sends a delete
 * request through ClientControl. Set(UI_RankingList) should be called before clicks, because the
 * delete option and the delete request both read the list's game info.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UI_RankingListInfo : MonoBehaviour {
  public Text rankingText;
  public Text nameText;
  public Text timeText;

  private Image bottomImage;
  private Button button;

  public delegate void D_OnSelect(UI_RankingListInfo rli);
  public D_OnSelect De_OnSelect;
  public bool isSelect;

  private UI_RankingList rl;
  private ClearanceInfo ci;

  /// <summary>
  /// Set by SetButtonActive. Once it is true, clicks are ignored and Set(ClearanceInfo) no longer
  /// applies the rank tint.
  /// </summary>
  private bool closeClick;

  /// <summary>
  /// The Image and the Button are looked up on this same object. bottomImage is used elsewhere
  /// without a null check, so the object needs an Image.
  /// </summary>
  private void Awake() {
    bottomImage = GetComponent<Image>();
    button = GetComponent<Button>();
    if (button != null) {
      button.onClick.AddListener(OnClick);
    }
  }

  //点击排名信息
  private void OnClick() {
    if (closeClick) { return; }
    if (De_OnSelect != null) {
      // In selection mode the row tint follows isSelect, and the handler receives this row so it
      // can read isSelect itself.
      isSelect = !isSelect;
      if (isSelect) {
        bottomImage.color = new Color(0, 0.4f, 1, 0.5f);
      } else {
        bottomImage.color = Color.white;
      }
      De_OnSelect(this);
      return;
    }
    if (ci != null && ci.u != null && ci.u.Length > 0) {
      UI_SelectBoxPanel pi = UI_SelectBoxPanel.Create("用户信息");
      pi.Add("查看信息");
      pi.Add("举报");
      if (ci != null && rl != null) {
        // && binds tighter than ||, so delete is offered in three cases: the user info allows
        // deleting rankings, the list's game belongs to the current user, or the current user made
        // this entry.
        if ((User.GetUserInfo() != null && User.GetUserInfo().CanDeleteRL()) || (rl.GetRankingList() != null && rl.GetRankingList().gid != null && rl.GetRankingList().gid.user == User.GetUserID() || User.GetUserID() == ci.u)) {
          pi.Add("删除");
          Debug.Log(ci.u);
        }
      }
      pi.AddCanacel();
      pi.E_OnSelect += OnSelectBoxEnd;
    }
  }
  /// <summary>
  /// Branches on the label text, so these strings must match those passed to pi.Add in OnClick. The
  /// cancel box matches none of them and does nothing here.
  /// </summary>
  private void OnSelectBoxEnd(UI_SelectBox sb) {
    if (sb.GetText() == "举报") {
      UI_TextInputBox.Create(OnReportInputEnd, "请输入举报原因");
    } else if (sb.GetText() == "删除") {
      UI_Confirmed.Create("确定这么做吗", "你确定要删除这个排名吗", OnDeleteRankingListInfo);
    } else if (sb.GetText() == "查看信息") {
      UI_UserPanel_New.Creator(ci.u);
    }
  }
  private void OnReportInputEnd(string text) {
    GameInfoData gid = null;
    if (rl != null && rl.GetRankingList() != null) {
      gid = rl.GetRankingList().gid;
    }
    // gid stays null when no list or ranking data is set, and the report is still sent.
    User.Report("CI", text, ci.u, gid, ci);
  }
  private void OnDeleteRankingListInfo() {
    if (ci == null || rl == null || rl.GetRankingList() == null || rl.GetRankingList().gid == null) {
      return;
    }
    ClientControl.Send(new JsonTI() {
      type = "<DRLI>", ci = ci, userInfo = User.GetUserInfo(), content = rl.GetRankingList().gid.id
    }, OnDeleteRankingListInfoEnd);
  }
  private void OnDeleteRankingListInfoEnd(JsonTI jti) {
    if (jti.IsError()) {
      UI_InfoBox.Create("删除失败", "删除失败\n\n" + jti.GetErrorText());
    } else {
      UI_InfoBox.Create("删除成功", "删除成功\n重新载入后刷新");
    }
  }

  public static UI_RankingListInfo Create(Transform parent) {
    UI_RankingListInfo rli = OBJ.CreateUI("UI/Game/UI_RankingListInfo", parent).GetComponent<UI_RankingListInfo>();
    return rli;
  }

  public void Set(UI_RankingList rl) {
    this.rl = rl;
  }
  public void Set(ClearanceInfo ci) {
    this.ci = ci;
    if (ci != null) {
      // Rank tints are applied only in plain mode, with no select handler and clicks not closed,
      // so selection and disabled colours are not overwritten. Ranks other than 1 to 3 keep the
      // current colour.
      if (De_OnSelect == null && !closeClick) {
        if (ci.r == 1) {
          bottomImage.color = new Color(255f/255f, 215f/255f, 0);
        } else if (ci.r == 2) {
          bottomImage.color = new Color(192f/255f, 192f/255f, 192f/255f);
        } else if (ci.r == 3) {
          bottomImage.color = new Color(191f/255f, 171f/255f, 111f/255f);
        }
      }
      SetNameText(ci.n);
      SetRankingText(ci.r.ToString());
      // Time is shown with three decimals, e.g. 12.3456 becomes "12.346".
      SetTimeText(ci.t.ToString("f3"));
    }
  }
  /// <summary>
  /// Turns the row into a single line of text. Rank and time are cleared, and the name is
  /// left-aligned, allowed to overflow horizontally and coloured blue.
  /// </summary>
  public void SetText(string text) {
    SetRankingText(string.Empty);
    SetTimeText(string.Empty);
    SetNameText(text);
    nameText.alignment = TextAnchor.MiddleLeft;
    nameText.horizontalOverflow = HorizontalWrapMode.Overflow;
    nameText.color = Color.blue;
  }
  public void SetRankingText(string text) {
    rankingText.text = text;
  }
  public void SetNameText(string text) {
    nameText.text = text;
  }
  public void SetTimeText(string text) {
    timeText.text = text;
  }
  public string GetUserID() {
    if (ci != null) {
      return ci.u;
    }
    return null;
  }
  /// <summary>
  /// The argument is not read. Each call greys the row and its texts and blocks further clicks.
  /// </summary>
  public void SetButtonActive(bool be) {
    Color ye = new Color(0.25f, 0.25f, 0.25f, 0.1f);
    Color text = new Color(0, 0, 0, 0.25f);
    bottomImage.color = ye;

    nameText.color = text;
    rankingText.color = text;
    timeText.color = text;

    closeClick = true;
  }
}
