/// <summary>
/// 游戏背景: the modes a level background (GameBackgroundData) is drawn with.
/// </summary>
public class GameBackground
{
    /// <summary>
    /// 背景模式
    /// </summary>
    public enum BGMode
    {
        [Info(Name = "拉伸")]
        Stretch,
        [Info(Name = "平铺")]
        Tiled,
    }

    /// <summary>
    /// 浮动精灵模式
    /// </summary>
    public enum FOMode
    {
        [Info(Name = "浮动")]
        Float,
        [Info(Name = "平移")]
        Translation,
    }
}
