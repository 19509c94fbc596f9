/*
 * Holds back jumping for one player unit at a time while it stays inside. On entry it saves the
 * unit's control skill and current jump count; each update then sets the count to 100 and disables
 * jumping. Recovery sets the count back to 0 if the unit is grounded, or to the saved count if
 * not, and turns jumping on again. It runs on exit or when another unit enters.
 */
using static Data;
using UnityEngine;

[SkillInfo(Name = "禁止跳跃", AffectTargetType = "Player")]
public class SK_NoJumping : Skill
{
    private Unit targetUnit;
    private SK_PlayerControl pc;
    private int currentJumpCount;

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);
        if (TargetDetection(targetUnit) == false)
            return;

        // The previously held unit is restored first, because the fields hold only one unit.
        Recovery();
        this.targetUnit = targetUnit;
        pc = (SK_PlayerControl)targetUnit.GetSkill(typeof(SK_PlayerControl));
        if (pc != null)
        {
            currentJumpCount = pc.GetCurrentJumpCount();
        }
        else
        {
            currentJumpCount = 0;
        }
    }

    public override void OnUpdate()
    {
        if (pc)
        {
            // These values are written again on every update, so any change made to them elsewhere
            // lasts only until the next frame.
            pc.SetCurrentJumpCount(100);
            pc.SetJumpActive(false);
        }
    }

    private void Recovery()
    {
        if (targetUnit != null)
        {
            SK_PlayerControl pc = (SK_PlayerControl)targetUnit.GetSkill(typeof(SK_PlayerControl));
            if (pc)
            {
                // A grounded unit gets a jump count of zero; an airborne one gets back the count
                // it had on entry.
                if (pc.IsCollisionGround())
                {
                    pc.SetCurrentJumpCount(0);
                }
                else
                {
                    pc.SetCurrentJumpCount(currentJumpCount);
                }
                pc.SetJumpActive(true);
            }
            this.targetUnit = null;
            this.pc = null;
        }
    }

    public override void OnExit_Unit(Unit targetUnit)
    {
        base.OnExit_Unit(targetUnit);
        if (this.targetUnit == targetUnit)
        {
            Recovery();
        }
    }
}
