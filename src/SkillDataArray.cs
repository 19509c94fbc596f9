using System;
using System.Reflection;

/// <summary>
/// 技能数据: one built-in SkillData per Skill class of the game (id and type = the class name, name from its
/// SkillInfo), plus the ones saved in the game file.
/// </summary>
public class SkillDataArray : DataArray
{
    private static Type[] skillTypes;

    public SkillDataArray()
    {
        SetType<SkillData>();
        da = new SkillData[0];
    }

    public override void LoadInternalData()
    {
        base.LoadInternalData();
        if (skillTypes == null)
        {
            skillTypes = Array.FindAll(typeof(SkillDataArray).Assembly.GetTypes(),
                t => t.IsClass && !t.IsAbstract && typeof(Skill).IsAssignableFrom(t) && t != typeof(Skill));
            Array.Sort(skillTypes, (a, b) => string.CompareOrdinal(a.Name, b.Name));
        }
        for (int i = 0; i < skillTypes.Length; i++)
        {
            SkillData sd = new SkillData();
            sd.id = skillTypes[i].Name;
            sd.type = skillTypes[i].Name;
            SkillInfoAttribute si = skillTypes[i].GetCustomAttribute<SkillInfoAttribute>(true);
            sd.name = si != null && si.Name != null ? si.Name : skillTypes[i].Name;
            AddInternalData(sd, true, false);
        }
    }

    public SkillData GetSkillData(string id)
    {
        return GetData<SkillData>(id);
    }
}
