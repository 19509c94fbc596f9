using UnityEngine;

/// <summary>
/// 运动单位
/// A unit with a Rigidbody2D (unit type "PU"): moving platforms, bullets, falling traps.
/// </summary>
public class PhysicsUnit : Unit
{
    /// <summary>
    /// 刚体
    /// </summary>
    public Rigidbody2D r2d;

    /// <summary>
    /// 清除力: stops the body.
    /// </summary>
    public void ClearForce()
    {
        if (r2d)
        {
            r2d.velocity = Vector2.zero;
        }
    }

    /// <summary>
    /// 添加力 (a continuous force for one physics step, as Rigidbody2D.AddForce); the behaviour skills learn
    /// of it.
    /// </summary>
    public void AddForce(Vector2 f)
    {
        if (r2d)
        {
            r2d.AddForce(f, ForceMode2D.Force);
        }
        Skill[] skills = GetAllSkill();
        for (int i = 0; i < skills.Length; i++)
        {
            BehaviorSkill bs = skills[i] as BehaviorSkill;
            if (bs != null && bs.phase > 0)
            {
                bs.SendAddForce(f, ForceMode2D.Force);
            }
        }
    }
}
