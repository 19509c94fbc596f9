/*
 * Teleports a unit that touches it with tcdv equal to Vector2.up. When targetUnit is set, the
 * visitor is made invincible, half-transparent, paused and kinematic, then moved to just outside
 * targetUnit along that unit's up direction. When the move ends, OnMoveEnd undoes all of this and
 * pushes the unit out along the same direction. A non-zero targetPos instead places the unit there
 * at once. Transinformation only groups transfer fields.
 */
using UnityEngine;
/// <summary>
/// 传送门
/// </summary>
[SkillInfo(Name = "传送门")]
public class SK_Portal : Skill, IPointing
{
    /// <summary>目标坐标</summary>
    [Info(Name = "目标坐标")]
    public Vector2 targetPos;
    /// <summary>目标单位</summary>
    [Info(Name = "目标单位")]
    public Unit targetUnit;
    /// <summary>传送速度</summary>
    [Info(Name = "传送速度")]
    public float speed = -1;

    Vector2 dir;//移动方向

    public void OnPointing(Unit target)
    {
        targetUnit = target;
    }
    void OnMoveEnd()
    {
        // Takes the arriving unit from Unit.triggerUnit, not from a parameter, and unregisters
        // itself so each contact gets one callback.
        Unit unit = Unit.triggerUnit;
        unit.isInvincible = false;
        unit.RemoveState(UnitStateType.Pause);
        unit.SetAlpha(1, false);
        unit.RemoveUnitEventCallback(UnitEvent.MoveEnd, OnMoveEnd);

        if (unit.pu != null)
        {
            unit.pu.r2d.bodyType = RigidbodyType2D.Dynamic;
            unit.pu.ClearForce();
            // The exit push is dir scaled by 200, applied after clearing earlier forces.
            unit.pu.AddForce(dir * 200);
        }
    }
    public override void OnEnter_CollisionInfo(UnitCollider.CollisionInfo ci)
    {
        base.OnEnter_CollisionInfo(ci);
        if (ci.tcdv == Vector2.up)
        {
            if (targetUnit != null)
            {
                // The target's local up in world space; for a target rotated 90 about z, this is
                // (-1, 0).
                dir = targetUnit.transform.TransformDirection(Vector2.up);
                // Adds the target's pivot edge along dir, a 0.1 gap and half the visitor's size
                // along dir, so the visitor lands clear of the target.
                Vector2 pos = (Vector2)targetUnit.GetPos_Pivot(dir, false, 0) + dir * 0.1f + (Vector2)ci.unit.GetSize_Scale(dir * 0.5f, false);

                ci.unit.isInvincible = true;

                if (ci.unit.pu != null)
                {
                    ci.unit.pu.r2d.bodyType = RigidbodyType2D.Kinematic;
                    ci.unit.pu.r2d.velocity = Vector2.zero;
                }
                

                ci.unit.SetAlpha(0.5f, false);
                ci.unit.AddState(UnitStateType.Pause);
                ci.unit.AddUnitEventCallback(UnitEvent.MoveEnd, OnMoveEnd);


                // The default speed of -1, or any value up to 0, uses plain Move; a positive speed
                // moves at that speed.
                if (speed <= 0) ci.unit.Move(pos);
                else ci.unit.Move_SpeedPos(speed, pos);
                ci.unit.AddPlay("MoveRight");
            }
            // A targetPos of (0,0) counts as unset.
            if(targetPos != default) ci.unit.SetPos(targetPos);

            MusicManager.CreateSound(MusicManager.Get("TP"), false);
        }
    }
    public class Transinformation
    {
        /// <summary>传送目标单位</summary>
        public Unit unit;
        /// <summary>初始位置</summary>
        public Vector2 initPos;
        /// <summary>传送目标位置</summary>
        public Vector2 targetPos;
        /// <summary>传送方向</summary>
        public Vector2 dir;
        /// <summary>传送速度</summary>
        public float speed;
    }
}
