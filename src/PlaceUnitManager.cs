using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 放置单位管理: places units on the editor's grid and keeps every placement. A unit is placed on the
/// grid cell of the point (or on every cell of a rectangle), in the current level, when the unit
/// allows it (UnitData.PlaceDetection) and its placement limit is not reached; the level's data
/// (LevelData.puda) gains the placed unit with a new ID, and loses it when it is removed.
/// E_OnCreatePlaceUnitEnd tells of each batch placed (or loaded), E_OnDeletePlaceUnit of each one removed.
/// </summary>
public static class PlaceUnitManager
{
    public delegate void D_OnCDPlaceUnitEnd(PlaceUnit[] pus);
    public delegate void D_OnCDPlaceUnit(PlaceUnit pu);

    public static event D_OnCDPlaceUnitEnd E_OnCreatePlaceUnitEnd;
    public static event D_OnCDPlaceUnit E_OnDeletePlaceUnit;

    private static List<PlaceUnit> list = new List<PlaceUnit>();

    /// <summary>
    /// Every live placement.
    /// </summary>
    public static PlaceUnit[] GetAllPlaceUnit()
    {
        list.RemoveAll(pu => pu == null);
        return list.ToArray();
    }

    /// <summary>
    /// The first placement of ud, null for none.
    /// </summary>
    public static PlaceUnit GetPlaceUnit(UnitData ud)
    {
        list.RemoveAll(pu => pu == null);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].UD == ud)
            {
                return list[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The placement of that unit ID, null for none.
    /// </summary>
    public static PlaceUnit GetPlaceUnit(string id)
    {
        list.RemoveAll(pu => pu == null);
        return id == null ? null : list.Find(pu => pu.ID == id);
    }

    /// <summary>
    /// The centre of the grid cell a world point falls in (where a level's units stand).
    /// </summary>
    public static Vector2 ToGrid(Vector2 pos)
    {
        Vector2 size = GridData.GridSize;
        if (size.x <= 0 || size.y <= 0)
        {
            return pos;
        }
        Vector2 o = GridData.GridOffset;
        return new Vector2((Mathf.Floor((pos.x - o.x) / size.x) + 0.5f) * size.x + o.x, (Mathf.Floor((pos.y - o.y) / size.y) + 0.5f) * size.y + o.y);
    }

    /// <summary>
    /// Shows the units placed in a level (its data), editable unless the world editor has them.
    /// </summary>
    public static PlaceUnit[] Load(Level level)
    {
        List<PlaceUnit> pus = new List<PlaceUnit>();
        GameData gd = GameData.GetInstance();
        PlaceUnitData[] puds = level && level.ld.puda != null ? level.ld.puda.pudArray : new PlaceUnitData[0];
        for (int i = 0; i < puds.Length; i++)
        {
            PlaceUnitData pud = puds[i];
            Vector3 p = pud.pos != null ? pud.pos.ToVector3() : Vector3.zero;
            PlaceUnit pu = PlaceUnit.Create(gd.uda.GetUnitData(pud.udID), p, EditorManager.GetEditorMode() != EditorManager.EditorMode.World, level.transform);
            pu.pud = pud;
            if (pud.scale != null)
            {
                pu.transform.localScale = pud.scale.ToVector2();
            }
            pu.transform.eulerAngles = new Vector3(0, 0, pud.rotate);
            list.Add(pu);
            pus.Add(pu);
        }
        RaiseCreateEnd(pus.ToArray());
        return pus.ToArray();
    }

    /// <summary>
    /// Places ud on the grid cell of pos; null when it may not be placed.
    /// </summary>
    public static PlaceUnit CreatePlaceUnit(UnitData ud, Vector2 pos, bool canEdit = true)
    {
        PlaceUnit pu = Place(ud, ToGrid(pos), canEdit);
        if (pu != null)
        {
            RaiseCreateEnd(new PlaceUnit[] { pu });
        }
        return pu;
    }

    /// <summary>
    /// Places ud on every grid cell from the cell of a to the cell of b (矩形放置), as far as it may
    /// be placed.
    /// </summary>
    public static PlaceUnit[] CreatePlaceUnit(UnitData ud, Vector2 a, Vector2 b, bool canEdit = true)
    {
        List<PlaceUnit> pus = new List<PlaceUnit>();
        Vector2 size = GridData.GridSize;
        if (size.x <= 0 || size.y <= 0)
        {
            size = GridData.InitGridSize;
        }
        Vector2 from = ToGrid(Vector2.Min(a, b));
        Vector2 to = ToGrid(Vector2.Max(a, b));
        int nx = Mathf.RoundToInt((to.x - from.x) / size.x);
        int ny = Mathf.RoundToInt((to.y - from.y) / size.y);
        bool refused = false;
        for (int y = 0; y <= ny && !refused; y++)
        {
            for (int x = 0; x <= nx; x++)
            {
                PlaceUnit pu = Place(ud, from + new Vector2(x * size.x, y * size.y), canEdit);
                if (pu == null)
                {
                    // A refused unit (limit, start point) is refused on every other cell too.
                    refused = true;
                    break;
                }
                pus.Add(pu);
            }
        }
        if (pus.Count > 0)
        {
            RaiseCreateEnd(pus.ToArray());
        }
        return pus.ToArray();
    }

    /// <summary>
    /// Places ud as one unit over the grid cells from the cell of a to the cell of b (拉升, 平铺): centred on
    /// them, its scale the number of cells; tile (平铺) draws its sprite repeated over them.
    /// </summary>
    public static PlaceUnit CreatePlaceUnit_Pull(UnitData ud, Vector2 a, Vector2 b, bool tile, bool canEdit = true)
    {
        Vector2 size = GridData.GridSize;
        if (size.x <= 0 || size.y <= 0)
        {
            size = GridData.InitGridSize;
        }
        Vector2 from = ToGrid(Vector2.Min(a, b));
        Vector2 to = ToGrid(Vector2.Max(a, b));
        PlaceUnit pu = Place(ud, (from + to) * 0.5f, canEdit);
        if (pu != null)
        {
            Vector2 scale = new Vector2(Mathf.Round((to.x - from.x) / size.x) + 1, Mathf.Round((to.y - from.y) / size.y) + 1);
            pu.pud.scale = new VectorData(scale.x, scale.y);
            pu.SetScale(scale, tile);
            RaiseCreateEnd(new PlaceUnit[] { pu });
        }
        return pu;
    }

    static PlaceUnit Place(UnitData ud, Vector2 pos, bool canEdit)
    {
        if (ud == null)
        {
            return null;
        }
        if (canEdit)
        {
            if (!CanPlaceMore(ud))
            {
                UI_Aikesi.Instance.AddTextContent("[" + ud.name + "] 最多只能放置 " + ud.GetMaxPlaceNumber() + " 个！", 4);
                return null;
            }
            if (!ud.PlaceDetection())
            {
                return null;
            }
        }
        Transform parent = null;
        Level level = LevelManager.CurrentLevel;
        if (level)
        {
            parent = level.transform;
        }
        PlaceUnit pu = PlaceUnit.Create(ud, pos, canEdit, parent);
        pu.pud = new PlaceUnitData { id = NewID(), udID = ud.id, pos = new VectorData(pos.x, pos.y) };
        if (level)
        {
            if (level.ld.puda == null)
            {
                level.ld.puda = new PlaceUnitDataArray();
            }
            level.ld.puda.pudArray = Tool.ArrayAddObject(level.ld.puda.pudArray, pu.pud);
        }
        list.Add(pu);
        return pu;
    }

    /// <summary>
    /// A unit ID no unit of the game has: the unit prefix (IDData) and the next number of its counter.
    /// </summary>
    static string NewID()
    {
        GameData gd = GameData.GetInstance();
        string prefix = IDData.typeNameDic[typeof(Unit)];
        long n;
        gd.idd.idDic.TryGetValue(prefix, out n);
        string id;
        do
        {
            id = prefix + (++n);
        }
        while (gd.lda.ldArray.Any(ld => ld.puda != null && ld.puda.pudArray.Any(p => p.id == id)));
        gd.idd.idDic[prefix] = n;
        return id;
    }

    /// <summary>
    /// A unit with a limit (GetMaxPlaceNumber 0 or more) may have that many editable placements.
    /// </summary>
    static bool CanPlaceMore(UnitData ud)
    {
        int max = ud.GetMaxPlaceNumber();
        if (max < 0)
        {
            return true;
        }
        int count = 0;
        list.RemoveAll(pu => pu == null);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].UD == ud && list[i].CanEdit)
            {
                count++;
            }
        }
        return count < max;
    }

    static void RaiseCreateEnd(PlaceUnit[] pus)
    {
        if (E_OnCreatePlaceUnitEnd != null)
        {
            E_OnCreatePlaceUnitEnd(pus);
        }
    }

    /// <summary>
    /// Removes a placement.
    /// </summary>
    public static void DeletePlaceUnit(PlaceUnit pu)
    {
        if (pu == null || !list.Contains(pu))
        {
            return;
        }
        list.Remove(pu);
        Level level = pu.GetComponentInParent<Level>();
        if (level && level.ld.puda != null)
        {
            level.ld.puda.pudArray = level.ld.puda.pudArray.Where(p => p != pu.pud).ToArray();
        }
        if (E_OnDeletePlaceUnit != null)
        {
            E_OnDeletePlaceUnit(pu);
        }
        Object.Destroy(pu.gameObject);
    }

    /// <summary>
    /// Shows every placement with its unit's current sprite.
    /// </summary>
    public static void UpdateAllPlaceUnit()
    {
        list.RemoveAll(pu => pu == null);
        for (int i = 0; i < list.Count; i++)
        {
            list[i].UpdateSprite();
        }
    }

    /// <summary>
    /// A placement destroyed with its level leaves the list.
    /// </summary>
    public static void Forget(PlaceUnit pu)
    {
        list.Remove(pu);
    }
}
