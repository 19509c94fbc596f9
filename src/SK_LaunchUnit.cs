/*
 * Launches units of a configured type on a timer after an initial delay. OnUpdate waits out
 * launchDelay, then calls Run every launchInterval seconds; OnRun creates the unit at the owner's
 * position, just above its depth, with a rotation, a constant movement and an optional kill timer.
 * When playerReviveDeleteUnit is set at init, launched units are kept in a list, and the
 * first-player-revive event deletes them and restarts both timers.
 */
using static Data;
using System.Collections.Generic;
using UnityEngine;

[SkillInfo(Name = "发射单位")]
public class SK_LaunchUnit : Skill
{
    [Info(Name = "单位类型", SetType = typeof(UnitData))]
    public string unitData = "Bullet";
    [Info(Name = "发射间隔")]
    public float launchInterval = 1.5f;
    [Info(Name = "发射角度偏移")]
    public float launchAngleOffset = 90;
    [Info(Name = "发射延时")]
    public float launchDelay;
    [Info(Name = "单位角度偏移")]
    public float unitAngleOffset;
    [Info(Name = "单位移动速度")]
    public float unitMoveSpeed = 2;
    [Info(Name = "单位最大存在时间")]
    public float unitET = 60;
    [Info(Name = "玩家复活删除单位")]
    public bool playerReviveDeleteUnit = true;



    private UnitData unitData_;
    public float launchDelay_;
    private float launchInterval_;
    private List<Unit> unitList;

    /// <summary>
    /// 初始化
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();
        // The list exists only if the flag is set when OnInit runs; changing the flag afterwards
        // does not turn tracking on or off.
        if (playerReviveDeleteUnit)
            unitList = new List<Unit>();
    }

    protected override void OnStart_()
    {
        base.OnStart_();
        unitData_ = GameData.GetInstance().uda.GetUnitData(unitData);
    }

    public override void OnSKEnable()
    {
        base.OnSKEnable();
        // Starting the interval counter at its full value means the first launch comes on the
        // first update after the delay ends.
        launchInterval_ = launchInterval;
        launchDelay_ = 0;
    }

    protected override void AddEvent()
    {
        base.AddEvent();
        Game.E_FirstPlayerRevive += OnPlayerDeath;
    }

    protected override void RemoveEvent()
    {
        base.RemoveEvent();
        Game.E_FirstPlayerRevive -= OnPlayerDeath;
    }

    protected override void OnSkillDestroy()
    {
        base.OnSkillDestroy();
        if (unitList != null)
        {
            unitList.Clear();
            unitList = null;
        }
    }

    private void OnPlayerDeath()
    {
        // Unlike enabling, this clears the interval counter, so after a revive the next launch
        // waits a full delay plus a full interval.
        launchInterval_ = 0;
        launchDelay_ = 0;
        if (unitList != null)
        {
            for (int i = 0; i < unitList.Count; i++)
            {
                if (unitList[i] != null)
                    unitList[i].Delete();
            }
            unitList.Clear();
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (launchDelay_ < launchDelay)
        {
            launchDelay_ += Time.deltaTime;
            return;
        }
        // A negative interval stops launching entirely; an interval of zero launches on every
        // frame.
        if (launchInterval >= 0)
        {
            launchInterval_ += Time.deltaTime;
            if (launchInterval_ >= launchInterval)
            {
                Run();
                launchInterval_ = 0;
            }
        }
    }

    public override void OnRun()
    {
        base.OnRun();
        if (unitData_ != null)
        {
            Unit date = Unit.Create(unitData_, unit.GetPos());
            if (unitET > 0)
            {
                // A unitET of zero or less leaves the launched unit without a kill timer.
                date.Kill_I(unitET);
            }
            date.SetDepth(unit.GetDepth() + 0.01f);
            // The whole angle is multiplied by unit.GetXDir(), and the same factor scales the aim
            // vector below, so both rotation and heading follow the owner's facing.
            date.SetRotate(unit.GetXDir() * (unit.GetRotate() + launchAngleOffset + unitAngleOffset));
            // The unit heads toward a point one AngleToVector step from the owner at -(rotation +
            // launchAngleOffset); unitAngleOffset only turns the sprite and does not change the
            // heading.
            date.LastsMove_SpeedDir(unitMoveSpeed, unit.GetPos() + unit.GetXDir() * Tool.AngleToVector(-(unit.GetRotate() + launchAngleOffset)), 0);
            if (unitList != null)
                unitList.Add(date);
        }
    }
}
