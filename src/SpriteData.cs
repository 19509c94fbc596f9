using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 精灵数据: a picture of a game (its Sprite/ folder) or of a material package; id is the file name without its
/// extension, path the file name inside the folder.
/// </summary>
public class SpriteData : ObjectData
{
    public string path;
    /// <summary>
    /// When set, the sprite is also put into SpriteManager's list (SpriteManager.Spda) once loaded, so
    /// SpriteManager.GetSprite finds it by id.
    /// </summary>
    [JsonIgnore]
    public bool addToSMList = false;

    private Sprite sprite;

    public SpriteData()
    {
        name = "自定义精灵";
    }

    /// <summary>
    /// Called by the loader with the loaded sprite (null when the file could not be read).
    /// </summary>
    public void SetSprite(Sprite sprite)
    {
        this.sprite = sprite;
        if (sprite == null)
        {
            return;
        }
        if (id != null)
        {
            sprite.name = id;
        }
        if (addToSMList)
        {
            SpriteDataArray smList = SpriteManager.Spda;
            if (smList != null)
            {
                smList.AddSpriteData(this);
            }
        }
    }

    public Sprite GetSprite()
    {
        return sprite;
    }
}
