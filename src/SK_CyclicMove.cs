/*
 * Moves this unit in a straight line at the given angle each physics step, and turns it around
 * when a detected unit touches it.
 */
using UnityEngine;

/// <summary>
/// 循环移动
/// </summary>
public class SK_CyclicMove : Skill
{
	[Info(Name = "移动速度")]
	public float moveSpeed = 1.5F;
	[Info(Name = "移动角度")]
	public float angle = 90;
	private bool canTurn = false;

	protected override void OnInit()
	{
		base.OnInit();
		if (r2d)
		{
			r2d.bodyType = RigidbodyType2D.Kinematic;
			// Full kinematic contacts let the kinematic body still report contacts, which the
			// turning depends on.
			r2d.useFullKinematicContacts = true;
		}
	}

	public override void OnFixedUpdate()
	{
		base.OnFixedUpdate();
		// 更改物理引擎的transform属性后需要手动更改相关属性
		// 否则系统会在显示移动后又自动变为移动前的位置
		// 类似 rigidbody2d.position
		transform.position += (Vector3)Tool.AngleToVector(angle) * moveSpeed * Time.fixedDeltaTime;

		if (!canTurn)
			canTurn = true;// 增加移动距离防止一移动就转身
	}

	public override void OnEnter_Unit(Unit targetUnit)
	{
		base.OnEnter_Unit(targetUnit);
		if (TargetDetection(targetUnit))
			if (canTurn)
			{
				// Adding 180 reverses the direction; canTurn blocks a second turn until at least
				// one more fixed step has moved the unit.
				angle += 180;
				canTurn = false;
			}
	}
}
