/// <summary>
/// 变量名
/// The name of a variable that a trigger sets; a plain string in trigger data.
/// </summary>
public class VariableName
{
    public string value;
}
