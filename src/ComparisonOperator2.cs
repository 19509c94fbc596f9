/// <summary>
/// 比较运算符(等于/不等于)
/// </summary>
public class ComparisonOperator2 : EnumValue
{
    public ComparisonOperator2()
    {
        valueArray = new string[] { "==", "!=" };
        value = "==";
    }

    /// <summary>
    /// Turns the result of an equality test into the answer: "==" keeps it, "!=" inverts it; any
    /// other value gives false.
    /// </summary>
    public bool Get(bool b)
    {
        if (value == "==") { return b; }
        if (value == "!=") { return !b; }
        return false;
    }
}
