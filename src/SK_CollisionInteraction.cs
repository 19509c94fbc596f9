/*
 * Sends a control key press to a detected unit one frame after it enters this unit, up to a
 * limited number of times.
 */
using UnityEngine;

/// <summary>
/// 碰撞交互
/// </summary>
[SkillInfo(Name = "碰撞交互", AffectTargetType = "Player")]
public class SK_CollisionInteraction : Skill
{
	[Info(Name = "按键")]
	public ControlKey ck = ControlKey.Interaction;
	[Info(Name = "按键类型")]
	public int ckType = 0;
	/// <summary>
	/// Any value of 0 or less means no limit, since the limit check only applies when count is
	/// above 0.
	/// </summary>
	[Info(Name = "触发次数")]
	public int count = -1;
	private int count_ = 0;

	private Unit targetUnit;
	public override void OnEnter_Unit(Unit targetUnit)
	{
		if (count > 0 && count_ >= count) return;
		// Every entry counts toward the limit, including entries by units that then fail
		// detection.
		count_++;
		if (!TargetDetection(targetUnit)) return;
		base.OnEnter_Unit(targetUnit);
		this.targetUnit = targetUnit;
		// The stored unit is read in the delayed call, so a later entry before it runs replaces
		// it.
		Timer.Create_DelayFrame(RunInteraction, 0);
	}

	private void RunInteraction()
	{
		targetUnit.OnPlayerInput(ck, ckType);
	}
}
