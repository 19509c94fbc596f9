using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 挂件管理
/// Knows the widgets on screen by id, and makes the widgets of exhibited achievements.
/// </summary>
public static class UI_WidgetManager
{
    static List<UI_Widget> list = new List<UI_Widget>();

    /// <summary>
    /// Gap between achievement widgets made one after another.
    /// </summary>
    const float WidgetSpacing = 120;

    public static void AddWidget(UI_Widget widget)
    {
        list.RemoveAll(w => w == null);
        if (widget != null && !list.Contains(widget))
        {
            list.Add(widget);
        }
    }

    /// <summary>
    /// A widget showing the achievement (id = the achievement's id); an achievement already shown
    /// keeps its widget.
    /// </summary>
    public static UI_Widget CreatorAchievementWidget(AchievementSystem.AchievementInfo ai)
    {
        list.RemoveAll(w => w == null);
        UI_Widget widget = list.Find(w => w.id == ai.id);
        if (widget != null)
        {
            return widget;
        }
        int index = list.Count;
        widget = OBJ.CreateUI("UI/UI_Widget").GetComponent<UI_Widget>();
        widget.id = ai.id;
        // Placed in a row; a position saved for this id replaces it when the widget starts.
        RectTransform rt = widget.GetComponent<RectTransform>();
        rt.anchoredPosition = rt.anchoredPosition + new Vector2(index * WidgetSpacing, 0);
        widget.SetSprite(ai.GetSprite());
        widget.SetText(ai.name);
        AddWidget(widget);
        return widget;
    }

    /// <summary>
    /// Takes the widgets with this id off the screen.
    /// </summary>
    public static void RemoveWidget(string id)
    {
        foreach (UI_Widget w in list.ToArray())
        {
            if (w == null || w.id == id)
            {
                list.Remove(w);
                if (w != null)
                {
                    Object.Destroy(w.gameObject);
                }
            }
        }
    }
}
