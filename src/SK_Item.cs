/*
 * Turns the unit into a pickup or shop entry for the ItemData named by itemID, built on
 * TradeSkill's trade flow. OnStart loads the item, sizes and skins the unit, zeroes
 * needResourceCount unless needBuy is set, adds an optional effect and restores stock from archive
 * data. When a unit of availableTargetType enters, an info panel line shows the item's name, text
 * and stock, and collisionRun runs the interaction at once. A successful trade lowers a positive
 * stock, saves it, deletes the unit at zero, and adds the item to the stored unit's
 * SK_ItemControl, or with useRemove removes it.
 */
using static Data;
using UnityEngine;

[SkillInfo(Name = "物品")]
public class SK_Item : TradeSkill
{
    [Info(Name = "物品数据", SetType = typeof(ItemData))]
    public string itemID;

    [Info(Name = "自动拾取")]
    public bool collisionRun;

    [Info(Name = "使用删除")]
    public bool useRemove;

    [Info(Name = "不可重复")]
    public bool unRepeat;

    [Info(Name = "需要购买")]
    public bool needBuy;

    [Info(Name = "显示物品信息")]
    public bool showItemInfo = true;

    [Info(Name = "显示物品名字")]
    public bool showItemName = true;

    [Info(Name = "显示物品描述")]
    public bool showItemText = true;

    [Info(Name = "显示物品库存")]
    public bool showItemStock = true;

    [Info(Name = "使用物品特效")]
    public bool useItemEffect = true;

    [Info(Name = "库存")]
    public int stock = 1;

    [Info(Name = "可获得目标类型")]
    public string availableTargetType = "HostPlayer";

    private ItemData item;

    private Unit targetUnit;

    private UI_InfoPanel.UI_TextInfo itemTI;

    /// <summary>
    /// Positive stock shows the number, and zero and negative values each get a fixed text. A
    /// negative stock is never decremented and never refuses a free trade, so it never runs out.
    /// </summary>
    public string StockText
    {
        get
        {
            if (stock > 0)
            {
                return stock.ToString();
            }
            else if (stock == 0)
            {
                return "无";
            }
            else
            {
                return "无限";
            }
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        interactiveUnitTargetType = availableTargetType;
        item = GameData.GetInstance().ida.GetItemData(itemID);
        if (item != null)
        {
            promptTextOffset = new Vector2(0, .5f);
            unit.SetSize(new Vector2(.64f, .64f));
            unit.SetSprite(item.GetSprite(), true);
            unit.SetScale(new Vector2(.6f, .6f));
            if (!needBuy)
            {
                needResourceCount = 0;
            }
            if (c2d)
            {
                c2d.isTrigger = true;
            }
            if (useItemEffect)
            {
                GameObject iEffect = PrefabManager.CreatePrefab("SE_Item",transform);
                // A useRemove item gets its ring particles tinted red, when the effect prefab has
                // a "CFXM4 Rings" child with a ParticleSystem.
                if (useRemove)
                {
                    Transform ring = iEffect.transform.Find("CFXM4 Rings");
                    if(ring != null)
                    {
                        ParticleSystem effect = ring.GetComponent<ParticleSystem>();
                        if(effect!=null)
                        {
                            ParticleSystem.MainModule main = effect.main;
                            main.startColor = Color.red;
                        }
                    }
                }
            }
        }
        // The archive key is the class name; the value that OnSuccessTrade writes replaces the
        // configured stock here.
        if (unit.ContainsArchiveData(GetType().Name))
        {
            stock = unit.GetArchiveData<int>(GetType().Name);
        }
    }

    /// <summary>
    /// With unRepeat and a stored unit, a useRemove item needs that unit to hold it, and an adding
    /// item needs it not to hold it yet; a missing SK_ItemControl refuses. After that, a bought
    /// item defers to TradeSkill's Check, and a free one is refused only at zero stock.
    /// </summary>
    public override bool Check(GameResourceData grd)
    {
        if (unRepeat && targetUnit != null)
        {
            SK_ItemControl ic = targetUnit.GetSkill(typeof(SK_ItemControl)) as SK_ItemControl;
            if (ic == null)
            {
                return false;
            }
            if(useRemove && ic.GetItem_ID(itemID) == null)
            {
                return false;
            }
            if(!useRemove && ic.GetItem_ID(itemID) != null)
            {
                return false;
            }
        }
        if (needBuy)
        {
            return base.Check(grd);
        }
        else if (stock == 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public override void OnSuccessTrade(GameResourceData grd)
    {
        base.OnSuccessTrade(grd);
        // E.g. stock 1 becomes 0, the unit is permanently deleted and 0 is saved, while a negative
        // stock is neither changed nor saved.
        if (stock > 0)
        {
            if (stock > 0)
            {
                stock--;
            }
            if (stock == 0)
            {
                unit.PermanentlyDelete();
            }
            unit.AddArchiveData(GetType().Name, stock);
        }
        // The stored targetUnit, set when a matching unit entered, gains or loses the item.
        if (item != null && targetUnit != null)
        {
            SK_ItemControl ic = targetUnit.GetSkill(typeof(SK_ItemControl)) as SK_ItemControl;
            if (ic != null)
            {
                if (useRemove)
                {
                    ic.Remove(item);
                }
                else
                {
                    ic.Add(item);
                }
            }
        }
        // Refreshes the panel line so the stock shown matches the new count.
        UpdateItemTextInfo();
    }

    public override string GetPromptText()
    {
        // A bought item shows a purchase line with its name above the base prompt; without item
        // data only the generic help key is used.
        if (needBuy)
        {
            if(item == null)
            {
                return "@<InteractionHelp>\n" + base.GetPromptText();
            }
            return "购买 <color=yellow>[" + item.name + "]</color>\n" + base.GetPromptText();
        }
        else
        {
            return "@<InteractionItem>";
        }
    }

    public override string GetSuccessTradeText()
    {
        if (useRemove)
        {
            return "失去物品";
        }
        else
        {
            if (needBuy)
            {
                return base.GetSuccessTradeText();
            }
            else
            {
                return "获取物品";
            }
        }
    }

    public override string GetFailureTradeText()
    {
        // unRepeat failures return no text; otherwise zero stock gets its own message ahead of the
        // base text.
        if (unRepeat)
        {
            return string.Empty;
        }
        else if (stock == 0)
        {
            return "库存不足！";
        }
        else
        {
            return base.GetFailureTradeText();
        }
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        // Without loaded item data, entering units are ignored, including the base handling.
        if (item == null)
        {
            return;
        }
        base.OnEnter_Unit(targetUnit);
        if (TargetDetection(targetUnit, InteractiveUnitTargetType))
        {
            // Reuses the held panel line and clears its text, so repeated entries do not add
            // lines.
            if (itemTI == null)
            {
                itemTI = UI_InfoPanel.AddInfo(string.Empty, 0);
            }
            else
            {
                itemTI.SetText(string.Empty);
            }
            itemTI.isLock = true;
            UpdateItemTextInfo();
            this.targetUnit = targetUnit;
            // With collisionRun, entering runs the interaction at once, so no key press is needed.
            if (collisionRun)
            {
                OnInteraction(targetUnit);
            }
        }
    }

    private void UpdateItemTextInfo()
    {
        if (itemTI)
        {
            // info stays null when showItemInfo is off, which leaves the panel text unchanged.
            // Otherwise the name, then the text with a header if no name precedes it, then the
            // stock line are appended.
            string info = null;
            if (showItemInfo)
            {
                info = string.Empty;
                if (showItemName)
                {
                    if (item.name != null && item.name != string.Empty)
                    {
                        info += "<color=yellow>[" + item.name + "]</color>";
                    }
                }
                if (showItemText)
                {
                    if (item.text != null && item.text != string.Empty)
                    {
                        if (info == string.Empty)
                        {
                            info += "<color=yellow>[物品效果] </color>\n" + item.text;
                        }
                        else
                        {
                            info += "\n" + item.text;
                        }
                    }
                }
                if(showItemStock)
                {
                    info += "\n\n库存 : " + StockText;
                }
            }
            if (info != null)
            {
                itemTI.SetText(info);
            }
        }
    }

    public override void OnExit_Unit(Unit targetUnit)
    {
        base.OnExit_Unit(targetUnit);
        // Only the unit recorded at entry removes the panel line, and targetUnit itself is kept.
        if (this.targetUnit == targetUnit)
        {
            if (itemTI != null)
            {
                itemTI.Remove(false);
                itemTI = null;
            }
        }
    }
}
