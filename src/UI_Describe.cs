using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 描述
/// A panel with a title and a text, shown while a unit stands at a sign. Its owner destroys it.
/// </summary>
public class UI_Describe : MonoBehaviour
{
    public Text labelText;
    public Text text;

    public static UI_Describe Create(string label, string text)
    {
        UI_Describe d = OBJ.CreateUI("UI/Game/UI_Describe").GetComponent<UI_Describe>();
        d.SetText(label, text);
        return d;
    }

    public void SetText(string label, string text)
    {
        labelText.text = label;
        this.text.text = text;
    }

    public void SetSize(Vector2 size)
    {
        GetComponent<RectTransform>().sizeDelta = size;
    }

    public void SetLabelFontSize(int size)
    {
        labelText.fontSize = size;
    }

    public void SetTextFontSize(int size)
    {
        text.fontSize = size;
    }
}
