/*
 * While the range skill has a current target, turns the owner to face it and, after a one-time
 * delay, fires a unit of the configured type every launchInterval seconds, aimed by the owner's
 * rotation plus launchAngleOffset.
 */
using static Data;
using UnityEngine;

[SkillInfo(Name = "发射单位_范围感应")]
public class SK_LaunchUnit_RI : RangeInductiveSkill
{
    [Info(Name = "单位类型", SetType = typeof(UnitData))]
    public string unitData = "Bullet";
    [Info(Name = "发射间隔")]
    public float launchInterval = 1;
    [Info(Name = "发射角度偏移")]
    public float launchAngleOffset = 90;
    [Info(Name = "发射延时")]
    public float launchDelay;
    [Info(Name = "单位角度偏移")]
    public float unitAngleOffset;
    [Info(Name = "单位移动速度")]
    public float unitMoveSpeed = 2;

    private UnitData unitData_;
    private float launchInterval_;

    protected override void OnStart_()
    {
        base.OnStart_();
        unitData_ = GameData.GetInstance().uda.GetUnitData(unitData);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (CurrentTarget == null)
            return;

        unit.LookAt(CurrentTarget);

        if (launchDelay > 0)
        {
            // The public launchDelay field itself is counted down, so the delay applies once per
            // skill instance and only passes while a target is present.
            launchDelay -= Time.deltaTime;
            return;
        }

        // The counter starts at zero, so the first shot waits a full interval, and time
        // accumulates only while there is a target.
        launchInterval_ += Time.deltaTime;
        if (launchInterval_ >= launchInterval)
        {
            if (unitData_ != null)
            {
                Unit date = Unit.Create(unitData_, unit.GetPos());
                date.SetDepth(unit.GetDepth() + 0.01f);
                date.SetRotate(unit.GetRotate() + launchAngleOffset + unitAngleOffset);
                // unitAngleOffset turns only the sprite; the heading uses launchAngleOffset alone.
                date.LastsMove_SpeedDir(unitMoveSpeed, unit.GetPos() + Tool.AngleToVector(-(unit.GetRotate() + launchAngleOffset)));
            }
            launchInterval_ = 0;
        }
    }
}
