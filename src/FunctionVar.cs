using UnityEngine;

/// <summary>
/// 函数变量
/// Values that trigger functions read about the moment they run in.
/// </summary>
public class FunctionVar
{
    /// <summary>
    /// The unit being picked: the same slot as UnitGroup.SelectUnit, which the unit-group loops and
    /// condition filters set, so "选取单位" reads the unit they are on.
    /// </summary>
    public static Unit selectUnit
    {
        get
        {
            return UnitGroup.SelectUnit;
        }
        set
        {
            UnitGroup.SelectUnit = value;
        }
    }

    /// <summary>
    /// The key last pressed, set by PlayerInput before its key callbacks run.
    /// </summary>
    public static KeyCode lastKey;
}
