using UnityEngine;

/// <summary>
/// An entry of an editor object group (UI_ObjectSelectTag): shows an object by its icon and name
/// and reports clicks through E_OnClick. The group it sits in is ost.
/// </summary>
public class UI_ObjectSelectFrame : UI_SelectFrame
{
    /// <summary>
    /// The group holding this entry.
    /// </summary>
    [System.NonSerialized]
    public UI_ObjectSelectTag ost;

    public delegate void D_OnClick(UI_ObjectSelectFrame osf);
    public event D_OnClick E_OnClick;

    public static UI_ObjectSelectFrame Create(object obj, Transform parent)
    {
        UI_ObjectSelectFrame osf = OBJ.CreateUI("UI/GameEditor/ObjectSelectFrame", parent).GetComponent<UI_ObjectSelectFrame>();
        osf.OnAwake();
        osf.SetObject(obj);
        return osf;
    }

    /// <summary>
    /// Shows the object: a unit by its sprite and name, a placed unit by its unit's sprite and its ID,
    /// any other object by its name.
    /// </summary>
    public void SetObject(object obj)
    {
        this.obj = obj;
        if (obj is UnitData)
        {
            UnitData ud = (UnitData)obj;
            value = ud.id;
            SetObject(ud.GetSprite(), ud.name);
        }
        else if (obj is PlaceUnit)
        {
            PlaceUnit pu = (PlaceUnit)obj;
            value = pu.ID;
            SetObject(pu.UD.GetSprite(), pu.ID);
        }
        else if (obj is ObjectData)
        {
            ObjectData od = (ObjectData)obj;
            value = od.id;
            SetText(od.name);
        }
        else if (obj != null)
        {
            value = obj.ToString();
            SetText(value);
        }
    }

    /// <summary>
    /// Selects the entry in its panel, if it has one, and reports the click.
    /// </summary>
    public override void OnClick()
    {
        if (!CanSelect())
        {
            return;
        }
        base.OnClick();
        if (E_OnClick != null)
        {
            E_OnClick(this);
        }
    }
}
