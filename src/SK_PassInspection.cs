/*
 * Barrier that becomes passable, with its collider turned into a trigger and its sprite at 0.25
 * alpha, once a condition holds. Its targets are gate units added through OnPointing or
 * AddTargetUnit, or resolved from IDs in OnStart. It opens if any target's SK_LoadGame is cleared
 * with enough stars; failing that, it opens if the named game resource (default "Star") reaches
 * starNeedCount. Check runs shortly after start, whenever that resource changes, and when a unit
 * touches the barrier while it is closed.
 */
using UnityEngine;

[Data.SkillInfo(Name = "通行检测")]
public class SK_PassInspection : Skill, IPointing
{
    [Data.Info(Name = "指定资源名字")]
    public string resName;
    [Data.Info(Name = "资源需求数量")]
    public int starNeedCount = -1;
    [Data.Info(Name = "资源需求数量(关卡)")]
    public int starNeedCount_Level = -1;
    [Data.Info(Name = "检测全部")]
    public bool checkAll;
    [Data.Info(Name = "目标单位",SetType = typeof(Unit[]))]
    public string[] targetUnitID;

    private Unit[] targetUnit;
    private SK_LoadGame leadLevelSK;

    public void OnPointing(Unit unit)
    {
        targetUnit = Tool.ArrayAddObject(targetUnit, unit);
    }

    protected override void AddEvent()
    {
        base.AddEvent();
        GameResourceManager.E_OnReviseGameResource += OnReviseGameResource;
    }

    protected override void RemoveEvent()
    {
        base.RemoveEvent();
        GameResourceManager.E_OnReviseGameResource -= OnReviseGameResource;
    }

    private void OnReviseGameResource()
    {
        // Only changes to the watched resource trigger a re-check; resName becomes "Star" in
        // OnStart if it is null.
        if(GameResourceManager.triggerResourceName == resName)
        {
            Check();
        }
    }

    /// <summary>
    /// 添加目标单位
    /// </summary>
    /// <param name="unit"></param>
    public void AddTargetUnit(Unit unit)
    {
        targetUnit = Tool.ArrayAddObject(targetUnit,unit);
    }

    protected override void OnStart()
    {
        base.OnStart();
        if (targetUnitID != null)
        {
            for(int i = 0; i < targetUnitID.Length; i++)
            {
                Unit t = UnitManager.GetInstance().GetUnit(targetUnitID[i]);
                if (t)
                {
                    targetUnit = Tool.ArrayAddObject(targetUnit, t);
                }
            }
        }
        // An empty resName is left as it is, and CheckStar falls back to "Star" for it.
        if(resName == null)
        {
            resName = "Star";
        }
    }

    /// <summary>
    /// 开始
    /// </summary>
    protected override void OnStart_()
    {
        base.OnStart_();
        // Gates load their clearance data in their own OnStart_, so Check is delayed by a timer
        // rather than run now.
        Timer.Create(Check, 0.02f);
    }

    /// <summary>
    /// 检查条件
    /// </summary>
    /// <param name="leadLevel"></param>
    /// <returns></returns>
    bool CheckCondition(Unit leadLevel)
    {
        bool c = false;
        if (leadLevel != null)
        {
            // leadLevelSK serves as the loop cursor and is null again by the end of every call, so
            // a null leadLevel skips the loop and returns false.
            leadLevelSK = (SK_LoadGame)leadLevel.GetSkill(typeof(SK_LoadGame));
        }
        else
        {
            leadLevel = null;
        }
        // Without checkAll, only the first gate decides. With checkAll, each passing gate moves on
        // to its own lead gate, and the result comes from the last gate checked; for example, if C
        // passes and its lead B falls short, the result is false. A gate with no clearance record
        // ends the walk and leaves c unchanged.
        while (leadLevelSK)
        {
            if (leadLevelSK && leadLevelSK.cd != null)
            {
                if (starNeedCount_Level <= 0 || leadLevelSK.cd.star >= starNeedCount_Level)
                {
                    c = true;
                }
                else
                {
                    c = false;
                }
                if (checkAll && c)
                {
                    if (leadLevelSK.leadLevel != null)
                    {
                        leadLevelSK = (SK_LoadGame)leadLevelSK.leadLevel.GetSkill(typeof(SK_LoadGame));
                    }
                    else
                    {
                        leadLevelSK = null;
                    }
                }
                else
                {
                    leadLevelSK = null;
                }
            }
            else
            {
                leadLevelSK = null;
            }
        }
        return c;
    }

    /// <summary>
    /// 检查星星
    /// </summary>
    /// <returns></returns>
    bool CheckStar()
    {
        if (starNeedCount >= 0)
        {
            GameResourceData grd;
            if (resName != null && resName != string.Empty)
            {
                grd = GameResourceManager.GetResourceData(resName);
            }
            else
            {
                grd = GameResourceManager.GetResourceData("Star");
            }
            if (grd != null && grd.value >= starNeedCount)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 检查
    /// </summary>
    private void Check()
    {
        bool ip = false;
        if(targetUnit != null)
        {
            for(int i = 0; i < targetUnit.Length; i++)
            {
                // Any single target that passes is enough.
                ip = CheckCondition(targetUnit[i]);
                if (ip == true)
                {
                    break;
                }
            }
        }
        // The resource check is used only when no gate passes.
        if(ip == false)
        {
            ip = CheckStar();
        }
        SetPass(ip);
    }

    /// <summary>
    /// 设置通行
    /// </summary>
    private void SetPass(bool be)
    {
        // Without a collider nothing changes, and GetPass reports false.
        if (c2d)
        {
            if (be)
            {
                c2d.isTrigger = true;
                if (us)
                {
                    us.SetAlpha(0.25f);
                }
            }
            else
            {
                c2d.isTrigger = false;
                if (us)
                {
                    us.SetAlpha(1);
                }
            }
        }
    }

    private bool GetPass()
    {
        if (c2d)
            return c2d.isTrigger;
        return false;
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);
        // A touch re-checks only a closed barrier; an open one closes again only through a
        // resource-change check.
        if (GetPass() == false)
        {
            Check();
        }
    }
}
