using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 界面管理
/// Keeps the open windows in the order they were opened, so that a window can tell whether it is
/// the one in front (CurrentUI) before it answers the return key.
/// </summary>
public static class UIManager
{
    static List<GameObject> uiList = new List<GameObject>();

    /// <summary>
    /// The window opened last that is still open; null when none is.
    /// </summary>
    public static GameObject CurrentUI
    {
        get
        {
            // Windows destroyed without RemoveUI (a scene change) are dropped here.
            uiList.RemoveAll(ui => ui == null);
            for (int i = uiList.Count - 1; i >= 0; i--)
            {
                if (uiList[i].activeInHierarchy)
                {
                    return uiList[i];
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Puts the window in front; a window already listed moves to the front.
    /// </summary>
    public static void AddUI(GameObject ui)
    {
        if (ui == null)
        {
            return;
        }
        uiList.Remove(ui);
        uiList.Add(ui);
    }

    public static void RemoveUI(GameObject ui)
    {
        uiList.Remove(ui);
    }
}
