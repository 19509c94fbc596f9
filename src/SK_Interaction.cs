/*
 * Lets the unit interact with nearby units. On entry, the last of the entering unit's
 * InteractiveSkills that can currently interact is stored in dic for that unit, and pressing
 * interactionCK runs the first stored skill that accepts this unit. Each interaction fires
 * UnitEvent.Interaction on both units, with Unit.triggerUnit and Unit.targetUnit set for the call
 * and cleared afterwards. Presses are ignored while time is paused, and for minIT seconds (0.05)
 * after the last unpaused press.
 */
using System.Collections.Generic;
using UnityEngine;

[SkillInfo(Name = "玩家交互")]
public class SK_Interaction : Skill
{
    [Info(Name = "交互按键")]
    public ControlKey interactionCK = ControlKey.Interaction;

    private string promptText = "@<InteractionHelp>";

    private Unit targetUnit;

    private InteractiveSkill isk;

    private float minIT = .05f;

    private float minIT_;

    private Dictionary<Unit, InteractiveSkill> dic = new Dictionary<Unit, InteractiveSkill>();

    public override void OnFixedUpdate()
    {
        base.OnFixedUpdate();
        if (minIT_ > 0)
        {
            minIT_ -= Time.fixedDeltaTime;
        }
    }

    protected override void SetControlKey()
    {
        base.SetControlKey();
        AddControlKey(interactionCK);
    }

    public override void KeyInputStart()
    {
        base.KeyInputStart();
        if (Time.timeScale == 0)
        {
            return;
        }
        if (minIT_ > 0) return;
        // Stops at the first skill that passes, so one press gives at most one interaction, and
        // Dictionary order decides which one.
        foreach (InteractiveSkill ik in dic.Values)
        {
            if (ik != null && ik.TargetDetection(unit, ik.InteractiveUnitTargetType) && ik.CanInteractive)
            {
                ik.OnInteraction(unit);
                // This unit's event runs with itself as trigger and the other unit as target, then
                // the other unit's event runs with the roles swapped.
                Unit.triggerUnit = unit;
                if(ik != null && ik.unit != null) Unit.targetUnit = ik.unit;
                unit.RunUnitEvnet(UnitEvent.Interaction);
                if(ik != null && ik.unit != null)
                {
                    Unit.triggerUnit = ik.unit;
                    Unit.targetUnit = unit;
                    ik.unit.RunUnitEvnet(UnitEvent.Interaction);
                }
                Unit.triggerUnit = null;
                Unit.targetUnit = null;
                break;
            }
        }
        minIT_ = minIT;
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);
        isk = null;
        // Every InteractiveSkill is told of the first contact before CanInteractive is read, since
        // OnFirstEnter_InteractiveUnit can change it, as SK_InteractiveLock does.
        for (int i = 0; i < targetUnit.GetAllSkill().Length; i++)
        {
            if (targetUnit.GetAllSkill()[i] is InteractiveSkill)
            {
                (targetUnit.GetAllSkill()[i] as InteractiveSkill).OnFirstEnter_InteractiveUnit(unit);
            }
        }
        // isk is overwritten on each match, so the last skill able to interact wins.
        for (int i = 0; i < targetUnit.GetAllSkill().Length; i++)
        {
            if (targetUnit.GetAllSkill()[i] is InteractiveSkill && (targetUnit.GetAllSkill()[i] as InteractiveSkill).CanInteractive)
            {
                isk = (targetUnit.GetAllSkill()[i] as InteractiveSkill);
            }
        }
        if (isk != null)
        {
            this.targetUnit = targetUnit;
            // A unit already in dic keeps the skill stored at its earlier entry.
            if (!dic.ContainsKey(targetUnit))
            {
                dic.Add(targetUnit, isk);
            }
            isk.OnEnter_InteractiveUnit(unit);
        }
    }

    public override void OnExit_Unit(Unit targetUnit)
    {
        base.OnExit_Unit(targetUnit);
        // Only units recorded at entry get an exit callback.
        if (dic.ContainsKey(targetUnit))
        {
            this.targetUnit = null;
            isk = dic[targetUnit];
            if (isk != null)
            {
                isk.OnExit_InteractiveUnit(unit);
                isk = null;
            }
            dic.Remove(targetUnit);
        }
    }
}
