/*
 * Makes the unit a trigger drawn at sorting order 2 that turns translucent while any Player unit
 * is inside it, and opaque again when the last one leaves, unless permanentDisplay keeps it
 * translucent. targetUnitList holds the units currently inside, without duplicates.
 */
using System.Collections.Generic;
using UnityEngine;

[SkillInfo(Name = "虚假单位")]
public class SK_FalseUnit : Skill
{
    [Info(Name = "永久显示")]
    public bool permanentDisplay;

    [Info(Name = "透明度")]
    public float alpha = .2f;

    private string targetType = "Player";

    private List<Unit> targetUnitList = new List<Unit>();

    protected override void OnInit()
    {
        base.OnInit();
        if (c2d)
        {
            c2d.isTrigger = true;
        }
        unit.SetSortingOrder(2);
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);
        if (TargetDetection(targetUnit, targetType))
        {
            if (!targetUnitList.Contains(targetUnit)) targetUnitList.Add(targetUnit);
        }
        // Show runs on every entry while the list is non-empty, so in official levels the
        // achievement value grows with each such entry.
        if (targetUnitList.Count >= 1)
        {
            Show();
        }
    }

    public void Show()
    {
        unit.SetColor(new Color(1, 1, 1, alpha));
        if (Game.IsOfficialLevel()) AchievementSystem.GetInstance().AddValue("Hide", 1);
    }

    public void Hide()
    {
        unit.SetColor(new Color(1, 1, 1, 1));
    }

    public override void OnExit_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);
        if (targetUnitList.Contains(targetUnit))
        {
            targetUnitList.Remove(targetUnit);
        }
        // With permanentDisplay the list is still updated, but Hide is never reached.
        if (permanentDisplay)
        {
            return;
        }
        if (targetUnitList.Count <= 0)
        {
            Hide();
        }
    }
}
