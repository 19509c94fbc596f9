using UnityEngine;

/// <summary>
/// 可攀爬
/// Marks a wall that SK_PlayerControl lets the player cling to and jump off; the player slides down it at
/// most at maxFallSpeed.
/// </summary>
[SkillInfo(Name = "可攀爬")]
public class SK_CanClimb : Skill
{
    /// <summary>
    /// IW climbing: holding the wall slides at a fixed speed, and the wall jump starts by pressing away from
    /// the wall while the jump key is held.
    /// </summary>
    [Info(Name = "使用IW攀爬模式")]
    public bool useIWM;

    /// <summary>
    /// The slide speed down the wall; below zero the player's default (1.5 for IW walls, 0.5 for others).
    /// </summary>
    [Info(Name = "最大下滑速度")]
    public float maxFallSpeed = -1;
}
