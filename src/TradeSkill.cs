/*
 * Interaction skill that charges a named resource. On interaction it looks up the resource and
 * runs OnStartTrade, then OnSuccessTrade or OnFailureTrade depending on Check, then OnEndTrade;
 * all are virtual so subclasses hook in. Success deducts needResourceCount, shows yellow text,
 * plays a sound and archives an increased trade count; failure shows white text.
 */
using UnityEngine;

public class TradeSkill : InteractiveSkill
{
    [Info(Name = "需求资源名字")]
    public string needResourceName = "Gold";
    [Info(Name = "需求资源数量")]
    public int needResourceCount = 1;
    [Info(Name = "完成交易文本")]
    public string successTradeText = "PY成功！";
    [Info(Name = "交易失败文本")]
    public string failureTradeText = "你买不起！";

    UI_FloatingText tradeFt;
    int tradeCount;

    public TradeInfo ti;   
    protected override void OnInit()
    {
        // Keyed by TradeSkill's class name even for subclasses; SK_LevelUnlock treats a non-null
        // value as an earlier purchase.
        ti = unit.GetArchiveData<TradeInfo>(typeof(TradeSkill).Name);
    }

    public override string GetPromptText()
    {
        if (needResourceName == null)
            return null;

        string names = needResourceName;
        GameResourceData grd = GameResourceManager.GetResourceData(needResourceName);
        if (grd != null)
        {
            names = grd.Name;
        }

        // Uses the resource's display name when found, else the raw name; needing 3 Gold builds
        // the prompt with that name and the count 3 before passing it through TextData.GetText.
        return TextData.GetText("需要 <color=yellow>[" + names + "]</color> " + needResourceCount + "个");
    }

    public override void OnInteraction(Unit target)
    {
        base.OnInteraction(target);

        // Stored before the lookup so the trade texts attach to the interacting unit.
        dv = target;

        if (needResourceName == null)
            return;

        GameResourceData grd = GameResourceManager.GetResourceData(needResourceName);
        if (grd != null)
            Trade(grd);
    }
    public override void DeletePromptText()
    {
        if (ft)
            ft.Delete();
    }

    void Trade(GameResourceData grd)
    {
        OnStartTrade(grd);

        if (Check(grd))
            OnSuccessTrade(grd);
        else
            OnFailureTrade(grd);

        OnEndTrade(grd);
    }
    public virtual string GetSuccessTradeText()
    {
        return TextData.GetText(successTradeText);
    }
    public virtual string GetFailureTradeText()
    {
        return TextData.GetText(failureTradeText);
    }

    public virtual void OnSuccessTrade(GameResourceData grd)
    {
        GameResourceManager.AddResource(grd.name, -needResourceCount);
        // One text is reused for repeated trades; tradeCount resets only when a new text is
        // created.
        if (tradeFt == null)
        {
            tradeFt = UI_FloatingTextManager.CreateFloatingText(string.Empty, dv);
            tradeCount = 0;
        }
        tradeCount++;
        tradeFt.SetColor(Color.yellow);
        tradeFt.Delete_I(2);
        tradeFt.SetText(GetSuccessTradeText());

        if (ti == null)
        {
            ti = new TradeInfo();
        }
        // Created on the first success, then incremented and written back to the unit's archive
        // under the same key read in OnInit.
        ti.tradeCount++;
        unit.AddArchiveData(typeof(TradeSkill).Name, ti);

        MusicManager.CreateSound(MusicManager.Get("Buy"), false);
    }
    public virtual void OnFailureTrade(GameResourceData grd)
    {
        if (dv)
        {
            if (tradeFt == null)
            {
                tradeFt = UI_FloatingTextManager.CreateFloatingText(string.Empty, dv);
            }
            tradeFt.SetColor(Color.white);
            tradeFt.Delete_I(2);
            tradeFt.SetText(GetFailureTradeText());
        }
    }

    public virtual bool Check(GameResourceData grd)
    {
        // Passing a stock of 5 with a need of 5 succeeds; 4 fails.
        if (grd.value >= needResourceCount)
            return true;

        return false;
    }

    public virtual void OnStartTrade(GameResourceData grd)
    {

    }
    public virtual void OnEndTrade(GameResourceData grd)
    {
        DeletePromptText();
    }

    public class TradeInfo
    {
        public int tradeCount;
    }
}
