/*
 * An interactive trigger that opens a UI_InfoBox with label and content on interaction, and drops
 * its reference when the box's close event fires.
 */
using static Data;
using UnityEngine;

[SkillInfo(Name = "信息框")]
public class SK_InfoBox : InteractiveSkill
{
    [Info(Name = "标题")]
    public string label;

    [Info(Name = "内容")]
    public string content;

    private UI_InfoBox ib;

    protected override void OnInit()
    {
        base.OnInit();
        if (c2d)
        {
            c2d.isTrigger = true;
        }
    }

    public override string GetPromptText()
    {
        return "@<InteractionInfoBox>";
    }

    public override void OnInteraction(Unit target)
    {
        base.OnInteraction(target);
        // While a box is open, further interactions do nothing, so this unit opens at most one box
        // at a time.
        if (ib)
        {
            return;
        }
        ib = UI_InfoBox.Create(label, content);
        ib.E_OnClose += OnClose;
    }

    private void OnClose()
    {
        ib = null;
    }
}
