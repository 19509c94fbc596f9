using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 技能管理
/// Makes skills from their association data: the component named by the data is added to a GameObject
/// and its public fields take the values of the data's attributes.
/// </summary>
public class SkillManager
{
    static Dictionary<string, Type> typeDic = new Dictionary<string, Type>();

    /// <summary>
    /// 创建技能
    /// Adds the skill to go; null when the data names no Skill class. The skill is not yet bound to a unit:
    /// Unit.AddSkill or Skill.SetUnit_Base does that.
    /// </summary>
    public static Skill CreateSkill(GameObject go, SkillAssociationData sad)
    {
        if (go == null || sad == null)
        {
            return null;
        }
        Type type = GetSkillType(sad.SD.type);
        if (type == null)
        {
            type = GetSkillType(sad.id);
        }
        if (type == null)
        {
            Debug.LogError("没有找到技能：" + sad.id);
            return null;
        }
        Skill sk = (Skill)go.AddComponent(type);
        if (sad.oada != null)
        {
            sad.oada.SetObjectAttributes(sk);
        }
        return sk;
    }

    /// <summary>
    /// The Skill class of that name, or null.
    /// </summary>
    static Type GetSkillType(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        Type type;
        if (typeDic.TryGetValue(name, out type))
        {
            return type;
        }
        type = typeof(Skill).Assembly.GetType(name);
        if (type != null && (!typeof(Skill).IsAssignableFrom(type) || type.IsAbstract))
        {
            type = null;
        }
        typeDic[name] = type;
        return type;
    }
}
