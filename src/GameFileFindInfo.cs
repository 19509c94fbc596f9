using System;
using System.Reflection;

/// <summary>
/// What to look for among the server's levels ("[FAGF]"): a level id, the levels of a user, or by name, author,
/// difficulty and type; or a search by rules (gsi, sent as "[GS]"). Unset fields match every level.
/// </summary>
public class GameFileFindInfo
{
    /// <summary>
    /// Level difficulty: the name of a value is what GameInfoData.gd holds.
    /// </summary>
    public enum GameDifficulty
    {
        [Info(Name = "简单")]
        Easy,
        [Info(Name = "普通")]
        Normal,
        [Info(Name = "困难")]
        Hard,
        [Info(Name = "极难")]
        VeryHard,
    }

    /// <summary>
    /// Level type: the name of a value is what GameInfoData.gt holds.
    /// </summary>
    public enum GameType
    {
        [Info(Name = "跳刺")]
        Needle,
        [Info(Name = "陷阱")]
        Trap,
        [Info(Name = "弹幕")]
        Avoidance,
        [Info(Name = "解谜")]
        Puzzle,
        [Info(Name = "冒险")]
        Adventure,
        [Info(Name = "其他")]
        Other,
    }

    [Info(Name = "关卡ID")]
    public string id;
    [Info(Name = "关卡名字")]
    public string name;
    [Info(Name = "作者名字")]
    public string author;
    /// <summary>
    /// The user id of the levels' uploader.
    /// </summary>
    public string user;
    /// <summary>
    /// A GameDifficulty name.
    /// </summary>
    [Info(Name = "难度")]
    public string gd;
    /// <summary>
    /// A GameType name.
    /// </summary>
    [Info(Name = "类型")]
    public string gt;

    public GameSearchInfo gsi;

    /// <summary>
    /// The shown name ([Info] Name) of the value of enumType named name; name itself when there is no such value,
    /// empty for null.
    /// </summary>
    public static string GetEnumName(Type enumType, string name)
    {
        if (name == null)
        {
            return string.Empty;
        }
        if (enumType == null || !enumType.IsEnum)
        {
            return name;
        }
        FieldInfo fi = enumType.GetField(name, BindingFlags.Public | BindingFlags.Static);
        if (fi == null)
        {
            return name;
        }
        InfoAttribute info = (InfoAttribute)Attribute.GetCustomAttribute(fi, typeof(InfoAttribute));
        if (info == null || info.Name == null)
        {
            return name;
        }
        return info.Name;
    }
}
