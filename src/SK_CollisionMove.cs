/*
 * Moves a platform along dir_ while units of targetType stand on it, and returns it to its start
 * when they leave. A list tracks the riders, and the platform falls back to its start when it
 * empties if exitReset is on. A counter of touching obstacles pauses movement while above zero. A
 * first-player revive can snap it back to its start position.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 碰撞移动
/// </summary>
[SkillInfo(Name = "碰撞移动")]
public class SK_CollisionMove : Skill
{
	[Info(Name = "移动速度")]
	public float moveSpeed = 3;
	[Info(Name = "离开后复位")]
	public bool exitReset = true;
	[Info(Name = "复位速度")]
	public float resetSpeed = 1.5F;
	[Info(Name = "移动方向")]
	public Vector2 dir = new Vector2(0, -1);
	[Info(Name = "碰撞障碍类型")]
	public string collisionObstacleType = "&Obstacle,!PU";
	[Info(Name = "触发目标类型")]
	public string targetType = "Player";
	[Info(Name = "图标", SetType = typeof(Sprite))]
	public string iconID = "Brick_MovePlatform";
	[Info(Name = "运行时图标", SetType = typeof(Sprite))]
	public string runIconID = "Brick_MovePlatform_Run";
	[Info(Name = "复活后重置坐标")]
	public bool reviveRePos = true;
	/// <summary>
	/// Units currently standing on top; the platform only stops moving when this list is empty.
	/// </summary>
	private List<Unit> list = new List<Unit>();
	private Vector2 dir_;
	private bool isFall = false;
	private Vector2 initPos;
	private bool rePos = false;
	/// <summary>
	/// Entries minus exits of obstacle-type units; movement happens only while it is 0 or less.
	/// </summary>
	private int collisionObstacleCount = 0;

	protected override void AddEvent()
	{
		base.AddEvent();
		Game.E_FirstPlayerRevive += OnPlayerRevive;
	}
	protected override void RemoveEvent()
	{
		base.RemoveEvent();
		Game.E_FirstPlayerRevive -= OnPlayerRevive;
	}

	private void OnPlayerRevive()
	{
		if (reviveRePos)
		{
			SetFall(false);
			// rePos makes the next fixed update jump straight to the start instead of easing back.
			rePos = true;
		}
	}
	protected override void OnInit()
	{
		base.OnInit();
		if (r2d)
		{
			initPos = r2d.position;
			// All physics motion is frozen; the skill moves the unit itself through SetPos.
			r2d.constraints = RigidbodyConstraints2D.FreezeAll;
		}
	}
	protected override void OnStart()
	{
		base.OnStart();

		PlatformEffector2D plf = unit.GetComponentInChildren<PlatformEffector2D>();
		if (plf != null)
		{
			// The effector's offset is set to the negative of the unit's rotation.
			plf.rotationalOffset = -unit.GetRotate();// 改反旋转角度量
		}
	}

	public override void OnFixedUpdate()
	{
		if (!r2d)
			return;
		if (isFall)
		{
			if (collisionObstacleCount <= 0)// 有障碍物则禁止移动
				unit.SetPosOffset(dir_ * moveSpeed * Time.deltaTime);
		}
		else
		{
			if (rePos)
			{
				unit.SetPos(initPos);
				rePos = false;
			}
			else
				unit.SetPos(Vector2.MoveTowards(transform.position, initPos, resetSpeed * Time.deltaTime));
		}
	}
	private void SetFall(bool isFall)
	{
		this.isFall = isFall;
		if (isFall)
		{
			unit.SetSprite_ID(runIconID);
		}
		else
		{
			unit.SetSprite_ID(iconID);
		}
	}
	public override void OnEnter_CollisionInfo(UnitCollider.CollisionInfo ci)
	{
		base.OnEnter_CollisionInfo(ci);
		// Only a contact from above by a target unit counts as a rider.
		if (ci.cdv == Vector2.up)
			if (TargetDetection(ci.unit, targetType))
			{
				if (!list.Contains(ci.unit))
					list.Add(ci.unit);
				SetFall(true);
			}
		if (TargetDetection(ci.unit, collisionObstacleType))
		{
			collisionObstacleCount++;
		}
		// The travel direction is recalculated from the unit's current direction on every
		// collision entry.
		dir_ = -unit.GetDirection();
	}
	public override void OnExit_CollisionInfo(UnitCollider.CollisionInfo ci)
	{
		base.OnExit_CollisionInfo(ci);
		if (list.Contains(ci.unit))
		{
			list.Remove(ci.unit);
			if (list.Count <= 0)
				if (exitReset)
					SetFall(false);
		}
		if (TargetDetection(ci.unit, collisionObstacleType))
		{
			collisionObstacleCount--;
		}
	}
}
