/// <summary>
/// 变量类型
/// The type chosen for a variable in the trigger editor (type names as Type.ToString() writes
/// them). Storing a variable does not depend on it: the value keeps its own type.
/// </summary>
public class VariableType : EnumValue
{
    public VariableType()
    {
        valueArray = new string[] { "System.Int32", "System.Single", "System.String", "System.Boolean", "UnityEngine.Vector2", "UnityEngine.Vector3", "Unit" };
        value = "System.Int32";
    }
}
