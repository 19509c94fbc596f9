using Newtonsoft.Json;

/// <summary>
/// 放置单位数据: one unit placed in a level, as the game file keeps it (LevelData.puda). The level creates the unit
/// from it: the unit data udID at pos (z = depth), turned by rotate degrees, scaled by scale (none = 1,1), with
/// the unit's own attribute values oada applied to its skills; id is the unit's ID (Unit.ID), unique in the game.
/// </summary>
public class PlaceUnitData
{
    public string id;
    /// <summary>
    /// 单位数据ID (UnitData.id)
    /// </summary>
    public string udID;
    public VectorData pos;
    public VectorData scale;
    public float rotate;
    /// <summary>
    /// 单位属性(覆盖技能的属性)
    /// </summary>
    public ObjectAttributesDataArray oada;

    /// <summary>
    /// Set by the level once it has created this unit in the current run (Init clears it).
    /// </summary>
    [JsonIgnore]
    public bool isCreate;
    /// <summary>
    /// The unit created from this data in the current run (Init clears it).
    /// </summary>
    [JsonIgnore]
    public Unit unit;

    public PlaceUnitData() { }

    /// <summary>
    /// Clears what the last run left (called for every placed unit before a game starts).
    /// </summary>
    public void Init()
    {
        isCreate = false;
        unit = null;
    }
}
