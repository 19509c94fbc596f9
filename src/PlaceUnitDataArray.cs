using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 放置单位数据组: the units placed in one level (LevelData.puda).
/// </summary>
public class PlaceUnitDataArray
{
    public PlaceUnitData[] pudArray = new PlaceUnitData[0];

    public PlaceUnitDataArray() { }

    /// <summary>
    /// The placed units of a live level, taken from its units (player units left out): each unit's ID, unit
    /// data, position and depth, scale and rotation; the attribute values of a unit that the level's data
    /// already held are kept.
    /// </summary>
    public static PlaceUnitDataArray Create(Level level)
    {
        PlaceUnitDataArray puda = new PlaceUnitDataArray();
        if (!level)
        {
            return puda;
        }
        Dictionary<string, PlaceUnitData> old = new Dictionary<string, PlaceUnitData>();
        if (level.ld != null && level.ld.puda != null && level.ld.puda.pudArray != null)
        {
            foreach (PlaceUnitData p in level.ld.puda.pudArray)
            {
                if (p != null && p.id != null)
                {
                    old[p.id] = p;
                }
            }
        }
        List<PlaceUnitData> list = new List<PlaceUnitData>();
        Unit[] units = level.GetAllUnit();
        for (int i = 0; units != null && i < units.Length; i++)
        {
            Unit unit = units[i];
            if (!unit || unit.IsPlayerUnit || unit.UD == null)
            {
                continue;
            }
            PlaceUnitData pud = new PlaceUnitData();
            pud.id = unit.ID;
            pud.udID = unit.UD.id;
            Vector2 pos = unit.GetPos();
            pud.pos = new VectorData(pos.x, pos.y) { z = unit.GetDepth() };
            Vector2 scale = unit.GetScale();
            if (scale != Vector2.one)
            {
                pud.scale = VectorData.Create(scale);
            }
            pud.rotate = unit.GetRotate();
            PlaceUnitData o;
            if (pud.id != null && old.TryGetValue(pud.id, out o))
            {
                pud.oada = o.oada;
            }
            list.Add(pud);
        }
        puda.pudArray = list.ToArray();
        return puda;
    }
}
