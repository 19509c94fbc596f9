/*
 * When the inductive base reports a trigger through OnInductive, the unit moves each fixed step at
 * dropSpeed in the direction CDirection gives for inductiveDir, optionally capped at dropMaxDis,
 * and plays the fall sound if one was loaded. Hitting a unit matching collisionTarget, or reaching
 * the cap, starts the return phase: unless closeRe is set, the unit moves back to initPos at
 * reSpeed and calls SetActive(true) there. A player revive with playerReviveRe, and a restart
 * after all players died, snap it to initPos at once. OnInit must run before these resets, since
 * it records initPos.
 */
using UnityEngine;


[SkillInfo(Name = "感应下落")]
public class SK_InductiveDrop : InductiveSkill
{
    [Info(Name = "碰撞返回目标类型")]
    public string collisionTarget = "Obstacle";

    [Info(Name = "掉落速度")]
    public float dropSpeed = 6f;

    [Info(Name = "掉落最大距离")]
    public float dropMaxDis = -1f;

    [Info(Name = "返回速度")]
    public float reSpeed = 2f;

    [Info(Name = "关闭返回")]
    public bool closeRe;

    [Info(Name = "玩家复活重置")]
    public bool playerReviveRe = true;

    [Info(Name = "音效", SetType = typeof(AudioClip))]
    public string fallAC = "IW_Fall";

    private float dropDis;

    private AudioClip fallAC_;

    private bool isDrop;

    private Vector2 initPos;

    private float initAlpha = 1f;

    private bool isCollision;

    private float initScale;

    protected override void AddEvent()
    {
        base.AddEvent();
        // RemoveEvent tests the same flag, so playerReviveRe must hold the same value at both
        // calls for the handler to be removed.
        if (playerReviveRe)
        {
            Game.E_FirstPlayerRevive += PlayerReviveRe;
        }
    }

    protected override void RemoveEvent()
    {
        base.RemoveEvent();
        if (playerReviveRe)
        {
            Game.E_FirstPlayerRevive -= PlayerReviveRe;
        }
    }

    private void PlayerReviveRe()
    {
        unit.SetPos(initPos);
        SetActive(true);
        isCollision = false;
        isDrop = false;
    }

    public override void OnReGame()
    {
        base.OnReGame();
        if (Game.isAllPlayerDeath)
        {
            unit.SetPos(initPos);
            SetActive(true);
            isCollision = false;
            isDrop = false;
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
        initPos = unit.GetPos();
        initAlpha = unit.GetAlpha();
        unit.SetDepth(unit.GetDepth() + .01f);
        fallAC_ = GameData.GetInstance().auda.GetAudioClip(fallAC);
    }

    public override void OnFixedUpdate()
    {
        base.OnFixedUpdate();
        if (isDrop)
        {
            float dropValue = dropSpeed * Time.fixedDeltaTime;
            // A dropMaxDis of zero or less means no cap, as with the default -1.
            if (dropMaxDis > 0)
            {
                // E.g. dropMaxDis 1, dropDis 0.95 and a step of 6*0.02=0.12: the step is clipped
                // to 0.05 and dropDis becomes 1.
                if (dropDis + dropValue > dropMaxDis)
                {
                    dropValue = dropMaxDis - dropDis;
                    dropDis = dropMaxDis;
                }
                else
                {
                    dropDis += dropValue;
                }
            }
            unit.SetPosOffset(CDirection(inductiveDir) * dropValue);
        }
        // Reaching the cap acts like a collision: the distance resets and the return phase begins.
        if (dropMaxDis > 0 && dropDis >= dropMaxDis)
        {
            dropDis = 0;
            isCollision = true;
            isDrop = false;
        }
        if (isCollision && !closeRe)
        {
            // MoveTowards does not overshoot, so the unit lands exactly on initPos and the
            // equality check ends the return.
            unit.SetPos(Vector2.MoveTowards(unit.GetPos(), initPos, reSpeed * Time.fixedDeltaTime));
            if (unit.GetPos() == initPos)
            {
                SetActive(true);
                isCollision = false;
                isDrop = false;
            }
        }
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        // Hits count only while falling, so touching the target during the return does nothing.
        if (!isDrop || !TargetDetection(targetUnit, collisionTarget))
        {
            return;
        }
        base.OnEnter_Unit(targetUnit);
        isCollision = true;
        isDrop = false;
    }

    protected override void OnInductive(InductiveInfo ii)
    {
        base.OnInductive(ii);
        // Each trigger restarts the distance count, so a new drop gets the full dropMaxDis.
        dropDis = 0;
        isDrop = true;
        if (fallAC_ != null)
        {
            MusicManager.CreateSound(fallAC_);
        }
    }
}
