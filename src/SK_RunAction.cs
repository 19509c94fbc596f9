/*
 * Runs an action list when a unit matching targetType enters, up to maxRunNumber times. A negative
 * maxRunNumber removes the limit. The actions are deleted when the skill is destroyed.
 */
using UnityEngine;
/// <summary>
/// 运行动作
/// </summary>
[SkillInfo(Name = "运行动作")]
public class SK_RunAction : Skill
{
    /// <summary>动作</summary>
    [Info(Name = "动作")]
    public ActionDataArray action;
    /// <summary>触发目标类型</summary>
    [Info(Name = "触发目标类型")]
    public string targetType = "Player";
    /// <summary>最大运行次数</summary>
    [Info(Name = "最大运行次数")]
    public int maxRunNumber = 1;
    int currentRunNumber;

    /// <summary>
    /// The empty override means the base OnInit does not run.
    /// </summary>
    protected override void OnInit()
    {

    }
    public override void OnEnter_Unit(Unit unit)
    {
        base.OnEnter_Unit(unit);
        if (!TargetDetection(unit, targetType)) return;
        // For example, with maxRunNumber 1 the first entry runs and sets the count to 1, and later
        // entries return here.
        if (currentRunNumber >= maxRunNumber && maxRunNumber >= 0) return;
        currentRunNumber++;
        // Sets these statics before the run, even when action is null, and does not reset them
        // afterward.
        Unit.triggerUnit = unit;
        Unit.thisUnit = this.unit;
        if (action != null)
        {
            action.Run();
        }
        IsReLoadSkill = true;
    }
    protected override void OnSkillDestroy()
    {
        base.OnSkillDestroy();

        if (action != null)
        {
            action.Delete();
        }
    }
}
