using UnityEngine;

/// <summary>
/// One animation of an AnimationData (for example "Idle", "MoveRight", "JumpUp"): its frames, given as sprite
/// ids in iconPath or as sprites through SetSpriteArray, shown one after another over playTime seconds.
/// </summary>
public class AnimationInfoData
{
    [Info(Name = "名称")]
    public string name;
    /// <summary>
    /// 帧精灵ID
    /// </summary>
    [Info(Name = "帧", SetType = typeof(Sprite[]))]
    public string[] iconPath;
    /// <summary>
    /// Seconds for one pass through all frames.
    /// </summary>
    [Info(Name = "播放时间")]
    public float playTime = 0.5f;
    /// <summary>
    /// A higher priority replaces a lower one that is playing.
    /// </summary>
    [Info(Name = "优先级")]
    public int priority;
    /// <summary>
    /// Groups animations, so EndPlayTag("Jump") ends JumpUp and JumpFall.
    /// </summary>
    [Info(Name = "标签")]
    public string tag;

    private Sprite[] sprites;

    public AnimationInfoData() { }

    /// <summary>
    /// Uses these sprites as the frames instead of iconPath.
    /// </summary>
    public void SetSpriteArray(Sprite[] sprites)
    {
        this.sprites = sprites;
    }

    /// <summary>
    /// The frames: the sprites set through SetSpriteArray, else the sprites of iconPath.
    /// </summary>
    public Sprite[] GetSpriteArray()
    {
        if (sprites != null && sprites.Length > 0)
        {
            return sprites;
        }
        if (iconPath == null)
        {
            return new Sprite[0];
        }
        return SpriteManager.GetSprites(iconPath, false);
    }
}
