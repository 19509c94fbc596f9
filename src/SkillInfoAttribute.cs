using System;

/// <summary>
/// A skill's name and what it works on.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class SkillInfoAttribute : Attribute
{
    public string Name;
    public string AffectTargetType;
    public SkillData.TargetType TargetType;
}
