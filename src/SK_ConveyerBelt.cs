using UnityEngine;

/// <summary>
/// 传送带
/// Carries the units standing on it along its direction (the way the unit faces).
/// </summary>
[SkillInfo(Name = "传送带")]
public class SK_ConveyerBelt : Skill
{
    [Info(Name = "传送速度")]
    public float speed = 2;

    public override void OnStay_CollisionInfo(UnitCollider.CollisionInfo ci)
    {
        base.OnStay_CollisionInfo(ci);
        // Only a unit on top is carried, by one physics step's worth.
        if (ci.cdv == Vector2.up)
        {
            ci.unit.SetPosOffset(unit.GetDirection() * speed * Time.fixedDeltaTime);
        }
    }
}
