using UnityEngine;

/// <summary>
/// 行为技能
/// A skill that moves a CharacterUnit by the player's axis (SK_PlayerControl): it learns of forces added
/// to the unit and reads the unit's move value.
/// </summary>
public class BehaviorSkill : Skill
{
    /// <summary>
    /// The unit as a CharacterUnit; null for other units.
    /// </summary>
    protected CharacterUnit cu
    {
        get { return unit != null ? unit.cu : null; }
    }

    /// <summary>
    /// Carries out the movement for the current move value: every physics step, and at once when the axis
    /// changes.
    /// </summary>
    protected virtual void RunMoveBehavior()
    {
    }

    /// <summary>
    /// The axis comes only when it changes, so the movement runs again every physics step.
    /// </summary>
    public override void OnFixedUpdate()
    {
        base.OnFixedUpdate();
        RunMoveBehavior();
    }

    /// <summary>
    /// A force was added to the unit through PhysicsUnit.AddForce.
    /// </summary>
    protected virtual void OnAddForce(Vector2 f, ForceMode2D fm)
    {
    }

    internal void SendAddForce(Vector2 f, ForceMode2D fm)
    {
        OnAddForce(f, fm);
    }

    /// <summary>
    /// 移动值: the axis the unit moves by, as set through CharacterUnit.SetMoveValue.
    /// </summary>
    public Vector2 GetMoveValue()
    {
        if (cu != null)
        {
            return cu.moveValue;
        }
        return Vector2.zero;
    }
}
