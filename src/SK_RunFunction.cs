/*
 * Runs the action array whenever any unit enters, with no target filter and no run limit; the
 * function field is not read here.
 */
using UnityEngine;
/// <summary>
/// 运行函数
/// </summary>
public class SK_RunFunction : Skill
{
    public FunctionDataArray action;
    public FunctionData function;
    /// <summary>
    /// The empty override means the base OnInit does not run.
    /// </summary>
    protected override void OnInit()
    {

    }
    public override void OnEnter_Unit(Unit unit)
    {
        base.OnEnter_Unit(unit);
        if (action != null) action.Run();
    }
}
