/*
 * Takes a snapshot of position, rotation, scale and gravity scale in OnInit and writes the chosen
 * parts back in OnReGame.
 */
using UnityEngine;
/// <summary>
/// 复原
/// </summary>
[SkillInfo(Name = "复原")]
public class SK_Recover : Skill
{
    [Info(Name = "重置坐标")] public bool rePos = true;
    [Info(Name = "重置旋转")] public bool reRotate = true;
    [Info(Name = "重置缩放")] public bool reScale = true;
    [Info(Name = "重置重力")] public bool reGravityScale = true;
    [Info(Name = "重置速率")] public bool reVelocity = true;

    Vector3 pos;
    Vector3 rotate;
    Vector3 scale;
    float gravityScale;

    protected override void OnInit()
    {
        pos = unit.GetPos();
        rotate = unit.GetRotate_EulerAngles();
        scale = unit.GetScale();
        // Gravity is only captured when r2d exists; otherwise the stored value stays 0.
        if (r2d != null) gravityScale = r2d.gravityScale;
    }

    public override void OnReGame()
    {
        if (rePos) unit.SetPos(pos);
        if (reRotate) unit.SetRotate_EulerAngles(rotate);
        if (reScale) unit.SetScale(scale);
        // The r2d check guards both the gravity and the velocity reset.
        if (r2d)
        {
            if (reGravityScale) r2d.gravityScale = gravityScale;
            // Velocity is zeroed rather than restored, since none was recorded.
            if (reVelocity) r2d.velocity = Vector2.zero;
        }

    }
}
