using UnityEngine;

/// <summary>
/// 角色单位
/// A unit that walks (unit type "CU"): the players' characters. It faces the way it moves and plays its
/// walk animation while it moves.
/// </summary>
public class CharacterUnit : PhysicsUnit
{
    /// <summary>
    /// The axis the unit moves by.
    /// </summary>
    internal Vector2 moveValue;

    /// <summary>
    /// 设置移动值: turns the unit to the side it moves to and starts or ends the walk animation.
    /// </summary>
    public void SetMoveValue(Vector2 v)
    {
        moveValue = v;
        if (v.x != 0)
        {
            // The unit's own facing comes from its data's default direction; a unit that faces up or down
            // counts as facing right.
            bool defaultFacesLeft = GetDefaultDirection().x < -0.001f;
            SetFlipX(v.x > 0 ? defaultFacesLeft : !defaultFacesLeft);
            if (ua != null)
            {
                ua.AddPlay("MoveRight");
            }
        }
        else if (ua != null)
        {
            ua.EndPlayTag("Move");
        }
    }

    /// <summary>
    /// Moves by the axis the player holds now (after a revive, when the input while dead was not applied).
    /// </summary>
    public void ReMoveValueToPlayerAxis()
    {
        Player player = GetPlayer();
        if (player == null || player.GetPlayerInput() == null)
        {
            return;
        }
        OnPlayerInputAxis(player.GetPlayerInput().GetAxis());
    }
}
