/// <summary>
/// A skill's data.
/// </summary>
public class SkillData
{
    /// <summary>Which units a skill is placed on.</summary>
    public enum TargetType
    {
        All,
        PlayerUnit,
        NonPlayerUnit
    }
}
