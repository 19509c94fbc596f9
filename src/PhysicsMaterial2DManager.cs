using UnityEngine;

/// <summary>
/// 物理材质管理
/// The 2D physics materials the game gives its bodies: roleUnit for the players' characters.
/// </summary>
public class PhysicsMaterial2DManager
{
    /// <summary>
    /// 角色单位: the material of a player's character.
    /// </summary>
    public PhysicsMaterial2D roleUnit;

    static PhysicsMaterial2DManager instance;

    public static PhysicsMaterial2DManager GetInstance()
    {
        if (instance == null)
        {
            instance = new PhysicsMaterial2DManager();
        }
        return instance;
    }

    PhysicsMaterial2DManager()
    {
        roleUnit = new PhysicsMaterial2D("RoleUnit");
    }
}
