using UnityEngine;

/// <summary>
/// 放置单位: a unit placed in the level editor, shown by its unit's sprite at its place on the grid.
/// A unit that came with the level of a world editor cannot be edited (CanEdit false) and does not
/// count against the unit's placement limit.
/// </summary>
public class PlaceUnit : MonoBehaviour
{
    private UnitData ud;
    private bool canEdit = true;
    private SpriteRenderer sr;

    /// <summary>
    /// The placed unit as its level keeps it (LevelData.puda): its ID, unit data, place and own values.
    /// </summary>
    public PlaceUnitData pud;

    /// <summary>
    /// The unit's ID in the game (PlaceUnitData.id).
    /// </summary>
    public string ID
    {
        get { return pud != null ? pud.id : null; }
    }

    /// <summary>
    /// The unit this placement is of.
    /// </summary>
    public UnitData UD
    {
        get { return ud; }
    }

    /// <summary>
    /// Whether the editor may move or delete this placement.
    /// </summary>
    public bool CanEdit
    {
        get { return canEdit; }
    }

    /// <summary>
    /// Places ud at pos under parent (nothing for none); made through PlaceUnitManager.
    /// </summary>
    public static PlaceUnit Create(UnitData ud, Vector2 pos, bool canEdit, Transform parent)
    {
        GameObject go = new GameObject("PlaceUnit_" + ud.id);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        go.transform.position = new Vector3(pos.x, pos.y, 0);
        PlaceUnit pu = go.AddComponent<PlaceUnit>();
        pu.ud = ud;
        pu.canEdit = canEdit;
        pu.sr = go.AddComponent<SpriteRenderer>();
        pu.UpdateSprite();
        return pu;
    }

    /// <summary>
    /// Shows the unit's current sprite and colour (after a material package changed them).
    /// </summary>
    public void UpdateSprite()
    {
        if (ud == null || sr == null)
        {
            return;
        }
        ud.ReSprtie();
        ud.SetSpriteRenderer(sr);
        sr.sortingOrder = ud.sortingOrder;
    }

    /// <summary>
    /// Covers scale cells: stretched to them, or tiled (平铺) by repeating the sprite over them.
    /// </summary>
    public void SetScale(Vector2 scale, bool tile)
    {
        if (tile)
        {
            sr.drawMode = SpriteDrawMode.Tiled;
            sr.size = Vector2.Scale(sr.sprite.bounds.size, scale);
        }
        else
        {
            transform.localScale = scale;
        }
    }

    public Vector2 GetPos()
    {
        return transform.position;
    }

    private void OnDestroy()
    {
        PlaceUnitManager.Forget(this);
    }
}
