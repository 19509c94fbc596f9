/*
 * A trigger that launches entering units along this unit's direction with force. It clears the
 * player's forces, resets the jump count, and plays a short vertical stretch. OnInit builds the
 * scale curve and makes the collider a trigger, OnEnter_Unit restarts the timers, and Update
 * drives them.
 */
using UnityEngine;

/// <summary>
/// 弹簧
/// </summary>
[SkillInfo(Name = "弹簧", AffectTargetType = "CU")]
public class SK_Spring : Skill
{
    public const string FORCE = "弹力";
    public const string ANGLE = "角度";

    private float animationTime = 0.25f;
    /// <summary>
    /// Starts at 1, so no animation plays until the first hit.
    /// </summary>
    private float animationTime_ = 1.0f;

    //音效生成间隔
    private float soundCreateTime = 0.125f;

    //音效生成时间
    private float soundCreateTime_ = 0;

    [Info(Name = "角度")]
    public float angle;

    [Info(Name = "力度")]
    public float force = 9.0f;

    private AnimationCurve ac;

    protected override void OnInit()
    {
        float y = unit.transform.localScale.y;
        ac = new AnimationCurve();
        // The curve starts at the original y scale, peaks at 1.5 times that at 0.6, and returns to
        // it at 1.
        ac.AddKey(0, y);
        ac.AddKey(0.6f, y * 1.5f);
        ac.AddKey(1, y);

        if (c2d)
        {
            c2d.isTrigger = true;
        }
    }

    public override void OnEnter_Unit(Unit TriggerUnit)
    {
        if (!TargetDetection(TriggerUnit))
        {
            return;
        }

        // Units that pass TargetDetection must be PhysicsUnit; the cast throws for any other type.
        PhysicsUnit pu = (PhysicsUnit)TriggerUnit;
        //设置速率
        pu.r2d.velocity = force * unit.GetDirection();

        //清除玩家力
        SK_PlayerControl pc = (SK_PlayerControl)pu.GetSkill(typeof(SK_PlayerControl));
        if (pc)
        {
            pc.OnClearForce();
            pc.SetCurrentJumpCount(0);
        }

        animationTime_ = 0;
        // Restarted only once it has run out, so hits within 0.125 s of each other don't extend
        // it.
        if (soundCreateTime_ <= 0)
        {
            soundCreateTime_ = soundCreateTime;
        }
    }

    public void Update()
    {
        //音效生成倒计时
        if (soundCreateTime_ > 0)
        {
            soundCreateTime_ -= Time.deltaTime;
        }

        //动画
        if (animationTime_ < 1)
        {
            // animationTime 0.25 means the full curve plays in 0.25 seconds.
            animationTime_ += Time.deltaTime / animationTime;

            // Both axes take the curve value, which is built from the y scale.
            unit.transform.localScale = new Vector2(ac.Evaluate(animationTime_), ac.Evaluate(animationTime_));
        }
    }
}
