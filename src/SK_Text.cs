/*
 * Shows a description panel above this unit when a unit enters its trigger collider, and destroys
 * the panel when that same unit leaves. Only one entering unit is tracked at a time, and an empty
 * text shows nothing.
 */
using UnityEngine;

public class SK_Text : Skill
{
    public string text;
    public string labelText;
    public int labelFontSize = 30;
    public int textFontSize = 20;
    private UI_Describe describe;

    private Unit collideUnit;

    protected override void OnInit()
    {
        if (unit.us.GetComponent<Collider2D>())
        {
            unit.us.GetComponent<Collider2D>().isTrigger = true;
        }
    }

    public override void OnEnter_Unit(Unit unit)
    {
        // Other units entering while one is tracked are ignored.
        if (collideUnit)
        {
            return;
        }

        if (text.Equals(string.Empty))
        {
            return;
        }

        if (!describe)
        {
            // Created with this unit's data name and the text, and reused while it still exists.
            describe = UI_Describe.Create(this.unit.UD.name, text);
        }

        describe.transform.position += new Vector3(0, 2.5f, 0);
        describe.SetSize(new Vector2(450, 250));
        describe.SetLabelFontSize(labelFontSize);
        describe.SetTextFontSize(textFontSize);
        // With "@Name", the label given at creation, the unit's name, is kept.
        if(!labelText.Equals("@Name"))
        describe.SetText(labelText, text);

        collideUnit = unit;
    }

    public override void OnExit_Unit(Unit unit)
    {
        // Only the tracked unit leaving removes the panel.
        if(collideUnit != unit)
        {
            return;
        }

        if (describe)
        {
            Destroy(describe.gameObject);
        }

        collideUnit = null;
    }
}
