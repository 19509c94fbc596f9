/*
 * On each frame while the range skill has a current target, turns the owner to face it, adjusted
 * by offset.
 */
using static Data;
using UnityEngine;

[SkillInfo(Name = "注视")]
public class SK_LookAt : RangeInductiveSkill
{
    [Info(Name = "角度偏移")]
    public float offset;

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (CurrentTarget == null)
            return;

        unit.LookAt(CurrentTarget,offset);
    }
}
