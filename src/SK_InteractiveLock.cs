/*
 * Gates interaction with the unit on a chain of prerequisite levels, items, global resources and a
 * condition. A 0.01 s timer after start applies only the level check, and a unit's first entry
 * runs all four checks against that unit. SetLockState gives this skill the opposite availability
 * to every other InteractiveSkill on the unit. While locked, only this one can be interacted with;
 * once unlocked, only the others can. leadLevel can be set through OnPointing and is resolved to
 * its SK_LoadGame in OnStart_.
 */
using static Data;
using UnityEngine;

[Info(Name = "交互锁定")]
public class SK_InteractiveLock : InteractiveSkill, IPointing
{
    [Info(Name = "前置关卡")]
    public Unit leadLevel;
    private SK_LoadGame leadLevelSK;

    [Info(Name = "检测全部")]
    public bool checkAll;

    [Info(Name = "需求物品")]
    public ItemData[] needItem;

    [Info(Name = "需求物品数量")]
    public int[] needItemCount;

    [Info(Name = "需求资源名字")]
    public string[] needResource;

    [Info(Name = "需求资源数量")]
    public int[] needResourceCount;

    [Info(Name = "需求条件")]
    public ConditionDataArray needCondition;

    [Info(Name = "星星需求数量")]
    public int starNeedCount = -1;

    public void OnPointing(Unit target)
    {
        leadLevel = target;
    }

    protected override void OnStart_()
    {
        if (leadLevel != null)
        {
            leadLevelSK = leadLevel.GetSkill(typeof(SK_LoadGame)) as SK_LoadGame;
        }
        Timer.Create(SetLockInitState, .01f);
    }

    public override void OnFirstEnter_InteractiveUnit(Unit interactiveUnit)
    {
        base.OnEnter_InteractiveUnit(interactiveUnit);
        // Locked when any check fails; the checks short-circuit left to right, so the condition is
        // evaluated only if levels, resources and items all pass.
        SetLockState(!LevelCheck() || !ResourceCheck(interactiveUnit) || !ItemCheck(interactiveUnit)||!ConditionCheck(interactiveUnit));
    }

    /// <summary>
    /// Requires leadLevel's SK_LoadGame to have a non-null cd with star at least starNeedCount;
    /// with checkAll it follows each level's own leadLevel until one has none. No lead level
    /// passes. E.g. starNeedCount 3 and a chain with stars 3 then 2 fails with checkAll but passes
    /// without it.
    /// </summary>
    private bool LevelCheck()
    {
        bool isLevel = true;
        SK_LoadGame lgs = leadLevelSK;
        while (lgs != null)
        {
            if (lgs != null && lgs.cd != null && lgs.cd.star >= starNeedCount)
            {
                if (checkAll && lgs.leadLevel != null)
                {
                    lgs = lgs.leadLevel.GetSkill(typeof(SK_LoadGame)) as SK_LoadGame;
                }
                else
                {
                    lgs = null;
                    break;
                }
            }
            else
            {
                return false;
            }
        }
        return isLevel;
    }

    /// <summary>
    /// The entering unit needs an SK_ItemControl holding each needItem with canUseCount at least
    /// the count at the same index. A missing item, a missing control, or a needItem longer than
    /// needItemCount fails. A null or empty needItem passes.
    /// </summary>
    private bool ItemCheck(Unit unit)
    {
        bool isItem = true;
        if (needItem != null && needItem.Length > 0)
        {
            SK_ItemControl ic = unit.GetSkill(typeof(SK_ItemControl)) as SK_ItemControl;
            if (ic == null)
            {
                return false;
            }
            for (int i = 0; i < needItem.Length; i++)
            {
                ItemData itemData = ic.GetItem((needItem[i]));
                if (itemData == null)
                {
                    isItem = false;
                    break;
                }
                if (i < needItemCount.Length)
                {
                    if (itemData.canUseCount >= needItemCount[i])
                    {
                        isItem = true;
                    }
                    else
                    {
                        isItem = false;
                        break;
                    }
                }
                else
                {
                    return false;
                }
            }
        }
        return isItem;
    }

    /// <summary>
    /// Values come from GameResourceManager by name, not from the entering unit. Each named
    /// resource must exist and reach the count at the same index; a needResource longer than
    /// needResourceCount fails, and an empty needResourceCount skips the check.
    /// </summary>
    private bool ResourceCheck(Unit unit)
    {
        bool isResource = true;
        if (needResource != null && needResourceCount.Length > 0)
        {
            for (int i = 0; i < needResource.Length; i++)
            {
                GameResourceData grd = GameResourceManager.GetResourceData((needResource[i]));
                if (grd == null)
                {
                    isResource = false;
                    break;
                }
                if (i < needResourceCount.Length)
                {
                    if (grd.value >= needResourceCount[i])
                    {
                        isResource = true;
                    }
                    else
                    {
                        isResource = false;
                        break;
                    }
                }
                else
                {
                    return false;
                }
            }
        }
        return isResource;
    }

    /// <summary>
    /// The trigger and target units are set only while the condition is evaluated; a null
    /// needCondition passes.
    /// </summary>
    private bool ConditionCheck(Unit unit)
    {
        if (needCondition != null)
        {
            Unit.triggerUnit = this.unit;
            Unit.targetUnit = unit;
            bool result = needCondition.CheckingCondition();
            Unit.triggerUnit = null;
            Unit.targetUnit = null;
            return result;
        }
        return true;
    }

    private void SetLockInitState()
    {
        SetLockState(!LevelCheck());
    }

    private void SetLockState(bool be)
    {
        Skill[] sks = unit.GetAllSkill();
        for (int i = 0; i < sks.Length; i++)
        {
            if (sks[i] != this && sks[i] is InteractiveSkill)
            {
                (sks[i] as InteractiveSkill).CanInteractive = !be;
            }
        }
        // E.g. be false, all checks passed: the other interactive skills become usable and this
        // one does not.
        CanInteractive = be;
    }
}
