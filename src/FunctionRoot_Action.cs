/// <summary>
/// 动作函数根类
/// Base of the classes whose static [FunctionInfo] methods are trigger actions (SystemFunction,
/// UnitFunction, UIFunction). It holds nothing: FunctionData finds those methods by class and name.
/// </summary>
public class FunctionRoot_Action
{
}
