using UnityEngine;

/// <summary>
/// 单位精灵 (unit.us)
/// The unit's picture: a child of the unit that holds the SpriteRenderer and the unit's collider. Its scale
/// fits the sprite to the unit's size (the data's width and height), so the collider, sized in the sprite's
/// own units, fits too; the unit's own scale stays 1 (or -1 when flipped).
/// </summary>
public class UnitSprite : MonoBehaviour
{
    public SpriteRenderer sr;

    /// <summary>
    /// The world size the sprite was last fitted to (before the unit's own scale).
    /// </summary>
    public Vector2 lastSpriteSize;

    /// <summary>
    /// The fitting scale when the unit was made.
    /// </summary>
    Vector2 initScaleSize = Vector2.one;

    private void Awake()
    {
        if (sr == null)
        {
            sr = GetComponent<SpriteRenderer>();
        }
    }

    /// <summary>
    /// The sprite's world size at scale 1 (its pixels at its pixels per unit); zero without a sprite.
    /// </summary>
    public Vector2 GetSpriteDefaultWorldSize()
    {
        if (sr == null || sr.sprite == null)
        {
            return Vector2.zero;
        }
        Sprite sp = sr.sprite;
        float ppu = sp.pixelsPerUnit > 0 ? sp.pixelsPerUnit : 100;
        return new Vector2(sp.rect.width / ppu, sp.rect.height / ppu);
    }

    /// <summary>
    /// How much the sprite is scaled to show at lastSpriteSize, per axis (1 on an axis the sprite has no
    /// size on).
    /// </summary>
    public Vector2 GetSpriteScaleSize()
    {
        Vector2 d = GetSpriteDefaultWorldSize();
        return new Vector2(d.x > 0 ? lastSpriteSize.x / d.x : 1, d.y > 0 ? lastSpriteSize.y / d.y : 1);
    }

    /// <summary>
    /// GetSpriteScaleSize as it was when the unit was made.
    /// </summary>
    public Vector2 GetSpriteScaleSize_Init()
    {
        return initScaleSize;
    }

    public SpriteDrawMode GetSpriteDrawMode()
    {
        return sr != null ? sr.drawMode : SpriteDrawMode.Simple;
    }

    public Color GetColor()
    {
        return sr != null ? sr.color : Color.white;
    }

    public void SetColor(Color c)
    {
        if (sr != null)
        {
            sr.color = c;
        }
    }

    public void SetAlpha(float a)
    {
        if (sr != null)
        {
            Color c = sr.color;
            c.a = a;
            sr.color = c;
        }
    }

    /// <summary>
    /// Sets up the sprite when the unit is made: the picture, and the size it shows at.
    /// </summary>
    internal void Init(Sprite sprite, Vector2 size)
    {
        if (sr == null)
        {
            sr = GetComponent<SpriteRenderer>();
        }
        sr.sprite = sprite;
        SetSize(size);
        initScaleSize = GetSpriteScaleSize();
    }

    /// <summary>
    /// Shows the sprite; with fit it is scaled to lastSpriteSize, otherwise it keeps the current scale.
    /// </summary>
    internal void SetSprite(Sprite sprite, bool fit)
    {
        sr.sprite = sprite;
        if (fit)
        {
            SetSize(lastSpriteSize);
        }
    }

    /// <summary>
    /// Fits the sprite to a world size: a simple sprite by this object's scale, a sliced or tiled one by
    /// its draw size.
    /// </summary>
    internal void SetSize(Vector2 size)
    {
        lastSpriteSize = size;
        Vector3 s = transform.localScale;
        if (GetSpriteDrawMode() == SpriteDrawMode.Simple)
        {
            Vector2 scale = GetSpriteScaleSize();
            transform.localScale = new Vector3(scale.x, scale.y, s.z);
        }
        else
        {
            sr.size = size;
            transform.localScale = new Vector3(1, 1, s.z);
        }
    }
}
