/*
 * Damages each detected unit by the damage value when it enters this unit.
 */
using UnityEngine;

/// <summary>
/// 碰撞伤害
/// </summary>
[SkillInfo(Name = "碰撞伤害", AffectTargetType = "Player,Destructable", TargetType = SkillData.TargetType.PlayerUnit)]
public class SK_CollisionDamage : Skill
{
	[Info(Name = "伤害值")]
	public float damage = 1;

	protected override void OnInit()
	{
		base.OnInit();
		// canSetEnabled is turned off during init, before any entry is handled.
		canSetEnabled = false;
	}
	public override void OnEnter_Unit(Unit targetUnit)
	{
		base.OnEnter_Unit(targetUnit);
		Damage(targetUnit);
	}

	private void Damage(Unit unit)
	{
		if (TargetDetection(unit))
		{
			unit.Damage(damage);
		}
	}
}
