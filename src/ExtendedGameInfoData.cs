using UnityEngine;

/// <summary>
/// 游戏信息数据_拓展: the game's id (archives and clearances are kept by it), its description and icon.
/// </summary>
public class ExtendedGameInfoData
{
    public string id;
    [Info(Name = "游戏介绍")]
    public string describe;
    [Info(Name = "游戏图标", SetType = typeof(Sprite))]
    public string iconPath;

    // The game folder it was read from (set by GameEditor), so the icon can come from the game's own Sprite/.
    private string gamePath;
    private Sprite icon;
    private string iconID;

    public ExtendedGameInfoData() { }

    internal void SetGamePath(string path)
    {
        gamePath = path;
    }

    /// <summary>
    /// The icon: a picture of that name in the game's Sprite folder, else the sprite of that id.
    /// </summary>
    public Sprite GetIconSprite()
    {
        if (icon && iconID == iconPath)
        {
            return icon;
        }
        icon = null;
        iconID = iconPath;
        if (gamePath != null && !string.IsNullOrEmpty(iconPath))
        {
            string file = FileLoader.FindImageFile(gamePath + "/Sprite", iconPath);
            if (file != null)
            {
                FileLoader.Create().LoadSprite(file, s => icon = s);
            }
        }
        if (!icon)
        {
            icon = SpriteManager.GetSprite(iconPath);
        }
        return icon;
    }
}
