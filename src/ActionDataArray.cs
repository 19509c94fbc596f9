/// <summary>
/// 动作组
/// A trigger's actions: Run runs them in order. JSON: {"fd": [ ... ]}.
/// </summary>
public class ActionDataArray : FunctionDataArray
{
}
