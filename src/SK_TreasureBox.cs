/*
 * A chest that, on interaction, grants resources and the interacting unit's items and lists them
 * on an unlock panel. It then writes an archive entry keyed by its class name and switches to the
 * open sprite with interaction off. On init, finding that entry shows the chest as already open.
 */
using UnityEngine;

/// <summary>
/// 宝箱
/// </summary>
[SkillInfo(Name = "宝箱")]
public class SK_TreasureBox : InteractiveSkill
{
    //奖励物品
    [Info(Name = "奖励物品")]
    public ItemData[] ids;

    [Info(Name = "奖励物品数量")]
    public int[] idcs;

    [Info(Name = "奖励资源名字")]
    public string[] rName;

    [Info(Name = "奖励资源数量")]
    public int[] rCount;

    //开启图标
    [Info(Name = "开启图标", SetType = typeof(Sprite))]
    public string openIcon = "TreasureBox_Open2";

    //关闭图标
    [Info(Name = "关闭图标", SetType = typeof(Sprite))]
    public string closeIcon = "TreasureBox";


    protected override void OnInit()
    {
        base.OnInit();

        if (unit.ContainsArchiveData(GetType().Name))
        {
            SetState(true);
        }
    }

    public override string GetPromptText()
    {
        return "@<InteractionTreasureBox>";
    }

    public override void OnInteraction(Unit target)
    {
        base.OnInteraction(target);
        UI_UnlockPanel up = UI_UnlockPanel.Create();

        // rName and rCount are paired by index. A name with no count grants 1, but the panel shows
        // 0.
        if (rName != null)
            for (int i = 0; i < rName.Length; i++)
            {
                if (rCount != null && rCount.Length > i)
                {
                    GameResourceData rd = GameResourceManager.GetResourceData(rName[i]);
                    // Names with no resource data are skipped.
                    if (rd != null)
                    {
                        up.Add(rd.icon, null, rCount[i]);
                        GameResourceManager.AddResource(rd.name, rCount[i]);
                    }
                }
                else
                {
                    GameResourceData rd = GameResourceManager.GetResourceData(rName[i]);
                    if (rd != null)
                    {
                        up.Add(rd.icon, null, 0);
                        GameResourceManager.AddResource(rd.name, 1);
                    }
                }
            }

        SK_ItemControl skic = (SK_ItemControl)target.GetSkill(typeof(SK_ItemControl));
        // Items, and their panel entries, are given only when the target has SK_ItemControl.
        if (skic != null)
        {
            if (ids != null)
            {
                for (int i = 0; i < ids.Length; i++)
                {
                    if (idcs != null && idcs.Length > i)
                    {
                        // Each item is added once per count. For example, an idcs value of 3 means
                        // three Add calls and a panel count of 3.
                        for (int j = 0; j < idcs[i]; j++)
                        {
                            skic.Add(ids[i]);
                        }

                        up.Add(ids[i].GetSprite(), null, idcs[i]);
                    }
                    else
                    {
                        skic.Add(ids[i]);
                        up.Add(ids[i].GetSprite(), null, 0);
                    }
                }
            }
        }

        // Recorded so that OnInit opens the chest again on a later load.
        unit.AddArchiveData(this.GetType().Name, true);

        SetState(true);
    }

    private void SetState(bool be)
    {
        // The lock is released only while CanInteractive changes, then set again.
        lockCanInteractiveState = false;

        if (be)
        {
            unit.SetSprite(SpriteManager.GetSprite(openIcon), true);
            CanInteractive = false;
        }
        else
        {
            unit.SetSprite(SpriteManager.GetSprite(closeIcon), true);
            CanInteractive = true;
        }

        lockCanInteractiveState = true;
    }
}
