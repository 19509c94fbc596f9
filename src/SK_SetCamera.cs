/*
 * Toggles the game camera on each run: LockLevel switches to LockTransform, and any other mode
 * switches to LockLevel.
 */
using UnityEngine;

/// <summary>
/// 设置摄像机技能
/// </summary>
[SkillInfo(Name = "设置摄像机(物品技能)")]
public class SK_SetCamera : Skill
{
    public override void OnRun()
    {
        base.OnRun();

        if (GameCamera.TGetCameraMode() == GameCamera.CameraMode.LockLevel)
        {
            GameCamera.TSetCameraMode(GameCamera.CameraMode.LockTransform);
        }
        else
        {
            GameCamera.TSetCameraMode(GameCamera.CameraMode.LockLevel);
        }
    }
}
