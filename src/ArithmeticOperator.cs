/// <summary>
/// 算术运算符
/// </summary>
public class ArithmeticOperator : EnumValue
{
    public ArithmeticOperator()
    {
        valueArray = new string[] { "+", "-", "*", "/", "%" };
        value = "+";
    }

    /// <summary>
    /// Integer arithmetic: "/" truncates toward zero and, like "%", throws on a zero divisor. An
    /// unknown operator returns v unchanged.
    /// </summary>
    public int GetInter(int v, int v2)
    {
        switch (value)
        {
            case "+": return v + v2;
            case "-": return v - v2;
            case "*": return v * v2;
            case "/": return v / v2;
            case "%": return v % v2;
            default: return v;
        }
    }

    /// <summary>
    /// Float arithmetic; a zero divisor gives Infinity or NaN. An unknown operator returns v.
    /// </summary>
    public float GetFloat(float v, float v2)
    {
        switch (value)
        {
            case "+": return v + v2;
            case "-": return v - v2;
            case "*": return v * v2;
            case "/": return v / v2;
            case "%": return v % v2;
            default: return v;
        }
    }
}
