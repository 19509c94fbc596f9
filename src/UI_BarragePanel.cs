using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 弹幕面板
/// Screen-wide layer on which barrage lines cross from right to left, each in the next free lane
/// from the top. Created on first use.
/// </summary>
public class UI_BarragePanel : MonoBehaviour
{
    /// <summary>
    /// Height of one lane.
    /// </summary>
    public float laneHeight = 40;
    public int laneCount = 8;

    private static UI_BarragePanel instance;
    private List<UI_Barrage> list = new List<UI_Barrage>();

    static UI_BarragePanel GetInstance()
    {
        if (instance == null)
        {
            instance = OBJ.CreateUI("UI/Game/UI_BarragePanel").GetComponent<UI_BarragePanel>();
        }
        return instance;
    }

    /// <summary>
    /// Sends a line across the screen.
    /// </summary>
    public static UI_Barrage AddBarrage(string text)
    {
        UI_BarragePanel bp = GetInstance();
        bp.list.RemoveAll(b => b == null);
        RectTransform rt = bp.GetComponent<RectTransform>();

        // The lane of the oldest line still running is reused when every lane is taken.
        int lane = bp.list.Count % bp.laneCount;
        float y = rt.sizeDelta.y / 2 - bp.laneHeight * (lane + 0.5f);

        UI_Barrage b = UI_Barrage.Create(bp.transform);
        b.SetText(text);
        b.Run(rt.sizeDelta.x, y);
        bp.list.Add(b);
        return b;
    }

    /// <summary>
    /// The running line that carries obj, if any.
    /// </summary>
    public static UI_Barrage GetBarrage(object obj)
    {
        if (instance == null || obj == null)
        {
            return null;
        }
        instance.list.RemoveAll(b => b == null);
        return instance.list.Find(b => b.obj == obj);
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
