using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 精灵管理
/// Finds pictures by id: first the pictures loaded from files (the game's own Sprite/ folder and its
/// material package, kept in Spda), then the game's built-in pictures (Resources/Sprite/&lt;id&gt;).
/// </summary>
public static class SpriteManager
{
    /// <summary>
    /// The folder of the built-in pictures in Resources.
    /// </summary>
    const string SpritePath = "Sprite/";

    /// <summary>
    /// The id of the picture shown for a missing one.
    /// </summary>
    const string NullSpriteID = "NullData";

    static SpriteDataArray spda;

    /// <summary>
    /// The pictures loaded from files (SpriteData.addToSMList puts them here).
    /// </summary>
    public static SpriteDataArray Spda
    {
        get
        {
            if (spda == null)
            {
                spda = new SpriteDataArray();
            }
            return spda;
        }
    }

    /// <summary>
    /// The picture of that id; for no id, the null picture (useNullSprite) or null.
    /// </summary>
    public static Sprite GetSprite(string id, bool useNullSprite = true)
    {
        if (string.IsNullOrEmpty(id))
        {
            return useNullSprite ? GetNullSprite() : null;
        }
        Sprite sprite = Spda.GetSprite(id);
        if (sprite == null)
        {
            GameData gd = GameData.GetInstance();
            if (gd != null && gd.spda != null)
            {
                sprite = gd.spda.GetSprite(id);
            }
        }
        if (sprite == null)
        {
            sprite = Resources.Load<Sprite>(SpritePath + id);
            if (sprite != null)
            {
                sprite.name = id;
            }
        }
        if (sprite == null)
        {
            return useNullSprite ? GetNullSprite() : null;
        }
        return sprite;
    }

    /// <summary>
    /// The pictures of those ids, in their order (null for none).
    /// </summary>
    public static Sprite[] GetSprites(string[] ids, bool useNullSprite = true)
    {
        if (ids == null)
        {
            return null;
        }
        Sprite[] sprites = new Sprite[ids.Length];
        for (int i = 0; i < ids.Length; i++)
        {
            sprites[i] = GetSprite(ids[i], useNullSprite);
        }
        return sprites;
    }

    /// <summary>
    /// The id a picture is found by (pictures are named by their id); null for none.
    /// </summary>
    public static string GetPath(Sprite sprite)
    {
        if (sprite == null)
        {
            return null;
        }
        return sprite.name;
    }

    /// <summary>
    /// 空精灵: the picture shown for a missing one.
    /// </summary>
    public static Sprite GetNullSprite()
    {
        Sprite sprite = Resources.Load<Sprite>(SpritePath + NullSpriteID);
        if (sprite != null)
        {
            sprite.name = NullSpriteID;
        }
        return sprite;
    }

    /// <summary>
    /// Forgets the pictures loaded from files (back at the main menu).
    /// </summary>
    public static void ClearGameData()
    {
        Spda.da = new SpriteData[0];
    }

    /// <summary>
    /// Forgets the pictures of material packages: those loaded from files that are not the current
    /// game's own.
    /// </summary>
    public static void ClearMPSprite()
    {
        GameData gd = GameData.GetInstance();
        SpriteData[] own = gd != null && gd.spda != null ? gd.spda.GetDataArray<SpriteData>() : new SpriteData[0];
        List<SpriteData> keep = new List<SpriteData>();
        SpriteData[] all = Spda.GetDataArray<SpriteData>();
        for (int i = 0; i < all.Length; i++)
        {
            if (all[i] != null && System.Array.IndexOf(own, all[i]) >= 0)
            {
                keep.Add(all[i]);
            }
        }
        Spda.da = keep.ToArray();
    }
}
