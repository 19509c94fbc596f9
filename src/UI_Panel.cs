using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 遮罩面板
/// Dark backdrop put behind a window's content: it is the window's first child, so it goes with
/// the window and stops clicks from reaching what lies under it.
/// </summary>
public class UI_Panel : MonoBehaviour
{
    public enum PanelMode
    {
        /// <summary>
        /// Half-transparent black.
        /// </summary>
        Common,
    }

    public Image image;

    /// <summary>
    /// Puts a backdrop under parent, or returns the one already there (a window shown again keeps
    /// its backdrop).
    /// </summary>
    public static UI_Panel Create(Transform parent, PanelMode mode = PanelMode.Common)
    {
        UI_Panel p = null;
        if (parent != null)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                p = parent.GetChild(i).GetComponent<UI_Panel>();
                if (p != null)
                {
                    break;
                }
            }
        }
        if (p == null)
        {
            p = OBJ.CreateUI("UI/UI_Panel", parent).GetComponent<UI_Panel>();
        }
        p.transform.SetAsFirstSibling();

        // Stretched over the whole screen whatever the window's own size.
        RectTransform rt = p.GetComponent<RectTransform>();
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.sizeDelta = new Vector2(Screen.width * 2, Screen.height * 2);
        rt.anchoredPosition = Vector2.zero;

        p.SetMode(mode);
        return p;
    }

    void SetMode(PanelMode mode)
    {
        switch (mode)
        {
            case PanelMode.Common:
                image.color = new Color(0, 0, 0, 0.5f);
                break;
        }
    }

    public void SetAlpha(float alpha)
    {
        Color c = image.color;
        c.a = alpha;
        image.color = c;
    }
}
