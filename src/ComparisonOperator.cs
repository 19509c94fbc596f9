/// <summary>
/// 比较运算符
/// Drop-down of the order comparisons; the functions that take it test value itself.
/// </summary>
public class ComparisonOperator : EnumValue
{
    public ComparisonOperator()
    {
        valueArray = new string[] { ">", ">=", "<", "<=", "==", "!=" };
        value = "==";
    }
}
