/*
 * Static string helpers exposed through FunctionInfo attributes as callable functions: comparison,
 * search, number conversion, concatenation and substring by inclusive range. Parse failures return
 * 0 instead of throwing.
 */
using UnityEngine;

[FunctionClassInfo(Name = "字符串", Type = "R")]
public class CharacterString
{
    /// <summary>
    /// 比较
    /// </summary>
    [FunctionInfoAttribute(Name = "字符串比较", Text = "···")]
    public static bool StringComparison(string str, ComparisonOperator2 co, string str2)
    {
        // The equality result is handed to co, which turns it into the returned value for the
        // chosen operator.
        return co.Get(str == str2);
    }
    /// <summary>
    /// 字符串包含
    /// </summary>
    [FunctionInfoAttribute(Name = "字符串包含", Text = "·中包含·")]
    public static bool StringContains(string str, string str2)
    {
        return str.Contains(str2);
    }

    [FunctionInfoAttribute(Name = "字符串查找", Text = "从·中查找·，开始下标·")]
    public static int IndexOf(string str, string value, int index = 0)
    {
        // Returns -1 when value is not found at or after index.
        return str.IndexOf(value, index);
    }

    [FunctionInfoAttribute(Name = "转换全局变量到字符串", Text = "转换变量·为字符串")]
    public static string ConvertVariableToString(string name)
    {
        // An unknown variable or a null value yields an empty string.
        object o = VarManager.GetVariableValue(name);
        if (o != null)
        {
            return o.ToString();
        }
        return string.Empty;
    }

    /// <summary>
    /// 转换整数到字符串
    /// </summary>
    [FunctionInfoAttribute(Name = "转换整数到字符串", Text = "转换·为字符串", Type = "R")]
    public static string ConvertIntToString(int i)
    {
        return i.ToString();
    }
    /// <summary>
    /// 转换字符串到整数
    /// </summary>
    [FunctionInfoAttribute(Name = "转换字符串到整数", Text = "转换·为整数", Type = "R")]
    public static int ConvertStringToInt(string str)
    {
        // Any failure, such as null, non-numeric text or a number outside int range, yields 0, the
        // same result as parsing "0".
        try
        {
            return int.Parse(str);
        }
        catch
        {
            return 0;
        }
    }
    /// <summary>
    /// 转换实数到字符串
    /// </summary>
    [FunctionInfoAttribute(Name = "转换实数到字符串", Text = "转换·为字符串", Type = "R")]
    public static string ConvertFloatToString(float f)
    {
        return f.ToString();
    }
    /// <summary>
    /// 转换字符串到实数
    /// </summary>
    [FunctionInfoAttribute(Name = "转换字符串到实数", Text = "转换·为实数", Type = "R")]
    public static float ConvertStringToFloat(string str)
    {
        try
        {
            // float.Parse follows the current culture's number format, and failures yield 0.
            return float.Parse(str);
        }
        catch
        {
            return 0;
        }
    }
    /// <summary>
    /// 连接字符串
    /// </summary>
    [FunctionInfoAttribute(Name = "连接字符串", Text = "·+·")]
    public static string ConnectionString(string s, string s2)
    {
        return s + s2;
    }

    /// <summary>
    /// 截取字符串
    /// </summary>
    [FunctionInfoAttribute(Name = "截取字符串", Text = "从·中截取下标·到·的字符串")]
    public static string SubString(string s, int startIndex, int endIndex)
    {
        // endIndex is inclusive and both bounds are clamped: "abcdef" from 2 to 10 clamps the end
        // to 5 and returns "cdef", while a start of 8 leaves end below start and returns an empty
        // string.
        if (s == null || s.Length <= 0)
        {
            return string.Empty;
        }

        if (startIndex < 0)
        {
            startIndex = 0;
        }
        if (endIndex >= s.Length)
        {
            endIndex = s.Length - 1;
        }
        if (endIndex < startIndex)
        {
            return string.Empty;
        }
        return s.Substring(startIndex, endIndex - startIndex + 1);
    }
}
