using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 游戏资源管理
/// Holds the resources of the running game (one manager per scene, made on first use) and tells
/// the HUD (instance events) and skills and the game (static events) when they change.
/// </summary>
public class GameResourceManager : MonoBehaviour
{
    public delegate void D_GameResourceData(GameResourceData grd);

    /// <summary>
    /// 添加资源时运行（只有显示的资源）
    /// </summary>
    public event D_GameResourceData E_AddGameResourceData;
    /// <summary>
    /// 资源改变时运行
    /// </summary>
    public event D_GameResourceData E_ReviseGameResource;
    /// <summary>
    /// 删除资源时运行
    /// </summary>
    public event D_GameResourceData E_DeleteGameResource;

    /// <summary>
    /// 任意资源的数值改变时运行（改变的资源为triggerResourceData）
    /// </summary>
    public static event Data.D_Void E_OnReviseGameResource;
    /// <summary>
    /// 资源达到最大数值时运行（该资源为triggerResourceData）
    /// </summary>
    public static event Data.D_Void E_OnGameResourceReachMax;

    /// <summary>
    /// 触发事件的资源
    /// </summary>
    public static GameResourceData triggerResourceData;
    /// <summary>
    /// 触发事件的资源名
    /// </summary>
    public static string triggerResourceName;

    List<GameResourceData> list = new List<GameResourceData>();

    /// <summary>
    /// What the HUD was last told about each resource
    /// </summary>
    class Shown
    {
        public float value, baseValue, maxValue;
        public Sprite icon;
        public string valueText;

        public bool Set(GameResourceData grd)
        {
            bool changed = value != grd.value || baseValue != grd.baseValue || maxValue != grd.maxValue
                || !ReferenceEquals(icon, grd.icon) || valueText != grd.valueText;
            value = grd.value;
            baseValue = grd.baseValue;
            maxValue = grd.maxValue;
            icon = grd.icon;
            valueText = grd.valueText;
            return changed;
        }
    }
    Dictionary<GameResourceData, Shown> shown = new Dictionary<GameResourceData, Shown>();

    static GameResourceManager instance;

    public static GameResourceManager GetInstance()
    {
        if (!instance)
        {
            instance = new GameObject("GameResourceManager").AddComponent<GameResourceManager>();
        }
        return instance;
    }

    void Awake()
    {
        if (!instance)
        {
            instance = this;
        }
    }

    void LateUpdate()
    {
        // Fields written straight on a resource (the game sets base and max after adding it) are
        // passed on to the HUD at the end of the frame.
        for (int i = 0; i < list.Count; i++)
        {
            GameResourceData grd = list[i];
            if (MarkShown(grd) && E_ReviseGameResource != null)
            {
                E_ReviseGameResource(grd);
            }
        }
    }

    bool MarkShown(GameResourceData grd)
    {
        Shown s;
        if (!shown.TryGetValue(grd, out s))
        {
            s = new Shown();
            shown.Add(grd, s);
            s.Set(grd);
            return false;
        }
        return s.Set(grd);
    }

    /// <summary>
    /// 添加资源
    /// </summary>
    public static void AddResourceData(GameResourceData grd)
    {
        if (grd == null)
        {
            return;
        }
        GameResourceManager grm = GetInstance();
        if (grm.list.Contains(grd))
        {
            return;
        }
        grm.list.Add(grd);
        grm.MarkShown(grd);
        // Hidden resources are still counted and saved; the HUD just never gets a frame for them.
        if (grd.isShow && grm.E_AddGameResourceData != null)
        {
            grm.E_AddGameResourceData(grd);
        }
    }

    /// <summary>
    /// 删除资源
    /// </summary>
    public static void DeleteResourceData(GameResourceData grd)
    {
        if (grd == null)
        {
            return;
        }
        GameResourceManager grm = GetInstance();
        grm.shown.Remove(grd);
        if (grm.list.Remove(grd) && grm.E_DeleteGameResource != null)
        {
            grm.E_DeleteGameResource(grd);
        }
    }

    /// <summary>
    /// 通过资源名获取资源，没有时为空
    /// </summary>
    public static GameResourceData GetResourceData(string name)
    {
        List<GameResourceData> list = GetInstance().list;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].name == name)
            {
                return list[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 当前所有资源（游戏中的列表本身）
    /// </summary>
    public static List<GameResourceData> GetResourceDataList()
    {
        return GetInstance().list;
    }

    /// <summary>
    /// 需要保存的资源的副本（saveData为真），list为空时取当前所有资源
    /// </summary>
    public static GameResourceData[] GetAllSaveResourceData(List<GameResourceData> list = null)
    {
        if (list == null)
        {
            list = GetInstance().list;
        }
        List<GameResourceData> result = new List<GameResourceData>();
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].saveData)
            {
                result.Add(list[i].Copy());
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// 设置资源数值
    /// </summary>
    public static void SetResource(GameResourceData grd, float value)
    {
        if (grd == null)
        {
            return;
        }
        float last = grd.value;
        if (grd.maxValue > 0 && !grd.canOverstepMaxValue && value > grd.maxValue)
        {
            value = grd.maxValue;
        }
        grd.value = value;
        Revise(grd);
        // The limit fires once, when the value gets to it from below.
        if (grd.maxValue > 0 && last < grd.maxValue && value >= grd.maxValue)
        {
            triggerResourceData = grd;
            triggerResourceName = grd.name;
            if (E_OnGameResourceReachMax != null)
            {
                E_OnGameResourceReachMax();
            }
        }
    }

    /// <summary>
    /// 设置资源的基础数值
    /// </summary>
    public static void SetResourceBase(GameResourceData grd, float value)
    {
        if (grd == null)
        {
            return;
        }
        grd.baseValue = value;
        Revise(grd);
    }

    /// <summary>
    /// 设置资源图标
    /// </summary>
    public static void SetResourceIcon(GameResourceData grd, Sprite icon)
    {
        if (grd == null)
        {
            return;
        }
        grd.icon = icon;
        Revise(grd);
    }

    /// <summary>
    /// 增加资源数值（number可为负）；没有该资源时创建一个
    /// </summary>
    public static void AddResource(string name, float number)
    {
        if (name == null)
        {
            return;
        }
        GameResourceData grd = GetResourceData(name);
        if (grd == null)
        {
            grd = new GameResourceData();
            grd.name = name;
            grd.icon = SpriteManager.GetSprite(name, false);
            AddResourceData(grd);
        }
        SetResource(grd, grd.value + number);
    }

    /// <summary>
    /// 设置资源数值（通过资源名，没有该资源时无效）
    /// </summary>
    [FunctionInfo(Name = "设置资源", Text = "设置资源·的数量为·")]
    public static void TSetResource(string name, float value)
    {
        SetResource(GetResourceData(name), value);
    }

    static void Revise(GameResourceData grd)
    {
        triggerResourceData = grd;
        triggerResourceName = grd.name;
        GameResourceManager grm = GetInstance();
        if (grm.shown.ContainsKey(grd))
        {
            grm.MarkShown(grd);
        }
        if (grm.E_ReviseGameResource != null)
        {
            grm.E_ReviseGameResource(grd);
        }
        if (E_OnReviseGameResource != null)
        {
            E_OnReviseGameResource();
        }
    }
}
