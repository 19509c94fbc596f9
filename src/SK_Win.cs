/// <summary>
/// 胜利: the game is won when a player's unit touches this unit (the exit, "SignExit").
/// </summary>
[SkillInfo(Name = "胜利", AffectTargetType = "Player")]
public class SK_Win : Skill
{
    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);
        if (TargetDetection(targetUnit) && targetUnit.GetPlayer() != null)
        {
            Game.Win_Net(targetUnit.GetPlayer());
        }
    }
}
