/*
 * A dash item skill. OnRun moves the owner along its facing by dis at speed, shortened to the
 * first solid collider in the way unless noclip is set. A new dash is allowed only after the
 * player-control skill reports ground contact. MoveStart and MoveEnd callbacks, hooked in
 * AddEvent, freeze the rigidbody and optionally grant invincibility for the dash, then restore
 * both. During the dash, OnFixedUpdate spawns fading afterimages every ueTime seconds, and hitting
 * a wall in the dash direction stops the move early.
 */
using UnityEngine;

/// <summary>
/// 冲刺
/// </summary>
[SkillInfo(Name = "冲刺(物品技能)")]
public class SK_Sprint : Skill
{
    /// <summary>
    /// 缓冲时间
    /// </summary>
    [Info(Name = "特效生成时间")]
    public float ueTime = 0.02f;

    /// <summary>
    /// 缓冲时间副本
    /// </summary>
    private float ueTime_;

    /// <summary>
    /// 冲刺速度
    /// </summary>
    [Info(Name = "冲刺速度")]
    public float speed = 16;

    /// <summary>
    /// 冲刺最大距离
    /// </summary>
    [Info(Name = "最大距离")]
    public float dis = 3;

    /// <summary>
    /// 无视障碍
    /// </summary>
    [Info(Name = "无视障碍")]
    public bool noclip;

    /// <summary>
    /// 冲刺是否无敌
    /// </summary>
    [Info(Name = "冲刺时无敌")]
    public bool invincible;

    /// <summary>
    /// Set in OnInit; while null, OnRun does nothing.
    /// </summary>
    private SK_PlayerControl pc;

    /// <summary>
    /// 可以进行冲刺
    /// </summary>
    private bool canRun = true;

    /// <summary>
    /// 碰撞器信息
    /// </summary>
    private RaycastHit2D[] hits = new RaycastHit2D[10];

    /// <summary>
    /// 是否已经开始
    /// </summary>
    private bool isRun;

    /// <summary>
    /// 浮动文本
    /// </summary>
    private UI_FloatingText ft;

    /// <summary>
    /// 冲刺前的约束条件
    /// </summary>
    private RigidbodyConstraints2D rc2d;

    /// <summary>
    /// 获取冲刺时间
    /// </summary>
    private float GetUEShowTime()
    {
        // Afterimage lifetime equals the dash duration. Example: dis 3 at speed 16 gives 0.1875
        // seconds. Zero speed returns 0 instead of dividing by zero.
        if (speed == 0)
        {
            return 0f;
        }

        return dis / speed;
    }

    protected override void OnInit()
    {
        base.OnInit();

        pc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
    }

    public override void OnFixedUpdate()
    {
        base.OnFixedUpdate();

        if (isRun && ueTime > 0)
        {
            ueTime_ += Time.fixedDeltaTime;

            if (ueTime_ > ueTime)
            {
                UnitEffect unitEffect = UnitEffect.Create(unit, GetUEShowTime());
                unitEffect.SetInitAlpha(0.5f);
                unitEffect.SetTargetAlpha(0);

                ueTime_ = 0;
            }
        }
    }

    protected override void AddEvent()
    {
        base.AddEvent();

        unit.AddUnitEventCallback(UnitEvent.MoveEnd, OnUnitMoveEnd);

        unit.AddUnitEventCallback(UnitEvent.MoveStart, OnUnitMoveStart);
    }

    protected override void RemoveEvent()
    {
        base.RemoveEvent();

        // An ongoing dash is stopped while the MoveEnd callback is still registered.
        if (isRun)
        {
            unit.StopMove();
        }

        unit.RemoveUnitEventCallback(UnitEvent.MoveEnd, OnUnitMoveEnd);

        unit.RemoveUnitEventCallback(UnitEvent.MoveStart, OnUnitMoveStart);
    }

    /// <summary>
    /// 开始冲刺动作
    /// </summary>
    public override void OnRun()
    {
        base.OnRun();

        if (pc != null)
        {
            if (canRun && !isRun)
            {
                float disNu = dis;

                // A new dash stays blocked until OnStay_CollisionInfo sees ground contact.
                canRun = false;

                if (noclip == false && c2d != null)
                {
                    // The cast collects up to 10 hits, the size of the buffer. The skill's own
                    // collider, trigger colliders and effector colliders are skipped, and the dash
                    // is cut at the first remaining hit.
                    int hc = c2d.Cast(unit.GetDirection(), hits, disNu);

                    if (hc > 0)
                    {
                        for (int i = 0; i < hc; i++)
                        {
                            if (hits[i].collider == c2d || hits[i].collider.isTrigger || hits[i].collider.usedByEffector)
                            {
                                continue;
                            }
                            // The distance is measured from the unit's position, not from the
                            // collider's edge.
                            disNu = Vector2.Distance(unit.GetPos(0), hits[i].point);
                            break;
                        }
                    }
                }

                unit.LastsMove_SpeedAngle(speed, unit.GetRotate_Direction(), disNu);
            }
            else
            {
                // Reached while a dash is running or before landing. The floating text is reused
                // and removed again after 0.5 seconds.
                if (ft == null)
                {
                    ft = UI_FloatingTextManager.CreateFloatingText(string.Empty, unit);
                }

                ft.SetText("落地后才能再次使用");
                ft.Delete_I(0.5f);
            }
        }
    }

    private void OnUnitMoveStart()
    {
        //单位移动开始则可以出现虚影的特效
        ueTime_ = ueTime;

        isRun = true;

        if (pu)
        {
            //设置无敌 冲刺时冻结刚体
            rc2d = pu.r2d.constraints;
            pu.r2d.constraints = RigidbodyConstraints2D.FreezeAll;

            if (invincible)
            {
                unit.SetInvincible(true);
            }
        }
    }

    private void OnUnitMoveEnd()
    {
        isRun = false;

        if (pu != null)
        {
            pu.r2d.constraints = rc2d;
            // Zeroing the velocity drops any momentum left from before the dash.
            pu.r2d.velocity = Vector2.zero;

            if (invincible)
            {
                unit.SetInvincible(false);
            }
        }
    }

    /// <summary>
    /// 碰撞器进入
    /// </summary>
    public override void OnEnter_CollisionInfo(UnitCollider.CollisionInfo ci)
    {
        base.OnEnter_CollisionInfo(ci);

        OnStay_CollisionInfo(ci);
    }

    /// <summary>
    /// 碰撞器运行
    /// </summary>
    public override void OnStay_CollisionInfo(UnitCollider.CollisionInfo ci)
    {
        base.OnStay_CollisionInfo(ci);

        //检测单位与碰撞单位 是否为单向 检测碰撞单位方向 与 自身方向相同
        if (TargetDetection(ci.unit, "Wall") && ci.cdv == unit.GetDirection() && isRun)
        {
            //运行动作结束
            unit.StopMove();
        }

        //检测
        if (pc != null)
        {
            //检测物体是否在地面上
            if (pc.IsCollisionGround())
            {
                // Landing restores the ability to dash; while airborne, canRun stays false.
                canRun = true;
            }
        }
    }
}
