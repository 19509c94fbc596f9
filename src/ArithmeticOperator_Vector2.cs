/*
 * Scales a Vector2 by a float with "*" (the default) or "/"; dividing by zero gives infinite or
 * NaN components, and any other value returns v.
 */
using UnityEngine;

/// <summary>
/// 向量运算符(向量与实数)
/// </summary>
public class ArithmeticOperator_Vector2 : EnumValue
{
    public ArithmeticOperator_Vector2()
    {
        valueArray = new string[] { "*", "/" };
        value = "*";
    }

    public Vector2 Get(Vector2 v, float f)
    {
        if (value == "*") { return v * f; }
        if (value == "/") { return v / f; }
        return v;
    }
}
