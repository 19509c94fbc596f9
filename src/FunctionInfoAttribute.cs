using System;

/// <summary>
/// Marks a member that level triggers can use. Type: "E" an event, "R" a function that returns a value, "A" an action.
/// Text shows the call with one "·" for each parameter.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.Property)]
public class FunctionInfoAttribute : Attribute
{
    public string Name;
    public string Text;
    public string Explain;
    public string Type;
}
