/*
 * A pickup that grants a game resource when a matching unit touches it. It adds number of
 * resourceName, or of the related item's value, once, records the pickup in the unit's archive
 * data, plays an effect and a sound, and deletes itself. On init, a pickup already recorded as
 * collected is drawn as faded grey, and outside world mode its amount is added to the resource's
 * base value.
 */
using UnityEngine;
using static Data;

/// <summary>
/// 添加玩家资源
/// </summary>
[SkillInfo(AffectTargetType = "Player")]       //影响目标类型固定为角色
[Info(Name = "添加资源")]
public class SK_AddResource : Skill
{
    /// <summary>
    /// 添加结束
    /// </summary>
    private bool addEnd;

    /// <summary>
    /// 资源数量
    /// </summary>
	[Info(Name = "资源数量")]
    public int number = 1;

    /// <summary>
    /// 资源名
    /// </summary>
    [Info(Name = "资源类型", Explain = "Gold = 金币\nDeath = 死亡次数")]
    public string resourceName = "Gold";

    /// <summary>
    /// 添加到基础数量
    /// </summary>
    [Info(Name = "添加到基础数量")]
    public bool addToBase = true;

    /// <summary>
    /// 初始化
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();

        // The archive flag is keyed by the class name. If it is already set, later touches add
        // nothing, although the pickup is still deleted on contact.
        bool addEnd = unit.GetArchiveData<bool>(typeof(SK_AddResource).Name);

        if (addEnd)
        {
            unit.SetColor(new Color(0.5f, 0.5f, 0.5f, 0.5f));

            this.addEnd = addEnd;
        }

        GameResourceData grd = GameResourceManager.GetResourceData(resourceName);

        // Recreated units are skipped so the base is raised only once per original unit. Example:
        // base 3 with number 1 becomes 4.
        if (grd != null && !GameWorld.IsWorldMode && addToBase && unit.isReCreateUnit == false)
        {
            // A negative base counts as unset and is replaced by number. Example: base -1 with
            // number 1 becomes 1.
            if (grd.baseValue < 0)
            {
                GameResourceManager.SetResourceBase(grd, number);
            }
            else
            {
                GameResourceManager.SetResourceBase(grd, grd.baseValue + number);
            }
        }
    }

    /// <summary>
    /// 运行
    /// </summary>
    public override void OnRun()
    {
        base.OnRun();

        // When a related item is attached, its relatedValue names the resource instead of
        // resourceName.
        if (relatedItemData != null)
        {
            GameResourceManager.AddResource(relatedItemData.relatedValue, number);
        }
        else
        {
            //添加资源
            GameResourceManager.AddResource(resourceName, number);
        }
    }

    /// <summary>
    /// 碰撞 交互
    /// </summary>
    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);

        if (TargetDetection(targetUnit))
        {
            if (addEnd == false)
            {
                // The trigger player is set only for the duration of OnRun and cleared afterwards.
                Player.triggerPlayer = targetUnit.GetPlayer();

                OnRun();

                Player.triggerPlayer = null;

                // Marks the pickup as collected so a reload greys it out and blocks a second
                // grant.
                unit.AddArchiveData(typeof(SK_AddResource).Name, true);
            }

            //创建特效
            PrefabManager.CreatePrefab("SE_Gold", unit.GetPos(0), 2f);

            MusicManager.CreateSound(MusicManager.Get("Reward"), false);


            //删除
            unit.Delete();
        }
    }
}
