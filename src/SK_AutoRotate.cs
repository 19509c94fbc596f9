/*
 * Turns the owner unit on every physics step, either continuously at rotateSpeed per second, or in
 * jumps of rotateSpeed every rotateTime seconds. With nodeRotation off, child units receive the
 * opposite offset and so keep their orientation.
 */
using UnityEngine;

/// <summary>
/// 旋转技能
/// </summary>
[Info(Name = "自动旋转")]
public class SK_AutoRotate : Skill
{
    /// <summary>
    /// 旋转时间
    /// </summary>
    [Info(Name = "指定时间旋转")]
    public float rotateTime;

    private float rotateTime_;

    /// <summary>
    /// 旋转速度
    /// </summary>
    [Info(Name = "旋转速度")]
    public float rotateSpeed = 120;

    /// <summary>
    /// 是否子节点旋转
    /// </summary>
    [Info(Name = "子节点旋转")]
    public bool nodeRotation = true;

    /// <summary>
    /// 单位集合 获取子节点
    /// </summary>
    private Unit[] units;

    /// <summary>
    /// 刷新
    /// </summary>
    public override void OnFixedUpdate()
    {
        if (rotateTime > 0)
        {
            rotateTime_ += Time.fixedDeltaTime;

            // Example: rotateTime 0.5 and rotateSpeed 120. Once more than 0.5 seconds have
            // accumulated, the unit turns by 120 at once and the timer resets.
            if (rotateTime_ > rotateTime)
            {
                rotateTime_ = 0;

                Rotate(rotateSpeed);
            }
        }
        else
        {
            Rotate(rotateSpeed * Time.fixedDeltaTime);
        }
    }

    private void Rotate(float rotateSpeed)
    {
        unit.SetRotateOffset(rotateSpeed);

        if (nodeRotation == false)
        {
            // Children are fetched again on every rotation, so units added later are included. The
            // owner itself is skipped so it is not counter-rotated.
            units = GetComponentsInChildren<Unit>();

            for (int i = 0; i < units.Length; i++)
            {
                if (units[i] == unit)
                {
                    continue;
                }

                units[i].SetRotateOffset(-rotateSpeed);
            }
        }
    }
}
