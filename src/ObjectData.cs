/*
 * Base record with a name, a classify string, an id and an index that starts at -1. The edit,
 * internal and OADA flags are exposed only through JSON-ignored properties over private fields, so
 * none of them is saved. UpdateOADA recomputes useOADA from whether the game-wide aada collection
 * contains this record.
 */
using Newtonsoft.Json;
using UnityEngine;

public class ObjectData
{
    public string name;
    public string classify;
    public string id;
    public int index = -1;
    /// <summary>
    /// 此属性仅用于判断当前数据是否是内部数据，
    ///由 DataArray.AddInternalData 函数赋值，
    ///请不要自行修改此变量
    /// </summary>
    bool isInternalData;

    /// <summary>
    /// 此属性仅用于是否使用了aoda属性，
    /// 请不要自行修改此属性
    /// </summary>
    bool useOADA;
    [JsonIgnore]
    public bool CanEdit
    {
        get
        {
            return canEdit;
        }
        set
        {
            canEdit = value;
        }
    }

    /// <summary>
    /// Every record starts editable.
    /// </summary>
    bool canEdit = true;

    [JsonIgnore]
    public bool IsInternalData
    {
        get
        {
            return isInternalData;
        }
        set
        {
            isInternalData = value;
        }
    }

    [JsonIgnore]
    public bool UseOADA
    {
        get
        {
            return useOADA;
        }
        set
        {
            useOADA = value;
        }
    }

    public void UpdateOADA()
    {
        if (GameData.GetInstance().aada.Contains(this))
        {
            useOADA = true;
        }
        else
        {
            useOADA = false;
        }
    }
}
