/*
 * Turns the unit's collider into a one-way platform by attaching a PlatformEffector2D in OnInit,
 * but only when penetrable is set and a collider exists. OnUpdate can keep the effector's
 * direction aligned with the unit's rotation.
 */
using UnityEngine;
/// <summary>
/// 平台
/// </summary>
[SkillInfo(Name = "平台")]
public class SK_Platform : Skill
{
    /// <summary>旋转偏移</summary>
    [Info(Name = "旋转偏移")]
    public float rotationalOffset = 0;
    /// <summary>可以穿透</summary>
    [Info(Name = "可以穿透")]
    public bool penetrable = true;
    /// <summary>表面弧度</summary>
    [Info(Name = "表面弧度")]
    public float surfaceArc = 120;
    /// <summary>根据单位角度旋转</summary>
    [Info(Name = "根据单位角度旋转")]
    public bool useUnitRotate = false;

    PlatformEffector2D pe2d;//角平台组件

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (pe2d != null && useUnitRotate)
        {
            // For example, a unit rotated 90 with rotationalOffset 0 gives an effector offset of
            // 90, so the solid arc turns with the unit.
            pe2d.rotationalOffset = unit.GetRotate() + rotationalOffset;
        }
    }
    protected override void OnInit()
    {
        base.OnInit();

        if (c2d && penetrable)
        {
            pe2d = c2d.gameObject.AddComponent<PlatformEffector2D>();
            // Unity only applies the effector to colliders marked usedByEffector.
            c2d.usedByEffector = true;
            // With the mask off, the effector applies to every layer.
            pe2d.useColliderMask = false;//关闭碰撞蒙版
            pe2d.rotationalOffset = rotationalOffset;
            pe2d.surfaceArc = surfaceArc;
        }
    }
}
