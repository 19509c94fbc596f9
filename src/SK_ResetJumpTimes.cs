/*
 * A trigger pickup that changes a player's jump counts. OnJump fires on entry when collisionRun is
 * set, and can also be called directly with a player control. OnJump stores the control, may zero
 * its current count, plays a scale bounce and schedules SetJumpCount through a zero-delay timer.
 * SetJumpCount resets the in-air count, adjusts the current count, optionally hides the pickup and
 * runs ada. A hidden pickup is shown again when all players die.
 */
using UnityEngine;
/// <summary>
/// 跳跃重置次数
/// </summary>
[SkillInfo(Name = "跳跃重置次数", AffectTargetType = "Player")]
public class SK_ResetJumpTimes : Skill
{
    /// <summary>重置跳跃次数为</summary>
    [Info(Name = "重置跳跃次数为")]
    public int number;
    /// <summary>使用增加次数</summary>
    [Info(Name = "使用增加次数")]
    public bool useAddNumber;
    /// <summary>碰撞运行</summary>
    [Info(Name = "碰撞运行")]
    public bool collisionRun;
    /// <summary>跳跃结束后隐藏</summary>
    [Info(Name = "跳跃结束后隐藏")]
    public bool jumpEndHide;
    /// <summary>运行动作</summary>
    [Info(Name = "运行动作")]
    public ActionDataArray ada;
    /// <summary>使用动画</summary>
    [Info(Name = "使用动画")]
    public bool useAni = true;

    SK_PlayerControl pc;
    Timer timer;


    protected override void OnInit()
    {
        base.OnInit();
        // The collider becomes a trigger, so players pass through it instead of landing on it.
        if (c2d) c2d.isTrigger = true;
        unit.SetDepth(1);
    }
    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);
        if (collisionRun && TargetDetection(targetUnit))
        {
            // A local variable shadows the field; OnJump is what stores the control for
            // SetJumpCount.
            SK_PlayerControl pc = (SK_PlayerControl)targetUnit.GetSkill(typeof(SK_PlayerControl));
            if (pc != null)
            {
                OnJump(pc);
            }
        }
    }
    public override void OnAllPlayerDeath()
    {
        if (jumpEndHide) unit.SetActive(true);
    }
    public void OnJump(SK_PlayerControl pc)
    {
        this.pc = pc;
        if (pc != null)
        {
            // In set mode the count is zeroed here, so SetJumpCount's addition yields number
            // itself if nothing changed in between; for example, number 2 gives 2.
            if (!useAddNumber) pc.SetCurrentJumpCount(0);

            // One timer is reused; a repeat touch restarts it instead of stacking calls.
            if (timer == null) timer = Timer.Create(SetJumpCount, 0.0f);
            else timer.ReRemainingTime();

            if (useAni)
            {
                var xt = XTween.Create(this.gameObject);
                // Scale curve over 0.3 seconds: 1 at the start, 0.8 at 60%, 1.1 at 80%, and back
                // to 1.
                xt.AddAnimationCurve("Scale", 0.3f,
                    new XTween.TV(0, 1f),
                    new XTween.TV(0.6f, 0.8f),
                    new XTween.TV(0.8f, 1.1f),
                    new XTween.TV(1f, 1f)
                );
            }
        }
    }
    void SetJumpCount()
    {
        if (pc != null)
        {
            pc.SetJumpCount_Sky(0);
            if (useAddNumber)
            {
                // In add mode the current count is lowered by number with a floor of 0; for
                // example, 3 with number 1 gives 2, and 0 stays 0.
                int num = pc.GetCurrentJumpCount() - number;
                if (num < 0) num = 0;
                pc.SetCurrentJumpCount(num);
                UI_FloatingText ft = UI_FloatingTextManager.CreateFloatingText("跳跃次数+" + number, pc.unit.GetPos_Pivot(new Vector2(0, 1), true, 0));
                ft.SetMove(0, 1);
                ft.Delete_I(2);
            }
            else pc.SetCurrentJumpCount(pc.GetCurrentJumpCount() + number);
            if (jumpEndHide) unit.SetActive(false);
            if (ada != null)
            {
                // Exposes the player's unit and this unit to the actions only while ada runs, then
                // clears both.
                Unit.triggerUnit = pc.unit;
                Unit.thisUnit = unit;
                ada.Run();
                Unit.triggerUnit = null;
                Unit.thisUnit = null;
            }
        }
    }
}
