/*
 * Defines an item record whose Info-marked fields are its editable settings and whose
 * FunctionInfo-marked members are exposed as callable functions. Cooldown keeps two values: the
 * configured cdTime and the running cdTime_, which ReCDTime restarts from cdTime. The icon is
 * stored as the iconPath string, with the loaded Sprite cached beside it and refreshed on demand.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;

[FunctionClassInfo(Name = "物品")]
public class ItemData : ObjectData
{
    //图标图片路径
    [Info(Name = "图标", SetType = typeof(Sprite))]
    public string iconPath = string.Empty;
    [Info(Name = "动画", SetType = typeof(AnimationData))]
    public string animationPath;
    //文本
    [Info(Name = "文本")]
    public string text;
    //可否使用
    [Info(Name = "可否使用")]
    public bool canUse = true;
    //可用次数
    [Info(Name = "可用次数")]
    public int canUseCount = 1;
    /// <summary>
    /// Static, so one triggering item is shared by all instances.
    /// </summary>
    [FunctionInfo(Name = "触发的物品")]
    public static ItemData triggerItemData;
    //关联技能
    [Info(Name = "关联技能")]
    public SkillAssociationData[] relatedSkills;
    [Info(Name = "技能添加到单位")]
    public bool skillAddToUnit;
    //关联脚本
    [Info(Name = "关联脚本")]
    public string relatedScript;
    [Info(Name = "关联值")]
    public string relatedValue;
    //使用条件
    [Info(Name = "使用条件")]
    public ConditionDataArray useCondition;
    [Info(Name = "使用时运行动作")]
    public ActionDataArray useAction;
    [Info(Name = "使用蓄力时间")]
    public int useStorageTime;
    [Info(Name = "允许连续使用")]
    public bool canCU;
    [Info(Name = "使用时需确认")]
    public bool useConfirm;
    [Info(Name = "使用结束删除")]
    public bool useEndDelete = true;
    //冷却时间
    [Info(Name = "冷却时间")]
    public float cdTime;
    [Info(Name = "不显示冷却时间")]
    public bool unCDTimeFT;
    [Info(Name = "世界关卡共享")]
    public bool worldLevelSharing;
    /// <summary>
    /// Excluded from JSON, so this count exists only at run time.
    /// </summary>
    [JsonIgnore]
    public int worldLevelCanUseCount;
    [Info(Name = "获得时自动使用")]
    public bool autoUse;
    /// <summary>
    /// Running cooldown; Json.NET skips private fields by default, so it is not serialized, and
    /// only SetCDTime and ReCDTime change it.
    /// </summary>
    float cdTime_;

    public float GetCDTime()
    {
        return cdTime_;
    }

    public void SetCDTime(float value)
    {
        cdTime_ = value;
    }

    public void ReCDTime()
    {
        cdTime_ = cdTime;
    }

    [FunctionInfo(Name = "设置名字", Text = "设置·的名字为·")]
    public void SetName(string name)
    {
        this.name = name;
    }

    [FunctionInfo(Name = "名字", Text = "·的名字", Type = "R")]
    public string GetName()
    {
        return name;
    }

    [FunctionInfo(Name = "设置可用次数", Text = "设置·的可用次数为·")]
    public void SetCanUseCount(int count)
    {
        this.canUseCount = count;
    }

    [FunctionInfo(Name = "可用次数", Text = "·的可用次数", Type = "R")]
    public int GetCanUseCount()
    {
        return canUseCount;
    }

    [FunctionInfo(Name = "设置文本", Text = "设置·的文本为·")]
    public void SetText(string text)
    {
        this.text = text;
    }

    [FunctionInfo(Name = "文本", Text = "·的文本", Type = "R")]
    public string GetText()
    {
        return text;
    }

    public ItemData()
    {

    }

    /// <summary>
    /// Cache of the loaded icon and the path it was loaded from; comparing spritePath with iconPath
    /// detects when iconPath was edited directly.
    /// </summary>
    Sprite sprite;
    string spritePath;

    [FunctionInfo(Name = "设置图标", Text = "设置·的图标为·")]
    public void SetSprite(Sprite sp)
    {
        this.sprite = sp;
        spritePath = SpriteManager.GetPath(sp);
        iconPath = spritePath;
    }

    [FunctionInfo(Name = "图标", Text = "·的图标", Type = "R")]
    public Sprite GetSprite()
    {
        // Reloads when nothing is cached or iconPath changed since the last load; after iconPath
        // goes from Star to Arrow, for example, the next call loads Arrow.
        if (sprite == null || spritePath != iconPath)
        {
            sprite = SpriteManager.GetSprite(iconPath);
            spritePath = iconPath;
        }
        return sprite;
    }

    [FunctionInfo(Name = "物品数据类型比较", Text = "···", Type = "R")]
    public static bool ItemDataTypeC(ItemData id, ComparisonOperator2 co, ItemData id2)
    {
        // A missing item on either side gives false before co is consulted.
        if (id == null || id2 == null)
        {
            return false;
        }

        // co receives whether both ids are equal and decides the outcome, which is returned
        // unchanged.
        if (co.Get(id.id == id2.id))
        {
            return true;
        }

        return false;
    }
}
