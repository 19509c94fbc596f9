/*
 * Pushes a detected unit back along the contact normal with a fixed force, and can play a short
 * scale pulse on this unit.
 */
using UnityEngine;

/// <summary>
/// 碰撞反弹
/// </summary>
[SkillInfo(Name = "碰撞反弹", AffectTargetType = "Player")]
public class SK_CollisionBounce : Skill
{
	/// <summary>
	/// 碰撞到障碍物时能往回移动的距离
	/// </summary>
	[Info(Name = "反弹力度")]
	public float force = 400;
	[Info(Name = "使用动画")]
	public bool useAni = true;

	public override void OnEnter_CollisionInfo(UnitCollider.CollisionInfo ci)
	{
		base.OnEnter_CollisionInfo(ci);
		if (!TargetDetection(ci.unit)) return;

		if (ci.unit.cu)
		{
			SK_PlayerControl pc = (SK_PlayerControl)ci.unit.GetSkill(typeof(SK_PlayerControl));
			if (pc)
			{
				// Clearing the player's own force and jump count first makes every bounce the same
				// strength and lets the player jump again afterwards.
				pc.OnClearForce();
				pc.SetCurrentJumpCount(0);
			}
			ci.unit.cu.ClearForce();
			ci.unit.cu.AddForce(ci.normal * force);
			if (useAni)
			{
				XTween xt = XTween.Create(gameObject);
				// Scale goes from 1 up to 1.2 at 60% of 0.3 s, then back to 1.
				xt.AddAnimationCurve("Scale", 0.3F, new XTween.TV(0, 1), new XTween.TV(0.6F, 1.2F), new XTween.TV(1, 1));
			}
		}
	}
}
