/*
 * Deletes this unit when a unit of targetType enters it, with the collider forced to trigger mode.
 */
using UnityEngine;

/// <summary>
/// 碰撞删除
/// </summary>
[SkillInfo(Name = "碰撞删除")]
public class SK_CollisionDelete : Skill
{
	[Info(Name = "目标类型")]
	public string targetType = "Player";

	protected override void OnInit()
	{
		base.OnInit();
		// 答应删除构建环境时无法使用碰撞,所以改为触发器
		if (c2d)
			c2d.isTrigger = true;
	}
	public override void OnEnter_Unit(Unit targetUnit)
	{
		base.OnEnter_Unit(targetUnit);
		if (TargetDetection(targetUnit, targetType))
		{
			// Delete is called for each matching entry.
			unit.Delete();
		}
	}
}
