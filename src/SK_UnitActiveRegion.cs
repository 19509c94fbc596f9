/*
 * Sorts the units inside the region into two lists: players, which pass TargetDetection, and all
 * others. The others carry Pause while no player is inside. Each player's entry removes Pause from
 * all of them, and the last player's exit adds it back.
 */
using System.Collections.Generic;

/// <summary>
/// 单位活跃区域
/// The other units in the region are paused until a player comes in, and again once every player has left.
/// </summary>
[SkillInfo(Name = "单位活跃区域", AffectTargetType = "Player")]
public class SK_UnitActiveRegion : Skill
{
    private List<Unit> unitList = new List<Unit>();
    /// <summary>
    /// A count of zero means every others-list unit should be paused.
    /// </summary>
    private List<Unit> playerList = new List<Unit>();

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);
        if (TargetDetection(targetUnit))
        {
            if (!playerList.Contains(targetUnit)) playerList.Add(targetUnit);
            SetActive(true);
        }
        else if (!unitList.Contains(targetUnit))
        {
            unitList.Add(targetUnit);
            if (playerList.Count <= 0) targetUnit.AddState(UnitStateType.Pause);
        }
    }

    public override void OnExit_Unit(Unit targetUnit)
    {
        base.OnExit_Unit(targetUnit);
        if (playerList.Remove(targetUnit))
        {
            if (playerList.Count <= 0) SetActive(false);
        }
        else if (unitList.Remove(targetUnit))
        {
            // Pause is removed whenever a non-player leaves, so no unit stays frozen outside the
            // region.
            targetUnit.RemoveState(UnitStateType.Pause);
        }
    }

    private void SetActive(bool be)
    {
        for (int i = 0; i < unitList.Count; i++)
        {
            if (unitList[i] == null) continue;
            if (be) unitList[i].RemoveState(UnitStateType.Pause);
            else unitList[i].AddState(UnitStateType.Pause);
        }
    }
}
