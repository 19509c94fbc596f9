/*
 * Carries the unit along with another unit it touches from the required side. Each late fixed
 * step, the target's movement since the previous step is applied to this unit as a position
 * offset, with locked axes zeroed. Collision callbacks choose the target: a matching unit touching
 * from direction cd, or from any direction when cd is None, replaces the current one. Contact from
 * another side or an exit drops the current target, so only one unit is followed at a time.
 */
using UnityEngine;

[SkillInfo(Name = "跟随移动", AffectTargetType = "&PU,Obstacle,!Box")]
public class SK_FollowMove : Skill
{
    [Info(Name = "绑定所需碰撞方向")]
    public UnitCollider.CollisionInfo.CollisionDirection cd = UnitCollider.CollisionInfo.CollisionDirection.Down;

    [Info(Name = "锁定X轴")]
    public bool lockX;

    [Info(Name = "锁定Y轴")]
    public bool lockY;

    private Unit targetUnit;

    private Vector2 lastPos;

    public override void OnLateFixedUpdate()
    {
        base.OnLateFixedUpdate();
        if (targetUnit != null)
        {
            // Vector2.zero stands for no previous position, as RemoveTargetUnit leaves it, so that
            // step applies no offset.
            if (lastPos == Vector2.zero)
            {
                lastPos = targetUnit.GetPos();
            }
            // E.g. a target moving from (2,1) to (2.1,0.9) gives (0.1,-0.1), or (0,-0.1) with
            // lockX.
            Vector2 offsetPos = targetUnit.GetPos() - lastPos;
            if(lockX){
                offsetPos.x = 0;
            }
            if(lockY){
                offsetPos.y = 0;
            }
            unit.SetPosOffset(offsetPos);
            lastPos = targetUnit.GetPos();
        }
    }

    private void OnPosOffset()
    {
        if (targetUnit != null)
        {
            Vector2 offsetPos = targetUnit.offsetPos;
            if(lockX){
                offsetPos.x = 0;
            }
            if(lockY){
                offsetPos.y = 0;
            }
            unit.SetPosOffset(offsetPos);
        }
    }

    public override void OnEnter_CollisionInfo(UnitCollider.CollisionInfo ci)
    {
        // Entering is handled exactly like staying, so new and ongoing contacts pick the target
        // the same way.
        OnStay_CollisionInfo(ci);
    }

    public override void OnStay_CollisionInfo(UnitCollider.CollisionInfo ci)
    {
        base.OnStay_CollisionInfo(ci);
        if (cd != UnitCollider.CollisionInfo.CollisionDirection.None && ci.cd != cd)
        {
            if (ci.unit == targetUnit)
            {
                RemoveTargetUnit();
            }
            return;
        }
        // Returns early for the current target, so stay callbacks do not reset lastPos every step.
        if(ci.unit == targetUnit)
        {
            return;
        }
        if (TargetDetection(ci.unit))
        {
            base.OnEnter_CollisionInfo(ci);
            if (targetUnit != null)
            {
                RemoveTargetUnit();
            }
            AddTargetUnit(ci.unit);
        }
    }

    public override void OnExit_CollisionInfo(UnitCollider.CollisionInfo ci)
    {
        base.OnExit_CollisionInfo(ci);
        if (targetUnit == ci.unit)
        {
            RemoveTargetUnit();
        }
    }

    private void AddTargetUnit(Unit unit)
    {
        if (unit == null)
        {
            return;
        }
        targetUnit = unit;
        lastPos = targetUnit.GetPos();
    }

    private void RemoveTargetUnit()
    {
        if (targetUnit == null)
        {
            return;
        }
        lastPos = Vector2.zero;
        targetUnit = null;
    }
}
