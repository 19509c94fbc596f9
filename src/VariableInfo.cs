using System.Collections.Generic;

/// <summary>
/// 变量信息
/// Where the variable last read lives (its dictionary and key) and the value read, so that a
/// self-operation (VarManager.varSO_*) can write the result back to the same place.
/// </summary>
public class VariableInfo
{
    public string key;
    public Dictionary<string, object> dic;
    public object value;

    /// <summary>
    /// Writes value to the recorded key of the recorded dictionary and keeps it as the value read,
    /// so a second self-operation in a row works on the new value.
    /// </summary>
    public void Set(object value)
    {
        this.value = value;
        if (dic == null || key == null)
        {
            return;
        }
        dic[key] = value;
    }
}
