/*
 * Collects value-returning functions for the trigger system: global variable reads, the last
 * created, selected, triggering or player unit, arithmetic, conversions, random numbers, the last
 * key, comparisons and positions. Many read static state kept elsewhere, such as
 * EventManager.triggerUnit, EventManager.integerA and FunctionVar.selectUnit, so a result depends
 * on what is running when the call happens. Operators arrive as objects whose value string picks
 * the case.
 */
using UnityEngine;




#region 返回值类
public class ReturnFunctionManager
{
    [FunctionInfoAttribute(Name = "默认值")] static public object GetNullValue() { return null; }
    /// <summary>
    /// ↓ 变量
    /// </summary>
    /// <returns></returns>
    #region 变量
    [FunctionInfoAttribute(Name = "从变量中获取", Text = "变量:·")]
    static public object GetVariableValue(string name)
    {
        // EventManager.varDataDic is VarManager.varDataDic, so this sees what VarManager's global
        // setters stored.
        if (EventManager.varDataDic.ContainsKey(name))
        {
            // Same dictionary VarManager.GetVariableValue reads, but this path leaves
            // VarManager.vi untouched, so the varSO_* self-operations accept the result only if vi
            // already holds that very object.
            return EventManager.varDataDic[name];
        }
        return null;
    }

    #endregion

    /// <summary>
    /// ↓ 单位
    /// </summary>
    /// <returns></returns>
    #region 单位
    public static Unit lastCreatedUnit;

    /// <summary>
    /// The unit Unit.Create made last (UnitFunction.Create goes through it).
    /// </summary>
    [FunctionInfoAttribute(Name = "最后创建的单位", Explain = "当你创建完一个单位后，可以用这个函数获取")]
    static public Unit GetLastCreatedUnit()
    {
        return lastCreatedUnit;
    }
    /// <summary>
    /// 当前选取的单位
    /// </summary>
    /// <returns></returns>
    [FunctionInfoAttribute(Name = "选取单位", Explain = "对应函数[选取单位组内单位做动作],代表选取的单位")]
    static public Unit GetSelectUnit()
    {
        // Reads the shared FunctionVar.selectUnit at the moment of the call, so it reflects
        // whatever was stored there most recently.
        return FunctionVar.selectUnit;
    }
    /// <summary>
    /// 获取触发单位
    /// </summary>
    /// <returns></returns>
    [FunctionInfoAttribute(Name = "触发单位", Explain = "响应事件的触发单位，如事件为[任意单位死亡],则触发单位 = 死亡的单位,事件为[任意单位移动结束],触发单位 = 移动结束的单位")]
    static public Unit GetTriggerUnit()
    {
        return EventManager.triggerUnit;
    }
    /// <summary>
    /// 获取玩家指定角色
    /// </summary>
    /// <returns></returns>
    [FunctionInfoAttribute(Name = "玩家控制的单位", Explain = "注意：这个函数只适用于单人游戏。返回值为第一个玩家所控制的单位")]
    static public Unit GetPlayerControlUnit()
    {
        // Indexes the first player and that player's unit 0, so it fails if PlayerManager has no
        // players yet.
        return PlayerManager.GetInstance().list[0].uc.GetUnit(0);
    }
    [FunctionInfoAttribute(Name = "获取单位名字")]
    public static string GetUnitName(Unit unit)
    {
        // A missing unit yields an empty string rather than null.
        if (unit)
        {
            return unit.UD.name;
        }
        return string.Empty;
    }
    #endregion

    /// <summary>
    /// ↓ 数学类
    /// </summary>
    /// <returns></returns>
    #region 数学类

    #region 实数
    [FunctionInfoAttribute(Name = "转换整数到实数", Text = "转换·到实数")]
    static public float ConvertIntegerToReal(int integer)
    {
        return (float)integer;
    }

    [FunctionInfoAttribute(Name = "算数运算", Text = "计算···", Explain = "%为取余符号(详细信息请看百度)")]
    static public float ArithmeticOperation_Real(float value, ArithmeticOperator ao, float value2)
    {
        // Matches the operator's text; an unknown symbol returns value unchanged. Float / and % by
        // zero give Infinity or NaN instead of throwing, and 7.5 % 2 gives 1.5.
        switch (ao.value)
        {
            case "+": return value + value2;
            case "-": return value - value2;
            case "*": return value * value2;
            case "/": return value / value2;
            case "%": return value % value2;
            default: return value;
        }
    }
    [FunctionInfoAttribute(Name = "随机实数", Text = "随机一个实数，范围在· - ·之间", Explain = "随机一个实数,范围在最小值到最大值之间")]
    static public float RandomReal(float min, float max)
    {
        // Unity's float Random.Range can return both min and max.
        return Random.Range(min, max);
    }
    #endregion
    #region 整数
    [FunctionInfoAttribute(Name = "循环整数A", Explain = "对应循环函数")]
    static public int GetIntegerA()
    {
        // Reads the loop counter kept in EventManager, so outside a loop it returns whatever value
        // that field last held.
        return EventManager.integerA;
    }
    [FunctionInfoAttribute(Name = "算数运算", Text = "计算···", Explain = "%为取余符号(详细信息请看百度)")]
    static public int ArithmeticOperation_Integer(int value, ArithmeticOperator ao, int value2)
    {
        // Integer / truncates toward zero (7 / 2 = 3, -7 / 2 = -3) and % keeps the dividend's sign
        // (-7 % 2 = -1); a zero value2 with / or % throws DivideByZeroException.
        switch (ao.value)
        {
            case "+": return value + value2;
            case "-": return value - value2;
            case "*": return value * value2;
            case "/": return value / value2;
            case "%": return value % value2;
            default: return value;
        }
    }
    [FunctionInfoAttribute(Name = "转换实数到整数", Text = "转换·到整数")]
    static public int ConvertRealToInteger(float real)
    {
        // The cast drops the fraction toward zero: 2.9 gives 2 and -2.9 gives -2.
        return (int)real;
    }
    [FunctionInfoAttribute(Name = "随机整数", Text = "随机一个整数，范围在· - ·之间", Explain = "随机一个整数,范围在最小值到最大值之间")]
    static public int RandomInteger(int min, int max)
    {
        // Unity's integer Random.Range excludes its max, so max + 1 makes max reachable: min 1,
        // max 6 yields 1 to 6, and min equal to max yields min.
        return Random.Range(min, max + 1);
    }
    #endregion
    #endregion

    /// <summary>
    /// ↓ 按键类
    /// </summary>
    /// <returns></returns>
    #region 按键类
    [FunctionInfoAttribute(Name = "最后按下的按键", Explain = "对应事件[玩家按下按键]")]
    static public KeyCode GetKey()
    {
        return FunctionVar.lastKey;
    }
    #endregion

    /// <summary>
    /// ↓ 文本类
    /// </summary>
    /// <returns></returns>
    #region 文本类

    [FunctionInfoAttribute(Name = "转换整数到字符串", Text = "转换·到字符串")]
    static public string ConvertIntegerToString(int number)
    {
        return number.ToString();
    }
    [FunctionInfoAttribute(Name = "转换实数到字符串", Text = "转换·到字符串")]
    static public string ConvertRealToString(float number)
    {
        // ToString uses the current culture, so 1.5 can come out as "1,5" in some locales.
        return number.ToString();
    }
    #endregion

    /// <summary>
    /// ↓ 判定类
    /// </summary>
    /// <returns></returns>
    #region 判定类
    [FunctionInfoAttribute(Name = "概率成立", Text = "如果概率·成立", Explain = "随机0-100的实数，如果随机值比你设置的值小则为真，否则为假")]
    static public bool Probability(float value)
    {
        // rand spans 0 to 100 inclusive and value acts as a percentage: 30 passes about 30% of
        // calls, 100 or more always passes, a negative value never does.
        float rand = Random.Range(0f, 100f);
        Debug.Log(rand + "_______" + value);
        if (rand <= value) { return true; }
        return false;
    }
    [FunctionInfoAttribute(Name = "所有条件成立", Text = "所有条件成立·", Explain = "如果所有条件成立则返回true，否则返回false")]
    static public bool CompleteAllConditions(ConditionDataArray cda)
    {
        // Stops at the first false, and an empty fdArray yields true; each Run result must be a
        // boxed bool or the cast throws.
        for (int i = 0; i < cda.fdArray.Length; i++)
        {
            if ((bool)cda.fdArray[i].Run(null) == false)
            {
                return false;
            }
        }
        return true;
    }
    #region 比较
    [FunctionInfoAttribute(Name = "按键比较", Text = "如果···")]
    static public bool KeyComparison(KeyCode value, ComparisonOperator2 co2, KeyCode targetValue)
    {
        // Only "==" and "!=" are handled; any other operator text yields false.
        if ((value == targetValue && co2.value == "==") || (value != targetValue && co2.value == "!=")) { return true; }
        return false;
    }
    [FunctionInfoAttribute(Name = "布尔比较", Text = " 如果···")]
    static public bool BooleanComparison(bool value, ComparisonOperator2 co2, bool targetValue)
    {
        if ((value == targetValue && co2.value == "==") || (value != targetValue && co2.value == "!=")) { return true; }
        return false;
    }
    [FunctionInfoAttribute(Name = "单位死亡?", Text = " ·是死亡的")]
    static public bool UnitIsDeath(Unit unit)
    {
        // A missing unit counts as dead.
        if (unit == null) { return true; }
        if (unit.GetState(UnitStateType.Death) != null)
        {
            return true;
        }
        return false;
    }
    [FunctionInfoAttribute(Name = "单位比较", Text = " 如果···")]
    static public bool UnitComparison(Unit unit, ComparisonOperator2 co2, Unit targetUnit)
    {
        // Compares identity, so two distinct units built from the same data are unequal.
        if ((unit == targetUnit && co2.value == "==") || (unit != targetUnit && co2.value == "!=")) { return true; }
        return false;
    }
    [FunctionInfoAttribute(Name = "整数比较", Text = "如果···")]
    static public bool IntegerComparison(int number, ComparisonOperator comparisonOperator, int targetNumber)
    {
        if (comparisonOperator.value == ">") { return number > targetNumber; }
        if (comparisonOperator.value == ">=") { return number >= targetNumber; }
        if (comparisonOperator.value == "<") { return number < targetNumber; }
        if (comparisonOperator.value == "<=") { return number <= targetNumber; }
        if (comparisonOperator.value == "==") { return number == targetNumber; }
        if (comparisonOperator.value == "!=") { return number != targetNumber; }
        return false;
    }
    [FunctionInfoAttribute(Name = "实数比较", Text = " 如果···")]
    static public bool RealComparison(float number, ComparisonOperator comparisonOperator, float targetNumber)
    {
        if (comparisonOperator.value == ">") { return number > targetNumber; }
        if (comparisonOperator.value == ">=") { return number >= targetNumber; }
        if (comparisonOperator.value == "<") { return number < targetNumber; }
        if (comparisonOperator.value == "<=") { return number <= targetNumber; }
        // Float == is exact, so values reached by separate arithmetic can differ in the last bits
        // and compare unequal.
        if (comparisonOperator.value == "==") { return number == targetNumber; }
        if (comparisonOperator.value == "!=") { return number != targetNumber; }
        return false;
    }
    [FunctionInfoAttribute(Name = "字符串比较", Text = " 如果···")]
    static public bool StringComparison(string value, ComparisonOperator comparisonOperator2, string targetValue)
    {
        // Takes a ComparisonOperator but checks only "==" and "!=", so an ordering operator such
        // as ">" always gives false; string == is ordinal and case-sensitive.
        if ((value == targetValue && comparisonOperator2.value == "==") || (value != targetValue && comparisonOperator2.value == "!=")) { return true; }
        return false;
    }
    #endregion

    #endregion

    /// <summary>
    /// ↓ 坐标类
    /// </summary>
    /// <returns></returns>
    #region 坐标类

    [FunctionInfoAttribute(Name = "获取鼠标坐标", Explain = "对手机无效,返回(0,0)")]
    static public Vector2 GetTouchPos()
    {
        // Needs a camera tagged MainCamera; the Vector3 from ScreenToWorldPoint is cut down to x
        // and y.
        return Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }
    [FunctionInfoAttribute(Name = "获取单位坐标(二维)")]
    static public Vector2 GetUnitPos(Unit unit)
    {
        // A null unit gives the origin, which a caller cannot tell apart from a unit standing
        // there.
        if (unit != null) { return unit.Pos2D; }
        return Vector2.zero;
    }
    [FunctionInfoAttribute(Name = "向量偏移", Text = "·向·角度偏移·距离")]
    static public Vector2 VectorOffset(Vector2 v, float angle, float dis)
    {
        // v is a struct copy, so the caller's vector stays as it was; the offset is dis times the
        // direction Tool.AngleToVector returns for angle.
        v += Tool.AngleToVector(angle) * dis;
        return v;
    }
    [FunctionInfoAttribute(Name = "获取单位坐标(三维)")]
    static public Vector3 GetUnitPos_V3(Unit unit)
    {
        // Keeps z, the depth SetDepth writes, which GetUnitPos drops.
        if (unit != null) { return unit.transform.position; }
        return Vector3.zero;
    }
    #endregion

    #region 测试
    [FunctionInfoAttribute(Name = "测试")] static public float asd = 1234;
    public enum Test
    {
        yes,
        no
    }
    #endregion
}
#endregion
