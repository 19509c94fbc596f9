using System;

/// <summary>
/// Marks a class whose [FunctionInfo] members level triggers can use, under a group name.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class FunctionClassInfoAttribute : Attribute
{
    public string Name;
    public int Index;
    public string Type;
}
