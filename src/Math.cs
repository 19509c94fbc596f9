using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 数学类(无实例)
/// 负责进行一些数学运算
/// </summary>
[FunctionClassInfo(Name = "数学", Index = 0, Type = "R")]
public class Math
{
    /// <summary>
    /// 整数的比较
    /// </summary>
    /// <returns>The comparison.</returns>
    /// <param name="v">value1.</param>
    /// <param name="co">比较的类型.</param>
    /// <param name="v2">Value2.</param>
    [FunctionInfo(Name = "整数比较", Text = "如果···")]
    public static bool IntegerComparison(int v, ComparisonOperator co, int v2)
    {
        // The operator is matched by its text; any other value returns false.
        if (co.value == ">") return v > v2;
        if (co.value == ">=") return v >= v2;
        if (co.value == "<") return v < v2;
        if (co.value == "<=") return v <= v2;
        if (co.value == "==") return v == v2;
        if (co.value == "!=") return v != v2;

        return false;
    }

    /// <summary>
    /// 实数比较
    /// </summary>
    /// <returns><c>true</c>, if comparison was ed, <c>false</c> otherwise.</returns>
    /// <param name="v">V.</param>
    /// <param name="co">Co.</param>
    /// <param name="v2">V2.</param>
    [FunctionInfo(Name = "实数比较", Text = "如果···")]
    public static bool RealComparison(float v, ComparisonOperator co, float v2)
    {
        if (co.value == ">") return v > v2;
        if (co.value == ">=") return v >= v2;
        if (co.value == "<") return v < v2;
        if (co.value == "<=") return v <= v2;
        // Exact float equality, so a computed 0.1f * 3 may not equal 0.3f.
        if (co.value == "==") return v == v2;
        if (co.value == "!=") return v != v2;

        return false;
    }

    /// <summary>
    /// 二维向量的比较
    /// </summary>
    /// <returns>The comparison.</returns>
    /// <param name="v">value1.</param>
    /// <param name="co">比较的类型.</param>
    /// <param name="v2">Value2.</param>
    [FunctionInfo(Name = "二维向量比较", Text = "如果···")]
    public static bool Vector2Comparison(Vector2 v, ComparisonOperator2 co, Vector2 v2)
    {
        // Only equality is tested, and co.Get turns that result into the answer. Unity's == treats
        // vectors closer than a small tolerance as equal.
        return co.Get(v == v2);
    }

    /// <summary>
    /// 三维向量的比较
    /// </summary>
    /// <returns>The comparison.</returns>
    /// <param name="v">value1.</param>
    /// <param name="co">比较的类型.</param>
    /// <param name="v2">Value2.</param>
    [FunctionInfo(Name = "三维向量比较", Text = "如果···")]
    public static bool Vector3Comparison(Vector3 v, ComparisonOperator2 co, Vector3 v2)
    {
        return co.Get(v == v2);
    }

    /// <summary>
    /// 整数的计算
    /// </summary>
    /// <returns>The computation.</returns>
    /// <param name="v">整数1.</param>
    /// <param name="ao">运算符.</param>
    /// <param name="v2">整数2.</param>
    [FunctionInfo(Name = "整数计算", Text = "···")]
    public static int IntegerComputation(int v, ArithmeticOperator ao, int v2)
    {
        if (ao.value == "+") return v + v2;
        if (ao.value == "-") return v - v2;
        // Overflow wraps silently in the default unchecked context.
        if (ao.value == "*") return v * v2;
        // Integer division truncates toward zero and % keeps the sign of v: -7 / 2 is -3 and -7 %
        // 2 is -1. A zero v2 throws for both.
        if (ao.value == "/") return v / v2;
        if (ao.value == "%") return v % v2;

        // An unknown operator returns v unchanged.
        return v;
    }

    /// <summary>
    /// 小数的计算
    /// </summary>
    /// <returns>The computation.</returns>
    /// <param name="v">小数1.</param>
    /// <param name="ao">运算符.</param>
    /// <param name="v2">小数2.</param>
    [FunctionInfo(Name = "小数计算", Text = "···")]
    public static float RealComputation(float v, ArithmeticOperator ao, float v2)
    {
        if (ao.value == "+") return v + v2;
        if (ao.value == "-") return v - v2;
        if (ao.value == "*") return v * v2;
        // Float division by zero yields Infinity or NaN instead of throwing, and % keeps the
        // fraction: 5.5 % 2 is 1.5.
        if (ao.value == "/") return v / v2;
        if (ao.value == "%") return v % v2;

        return v;
    }

    /// <summary>
    /// 获取向量之间的角度
    /// </summary>
    /// <param name="v">向量1.</param>
    /// <param name="v2">向量2.</param>
    [FunctionInfo(Name = "向量之间角度", Text = "向量·与·之间的角度")]
    public static float GetVecotrIncludedAngle(Vector2 v, Vector2 v2)
    {
        // This is the direction from v to v2 in degrees, within -180..180: (0,0) to (0,1) gives 90
        // and to (-1,0) gives 180. Equal points give 0.
        Vector3 fromPoint = v2 - v;

        fromPoint.z = 0;
        fromPoint.Normalize();
        return Mathf.Atan2(fromPoint.y, fromPoint.x) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// 获取二个向量之间的距离
    /// </summary>
    /// <param name="v"></param>
    /// <param name="v2"></param>
    /// <returns></returns>
    [FunctionInfo(Name = "向量之间距离", Text = "向量·与·之间的距离")]
    public static float GetVecotrDis(Vector2 v,Vector2 v2)
    {
        return Vector2.Distance(v, v2);
    }

    /// <summary>
    /// 整数转换为实数
    /// </summary>
    /// <returns>The float.</returns>
    /// <param name="i">整数.</param>
    [FunctionInfo(Name = "整数转换为实数", Text = "将·转换为·")]
    public static float IntToFloat(int i)
    {
        return i;
    }

    /// <summary>
    /// 实数转换为整数
    /// </summary>
    /// <returns>The int.</returns>
    /// <param name="f">实数.</param>
    [FunctionInfo(Name = "整数转换为实数", Text = "将·转换为·")]
    public static int FloatToInt(float f)
    {
        // The cast truncates toward zero: 2.7 gives 2 and -2.7 gives -2.
        return (int)f;
    }

    /// <summary>
    /// 实数拼接为二维向量
    /// </summary>
    /// <param name="x">实数1.</param>
    /// <param name="y">实数2.</param>
    [FunctionInfo(Name = "实数转换为向量", Text = "将·,·转换为向量")]
    public static Vector2 VectorSplicing(float x, float y)
    {
        return new Vector2(x,y);
    }

    /// <summary>
    /// 二维向量的计算
    /// </summary>
    /// <returns>The computation.</returns>
    /// <param name="v">二维向量.</param>
    /// <param name="ao">运算符.</param>
    /// <param name="v2">二维向量.</param>
    [FunctionInfo(Name = "向量计算", Text = "···")]
    public static Vector2 VectorComputation(Vector2 v, ArithmeticOperator_Vector ao, Vector2 v2)
    {
        if (ao.value == "+") return v + v2;
        if (ao.value == "-") return v - v2;

        return v;
    }


    /// <summary>
    /// 二维向量的计算2
    /// </summary>
    /// <returns>The computation.</returns>
    /// <param name="v">二维向量.</param>
    /// <param name="ao">运算符.</param>
    /// <param name="v2">实数.</param>
    [FunctionInfo(Name = "向量计算2", Text = "···")]
    public static Vector2 VectorComputation2(Vector2 v, ArithmeticOperator_Vector2 ao, float v2)
    {
        if (ao.value == "*") return v * v2;
        // A zero divisor gives infinite or NaN components.
        if (ao.value == "/") return v / v2;

        return v;
    }

    /// <summary>
    /// 二维向量偏移（顺时针）
    /// </summary>
    /// <param name="v">向量坐标一.</param>
    /// <param name="angle">二维向量角度.</param>
    /// <param name="dis">偏移距离.</param>
    [FunctionInfo(Name = "向量偏移", Text = "·向·角度偏移·距离")]
    public static Vector2 VectorOffset(Vector2 v, float angle, float dis)
    {
        return v + Tool.AngleToVector(angle) * dis;
    }
    /// <summary>
    /// 二维向量偏移（逆时针）
    /// </summary>
    /// <param name="v">向量坐标一.</param>
    /// <param name="angle">二维向量角度.</param>
    /// <param name="dis">偏移距离.</param>
    [FunctionInfo(Name = "向量偏移(逆时针)", Text = "·向·角度(逆时针)偏移·距离")]
    public static Vector2 VectorOffset_R(Vector2 v, float angle, float dis)
    {
        return v + Tool.AngleToVector_New(angle) * dis;
    }

    /// <summary>
    /// 角度转向量(以顺时针方向转换)
    /// </summary>
    /// <returns>The to vector.</returns>
    /// <param name="angle">二维向量角度.</param>
    [FunctionInfo(Name = "角度转向量", Text = "将·角度以顺时针方向转换为向量")]
    public static Vector2 AngleToVector(float angle)
    {
        return Tool.AngleToVector(angle);
    }

    /// <summary>
    /// 角度转向量(以逆时针方向转换)
    /// </summary>
    /// <returns>The to vector.</returns>
    /// <param name="angle">二维向量角度.</param>
    [FunctionInfo(Name = "角度转向量(逆时针)", Text = "将·角度以逆时针方向转换为向量")]
    public static Vector2 AngleToVector_R(float angle)
    {
        // Counter-clockwise is obtained by negating the angle before the clockwise conversion.
        return Tool.AngleToVector(-angle);
    }

    /// <summary>
    /// 一个向量 转换为 网格化的向量
    /// (比如一个单位原来是(0.24, 0.32)转换后的网格化的向量就会变成类似(0.16, 0.16)的坐标)
    /// </summary>
    /// <returns>The to gird vector.</returns>
    /// <param name="v">转换向量.</param>
    [FunctionInfo(Name = "向量网格化", Text = "·转换为网格化向量")]
    public static Vector2 VectorToGridVector(Vector2 v)
    {
        return Tool.WorldPosToGridWorldPos(v);
    }

    /// <summary>
    /// 随机整数
    /// </summary>
    /// <returns>The int.</returns>
    /// <param name="min">整数最小值.</param>
    /// <param name="max">整数最大值.</param>
    [FunctionInfo(Name = "随机整数", Text = "随机·到·范围的整数")]
    public static int RandomInt(int min = 0, int max = 100)
    {
        // The integer range excludes max, so the defaults give 0..99. The float overload below
        // includes max.
        return Random.Range(min, max);
    }

    /// <summary>
    /// 随机实数
    /// </summary>
    /// <returns>The float.</returns>
    /// <param name="min">实数最小值.</param>
    /// <param name="max">实数最大值.</param>
    [FunctionInfo(Name = "随机实数", Text = "随机·到·范围的实数")]
    public static float RandomFloat(float min = 0f, float max = 100f)
    {
        return Random.Range(min, max);
    }

    /// <summary>
    /// 获取实数value的Sin值
    /// </summary>
    /// <param name="value">实数.</param>
    /// <returns></returns>
    [FunctionInfo(Name = "Sin", Text = "获取·的Sin值")]
    public static float Sin(float value)
    {
        // Sin, Cos and Tan take radians, so Sin(90) is not 1. Asin and Acos return NaN outside
        // -1..1.
        return Mathf.Sin(value);
    }
    /// <summary>
    /// 获取实数value的Asin值
    /// </summary>
    /// <param name="value">实数.</param>
    /// <returns></returns>

    [FunctionInfo(Name = "Asin", Text = "获取·的Asin值")]
    public static float Asin(float value)
    {
        return Mathf.Asin(value);
    }

    /// <summary>
    /// 获取实数value的Cos值
    /// </summary>
    /// <param name="value">实数.</param>
    /// <returns></returns>
    [FunctionInfo(Name = "Cos", Text = "获取·的Cos值")]
    public static float Cos(float value)
    {
        return Mathf.Cos(value);
    }
    /// <summary>
    /// 获取实数value的Acos值
    /// </summary>
    /// <param name="value">实数.</param>
    /// <returns></returns>

    [FunctionInfo(Name = "Acos", Text = "获取·的Acos值")]
    public static float Acos(float value)
    {
        return Mathf.Acos(value);
    }

    /// <summary>
    /// 获取实数value的Tan值
    /// </summary>
    /// <param name="value">实数.</param>
    /// <returns></returns>
    [FunctionInfo(Name = "Tan", Text = "获取·的Tan值")]
    public static float Tan(float value)
    {
        return Mathf.Tan(value);
    }
    /// <summary>
    /// 获取实数value的Atan值
    /// </summary>
    /// <param name="value">实数.</param>
    /// <returns></returns>

    [FunctionInfo(Name = "Atan", Text = "获取·的Atan值")]
    public static float Atan(float value)
    {
        return Mathf.Atan(value);
    }

    /// <summary>
    /// 获取实数value和value2的ATan2值
    /// </summary>
    /// <param name="value">实数.</param>
    /// <param name="value2">实数.</param>
    /// <returns></returns>

    [FunctionInfo(Name = "ATan2", Text = "获取·和·的ATan2值")]
    public static float ATan2(float value, float value2)
    {
        // The argument order is (y, x): ATan2(1, 0) returns about 1.5708, π/2.
        return Mathf.Atan2(value, value2);
    }


}
