/*
 * Kills the skill's unit each time OnReGame runs, after the base handling.
 */
using UnityEngine;
using static Data;

public class ReSkill
{
}

/// <summary>
/// 重置死亡
/// </summary>
[SkillInfo(Name = "重置死亡")]
public class SK_ReDeath : Skill
{
    public override void OnReGame()
    {
        base.OnReGame();

        unit.Kill();
    }
}
