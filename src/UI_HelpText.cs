using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 帮助文本
/// Put on an object, it shows a help text beside it while the pointer is over it.
/// </summary>
public class UI_HelpText : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private string text;
    private GameObject tip;

    /// <summary>
    /// Gives target the help text (replacing one it had).
    /// </summary>
    public static UI_HelpText Create(GameObject target, string text)
    {
        UI_HelpText ht = target.GetComponent<UI_HelpText>();
        if (ht == null)
        {
            ht = target.AddComponent<UI_HelpText>();
        }
        ht.text = text;
        return ht;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (tip == null)
        {
            tip = OBJ.CreateUI("UI/UI_HelpText", transform);
            RectTransform rt = GetComponent<RectTransform>();
            if (rt != null)
            {
                // Just below the object.
                tip.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -rt.sizeDelta.y);
            }
        }
        tip.GetComponentInChildren<Text>().text = text;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (tip != null)
        {
            Destroy(tip);
            tip = null;
        }
    }

    private void OnDisable()
    {
        OnPointerExit(null);
    }
}
