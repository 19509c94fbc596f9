/*
 * Shows a Timer's label and time in a window, placed under the UI_TimerManager object when one is
 * found. Update copies timer.time_ into the text each frame. The window subscribes to the timer's
 * Callback and deletes itself when a non-looping timer fires.
 */
using UnityEngine;
using UnityEngine.UI;

[FunctionClassInfo(Name = "计时器窗口")]
public class UI_TimerWindow : MonoBehaviour {
  public Text label;
  public Text time;

  private Timer timer;
  [FunctionInfo(Name = "最后创建的计时器窗口")]
  public static UI_TimerWindow lastCreatedTimerWindow;

  private void Update() {
    if (timer) {
      SetTime(timer.time_);
    }
  }

  [FunctionInfo(Name = "创建计时器窗口", Text = "为·创建一个计时器窗口")]
  public static UI_TimerWindow Create(Timer timer) {
    UI_TimerWindow tw = OBJ.CreateUI("UI/UI_TimerWindow", null).GetComponent<UI_TimerWindow>();
    GameObject UImanager = GameObject.Find("UI_TimerManager");
    if (UImanager) {
      tw.transform.SetParent(UImanager.transform);
    }
    tw.SetTimer(timer);
    lastCreatedTimerWindow = tw;
    return tw;
  }
  [FunctionInfo(Name = "设置计时器窗口标题", Text = "设置·的标题为·")]
  public void SetLabel(string label) {
    this.label.text = label;
  }
  [FunctionInfo(Name = "计时器窗口标题", Text = "·的标题", Type = "R")]
  public string GetLabel() {
    return label.text;
  }
  [FunctionInfo(Name = "绑定计时器", Text = "将·绑定到·")]
  public void SetTimer(Timer timer) {
    // Unsubscribes from the previous timer so that only the currently bound timer can delete this
    // window.
    if (this.timer) {
      this.timer.Callback -= OnTimerRun;
    }
    this.timer = timer;
    SetLabel(timer.GetLabel());
    timer.Callback += OnTimerRun;
  }
  [FunctionInfo(Name = "删除计时器窗口", Text = "删除·")]
  public void Delete() {
    Destroy(gameObject);
  }
  public void SetTime(float time) {
    // The fraction is truncated. Under 60 seconds whole seconds are shown; otherwise minutes and
    // seconds are shown without padding, e.g. 125.7 gives "2:5".
    int t = (int)time;
    if (t < 60) {
      this.time.text = t.ToString();
    } else {
      this.time.text = (t / 60).ToString() + ":" + (t % 60).ToString();
    }
  }
  private void OnTimerRun() {
    if (!timer.isLoop) {
      Delete();
    }
  }
}
