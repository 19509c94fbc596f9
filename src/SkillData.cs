/// <summary>
/// A skill's data: which Skill class it stands for. The built-in ones come from SkillDataArray.
/// </summary>
public class SkillData : ObjectData
{
    /// <summary>Which units a skill is placed on.</summary>
    public enum TargetType
    {
        All,
        PlayerUnit,
        NonPlayerUnit
    }

    /// <summary>
    /// 技能类名(例如 "SK_Spring")
    /// </summary>
    public string type;

    public SkillData()
    {
        name = "技能";
    }
}
