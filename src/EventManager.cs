using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 事件管理
/// Trigger events that are not tied to one class, and the values trigger functions read about the
/// event being handled (trigger unit, loop integer A).
/// </summary>
[FunctionClassInfo(Name = "事件")]
public class EventManager
{
    private static EventManager instance;

    /// <summary>
    /// Global trigger variables. This is the very dictionary VarManager writes, so every "从变量中获取"
    /// (VarManager's and ReturnFunctionManager's) reads what "设置全局变量" stored.
    /// </summary>
    public static Dictionary<string, object> varDataDic = VarManager.varDataDic;

    /// <summary>
    /// The unit the current event is about: the same slot as Unit.triggerUnit, which skills set
    /// before they run their actions, so "触发单位" sees it too.
    /// </summary>
    public static Unit triggerUnit
    {
        get
        {
            return Unit.triggerUnit;
        }
        set
        {
            Unit.triggerUnit = value;
        }
    }

    /// <summary>
    /// The counter of the running "循环整数A" loop.
    /// </summary>
    public static int integerA;

    [FunctionInfo(Name = "任意单位移动结束", Type = "E", Explain = "单位移动(移动单位函数)结束时运行，触发单位 = 移动结束的单位")]
    public static event Data.D_Void E_OnUnitMoveEnd;

    public static EventManager GetInstance()
    {
        if (instance == null)
        {
            instance = new EventManager();
        }
        return instance;
    }

    /// <summary>
    /// Called when a unit's move tween ends (UnitFunction.Unit_Move): the moved unit becomes the
    /// trigger unit, then the move-end event runs its triggers.
    /// </summary>
    public void OnUnitMoveEnd(XTween xt)
    {
        if (xt != null)
        {
            triggerUnit = xt.GetComponent<Unit>();
        }
        if (E_OnUnitMoveEnd != null)
        {
            E_OnUnitMoveEnd();
        }
    }

    /// <summary>
    /// Runs the actions once for each integer from start to end (both included), with integerA set
    /// to it; an end below start runs nothing. A loop inside the actions leaves integerA at its own
    /// value, so it is set again before every run.
    /// </summary>
    [FunctionInfo(Name = "循环整数A", Text = "循环整数A从·到·，做动作·", Explain = "用[循环整数A]获取当前的整数")]
    public static void LoopIntegerA(int start, int end, ActionDataArray ada)
    {
        if (ada == null)
        {
            return;
        }
        for (int i = start; i <= end; i++)
        {
            integerA = i;
            ada.Run(null);
        }
    }
}
