/*
 * Switches the unit between cool (white) and hot (red) on a timer that starts cool. Targets that
 * pass TargetDetection are tracked from entry to exit, and each one is damaged once when the trap
 * turns hot and once more if it enters while hot.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 炙热陷阱
/// Cools for coolTime, then glows hot for hotTime, and so on; while hot it damages the targets on it.
/// </summary>
[SkillInfo(Name = "炙热陷阱", AffectTargetType = "Player")]
public class SK_HotTrap : Skill
{
    [Info(Name = "冷却时间")]
    public float coolTime = 2;

    [Info(Name = "炙热时间")]
    public float hotTime = 1;

    [Info(Name = "伤害值")]
    public float damage = 1;

    private float time_;
    private bool isHot;
    private List<Unit> list = new List<Unit>();

    public override void OnUpdate()
    {
        base.OnUpdate();
        time_ += Time.deltaTime;
        // With the defaults the trap turns hot at 2 s and cools 1 s later; resetting time_ drops
        // any overshoot from a long frame.
        if (time_ < (isHot ? hotTime : coolTime))
        {
            return;
        }
        time_ = 0;
        isHot = !isHot;
        unit.SetColor(isHot ? Color.red : Color.white, false);
        if (isHot)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] != null) list[i].Damage(damage);
            }
        }
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);
        if (!TargetDetection(targetUnit)) return;
        // No target is listed twice, so each turn to hot damages a target only once.
        if (!list.Contains(targetUnit)) list.Add(targetUnit);
        if (isHot) targetUnit.Damage(damage);
    }

    public override void OnExit_Unit(Unit targetUnit)
    {
        base.OnExit_Unit(targetUnit);
        list.Remove(targetUnit);
    }
}
