using UnityEngine;

/// <summary>
/// 单位属性
/// Attributes of the unit it is added to; for now whether the unit can be killed.
/// </summary>
[SkillInfo(Name = "单位属性")]
public class SK_UnitAttribute : Skill
{
    /// <summary>
    /// 无敌: the unit takes no damage and cannot be killed.
    /// </summary>
    [Info(Name = "无敌")]
    public bool invincible;

    protected override void OnInit()
    {
        base.OnInit();
        if (invincible)
        {
            unit.SetInvincible(true);
        }
    }

    /// <summary>
    /// 设置无敌
    /// </summary>
    public void SetInvincible(bool be)
    {
        invincible = be;
        if (unit)
        {
            unit.SetInvincible(be);
        }
    }
}
