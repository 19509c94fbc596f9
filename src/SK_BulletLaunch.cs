/*
 * Fires a bullet from the unit that triggered the skill (Unit.triggerUnit). The bullet starts at
 * an offset mirrored by the shooter's facing, travels along that facing, and is kept in unitList
 * up to maxUnitCount. Each bullet's Delete event calls UnitDelete, which removes it from the list
 * and can spawn an extra unit where the bullet was, keeping at most maxCreateUnitCount of these.
 * Level-portal extras are coloured alternately and linked in pairs. OnDeath and OnSkillDestroy
 * detach the callbacks and delete the bullets; OnSkillDestroy also deletes the extras.
 */
using UnityEngine;
using System.Collections.Generic;
using static Data;

/// <summary>
/// 发射子弹技能
/// </summary>
[SkillInfo(Name = "发射子弹(物品技能)")]
public class SK_BulletLaunch : Skill
{
    /// <summary>
    /// 单位数据指针
    /// </summary>
    private UnitData unitData_;

    /// <summary>
    /// 单位数据
    /// </summary>
    [Info(Name = "单位类型", SetType = typeof(UnitData))]
    public string unitData = "PlayerBullet";

    /// <summary>
    /// 子弹发射中心偏移
    /// </summary>
    [Info(Name = "发射中心偏移")]
    public Vector2 launchPivotOffset = new Vector2(1, -0.3f);

    /// <summary>
    /// 子弹发射偏移角度
    /// </summary>
    public float launchAngleOffset = 90f;

    /// <summary>
    /// 子弹速度
    /// </summary>
    [Info(Name = "单位移动速度")]
    public float unitMoveSpeed = 8f;

    /// <summary>
    /// 子弹存在时间
    /// </summary>
    [Info(Name = "子弹最大存在时间")]
    public float unitET = -1f;

    /// <summary>
    /// 子弹最大数量
    /// </summary>
    [Info(Name = "子弹最大数量")]
    public int maxUnitCount = -1;

    /// <summary>
    /// 发射延时
    /// </summary>
    [Info(Name = "发射延时")]
    public float launchDelay = 0f;

    /// <summary>
    /// 发射延时副本
    /// </summary>
    public float launchDelay_ = 0f;

    /// <summary>
    /// 子弹单位列表
    /// </summary>
    private List<Unit> unitList = new List<Unit>();

    /// <summary>
    /// 单位角度偏移
    /// </summary>
    public float unitAngleOffset;

    /// <summary>
    /// Leaving this null, or setting the maximum to zero or less, disables extra units.
    /// </summary>
    [Info(Name = "额外创建单位", SetType = typeof(UnitData))]
    public string createUnitData;

    [Info(Name = "额外创建单位最大数量")]
    public int maxCreateUnitCount = -1;

    /// <summary>
    /// Alternates red and blue across successive portal extras.
    /// </summary>
    private bool isRedColor;

    private List<Unit> createUnitList = new List<Unit>();

    private UnitData createUnitData_;

    /// <summary>
    /// 死亡
    /// </summary>
    public override void OnDeath()
    {
        base.OnDeath();

        //清除所有子弹
        for (int i = 0; i < unitList.Count; i++)
        {
            if (unitList[i] != null)
            {
                // The callback is removed before deleting so UnitDelete does not run for these
                // bullets. That means no extras are spawned and unitList is not changed during the
                // loop.
                unitList[i].RemoveUnitEventCallback(UnitEvent.Delete, UnitDelete);

                unitList[i].Delete();
            }
        }

        unitList.Clear();
    }

    /// <summary>
    /// 运行
    /// </summary>
    public override void OnRun()
    {
        base.OnRun();
        // A negative maximum means unlimited. Example: with maxUnitCount 3 and 3 live bullets, the
        // run is marked failed and nothing is fired.
        if (maxUnitCount >= 0)
        {
            if (unitList.Count >= maxUnitCount)
            {
                isRunSuccess = false;
                return;
            }
        }

        // This local hides the skill's own unit field, so the shooter below is the trigger unit,
        // not the owner.
        Unit unit = Unit.triggerUnit;

        if (unit != null)
        {
            //检测为空
            if (unitData_ == null)
            {
                // The lookup is cached, and a failed lookup is retried on the next run.
                unitData_ = GameData.GetInstance().uda.GetUnitData(unitData);
            }

            if (unitData_ != null)
            {
                //创建单位
                Vector2 pos = launchPivotOffset;

                if (unit.IsInversion())
                {
                    pos.y *= unit.GetYScale();
                }

                // Mirrors the offset horizontally. Example: offset (1, -0.3) with a direction x of
                // -1 gives (-1, -0.3).
                pos.x *= unit.GetDirection().x;

                Vector2 bulletPos = unit.GetPos_Pivot(pos, true, 0);
                Unit ball = Unit.Create(unitData_, bulletPos);
                ball.SetScale(unit.GetScale());

                ball.SetAssUnit(unit);

                // Draws the bullet just in front of the shooter.
                ball.SetDepth(unit.GetDepth() + 0.01f);

                ball.AddUnitEventCallback(UnitEvent.Delete, UnitDelete);

                unitList.Add(ball);

                // Bullets with a physics component get a velocity; others get a scripted move
                // toward a point one direction step ahead.
                if (ball.pu != null)
                {
                    ball.SetVelocity(unitMoveSpeed * unit.GetDirection());
                }
                else
                {
                    ball.LastsMove_SpeedDir(unitMoveSpeed, bulletPos + unit.GetDirection(), 0);
                }

                if (unitET > 0)
                {
                    // A timed deletion also raises the Delete event, which triggers UnitDelete.
                    ball.Delete_I(unitET);
                }

                MusicManager.CreateSound(MusicManager.Get("IW_Bullet"), false);
            }
        }
    }

    protected override void OnSkillDestroy()
    {
        base.OnSkillDestroy();

        for (int i = 0; i < unitList.Count; i++)
        {
            unitList[i].RemoveUnitEventCallback(UnitEvent.Delete, UnitDelete);

            unitList[i].Delete();
        }

        unitList.Clear();

        for (int i = 0; i < createUnitList.Count; i++)
        {
            createUnitList[i].Delete();
        }

        createUnitList.Clear();
    }

    private void UnitDelete()
    {
        // During the Delete event, the bullet being deleted is read from the trigger unit.
        Unit unit = Unit.GetTriggerUnit();

        if (unit == null)
        {
            return;
        }

        unitList.Remove(unit);

        if (createUnitData == null || maxCreateUnitCount <= 0)
        {
            return;
        }

        //检测为空
        if (createUnitData_ == null)
        {
            createUnitData_ = GameData.GetInstance().uda.GetUnitData(createUnitData);
        }

        if (createUnitData_ != null)
        {
            // Prunes destroyed entries. Decrementing i compensates for the index shift caused by
            // RemoveAt.
            for (int i = 0; i < createUnitList.Count; i++)
            {
                if (createUnitList[i] == null)
                {
                    createUnitList.RemoveAt(i);

                    i -= 1;
                }
            }

            // The oldest extra is dropped first. Example: with a maximum of 2 and two existing,
            // the first is deleted and the new one brings the count back to 2.
            if (maxCreateUnitCount > 0 && createUnitList.Count >= maxCreateUnitCount)
            {
                createUnitList[0].Delete();

                createUnitList.RemoveAt(0);
            }

            Unit u = Unit.Create(createUnitData_);
            // Places the extra one direction step behind the deleted bullet's pivot, facing the
            // bullet's direction.
            u.SetPos_Pivot(unit.GetPos_Pivot(-unit.GetDirection(), true, 0), unit.GetDirection(), 0);

            createUnitList.Add(u);

            if (createUnitData == "IW_LevelPortal")
            {
                if (isRedColor == false)
                {
                    u.SetColor(Color.red);
                    isRedColor = true;
                }
                else
                {
                    isRedColor = false;
                    u.SetColor(Color.blue);
                }

                // Links each neighbouring pair both ways and clears their prompts. Example: with
                // portals A, B and C, A targets B, then B is relinked to C and C targets B.
                for (int i = 0; i < createUnitList.Count; i++)
                {
                    if (i + 1 < createUnitList.Count)
                    {
                        SK_LevelPortal sk1 = (SK_LevelPortal)createUnitList[i].GetSkill(typeof(SK_LevelPortal));
                        SK_LevelPortal sk2 = (SK_LevelPortal)createUnitList[i + 1].GetSkill(typeof(SK_LevelPortal));

                        if (sk1 != null && sk2 != null)
                        {
                            sk1.promptText = string.Empty;
                            sk2.promptText = string.Empty;

                            sk1.target = sk2.unit;
                            sk2.target = sk1.unit;
                        }
                    }
                }
            }
        }
    }
}
