/*
 * Holds an operator choice as a string; AO_String appends or prepends text by it.
 */
using UnityEngine;
using System.Linq.Expressions;
#region 修改运算符（如： += , -= 等等）
public class AO_String : EnumValue
{
    public AO_String()
    {
        valueArray = new string[] { "+", "-" };
        value = "+";
    }
    public string Get(string str, string str2)
    {
        if (value == "+") { return str + str2; }
        // Get("ab", "x") gives "xab"; any other value returns str unchanged.
        if (value == "-") { return str2 + str; }
        return str;
    }
}
#endregion

public class EnumValue
{
    public string[] valueArray;
    public string value;
}
