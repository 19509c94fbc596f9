using System;

/// <summary>
/// The default value of a trigger function's parameter at Index.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
public class VarDataDefaultValueAttribute : Attribute
{
    public int Index;
    public object Value;
}
