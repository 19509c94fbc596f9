using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An entry of the object list of the place panel: a unit's icon and name. A unit whose children
/// (units that name it as their associated unit) are listed under it gets a shrink button that
/// folds them out and in.
/// </summary>
public class UI_UnitDataSelectFrame : UI_SelectFrame
{
    public Button shrinkButton;
    /// <summary>
    /// Units listed under this one when it is folded out.
    /// </summary>
    public List<UnitData> AssociatedUnitDataList;
    /// <summary>
    /// Whether the children are folded out.
    /// </summary>
    public bool IsOpenAssociatedUnitData;

    public delegate void D_OnClickShrinkButton(UI_UnitDataSelectFrame udsf);
    public event D_OnClickShrinkButton E_OnClickShrinkButton;

    public static UI_UnitDataSelectFrame Create(UnitData ud, Transform parent)
    {
        UI_UnitDataSelectFrame udsf = OBJ.CreateUI("UI/GameEditor/UnitDataSelectFrame", parent).GetComponent<UI_UnitDataSelectFrame>();
        udsf.OnAwake();
        udsf.obj = ud;
        if (ud != null)
        {
            udsf.value = ud.id;
            udsf.SetText(ud.name);
        }
        udsf.SetShrinkButtonActive(false);
        return udsf;
    }

    public override void OnAwake()
    {
        bool bind = shrinkButton != null && !IsAwake;
        base.OnAwake();
        if (bind)
        {
            shrinkButton.onClick.AddListener(OnClickShrinkButton);
        }
    }

    public UnitData UD
    {
        get { return obj as UnitData; }
    }

    public void SetShrinkButtonActive(bool be)
    {
        if (shrinkButton != null)
        {
            shrinkButton.gameObject.SetActive(be);
        }
    }

    void OnClickShrinkButton()
    {
        if (E_OnClickShrinkButton != null)
        {
            E_OnClickShrinkButton(this);
        }
        SetShrinkText();
    }

    /// <summary>
    /// The shrink button shows "-" while the children are out and "+" while they are in.
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();
        SetShrinkText();
    }

    void SetShrinkText()
    {
        if (shrinkButton != null && shrinkButton.gameObject.activeSelf)
        {
            Text t = shrinkButton.GetComponentInChildren<Text>();
            if (t != null)
            {
                t.text = IsOpenAssociatedUnitData ? "-" : "+";
            }
        }
    }
}
