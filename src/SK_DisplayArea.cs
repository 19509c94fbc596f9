/*
 * Tracks which detected local player units are inside this area and registers the area with the
 * game camera while it holds any of them.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 显示区域
/// </summary>
[SkillInfo(Name = "显示区域", AffectTargetType = "LocalPlayer")]
public class SK_DisplayArea : Skill
{
    private List<Unit> enterUnitList = new List<Unit>();

    public bool IsContainAllPlayer()
    {
        // Example: with 2 players, 1 of them dead and 1 inside, 1 >= 2 - 1 is true.
        if (enterUnitList.Count >= PlayerManager.GetPlayerCount() - Game.deathPlayerCount)
            return true;
        return false;
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);
        if (!TargetDetection(targetUnit)) return;

        if (!enterUnitList.Contains(targetUnit))
        {
            enterUnitList.Add(targetUnit);
            // The area is registered again for each new unit, not only the first.
            GameCamera.GetInstance().AddDisplayAreaSK(this);
        }
        else
            return;
    }
    public override void OnExit_Unit(Unit targetUnit)
    {
        base.OnExit_Unit(targetUnit);

        // Exits are not filtered by detection; only units already in the list are removed.
        if (enterUnitList.Contains(targetUnit))
        {
            enterUnitList.Remove(targetUnit);
            if (enterUnitList.Count <= 0)
            {
                GameCamera.GetInstance().RemoveDisplayAreaSK(this);
            }
        }
    }
}
