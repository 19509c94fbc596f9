/*
 * Changes a player's control while its SK_PlayerControl is inside this region. On entry, the
 * velocity is damped and a PlayerControlData override is added. On exit, the override is removed
 * and the jump count is set from the exit settings. The unit value "SK_JRC" counts overlapping
 * regions, so the exit jump rules apply only when the last region is left. Entry comes either from
 * collision info or from trigger callbacks.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 跳跃区域技能类
/// </summary>
[SkillInfo(Name = "跳跃区域")]
public class SK_JumpRegion : Skill
{
    [Info(Name = "区域内玩家控制速度比例")]
    /// <summary>
    /// 区域内玩家控制速度比例
    /// </summary>
    public Vector2 pcs = Vector2.zero;

    [Info(Name = "区域内最大下落速度")]
    /// <summary>
    /// 区域内最大下落速度
    /// </summary>
    public float maxFallSpeed = 0;

    [Info(Name = "区域内重力比例")]
    /// <summary>
    /// 区域内重力比例
    /// </summary>
    public float gravityScale = 0;

    [Info(Name = "进入时降低速度比例")]
    /// <summary>
    /// 进入时降低速度比例
    /// </summary>
    public Vector2 ervs = Vector2.zero;

    [Info(Name = "离开时跳跃次数")]
    /// <summary>
    /// 离开时跳跃次数
    /// </summary>
    public int exitJumpCount = 2;

    [Info(Name = "离开时重置跳跃次数")]
    /// <summary>
    /// 离开时重置跳跃次数
    /// </summary>
    public bool exitReJumpCount = false;

    [Info(Name = "离开时最大跳跃次数")]
    /// <summary>
    /// 离开时最大跳跃次数
    /// </summary>
    public int exitMaxJumpCount = -1;

    [Info(Name = "离开时最小跳跃次数")]
    /// <summary>
    /// 离开时最小跳跃次数
    /// </summary>
    public int exitMinJumpCount = -1;

    [Info(Name = "使用进入时跳跃次数")]
    /// <summary>
    /// 使用进入时跳跃次数
    /// </summary>
    public bool useEnterJumpCount = false;

    [Info(Name = "区域内跳跃计算次数")]
    /// <summary>
    /// 区域内跳跃计算次数
    /// </summary>
    public bool unReJumpCount = false;

    [Info(Name = "区域内使用一段跳跃速度")]
    /// <summary>
    /// 区域内使用一段跳跃速度
    /// </summary>
    public bool useJumpSpeed1 = false;

    [Info(Name = "指定方向进入失效")]
    /// <summary>
    /// 指定方向进入失效
    /// </summary>
    public UnitCollider.CollisionInfo.CollisionDirection fd = UnitCollider.CollisionInfo.CollisionDirection.None;

    /// <summary>
    /// 进入时跳跃次数
    /// </summary>
    private int enterJumpCount = 0;

    /// <summary>
    /// 区域内的PC技能
    /// </summary>
    private List<SK_PlayerControl> list = new List<SK_PlayerControl>();

    public void OnJump(SK_PlayerControl pc)
    {
        // Applies only to controls inside this region. It can switch on first-stage jump speed
        // and, unless unReJumpCount is set, resets the current jump count to 0.
        if (!list.Contains(pc)) return;

        if (pc != null)
        {
            if (useJumpSpeed1)
                pc.useJumpSpeed1 = true;

            if (!unReJumpCount)
                pc.SetCurrentJumpCount(0);
        }
    }

    /// <summary>
    /// 检查数据
    /// </summary>
    /// <returns></returns>
    private bool Check()
    {
        return ervs != Vector2.zero || maxFallSpeed != 0 || gravityScale != 0 || pcs != Vector2.zero;
    }

    /// <summary>
    /// 玩家控制数据
    /// </summary>
    private SK_PlayerControl.PlayerControlData pcd;

    /// <summary>
    /// 获取玩家控制数据
    /// </summary>
    /// <param name="pc"></param>
    /// <returns></returns>
    private SK_PlayerControl.PlayerControlData GetPlayerControlData(SK_PlayerControl pc)
    {
        // One reused instance, so the object added on entry is the same one passed to
        // RemovePlayerControlData on exit. Each field this region does not configure gets -1000;
        // for example, gravityScale 0 writes -1000.
        if (pcd == null) pcd = new SK_PlayerControl.PlayerControlData();

        pcd.moveSpeed = -1000;
        pcd.jumpSpeed = -1000;
        pcd.jumpSpeed2 = -1000;
        pcd.currentJumpCount = -1000;

        if (unReJumpCount)
        {
            pcd.maxJumpCount = 1000;
            pcd.maxJumpCount_Sky = 1000;
        }
        else
        {
            pcd.maxJumpCount = -1000;
            pcd.maxJumpCount_Sky = -1000;
        }


        if (maxFallSpeed == 0){
            pcd.maxFallSpeed = -1000;
        }else{
            pcd.maxFallSpeed = maxFallSpeed;
        }

        if (gravityScale == 0){
            pcd.gravityScale = -1000;
        }else{
            pcd.gravityScale = gravityScale;
        }

        // pcs scales the player's own speeds: moveSpeed 5 with pcs.x 0.5 gives 2.5, and pcs.y
        // scales both jump speeds.
        if (pcs != Vector2.zero)
        {
            pcd.moveSpeed = pc.moveSpeed * pcs.x;
            pcd.jumpSpeed = pc.jumpSpeed * pcs.y;
            pcd.jumpSpeed2 = pc.jumpSpeed2 * pcs.y;
        }

        return pcd;
    }

    public override void OnEnter_CollisionInfo(UnitCollider.CollisionInfo ci)
    {
        base.OnEnter_CollisionInfo(ci);
        // Entry is ignored when the contact matches the direction fd.
        if (fd == UnitCollider.CollisionInfo.CollisionDirection.None || !ci.Comparison(fd))
        {
            Enter_Unit(ci.unit);
        }
    }

    public override void OnExit_CollisionInfo(UnitCollider.CollisionInfo ci)
    {
        base.OnExit_CollisionInfo(ci);
        Exit_Unit(ci.unit);
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);
        // This path is taken only when c2d is a trigger, which keeps it apart from the
        // collision-info path.
        if (c2d != null && c2d.isTrigger)
        {
            Enter_Unit(targetUnit);
        }
    }

    public override void OnExit_Unit(Unit targetUnit)
    {
        base.OnExit_Unit(targetUnit);
        if (c2d != null && c2d.isTrigger)
        {
            Exit_Unit(targetUnit);
        }
    }

    public void Enter_Unit(Unit targetUnit)
    {
        SK_PlayerControl pc = (SK_PlayerControl)targetUnit.GetSkill(typeof(SK_PlayerControl));

        if (pc != null && !list.Contains(pc))
        {
            list.Add(pc);
            // A single field, overwritten by each unit that enters.
            enterJumpCount = pc.GetCurrentJumpCount();

            if (ervs != Vector2.zero)
            {
                // ervs takes away a share of the velocity: ervs (0.5, 1) on velocity (4, -6) gives
                // (2, 0).
                pc.r2d.velocity = new Vector2((1 - ervs.x) * pc.r2d.velocity.x, (1 - ervs.y) * pc.r2d.velocity.y);
            }

            pc.AddPlayerControlData(GetPlayerControlData(pc));
            pc.SetPlayerControlData(true);

            // Counts the regions this unit is inside.
            int enJC = targetUnit.GetValue<int>("SK_JRC");
            enJC++;
            pc.unit.AddValue("SK_JRC", enJC);
        }
    }

    public void Exit_Unit(Unit targetUnit)
    {
        SK_PlayerControl pc = (SK_PlayerControl)targetUnit.GetSkill(typeof(SK_PlayerControl));

        if (pc != null && list.Contains(pc))
        {
            list.Remove(pc);
            pc.RemovePlayerControlData(GetPlayerControlData(pc));
            pc.SetPlayerControlData(true);

            int enJC = targetUnit.GetValue<int>("SK_JRC");
            if (enJC > 0)
            {
                enJC--;
                pc.unit.AddValue("SK_JRC", enJC);
            }

            // If the unit is still inside another region, it keeps that region's rules and exit
            // handling stops here.
            if (enJC > 0) return;

            int exitJC = exitJumpCount;
            // exitReJumpCount derives the count from maxJumpCount, giving one fewer when a jump
            // has already been counted.
            if (exitReJumpCount)
            {
                if (pc.GetCurrentJumpCount() == 0)
                {
                    exitJC = pc.maxJumpCount;
                }else
                {
                    exitJC = pc.maxJumpCount - 1;
                }
            }

            int jc;
            if (useEnterJumpCount)
            {
                jc = enterJumpCount;
            }else
            {
                // The jump count is set to what is left for the exit: max 2 with exitJC 2 gives 0.
                // With unReJumpCount set, the count is only ever raised.
                jc = pc.maxJumpCount - exitJC;
            }

            if (!unReJumpCount || pc.GetCurrentJumpCount() < jc)
            {
                pc.SetCurrentJumpCount(jc);
            }

            // These clamp the remaining jumps (max minus current) between the minimum and the
            // maximum. For example, max 3, current 0 and exitMaxJumpCount 1 set current to 2. The
            // minimum also sets the sky count.
            if (exitMaxJumpCount >= 0)
            {
                if (pc.maxJumpCount - pc.GetCurrentJumpCount() > exitMaxJumpCount)
                    pc.SetCurrentJumpCount(pc.maxJumpCount - exitMaxJumpCount);
            }

            if (exitMinJumpCount >= 0)
            {
                if (pc.maxJumpCount - pc.GetCurrentJumpCount() < exitMinJumpCount)
                {
                    pc.SetCurrentJumpCount(pc.maxJumpCount - exitMinJumpCount);
                    pc.SetJumpCount_Sky(pc.maxJumpCount_Sky - exitMinJumpCount);
                }
            }
        }
    }
}
