/*
 * Holds a body kinematic until something touches it from above, then lets it fall under physics
 * for time seconds before snapping it back.
 */
using UnityEngine;

/// <summary>
///  碰撞坠落
/// </summary>
[SkillInfo(Name = "碰撞坠落")]
public class SK_CollisionFall : Skill
{
	[Info(Name = "坠落持续时间")]
	public float time = 3;
	/// <summary>
	/// Guards against starting a second fall timer while one is already running.
	/// </summary>
	private bool isFall = false;
	private Vector2 initPos;

	protected override void OnInit()
	{
		base.OnInit();
		if (r2d)
		{
			r2d.isKinematic = true;
			initPos = r2d.position;
		}
	}

	public override void OnStay_CollisionInfo(UnitCollider.CollisionInfo ci)
	{
		if (isFall || !r2d) return;
		base.OnStay_CollisionInfo(ci);
		if (ci.cdv == Vector2.up)
		{
			r2d.isKinematic = false;
			isFall = true;
			Timer.Create(FallEnd, time);
		}
	}
	private void FallEnd()
	{
		isFall = false;
		// Position, velocity and kinematic mode are all reset so the block waits in place again.
		r2d.position = initPos;
		r2d.velocity = Vector2.zero;
		r2d.isKinematic = true;
	}
}
