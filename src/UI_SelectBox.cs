/*
 * One option button inside a UI_SelectBoxPanel. On a click it records itself as the last clicked
 * box, raises the static click event, hands itself to its owning panel, then runs its own
 * callback. The panel sets index and sbp when it creates the box. textValue and value hold extra
 * data for callers and are not displayed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[FunctionClassInfo(Name = "选择框")]
public class UI_SelectBox : MonoBehaviour {
  public Text text;

  public UI_Node node;

  private Button button;
  private UI_SelectBoxPanel sbp;

  //点击事件
  [FunctionInfo(Name = "下标", Text = "·的下标")]
  public int index;
  [FunctionInfo(Name = "最后创建的选择框")]
  public static UI_SelectBox lastCreatedSelectBox;
  [FunctionInfo(Name = "最后点击的选择框")]
  public static UI_SelectBox lastClickSelectBox;
  [FunctionInfo(Name = "当选择框被点击")]
  public static event Data.D_Void E_OnSelectBoxClick;
  public Data.D_Void De_OnClick;
  [FunctionInfo(Name = "选择框比较", Text = "···", Type = "R")]
  public bool SelectBoxComparison(ComparisonOperator2 co, UI_SelectBox sb) {
    return co.Get(sb == this);
  }
  //值
  private string textValue;
  private object value;

  private void Awake() {
    button = GetComponent<Button>();
    button.onClick.AddListener(OnClick);
  }
  public void OnClick() {
    lastClickSelectBox = this;
    if (E_OnSelectBoxClick != null) {
      E_OnSelectBoxClick();
    }
    // The panel may destroy itself here. Unity defers Destroy to the end of the frame, so
    // De_OnClick below still runs.
    if (sbp) {
      sbp.OnSelect(this);
    }
    if (De_OnClick != null) {
      De_OnClick();
    }
  }
  /// <summary>
  /// Replaces any earlier callback rather than adding to it.
  /// </summary>
  public void SetCallback(Data.D_Void callback) {
    De_OnClick = callback;
  }

  public static UI_SelectBox Create(Transform parent, UI_SelectBoxPanel sbp) {
    UI_SelectBox sb = OBJ.CreateUI("UI/Game/UI_SelectBox", parent).GetComponent<UI_SelectBox>();
    sb.sbp = sbp;
    lastCreatedSelectBox = sb;
    return sb;
  }
  public void SetTextValue(string tv) {
    textValue = tv;
  }
  public string GetTextValue() {
    return textValue;
  }
  public void SetValue(object obj) {
    value = obj;
  }
  public object GetValue() {
    return value;
  }
  [FunctionInfo(Name = "设置文本内容", Text = "设置·的文本内容为·")]
  public void SetText(string str) {
    text.text = str;
  }
  [FunctionInfo(Name = "文本内容", Text = "·的文本内容", Type = "R")]
  public string GetText() {
    return text.text;
  }
  public void SetButtonColor(Color c) {
    button.image.color = c;
  }
  public void SetTextColor(Color c) {
    text.color = c;
  }
}
