using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 游戏资源数据
/// One counter of the game (gold, deaths, time, a player's score...). It is saved in archives
/// (GameArchiveData.grds) and clearance data, so the icon and the display name stay out of the
/// JSON.
/// </summary>
public class GameResourceData
{
    /// <summary>
    /// 显示方式
    /// </summary>
    public enum ShowMode
    {
        /// <summary>数字</summary>
        Common = 0,
        /// <summary>时间(分:秒)</summary>
        Time = 1,
    }

    /// <summary>
    /// 世界关卡中的保存方式
    /// </summary>
    public enum WorldSaveMode
    {
        None = 0,
        /// <summary>额外保存</summary>
        Extra = 1,
    }

    /// <summary>
    /// 资源名(ID)
    /// </summary>
    public string name;

    /// <summary>
    /// 图标
    /// </summary>
    [JsonIgnore]
    public Sprite icon;

    /// <summary>
    /// 当前数值
    /// </summary>
    public float value;

    /// <summary>
    /// 基础数值（目标数量，小于0为没有）
    /// </summary>
    public float baseValue = -1;

    /// <summary>
    /// 最大数值（达到时触发E_OnGameResourceReachMax，小于等于0为没有）
    /// </summary>
    public float maxValue = -1;

    /// <summary>
    /// 是否可以超过最大数值
    /// </summary>
    public bool canOverstepMaxValue = false;

    /// <summary>
    /// 每个资源的分数
    /// </summary>
    public float score;

    /// <summary>
    /// 是否在资源面板中显示
    /// </summary>
    public bool isShow = true;

    /// <summary>
    /// 是否显示图标（否则显示名字）
    /// </summary>
    public bool useIcon = true;

    /// <summary>
    /// 数值改变时是否播放动画
    /// </summary>
    public bool useAnimation = true;

    /// <summary>
    /// 是否保存到存档
    /// </summary>
    public bool saveData = true;

    /// <summary>
    /// 代替数值显示的文本（为空时显示数值）
    /// </summary>
    public string valueText;

    public ShowMode sm = ShowMode.Common;

    public WorldSaveMode wsm = WorldSaveMode.None;

    /// <summary>
    /// 默认颜色
    /// </summary>
    public Color defaultColor = Color.white;

    /// <summary>
    /// 达到基础数值时的颜色
    /// </summary>
    public Color OverstepBaseValueColor = Color.green;

    /// <summary>
    /// 达到最大数值时的颜色
    /// </summary>
    public Color OverstepMaxValueColor = Color.red;

    /// <summary>
    /// 显示的名字（内置资源的中文名，其他资源为资源名）
    /// </summary>
    [JsonIgnore]
    public string Name
    {
        get
        {
            switch (name)
            {
                case "Gold": return "金币";
                case "Diamond": return "钻石";
                case "Star": return "星星";
                case "Death": return "死亡次数";
                case "Save": return "存档次数";
                case "Key": return "钥匙";
                case "Time": return "时间";
                case "CItem": return "物品";
            }
            return name;
        }
    }

    public GameResourceData()
    {
    }

    /// <summary>
    /// 复制一份当前的数据（保存存档和通关数据时使用）
    /// </summary>
    public GameResourceData Copy()
    {
        return (GameResourceData)MemberwiseClone();
    }

    public override string ToString()
    {
        return name + ": " + value;
    }
}
