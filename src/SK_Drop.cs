/*
 * After an optional delay counted down in fixed steps, the unit shakes around its start position
 * for dropStartTime seconds and then moves every fixed step until it enters a unit matching
 * collisionTarget. That hit stops the movement, turns collision off and fades alpha to zero over
 * reTime seconds. Position, alpha and collision are then restored, and the shake timer is cleared
 * so the shake-and-drop cycle starts again. OnInit must run first, because every reset returns to
 * the position and alpha it records.
 */
using UnityEngine;

[SkillInfo(Name = "下落")]
public class SK_Drop : Skill
{
    [Info(Name = "掉落延迟")]
    public float delay;

    [Info(Name = "碰撞目标")]
    public string collisionTarget = "Obstacle";

    [Info(Name = "掉落开始时间")]
    public float dropStartTime = 2f;

    [Info(Name = "抖动幅度")]
    public float jitterSpeed = 0.5f;

    [Info(Name = "抖动间隔")]
    public float jitterInterval = 0.1f;

    [Info(Name = "掉落速度")]
    public float dropSpeed = 5f;

    [Info(Name = "重置时间")]
    public float reTime = 0.25f;

    private float dropStartTime_;

    private float jitterInterval_;

    private float reTime_;

    private bool isDrop;

    private Vector2 initPos;

    private float initAlpha = 1f;

    private bool isCollision;

    private float initScale;

    protected override void OnInit()
    {
        base.OnInit();
        initPos = unit.GetPos();
        initAlpha = unit.GetAlpha();
        unit.SetDepth(unit.GetDepth() + .01f);
    }

    public override void OnFixedUpdate()
    {
        base.OnFixedUpdate();
        if (delay > 0)
        {
            delay -= Time.fixedDeltaTime;
            return;
        }
        if (dropStartTime_ < dropStartTime && !isDrop)
        {
            jitterInterval_ += Time.fixedDeltaTime;
            if (jitterInterval_ >= jitterInterval)
            {
                // Each jitter tick puts the unit one step right of initPos if it is left of it,
                // else one step left, so it alternates sides; e.g. jitterSpeed 0.5 and a 0.02 s
                // step give a 0.01 offset.
                if (unit.GetPos().x < initPos.x)
                {
                    unit.SetPos(initPos + new Vector2(1, 0) * jitterSpeed * Time.fixedDeltaTime);
                }
                else
                {
                    unit.SetPos(initPos + new Vector2(-1, 0) * jitterSpeed * Time.fixedDeltaTime);
                }
                jitterInterval_ = 0f;
            }
            dropStartTime_ += Time.fixedDeltaTime;
            if (dropStartTime_ >= dropStartTime)
            {
                // Snaps back to initPos so the drop begins from the exact start point rather than
                // a jittered one.
                unit.SetPos(initPos);
                isDrop = true;
            }
        }
        if (isDrop)
        {
            transform.Translate(0, dropSpeed * Time.fixedDeltaTime, 0);
        }
        if (isCollision)
        {
            // reTime_ is a 0 to 1 fade fraction; with reTime 0.25 and 0.02 s steps it gains 0.08
            // per step, so the fade ends after 13 steps.
            reTime_ += Time.fixedDeltaTime / reTime;
            unit.SetAlpha(Mathf.Lerp(initAlpha, 0f, reTime_));
            if (reTime_ >= 1)
            {
                dropStartTime_ = 0f;
                unit.SetAlpha(initAlpha);
                unit.SetPos(initPos);
                reTime_ = 0f;
                isCollision = false;
                unit.SetCollisionEnabled(true);
            }
        }
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        // Hits count only while falling; clearing isDrop stops the translation, and collision
        // stays off until the fade completes.
        if (isDrop && TargetDetection(targetUnit, collisionTarget))
        {
            base.OnEnter_Unit(targetUnit);
            isCollision = true;
            isDrop = false;
            unit.SetCollisionEnabled(false);
        }
    }
}
