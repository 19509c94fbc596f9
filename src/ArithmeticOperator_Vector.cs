/*
 * Adds or subtracts two Vector2 values by the chosen operator, which defaults to "+"; any other
 * value returns the first vector unchanged.
 */
using UnityEngine;

/// <summary>
/// 向量运算符(向量与向量)
/// </summary>
public class ArithmeticOperator_Vector : EnumValue
{
    public ArithmeticOperator_Vector()
    {
        valueArray = new string[] { "+", "-" };
        value = "+";
    }

    public Vector2 Get(Vector2 v, Vector2 v2)
    {
        if (value == "+") { return v + v2; }
        if (value == "-") { return v - v2; }
        return v;
    }
}
