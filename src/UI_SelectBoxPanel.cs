/*
 * Builds a modal list of UI_SelectBox options; the game is paused while the panel is enabled and
 * resumed when it is disabled or destroyed. Add appends a box, links its navigation node into a
 * ring with the others and flags a refresh. Update then applies paging, adds page buttons when
 * needed, and adds the cancel box if it was requested or the list is empty. OnSelect routes every
 * click: page buttons move the window, the confirm box reports the multiple selection, and other
 * boxes report one choice through E_OnSelect. Every click except paging or a multiple-mode toggle
 * closes the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[FunctionClassInfo(Name = "选择框面板")]
public class UI_SelectBoxPanel : MonoBehaviour {
  [FunctionInfo(Name = "最后创建的选择框面板")]
  public static UI_SelectBoxPanel lastCreatedSelectBoxPanel;

  //标题
  private RectTransform rt;
  public GridLayoutGroup grid;
  public UI_NodeManager nm;

  public Text label;

  //选择列表
  private int sbIndex;
  /// <summary>
  /// Set whenever the list or the page changes. Update does its work once and then clears it.
  /// </summary>
  private bool isUpdate;
  /// <summary>
  /// Counts only ordinary options. The helpers that add cancel, confirm and page buttons each
  /// adjust it so paging ignores those buttons.
  /// </summary>
  private int sbCount;
  /// <summary>
  /// Page size: at most 10 ordinary options are active at once.
  /// </summary>
  private int sbLength = 10;

  private bool isAddCancel;
  private UI_SelectBox cancelButton;

  private bool isMultiple;
  private UI_SelectBox confirmButton;

  private UI_SelectBox upButton;
  private UI_SelectBox downButton;

  public delegate void D_OnSelect(UI_SelectBox sb);
  public D_OnSelect E_OnSelect;
  public delegate void D_OnSelect_Array(UI_SelectBox[] sbs);
  public D_OnSelect_Array E_OnSelect_Array;

  private List<UI_SelectBox> list = new List<UI_SelectBox>();
  /// <summary>
  /// Created on the first toggle in multiple mode, and stays null if nothing was toggled.
  /// </summary>
  private List<UI_SelectBox> multipleList;

  private void Awake() {
    rt = GetComponent<RectTransform>();
  }
  private void UpdateGrid() {
    // Cell width follows the panel width minus 40, e.g. a 440-wide panel gives 400-wide cells, and
    // the cell height is kept.
    grid.cellSize = new Vector2(rt.sizeDelta.x - 40, grid.cellSize.y);
  }
  private void OnEnable() {
    Game.Pause();
  }
  private void OnDisable() {
    Game.Recovery();
  }

  [FunctionInfo(Name = "创建", Text = "创建一个选择框面板，标题为·")]
  public static UI_SelectBoxPanel Create(string label) {
    UI_SelectBoxPanel sbp = OBJ.CreateUI("UI/Game/UI_SelectBoxPanel", null).GetComponent<UI_SelectBoxPanel>();
    // The panel is created without a parent and handed to UI_Panel.Create. isUpdate makes the
    // first Update lay out pages and the cancel box even if no option is added.
    UI_Panel.Create(sbp.transform);
    sbp.SetLabel(label);
    sbp.UpdateGrid();
    lastCreatedSelectBoxPanel = sbp;
    sbp.isUpdate = true;
    return sbp;
  }
  [FunctionInfo(Name = "设置标题", Text = "设置·的标题为·")]
  public void SetLabel(string label) {
    this.label.text = label;
  }
  [FunctionInfo(Name = "标题", Text = "·的标题")]
  public string GetLabel() {
    return label.text;
  }
  //添加一个选择框
  [FunctionInfo(Name = "添加", Text = "为·添加一个内容为·的选择框")]
  public UI_SelectBox Add(string str) {
    UI_SelectBox sb = UI_SelectBox.Create(grid.transform, this);
    sb.SetText(str);
    // index is the position in list and counts any special buttons added before this box.
    sb.index = list.Count;
    list.Add(sb);
    isUpdate = true;

    // Each new box is linked with the previous one, down/right one way and up/left the other. With
    // A, B and C added, downward runs A→B→C, and the links at 330 close the ring from C back to A.
    if (list.Count > 1) {
      list[list.Count - 2].node.down = list[list.Count - 1].node;
      list[list.Count - 2].node.right = list[list.Count - 1].node;
      if (list.Count > 2) {
        list[list.Count - 2].node.up = list[list.Count - 3].node;
        list[list.Count - 2].node.left = list[list.Count - 3].node;
      }

      list[list.Count - 1].node.up = list[list.Count - 2].node;
      list[list.Count - 1].node.left = list[list.Count - 2].node;
    }
    // The first box gets focus, so navigation starts there.
    if (list.Count == 1) {
      nm.SetCurrentNode(list[0].node);
    }
    if (list.Count > 1) {
      list[0].node.up = list[list.Count - 1].node;
      list[0].node.left = list[list.Count - 1].node;
      list[list.Count - 1].node.down = list[0].node;
      list[list.Count - 1].node.right = list[0].node;
    }

    sbCount++;

    return sb;
  }
  public void AddArray(string[] strs) {
    if (strs == null) { return; }
    for (int i = 0; i < strs.Length; i++) {
      Add(strs[i]);
    }
  }

  /// <summary>
  /// Shows only options inside the current page window, e.g. with sbIndex 10 and sbLength 10, options
  /// 11 to 20. Cancel, confirm and the page buttons are not counted and are left as they are.
  /// </summary>
  private void Update() {
    if (isUpdate) {
      int pos = 0;
      for (int i = 0; i < list.Count; i++) {
        if (list[i] == cancelButton || list[i] == confirmButton || list[i] == upButton || list[i] == downButton) { continue; }
        // pos counts only ordinary options. With sbIndex 0 and 12 options, the first 10 are shown
        // and the last 2 hidden.
        if (pos < sbIndex || pos >= sbIndex + sbLength) {
          list[i].gameObject.SetActive(false);
        } else {
          list[i].gameObject.SetActive(true);
        }
        pos++;
      }
      // Page buttons are added only once, because AddUp and AddDown return early after that. With
      // sbCount 12 and sbIndex 0, up is hidden (0 > 0 is false) and down is shown (12 - 0 > 10).
      if (sbCount > sbLength) {
        AddUp();
        AddDown();
        upButton.gameObject.SetActive(sbIndex > 0);
        downButton.gameObject.SetActive(sbCount - sbIndex > sbLength);
      }
      // An empty panel still gets a cancel box, so it can always be closed.
      if (isAddCancel || list.Count <= 0) {
        AddCanacel_();
        isAddCancel = false;
      }
      isUpdate = false;
    }
  }
  //添加一个取消按钮
  [FunctionInfo(Name = "添加取消按钮", Text = "为·添加一个取消按钮")]
  public void AddCanacel() {
    isAddCancel = true;
    isUpdate = true;
  }
  private void AddCanacel_() {
    cancelButton = Add("取消选择");
    sbCount--;
    cancelButton.SetButtonColor(new Color(0.75f, 0.75f, 0.75f, 0.5f));
    // Closing through the node manager also closes the panel.
    nm.E_OnClose += Close;
  }

  /// <summary>
  /// The decrement before Add offsets the increment inside Add, so confirm is not counted as an
  /// option.
  /// </summary>
  public void OpenMultiple() {
    isMultiple = true;
    sbCount--;
    confirmButton = Add("确定");
    confirmButton.SetButtonColor(new Color(0.75f, 0.75f, 0.75f, 0.5f));
  }

  public void AddUp() {
    if (upButton != null) { return; }
    upButton = Add("上一页");
    sbCount--;
    upButton.SetButtonColor(new Color(0.75f, 0.75f, 0.75f, 0.5f));
  }
  public void AddDown() {
    if (downButton != null) { return; }
    downButton = Add("下一页");
    sbCount--;
    downButton.SetButtonColor(new Color(0.75f, 0.75f, 0.75f, 0.5f));
  }

  public void OnSelect(UI_SelectBox sb) {
    if (sb == downButton || sb == upButton) {
      if (sb == downButton) {
        if (sbLength > list.Count - sbIndex) {
          sbIndex = list.Count - sbIndex;
        } else {
          sbIndex = sbIndex + sbLength;
        }
      } else if (sb == upButton) {
        // Moving back clamps at 0, e.g. from 5 with page size 10 it goes to 0.
        if (sbIndex - sbLength < 0) {
          sbIndex = 0;
        } else {
          sbIndex = sbIndex - sbLength;
        }
      }
      isUpdate = true;
      // Update runs at once so active states are current before focus is chosen. If the pressed
      // page button is now hidden, focus moves to the other one.
      Update();
      if (sb == downButton) {
        if (downButton.gameObject.activeSelf) {
          nm.SetCurrentNode(downButton.node);
        } else {
          nm.SetCurrentNode(upButton.node);
        }
      } else if (sb == upButton) {
        if (upButton.gameObject.activeSelf) {
          nm.SetCurrentNode(upButton.node);
        } else {
          nm.SetCurrentNode(downButton.node);
        }
      }
    } else if (sb == confirmButton) {
      // Confirm sends the toggled boxes in toggle order, or an empty array if none were toggled,
      // then closes.
      if (multipleList != null) {
        if (E_OnSelect_Array != null) {
          E_OnSelect_Array(multipleList.ToArray());
        }
      } else {
        if (E_OnSelect_Array != null) {
          E_OnSelect_Array(new UI_SelectBox[0]);
        }
      }
      Close();
    } else {
      if (sb != cancelButton) {
        // In multiple mode a click toggles the box in multipleList with a blue tint and leaves the
        // panel open.
        if (isMultiple) {
          if (multipleList == null) {
            multipleList = new List<UI_SelectBox>();
          }
          if (multipleList.Contains(sb)) {
            sb.SetButtonColor(Color.white);
            multipleList.Remove(sb);
          } else {
            sb.SetButtonColor(new Color(0, 0.4f, 1, 0.5f));
            multipleList.Add(sb);
          }
          return;
        } else {
          if (E_OnSelect != null) {
            E_OnSelect(sb);
          }
        }
      }
      // Reached after a single choice has been reported, or when the cancel box is clicked. Cancel
      // never reaches E_OnSelect.
      Close();
    }
  }

  [FunctionInfo(Name = "关闭", Text = "关闭·")]
  public void Close() {
    Destroy(gameObject);
  }

  private void OnClickUp() {
  }
  private void OnClickDown() {
  }
}
