/*
 * Counts detected units inside spawn areas on the level and spawns the units inside this area's
 * rect on entry. When the level-wide count falls to 0 and any player is alive, it starts the
 * level's timed creation of all units.
 */
using UnityEngine;

/// <summary>
/// 创建单位区域
/// </summary>
[SkillInfo(Name = "创建单位区域",AffectTargetType = "Player")]
public class SK_CreateUnitArea : Skill
{
    public static SK_CreateUnitArea CurrentCreateUnitArea
    {
        get { return null; }
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        if (!TargetDetection(targetUnit)) return;
        base.OnEnter_Unit(targetUnit);
        // The counter is shared by all areas on the level, so leaving one area while still inside
        // another does not trigger the full creation.
        level.createUnitRectCount++;
        level.CreateUnit_Rect(unit.GetRect());
    }
    public override void OnExit_Unit(Unit targetUnit)
    {
        base.OnExit_Unit(targetUnit);
        if (!TargetDetection(targetUnit)) return;

        level.createUnitRectCount--;
        if (level.createUnitRectCount <= 0)
            if (!Game.isAllPlayerDeath)
                level.CreateAllUnit_Timer();
    }
}
