/*
 * Hurts a detected unit on contact, unless the contact comes from killDir with canKill on, in
 * which case this unit takes the damage and the other unit is bounced away.
 */
using UnityEngine;

/// <summary>
/// [碰撞玩家时]伤害玩家
/// </summary>
[SkillInfo(Name = "碰撞伤害(怪物)", AffectTargetType = "Player", TargetType = SkillData.TargetType.PlayerUnit)]
public class SK_CollisionDamage_Monster : Skill
{
	[Info(Name = "伤害值")]
	public float damage = 0;
	[Info(Name = "是否可击杀(踩死)")]
	public bool canKill = true;
	[Info(Name = "击杀(踩死)方向")]
	public Vector2 killDir = new Vector2(0, 1);
	[Info(Name = "击杀(踩死)反弹力")]
	public float force = 300;

	public override void OnEnter_CollisionInfo(UnitCollider.CollisionInfo ci)
	{
		if (!TargetDetection(ci.unit)) return;
		base.OnEnter_CollisionInfo(ci);
		if (ci.unit)
		{
			// 踩死
			if (ci.cdv == killDir && canKill)
			{
				// Here the argument is this skill's own unit, so the stomped monster takes the
				// damage rather than the player.
				Damage(unit);
				if (ci.unit.cu)
				{
					ci.unit.cu.ClearForce();
					// The stomping unit's force is cleared, then it is pushed along the contact
					// normal by force, 300 by default.
					ci.unit.cu.AddForce(ci.normal * force);
				}
			}
			else
			{
				Damage(ci.unit);
			}
		}
	}
	private void Damage(Unit unit)
	{
		unit.Damage(damage);
	}
}
