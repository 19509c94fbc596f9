using UnityEngine;
using System;
using System.Collections.Generic;
using static Data;

/// <summary>
/// 自定义技能计时器
/// </summary>
[SkillInfo(Name = "自定义技能(计时器)")]
public class CustomSkill_Timer : Skill
{
    /// <summary>
    /// 运行动作
    /// </summary>
    [Info(Name = "运行动作")]
    public ActionDataArray ada;

    /// <summary>
    /// 第一次运行间隔
    /// </summary>
    [Info(Name = "第一次运行间隔")]
    public float initRunCD = -1;

    /// <summary>
    /// 运行时间间隔
    /// </summary>
    [Info(Name = "运行间隔")]
    public float runCD = 2;

    /// <summary>
    /// 最大运行次数
    /// </summary>
    [Info(Name = "最大运行次数")]
    public int runMaxCount = -1;

    /// <summary>
    /// runCD副本
    /// </summary>
    private float runCD_;

    /// <summary>
    /// 已运行次数
    /// </summary>
    private int runCount;

    /// <summary>
    /// 初始化
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();

        // A negative first interval means the first run waits a full runCD; zero or more schedules
        // an early first run.
        if (initRunCD >= 0)
        {
            if(initRunCD == 0)
            {
                // Zero is raised to a small positive value because OnUpdate only counts down while
                // runCD_ is above zero; a literal 0 would never fire.
                runCD_ = 0.01f;
            }
            else
            {
                runCD_ = initRunCD;
            }

            // Ticks once immediately so the countdown starts on the init frame.
            OnUpdate();
        }
        else
        {
            runCD_ = runCD;
        }
    }

    /// <summary>
    /// 更新
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();

        // Once runCD_ reaches zero after the last allowed run it stays at or below zero and the
        // timer stops.
        if (runCD_ > 0)
        {
            //减少时间
            runCD_ -= Time.deltaTime;

            // runMaxCount below zero means unlimited runs; once the count is reached runCD_ is not
            // reset, so the timer stays stopped.
            if (runCD_ <= 0)
            {
                //检测当前执行次数是否小于最大执行次数 满足条件则可执行
                if (runMaxCount < 0 || runCount < runMaxCount)
                {
                    //重新准备
                    runCD_ = runCD;

                    //装备
                    Unit.thisUnit = unit;

                    //运行动作
                    if (ada != null)
                    {
                        // Unit.thisUnit is set around the run so the actions resolve "this unit"
                        // to the skill owner, then cleared so later code does not see a stale
                        // value.
                        ada.Run(null);
                    }

                    //卸载
                    Unit.thisUnit = null;

                    //执行次数加1
                    runCount++;

                    IsReLoadSkill = true;
                }
            }
        }
    }

    /// <summary>
    /// 技能删除
    /// </summary>
    protected override void OnSkillDestroy()
    {
        base.OnSkillDestroy();

        //清除数据
        if (ada != null)
        {
            ada.Delete();
        }
    }
}

/// <summary>
/// 自定义技能触发器
/// </summary>
[SkillInfo(Name = "自定义技能(触发器)")]
public class CustomSkill_Trigger : Skill
{
    /// <summary>
    /// Handle returned by TriggerData.RegisterTrigger; stays null when events or actions are
    /// missing, and every later use checks for that.
    /// </summary>
    private TriggerData td;             //触发器

    /// <summary>
    /// 事件
    /// </summary>
    [Info(Name = "事件")]
    public EventDataArray eda;

    /// <summary>
    /// 条件
    /// </summary>
    [Info(Name = "条件")]
    public ConditionDataArray cda;

    /// <summary>
    /// 动作
    /// </summary>
    [Info(Name = "动作")]
    public ActionDataArray ada;

    /// <summary>
    /// 最大运行次数
    /// </summary>
    [Info(Name = "最大运行次数")]
    public int maxRunCount = 1;

    private int crc;            //当前运行次数

    /// <summary>
    /// 开始
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();

        if (eda != null && ada != null)
        {
            Unit.thisUnit = unit;

            // thisUnit must be set before registering so the trigger binds to this skill's unit.
            td = TriggerData.RegisterTrigger(eda, cda, ada);

            td.De_OnRunStart = OnRunStart;
        }
    }

    /// <summary>
    /// Called each time the trigger starts running; counts runs and closes the trigger once
    /// maxRunCount is reached. maxRunCount of zero or less never closes it, e.g. maxRunCount 1
    /// closes after the first run.
    /// </summary>
    private void OnRunStart()
    {
        Unit.thisUnit = unit;

        //检测关闭触发器
        if (maxRunCount > 0 && td != null)
        {
            crc++;

            if (crc >= maxRunCount)
            {
                td.Close();
            }
        }
    }

    protected override void OnSkillDestroy()
    {
        base.OnSkillDestroy();

        if (td != null)
        {
            td.Close();
        }
    }
}

/// <summary>
/// 感应技能信息类
/// </summary>
public class InductiveInfo
{
    /// <summary>
    /// 目标
    /// </summary>
    public Unit target;

    /// <summary>
    /// 碰撞信息
    /// </summary>
    public RaycastHit2D hit;
}

/// <summary>
/// 直线感应技能
/// </summary>
[SkillInfo(Name = "自定义技能(线性感应)")]
public class InductiveSkill : Skill
{
    /// <summary>
    /// 感应信息
    /// </summary>
    private InductiveInfo ii = new InductiveInfo();

    /// <summary>
    /// 感应方向
    /// </summary>
    protected Vector2 inductiveDir;

    /// <summary>
    /// 感应角度
    /// </summary>
    [Info(Name = "感应角度")]
    public float angle;

    /// <summary>
    /// 不计算旋转
    /// </summary>
    [Info(Name = "不计算旋转")]
    public bool NCR;

    /// <summary>
    /// 忽视障碍
    /// </summary>
    [Info(Name = "无视障碍")]
    public bool ignoreObstacles;

    /// <summary>
    /// 运行动作
    /// </summary>
    [Info(Name = "运行动作")]
    public ActionDataArray ada;

    /// <summary>
    /// 阻断目标类型
    /// </summary>
    [Info(Name = "阻断目标类型")]
    public string collisionType = "Obstacle";

    /// <summary>
    /// 感应目标类型
    /// </summary>
    [Info(Name = "感应目标类型")]
    public string targetType = "Player";

    /// <summary>
    /// 感应范围
    /// </summary>
    [Info(Name = "感应范围")]
    public float range = 0.5f;

    /// <summary>
    /// 最大距离
    /// </summary>
    [Info(Name = "最大距离")]
    public float maxDis = 100f;

    /// <summary>
    /// 是否激活
    /// </summary>
    private bool isActive = true;

    /// <summary>
    /// 初始化
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();

        //注册感应方向
        inductiveDir = Tool.AngleToVector_New(angle);
    }

    /// <summary>
    /// 切换感应器停止工作
    /// </summary>
    public void SetActive(bool be)
    {
        isActive = be;
    }

    /// <summary>
    /// 计算方向
    /// </summary>
    protected Vector2 CDirection(Vector2 dir)
    {
        if (NCR)
        {
            return dir;
        }

        return transform.TransformDirection(dir);
    }

    /// <summary>
    /// 计算角度
    /// </summary>
    private float CAngle(float angle)
    {
        if (NCR)
        {
            return angle;
        }

        return angle + unit.GetRotate();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (!isActive)
        {
            return;
        }

        //当前位置
        Vector2 pos = unit.GetPos(0);

        RaycastHit2D[] hits;

        //通过方向射线检测
        if (range <= 0)
        {
            // With no width the sensor is a single ray of length maxDis.
            hits = Physics2D.RaycastAll(pos, CDirection(inductiveDir), maxDis);

        }
        else
        {
            // With a width the sensor is a box of range by maxDis, centred half of maxDis along
            // the direction so it starts at the unit; a zero cast direction checks only the box's
            // own spot.
            hits = Physics2D.BoxCastAll(pos + CDirection(inductiveDir) * maxDis * 0.5f, new Vector2(range, maxDis), CAngle(angle), Vector2.zero);
        }

        ii.target = null;

        //检测是否有命中物体
        for (int i = 0; i < hits.Length; i++)
        {
            // Skips the unit's own colliders and child colliders so the sensor never detects
            // itself.
            if (uc && (hits[i].transform == uc.transform || hits[i].transform.IsChildOf(transform)))
            {
                continue;
            }

            //遍历出单位脚本
            Unit u = hits[i].transform.GetComponentInParent<Unit>();

            //检测是否有目标
            if (u && TargetDetection(u, targetType))
            {
                // Takes the first matching unit in hit order and stops.
                ii.target = u;
                ii.hit = hits[i];
                break;
            }
        }

        //检测是否检测到目标
        if (ii.target != null)
        {
            // A second ray, only as long as the distance to the target, looks for blockers between
            // them; any blocker cancels this frame's trigger unless ignoreObstacles is set.
            hits = Physics2D.RaycastAll(pos, CDirection(inductiveDir), Vector2.Distance(pos, ii.target.GetPos(0)));

            for (int i = 0; i < hits.Length; i++)
            {
                if (uc && (hits[i].transform == uc.transform || hits[i].transform.IsChildOf(transform)))
                {
                    continue;
                }

                Unit u = hits[i].transform.GetComponentInParent<Unit>();

                if (!ignoreObstacles && u && TargetDetection(u, collisionType))
                {
                    return;
                }
            }

            // After firing once the sensor switches itself off; SetActive(true) rearms it.
            OnInductive(ii);

            //关闭
            SetActive(false);
        }
    }

    /// <summary>
    /// 运行
    /// </summary>
    protected virtual void OnInductive(InductiveInfo ii)
    {
        //检测不为空
        if (ada != null)
        {
            // The target is exposed as both trigger and target unit while the actions run, then
            // all three statics are cleared.
            Unit.triggerUnit = ii.target;
            Unit.targetUnit = ii.target;
            Unit.thisUnit = unit;

            ada.Run(null);

            //卸载
            Unit.triggerUnit = null;
            Unit.targetUnit = null;
            Unit.thisUnit = null;

            //标记重载
            IsReLoadSkill = true;
        }
    }
}

/// <summary>
/// 范围触发技能
/// </summary>
public class RangeInductiveSkill : Skill
{
    /// <summary>
    /// 圆形碰撞器
    /// </summary>
    private CircleCollider2D ic;

    /// <summary>
    /// 触发范围
    /// </summary>
    [Info(Name = "触发范围")]
    public float range = 6;

    /// <summary>
    /// 感应目标
    /// </summary>
    [Info(Name = "触发目标")]
    public string inductiveTarget = "Player";

    /// <summary>
    /// 障碍目标
    /// </summary>
	public string collisionTarget = "Obstacle";

    /// <summary>
    /// 触发目标列表
    /// </summary>
    private List<Unit> targetList = new List<Unit>();

    /// <summary>
    /// 目标单位
    /// </summary>
    public Unit CurrentTarget
    {
        get
        {
            if (targetList.Count > 0)
            {
                return targetList[0];
            }

            return null;
        }
    }

    protected override void OnInit()
    {
        base.OnInit();

        //获取圆形碰撞体 没有则创建
        if (!ic)
        {
            // The added collider is a trigger so it only reports overlaps and does not block
            // movement.
            ic = unit.gameObject.AddComponent<CircleCollider2D>();

            ic.isTrigger = true;
        }

        SetRange(range);
    }

    public void SetRange(float range)
    {
        this.range = range;

        //设置圆形碰撞器范围
        ic.radius = range;
    }

    /// <summary>
    /// 检测后的射线，是否有阻挡
    /// </summary>
    private bool Linecast(Unit target)
    {
        //检测射线上的物体
        RaycastHit2D[] hits = Physics2D.LinecastAll(unit.GetPos(0), target.GetPos(0));

        for (int i = 0; i < hits.Length; i++)
        {
            //忽视圆形碰撞体
            if (hits[i].collider == ic)
            {
                continue;
            }

            //获取碰撞体上的脚本 目标类型相同则返回假值
            Unit c = hits[i].collider.GetComponentInParent<Unit>();

            // Returns false when any unit of the obstacle type lies on the line; the sensor's own
            // circle is ignored.
            if (c && TargetDetection(c, collisionTarget))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// 碰撞触发(进入)
    /// </summary>
    private void OnTriggerEnter2D(Collider2D c2d)
    {
        Unit target = Unit.Get(c2d.gameObject);

        // Units are kept in entry order without duplicates, so CurrentTarget is the earliest one
        // still inside.
        if (target && TargetDetection(target, inductiveTarget) && !targetList.Contains(target))
        {
            targetList.Add(target);
        }
    }

    /// <summary>
    /// 碰撞触发(退出)
    /// </summary>
    private void OnTriggerExit2D(Collider2D c2d)
    {
        Unit target = Unit.Get(c2d.gameObject);

        if (target && targetList.Contains(target))
        {
            targetList.Remove(target);
        }
    }
}
