/*
 * Keeps a unit's item inventory as a skill. Add merges an item into an entry with the same id or
 * stores a new one and creates its related skills. Items are selected through the item panel, axis
 * input or Select. OnUseItem checks cooldown, level rules and confirmation, and OnUseItem_ then
 * runs the item's condition, skills and action and spends one use. The selection is shown through
 * a shared "CItem" resource by SetItemGrd, and the list is written to cache or world archive data
 * when it changes and when the skill is destroyed. ItemData.triggerItemData is set around each
 * unit event and cleared right after it.
 */
using UnityEngine;
using System.Collections.Generic;

[SkillInfo(Name = "物品控制")]
/// <summary>
/// 物品控制技能类
/// </summary>
[FunctionClassInfo(Name = "技能_物品控制")]
public class SK_ItemControl : Skill
{
    /// <summary>
    /// Passed to TargetDetection with the unit; only units that pass load items from archives or
    /// save them back.
    /// </summary>
    [Info(Name = "目标类型")]
    /// <summary>
    /// 目标类型
    /// </summary>
    public string targetType = "HostPlayer";

    [Info(Name = "开关按键")]
    /// <summary>
    /// 开关按键
    /// </summary>
    public ControlKey switchCK = ControlKey.Item;

    [Info(Name = "使用按键")]
    /// <summary>
    /// 使用按键
    /// </summary>
    public ControlKey useCK = ControlKey.Interaction;

    [Info(Name = "直接使用按键")]
    /// <summary>
    /// 直接使用按键
    /// </summary>
    public ControlKey directUseCK = ControlKey.UseItem;

    /// <summary>
    /// Looked up by id in GameData's item table in OnStart, after the archive has loaded, and ids
    /// that are already held are skipped.
    /// </summary>
    [Info(Name = "初始物品", SetType = typeof(ItemData[]))]
    /// <summary>
    /// 初始物品
    /// </summary>
    public string[] initItems;

    /// <summary>
    /// 物品数据集合
    /// </summary>
    public List<ItemData> list = new List<ItemData>();

    /// <summary>
    /// 物品对应的技能数据集合
    /// </summary>
    private Dictionary<string, Skill> skDic = new Dictionary<string, Skill>();

    /// <summary>
    /// 设置控制按键
    /// </summary>
    protected override void SetControlKey()
    {
        // Registers all three keys so that input from each reaches KeyInputStart_IgnoreCondition.
        base.SetControlKey();
        AddControlKey(switchCK);
        AddControlKey(useCK);
        AddControlKey(directUseCK);
    }

    /// <summary>
    /// 获取物品数据关联的技能数据Key
    /// </summary>
    /// <param name="id"></param>
    /// <param name="sad"></param>
    /// <returns></returns>
    public string GetItemDataSkillKey(ItemData id, SkillAssociationData sad)
    {
        // Joins the item id and the association id, so item "a" with skill "b" gives "a_b"; skDic
        // holds at most one Skill for each such pair.
        return id.id + "_" + sad.id;
    }

    /// <summary>
    /// 当前选择的物品数据
    /// </summary>
    private ItemData currentItemData;

    /// <summary>
    /// 当前选择的物品
    /// </summary>
    private ItemData CurrentItemData
    {
        // Reading has side effects: with nothing selected it picks list[0] if there is one and
        // refreshes the resource display. If the selected item is no longer in list, it clears the
        // selection and reads again, which ends at list[0] or null.
        get
        {
            if (currentItemData == null)
            {
                if (list.Count > 0)
                    currentItemData = list[0];
                SetItemGrd();
            }
            else
            {
                if (!list.Contains(currentItemData))
                {
                    currentItemData = null;
                    SetItemGrd();
                    return CurrentItemData;
                }
            }

            return currentItemData;
        }
        set
        {
            // Setting the same value returns at once, so SelectItem never fires twice for one
            // item.
            if (currentItemData == value) return;

            currentItemData = value;
            SetItemGrd();
            // A null selection only clears the display; the SelectItem event fires only for a real
            // item.
            if (currentItemData == null) return;
            ItemData.triggerItemData = currentItemData;
            unit.RunUnitEvnet(UnitEvent.SelectItem);
            ItemData.triggerItemData = null;
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();
        canSetEnabled = false;
    }

    /// <summary>
    /// 开始
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();
        // The archive loads first, so initial items whose ids are already held from the save are
        // not added again.
        LoadItemDataArchive();

        if (initItems != null)
        {
            for (int i = 0; i < initItems.Length; i++)
            {
                ItemData id = GameData.GetInstance().ida.GetItemData(initItems[i]);
                if (id != null && GetItem(id) == null)
                    Add(id);
            }
        }
    }

    /// <summary>
    /// 保存物品存档数据
    /// </summary>
    private void SaveItemDataArchive(string id = null)
    {
        // Writes are skipped while LoadItemDataArchive runs, so the Add calls made during loading
        // do not overwrite the data being read.
        if (isLoadItemDataArchive) return;
        if (TargetDetection(unit, targetType))
        {
            // With no id the whole list is stored; with an id only the selected item id is
            // recorded.
            if (id == null)
                Game.CacheGameArchiveData.SetItemArchiveData(list);
            else
                Game.CacheGameArchiveData.currentItemID = id;
        }
    }

    /// <summary>
    /// 是否载入物品存档数据
    /// </summary>
    private bool isLoadItemDataArchive = false;
    /// <summary>
    /// Set when the items came from the world archive, so that OnSkillDestroy writes them back to
    /// the same store.
    /// </summary>
    private bool useWorldItemData = false;

    /// <summary>
    /// 载入物品存档数据
    /// </summary>
    private void LoadItemDataArchive()
    {
        // The flag is raised before any Add so that loading ignores the level's no-pickup rule and
        // saves nothing.
        if (!TargetDetection(unit, targetType)) return;
        isLoadItemDataArchive = true;

        ItemData[] ids = null;
        string currentItemID = null;
        // World data is used unless the level sets unUseWroldItem; when it gives no items, the
        // cache archive is read instead.
        if (!Game.gli.unUseWroldItem && Game.WorldGameArchiveData != null)
        {
            //载入世界物品数据
            ids = Game.WorldGameArchiveData.GetItemData();
            currentItemID = Game.WorldGameArchiveData.currentItemID;
        }
        if (ids != null)
        {
            for (int i = 0; i < ids.Length; i++)
                Add(ids[i]);

            useWorldItemData = true;
        }
        else
        {
            //载入缓存游戏存档的物品数据
            ids = Game.CacheGameArchiveData.GetItemData();
            currentItemID = Game.CacheGameArchiveData.currentItemID;
            if (ids != null)
            {
                for (int i = 0; i < ids.Length; i++)
                    Add(ids[i]);
            }
        }

        // The saved selection is restored by id; Select resolves it through GetItem to the entry
        // held in list.
        if (currentItemID != null)
        {
            if (ids != null)
            {
                for (int i = 0; i < ids.Length; i++)
                {
                    if (ids[i] != null && ids[i].id == currentItemID)
                    {
                        Select(ids[i]);
                        break;
                    }
                }
            }
        }

        isLoadItemDataArchive = false;
    }

    /// <summary>
    /// 技能销毁
    /// </summary>
    protected override void OnSkillDestroy()
    {
        // Units that fail TargetDetection save nothing on destroy.
        if (!TargetDetection(unit, targetType)) return;
        // The list goes back to the world archive only if it was loaded from there and world items
        // are still allowed; otherwise it goes to the cache archive.
        if (Game.WorldGameArchiveData != null && useWorldItemData && !Game.gli.unUseWroldItem)
        {
            Game.WorldGameArchiveData.SetItemArchiveData(list);
        }
        else
        {
            Game.CacheGameArchiveData.SetItemArchiveData(list);
        }
    }

    /// <summary>
    /// 添加物品
    /// </summary>
    /// <param name="id"></param>
    [FunctionInfo(Name = "添加物品", Text = "为·添加·")]
    public ItemData Add(ItemData id)
    {
        // Returns null when the level forbids picking up items, except while the save is loading;
        // AddAndUse then gets null and does nothing.
        if (GameData.GetInstance().Gatd.unGetItem && !isLoadItemDataArchive) return null;
        if (id == null) return null;

        // If an item with the same id is already held, the counts are summed and that entry is
        // returned; holding 2 and adding 3 leaves 5. No related skills are created on this path.
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].id == id.id)
            {
                list[i].canUseCount += id.canUseCount;
                ItemData.triggerItemData = id;
                unit.RunUnitEvnet(UnitEvent.AddOrAccItem);
                unit.RunUnitEvnet(UnitEvent.AccItem);
                ItemData.triggerItemData = null;
                SetItemGrd();
                SaveItemDataArchive();
                return list[i];
            }
        }

        // The list keeps the object returned by Tool.CopyOjbect, and that object is what later
        // lookups, skDic keys and the return value refer to.
        id = (ItemData)Tool.CopyOjbect(id);

        list.Add(id);
        if (id.relatedSkills != null)
        {
            for (int i = 0; i < id.relatedSkills.Length; i++)
            {
                // Pairs already in skDic are skipped so that no skill is created twice.
                if (skDic.ContainsKey(GetItemDataSkillKey(id, id.relatedSkills[i]))) continue;

                Skill sk = SkillManager.CreateSkill(unit.gameObject, id.relatedSkills[i]);
                if (sk != null)
                {
                    // skillAddToUnit decides whether the skill joins the unit's skill set or is
                    // only bound to the unit; Remove calls RemoveSkill only for the first kind.
                    if (id.skillAddToUnit)
                    {
                        unit.AddSkill(sk);
                    }
                    else
                    {
                        sk.SetUnit_Base(unit);
                    }
                    skDic.Add(GetItemDataSkillKey(id, id.relatedSkills[i]), sk);
                }
            }
        }

        // A newly added item becomes the selection, so SelectItem fires before AddItem.
        CurrentItemData = id;

        ItemData.triggerItemData = id;
        unit.RunUnitEvnet(UnitEvent.AddOrAccItem);
        unit.RunUnitEvnet(UnitEvent.AddItem);
        ItemData.triggerItemData = null;

        // autoUse items are used at once; OnUseItem lets them through even when the level forbids
        // using items.
        if (id.autoUse) OnUseItem(id);
        SaveItemDataArchive();

        // Sets an achievement value when an item with this name is added in the game whose id
        // matches.
        if (id.name != null && id.name.Equals("大佬证明") && GameData.GetInstance().gid.id.Equals("10e76f1444bd4b04a97444d2d3843a42"))
        {
            //获得大佬成就
            AchievementSystem.GetInstance().SetValue("DaLao", 1);
        }

        return id;
    }

    /// <summary>
    /// 物品的资源数据
    /// </summary>
    private GameResourceData grd;

    /// <summary>
    /// 设置物品的资源数据
    /// </summary>
    private void SetItemGrd()
    {
        // Only runs when there is no player or the player is the main player, so other players
        // never change the shared resource.
        if (player != null && !player.IsMainPlayer()) return;

        // With no selection, the "CItem" resource is deleted.
        if (currentItemData == null)
        {
            if (grd != null)
            {
                GameResourceManager.DeleteResourceData(grd);
                grd = null;
            }
        }
        else
        {
            if (grd == null)
            {
                // An existing "CItem" resource is reused; otherwise one is created and registered.
                grd = GameResourceManager.GetResourceData("CItem");
                if (grd == null)
                {
                    grd = new GameResourceData();
                    grd.name = "CItem";
                    GameResourceManager.AddResourceData(grd);
                }
            }

            grd.saveData = false;
            GameResourceManager.SetResourceIcon(grd, currentItemData.GetSprite());
            GameResourceManager.SetResource(grd, currentItemData.GetCanUseCount());
            // When the value set from GetCanUseCount is negative, the number text is cleared and
            // only the icon shows.
            if (grd.value < 0) grd.valueText = string.Empty;
        }
    }

    /// <summary>
    /// 添加并使用
    /// </summary>
    /// <param name="id"></param>
    [FunctionInfo(Name = "添加物品并使用", Text = "为·添加·并且使用")]
    public void AddAndUse(ItemData id)
    {
        if (id == null) return;
        // Add can return null or the entry it merged into; OnUseItem ignores null and otherwise
        // uses the held entry.
        ItemData itemData = Add(id);
        OnUseItem(itemData);
    }

    /// <summary>
    /// 是否持有物品
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    [FunctionInfo(Name = "持有物品", Text = "·持有·", Type = "R")]
    public bool HoldItem(ItemData id)
    {
        // Matches by id, so any ItemData with a held id counts as held.
        if (GetItem(id) != null) return true;
        return false;
    }

    /// <summary>
    /// 获取当前选择的物品
    /// </summary>
    /// <returns></returns>
    [FunctionInfo(Name = "获取当前选择的物品", Text = "从·中获取当前选择的物品", Type = "R")]
    public ItemData GetCurrentItem()
    {
        // Goes through the property, so it may select the first item as a side effect.
        return CurrentItemData;
    }

    /// <summary>
    /// 获取物品
    /// </summary>
    /// <param name="id"></param>
    [FunctionInfo(Name = "获取物品", Text = "从·中获取·", Type = "R")]
    public ItemData GetItem(ItemData id)
    {
        if (id == null) return null;
        return GetItem_ID(id.id);
    }

    /// <summary>
    /// 获取物品(通过物品ID)
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public ItemData GetItem_ID(string id)
    {
        // A linear search by string id; because Add merges matching ids, at most one entry
        // matches.
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].id == id) return list[i];
        }
        return null;
    }

    /// <summary>
    /// 选择物品
    /// </summary>
    /// <param name="id"></param>
    [FunctionInfo(Name = "选择物品", Text = "使·选择·")]
    public void Select(ItemData id)
    {
        // An item that is not held resolves to null, which clears the selection.
        id = GetItem(id);
        CurrentItemData = id;
        if (ip)
        {
            ip.Select(CurrentItemData);
        }
    }

    /// <summary>
    /// 删除物品
    /// </summary>
    /// <param name="id"></param>
    [FunctionInfo(Name = "删除物品", Text = "从·中删除·")]
    public void Remove(ItemData id)
    {
        id = GetItem(id);
        if (id == null) return;

        // The selection moves on before removal, while SelectItem_Next can still find the current
        // index; with a single item, the selection becomes null and the panel closes.
        if (CurrentItemData == id)
            SelectItem_Next();

        list.Remove(id);

        if (id.relatedSkills != null)
        {
            for (int i = 0; i < id.relatedSkills.Length; i++)
            {
                if (skDic.ContainsKey(GetItemDataSkillKey(id, id.relatedSkills[i])))
                {
                    // Only skills that were added to the unit are removed from it, but every
                    // matching skDic entry is dropped.
                    if (id.skillAddToUnit)
                    {
                        Skill sk = skDic[GetItemDataSkillKey(id, id.relatedSkills[i])];
                        if (sk != null) unit.RemoveSkill(sk);
                    }
                    skDic.Remove(GetItemDataSkillKey(id, id.relatedSkills[i]));
                }
            }
        }
    }

    /// <summary>
    /// 物品面板打开着
    /// </summary>
    /// <returns></returns>
    [FunctionInfo(Name = "物品面板是打开的", Text = "·的物品面板是打开的", Type = "R")]
    public bool IsOpenItemPanel()
    {
        // The panel counts as open exactly while ip holds a reference.
        if (ip == null)
            return false;
        return true;
    }

    /// <summary>
    /// 打开物品面板
    /// </summary>
    [FunctionInfo(Name = "打开物品面板", Text = "使·开启物品面板")]
    public void OpenItemPanel()
    {
        if (!IsOpenItemPanel())
        {
            OpenCloseItem();
        }
    }

    /// <summary>
    /// 关闭物品面板
    /// </summary>
    [FunctionInfo(Name = "关闭物品面板", Text = "使·关闭物品面板")]
    public void CloseItemPanel()
    {
        if (IsOpenItemPanel())
        {
            OpenCloseItem();
        }
    }

    /// <summary>
    /// 添加监听事件
    /// </summary>
    protected override void AddEvent()
    {
        base.AddEvent();
    }

    /// <summary>
    /// 去除监听事件
    /// </summary>
    protected override void RemoveEvent()
    {
        base.RemoveEvent();
    }

    public override void OnDeath()
    {
        base.OnDeath();
        // Death closes an open panel, which also gives axis and key control back to the unit.
        if (ip != null)
            OpenCloseItem();
    }

    public override void KeyInput_IgnoreCondition()
    {
        base.KeyInput_IgnoreCondition();
        // When the last key was UseItem and the current item has canCU set, this handler also runs
        // the start logic, using the item subject to its cooldown.
        if (Unit.lastInputControlKey == ControlKey.UseItem && GetCurrentItem() != null && GetCurrentItem().canCU) KeyInputStart_IgnoreCondition();
    }

    public override void KeyInputStart_IgnoreCondition()
    {
        base.KeyInputStart_IgnoreCondition();
        // Nothing happens with an empty list or a dead unit.
        if (list.Count <= 0 || unit.IsDeath()) return;

        ControlKey type = Unit.lastInputControlKey;
        // The switch key toggles the panel. The use key works only while the panel is open and the
        // current item is usable, and it then closes the panel. The direct branch compares with
        // ControlKey.UseItem and closes the panel only if it is open.
        if (type == switchCK)
        {
            OpenCloseItem();
        }
        else if (type == useCK)
        {
            if (ip != null)
            {
                if (currentItemData == null || !currentItemData.canUse) return;

                UseCurrentItem();
                OpenCloseItem();
            }
        }
        else if (type == ControlKey.UseItem)
        {
            UseCurrentItem();
            if (ip != null)
                OpenCloseItem();
        }
    }

    private void OnDisable()
    {
        //ip 可能会被已经删除了, 但由于技能不会删除, 所以这里也不会删除, 导致该问题
        CloseItemPanel();
    }

    /// <summary>
    /// 使用物品时间
    /// </summary>
    private float useItemTime = 0;

    /// <summary>
    /// 是否按下过
    /// </summary>
    private bool isPressDown = false;

    /// <summary>
    /// CD文字
    /// </summary>
    private UI_FloatingText cdFT;

    public override void OnUpdate()
    {
        base.OnUpdate();

        // A positive useItemTime counts down by frame time and uses the current item once it
        // reaches zero.
        if (useItemTime > 0)
        {
            useItemTime -= Time.deltaTime;
            if (useItemTime <= 0)
            {
                UseCurrentItem();
            }
        }

        // The floating text is created on first need and shows the selected item's cooldown to one
        // decimal, so 2.34 shows as "2.3". It is blank when there is no cooldown or unCDTimeFT is
        // set.
        if (currentItemData != null)
        {
            if (cdFT == null)
            {
                cdFT = UI_FloatingTextManager.CreateFloatingText(string.Empty, unit);
            }

            float cdTime = currentItemData.GetCDTime();
            if (cdTime > 0 && !currentItemData.unCDTimeFT)
            {
                cdFT.SetText(cdTime.ToString("f1"));
            }
            else
            {
                cdFT.SetText(string.Empty);
            }
        }

        // Every held item's cooldown runs down, not only the selected one.
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].GetCDTime() > 0)
            {
                list[i].SetCDTime(list[i].GetCDTime() - Time.deltaTime);
            }
        }
    }

    public override void KeyInputEnd_IgnoreCondition()
    {
        base.KeyInputEnd_IgnoreCondition();
        ControlKey type = Unit.lastInputControlKey;
        if (type == useCK)
        {
            // Releasing the use key cancels any pending timed use.
            useItemTime = 0;
        }
    }

    private UI_ItemPanel ip;
    private UI_InfoPanel.UI_TextInfo ti;
    /// <summary>
    /// 打开或关闭物品操作界面
    /// </summary>
    private void OpenCloseItem()
    {
        // An empty list blocks opening, but an open panel can still be closed.
        if (list.Count <= 0 && ip == null) return;
        // Opening needs a living, active unit and an unpaused game. The skill takes key focus
        // through lockKeySkill and axis control is turned off so that directions move the
        // selection. Closing undoes both and removes the info text.
        if (ip == null && !unit.IsDeath() && !Game.IsPause() && unit.GetActive())
        {
            ip = UI_ItemPanel.Create(this);
            ip.E_OnSelectItemFrame += OnSelectItemFrame;
            ip.Select(CurrentItemData);
            unit.lockKeySkill = this;
            unit.CloseAxisControl();
        }
        else if (ip != null)
        {
            ip.E_OnSelectItemFrame -= OnSelectItemFrame;
            ip.Close();
            ip = null;
            unit.lockKeySkill = null;
            unit.OpenAxisControl();
            if (ti != null)
            {
                ti.Remove(true);
                ti = null;
            }
        }
    }

    /// <summary>
    /// 选择物品框的时候
    /// </summary>
    private void OnSelectItemFrame(UI_ItemFrame itf)
    {
        // Picking a frame selects its item, shows its name and text in a locked info panel and
        // records the selected id in the cache archive.
        CurrentItemData = itf.id;
        string text = "\n<color=yellow>[" + CurrentItemData.name + "]</color>\n" + CurrentItemData.text;
        if (ti == null){
            ti = UI_InfoPanel.AddInfo(text, 0);
            ti.isLock = true;
        }
        else{
            ti.SetText(text);
        }

        SaveItemDataArchive(itf.id.id);
    }

    /// <summary>
    /// 上一次轴向输入
    /// </summary>
    private Vector2 lastAxis;
    public override void AxisMotion_IgnoreCondition(Vector2 axis)
    {
        // Zero input resets the repeat guard, so the same direction can select again after
        // release.
        if (axis == Vector2.zero)
        {
            lastAxis = axis;
            isPressDown = false;
            return;
        }

        if (axis.y < 0)
            isPressDown = true;

        // A component below 1 in size is zeroed and input with both below 1 is ignored, so (0.5,
        // 1) becomes (0, 1). An unchanged direction is also ignored, so holding it moves the
        // selection only once.
        if (Mathf.Abs(axis.x) < 1 && Mathf.Abs(axis.y) < 1) return;

        if (Mathf.Abs(axis.x) < 1) axis.x = 0;
        if (Mathf.Abs(axis.y) < 1) axis.y = 0;

        if (axis == lastAxis) return;
        lastAxis = axis;

        base.AxisMotion_IgnoreCondition(axis);

        if (ip)
        {
            SelectItem_Axis(axis);
        }
    }

    private UI_FloatingText ft;

    /// <summary>
    /// 选择下一个物品
    /// </summary>
    private void SelectItem_Next()
    {
        // Moves to the next item and wraps: with 3 items and the current one at index 2, index 0
        // is chosen. A lone item leaves the selection null.
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == CurrentItemData)
            {
                if (list.Count <= 1)
                {
                    CurrentItemData = null;
                    break;
                }

                if (i >= list.Count - 1)
                {
                    CurrentItemData = list[0];
                }
                else
                {
                    CurrentItemData = list[i + 1];
                }
                break;
            }
        }
        // If the panel is open it follows the new selection, or closes when nothing is left.
        if (ip)
        {
            if (currentItemData == null)
            {
                CloseItemPanel();
            }
            else
            {
                ip.Select(currentItemData);
            }
        }
    }

    /// <summary>
    /// 根据轴向选择物品
    /// </summary>
    /// <param name="axis"></param>
    public void SelectItem_Axis(Vector2 axis)
    {
        if (ip)
        {
            ip.Select_Offset(axis);
        }
    }

    /// <summary>
    /// 使用使用的物品
    /// </summary>
    [FunctionInfo(Name = "使用当前物品", Text = "使·使用当前选择的物品")]
    public void UseCurrentItem()
    {
        if (CurrentItemData != null)
        {
            // Also cancels any pending timed use.
            useItemTime = 0;
            OnUseItem(CurrentItemData);
        }
    }

    /// <summary>
    /// 使用物品
    /// </summary>
    /// <param name="id">物体ID</param>
    [FunctionInfo(Name = "使用物品", Text = "使·使用·")]
    public void UseItem(ItemData id)
    {
        id = GetItem(id);
        OnUseItem(id);
    }

    /// <summary>
    /// 使用物品的单位
    /// </summary>
    public static Unit useItemUnit;

    /// <summary>
    /// 使用物品
    /// </summary>
    /// <param name="item"></param>
    public void OnUseItem(ItemData item)
    {
        // Items that can't be used or are still on cooldown are ignored. When the level forbids
        // items, only autoUse items pass, and the others show a short red message instead.
        if (item == null || !item.canUse || item.GetCDTime() > 0) return;
        if (GameData.GetInstance().Gatd.unUseItem && !item.autoUse)
        {
            if (ft == null)
            {
                ft = UI_FloatingTextManager.CreateFloatingText(string.Empty, unit.transform);
                ft.SetOffset(unit.GetSize_Scale(new Vector2(0, 0.5f), true));
                ft.SetMove(0, 0.25f);
                ft.Delete_I(1);
            }
            ft.SetText("<color=red>当前关卡不允许使用道具！</color>");
            return;
        }

        // A count of zero blocks use. A negative count passes, and OnUseItem_ never decrements it.
        if (item.canUseCount != 0){
            // With confirmation on, the item is stored and the dialog's OK calls the parameterless
            // overload.
            if (item.useConfirm && !ExtendedSetInfoData.GetInstance().closeUseItemConfirm){
                lastUseItemData = item;
                UI_Confirmed.Create("确定要使用物品吗", "你确定要使用 [" + item.GetName() + "] 吗").E_OnClickOKButton += OnUseItem;
            }
            else{
                OnUseItem_(item);
            }
        }
    }

    private ItemData lastUseItemData = null;
    /// <summary>
    /// Uses the stored item directly, without repeating the cooldown and rule checks.
    /// </summary>
    private void OnUseItem()
    {
        if (lastUseItemData != null)
            OnUseItem_(lastUseItemData);
    }

    /// <summary>
    /// 使用物品
    /// </summary>
    /// <param name="item"></param>
    private void OnUseItem_(ItemData item)
    {
        Unit.triggerUnit = unit;
        Unit.thisUnit = unit;

        // In world load mode, a world with this id gets Game.isUseItem set and Game.UserItem
        // called before the use is checked.
        if (Game.gli.loadMode == GameLoadInfo.GameLoadMode.World)
        {
            string gm_id = GameWorld.GetGameWorldID();
            if (gm_id != null && gm_id.Equals("deb1af88-1f9e-47d0-815e-f188f0ddf61d"))
            {
                Game.isUseItem = true;
                Game.UserItem();
            }
        }

        bool ok = true;
        if (item.useCondition != null)
        {
            ok = item.useCondition.CheckingCondition();
            // A failed condition shows a message only for items without related skills; in both
            // cases the use stops.
            if (!ok && item.relatedSkills == null)
            {
                if (ft == null)
                {
                    ft = UI_FloatingTextManager.CreateFloatingText(string.Empty, unit.transform);
                    ft.SetOffset(unit.GetSize_Scale(new Vector2(0, 0.5f), true));
                    ft.SetMove(0, 0.25f);
                    ft.Delete_I(1);
                }
                ft.SetText("<color=red>使用道具失败！</color>");
            }
        }

        if (ok && item.relatedScript != null && item.relatedScript.Equals("LevelPortal"))
        {
            Game.CreateLevelPortalPanel();
            ok = true;
        }

        // Each matching skill runs with the static relatedItemData and useItemUnit set only for
        // that run. The first run that reports no success sets ok to false, but the later skills
        // in the loop still run.
        if (ok && item.relatedSkills != null)
        {
            for (int i = 0; i < item.relatedSkills.Length; i++)
            {
                if (skDic.ContainsKey(GetItemDataSkillKey(item, item.relatedSkills[i])))
                {
                    Skill sk = skDic[GetItemDataSkillKey(item, item.relatedSkills[i])];
                    Skill.relatedItemData = item;
                    useItemUnit = unit; 
                    sk.Run();
                    useItemUnit = null;
                    Skill.relatedItemData = null;

                    if (ok) ok = Skill.isRunSuccess;
                }
            }
        }

        // Any failure stops before the action, the event, the cooldown and the count change.
        if (!ok) return;

        if (item.useAction != null)
        {
            Unit.triggerUnit = unit;
            ItemData.triggerItemData = item;
            item.useAction.Run();
            Unit.triggerUnit = null;
            ItemData.triggerItemData = null;
        }

        ItemData.triggerItemData = item;
        unit.RunUnitEvnet(UnitEvent.UseItem);
        ItemData.triggerItemData = null;

        item.ReCDTime();

        // Only a positive count is spent. Reaching zero removes the item when useEndDelete is set,
        // and the list is saved afterwards.
        if (item.canUseCount > 0)
        {
            item.canUseCount--;
            if (item.canUseCount <= 0 && item.useEndDelete)
            {
                Remove(item);
            }
            SaveItemDataArchive(); //保存数据
        }

        // Refreshes the count and icon after the use.
        SetItemGrd();
    }
}
