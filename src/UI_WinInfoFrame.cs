/*
 * A line of text in the win panel, passed through TextData.GetText before display, that can start
 * hidden and appear after a delay through Timer.Create.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_WinInfoFrame : MonoBehaviour {
  public Text contentText;

  public static UI_WinInfoFrame Create(Transform parent) {
    UI_WinInfoFrame wif = OBJ.CreateUI("UI/Game/WinInfoFrame", parent).GetComponent<UI_WinInfoFrame>();
    return wif;
  }
  public void SetDisplayDelay(float time) {
    gameObject.SetActive(false);
    Timer.Create(Show, time);
  }
  private void Show() {
    gameObject.SetActive(true);
  }
  public void SetContent(string content) {
    contentText.text = TextData.GetText(content);
  }
  public void SetColor(Color c) {
    contentText.color = c;
  }
}
