/*
 * Gives each qualifying player a countdown of maxTime seconds while it stays inside and kills the
 * unit when the countdown runs out. The floating text and the remaining time are stored on the
 * unit under skill-scoped keys, so they can be read back on each tick. Every 0.1 s of fixed time,
 * each tracked unit loses 0.1 from its remaining time. Leaving deletes the text and both keys. A
 * maxTime of zero or less disables the skill.
 */
using static Data;
using System.Collections.Generic;
using UnityEngine;

[SkillInfo(Name = "氧气", AffectTargetType = "Player")]
public class SK_Oxygen : Skill
{
    [Info(Name = "最大时间")]
    public float maxTime;
    [Info(Name = "描述")]
    public string des = "氧气：";

    public float updateTime = 0.1f;
    private List<Unit> list = new List<Unit>();

    public string GetFTText()
    {
        return des;
    }
    string FTText()
    {
        return GetSkillKey("FT");
    }

    string TimeText()
    {
        return GetSkillKey("Time");
    }

    public override void OnFixedUpdate()
    {
        base.OnUpdate();

        if (maxTime <= 0)
        {
            return;
        }

        updateTime -= Time.fixedDeltaTime;
        // This throttles the loop to one pass per 0.1 s; with a fixedDeltaTime of 0.02, it runs on
        // every fifth step.
        if (updateTime <= 0)
        {
            updateTime = 0.1f;
        }
        else
        {
            return;
        }

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == null)
            {
                // Destroyed units are dropped, and i is decremented so the next entry is not
                // skipped.
                list.RemoveAt(i);
                i--;
            }
            else
            {
                UI_FloatingText ft = list[i].GetValue<UI_FloatingText>(FTText());
                if(ft == null)
                {
                    continue;
                }

                float t = list[i].GetValue<float>(TimeText());
                t -= 0.1f;
                // A unit lasts roughly maxTime / 0.1 ticks; for example, maxTime 3 gives about 30
                // ticks before Kill.
                if(t <= 0)
                {
                    list[i].Kill();
                }
                else
                {
                    ft.SetText(GetFTText() + t.ToString("f1"));
                    list[i].AddValue(TimeText(),t);
                }
            }
        }
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);
        if (maxTime <= 0)
        {
            return;
        }
        if (TargetDetection(targetUnit))
        {
            UI_FloatingText ft = targetUnit.GetValue<UI_FloatingText>(FTText());
            // An existing floating text is reused, so re-entering does not create a second one;
            // the time itself is reset to maxTime on every entry.
            if (ft == null)
            {
                ft = UI_FloatingTextManager.CreateFloatingText(GetFTText(), targetUnit);
                targetUnit.AddValue(FTText(), ft);
            }

            targetUnit.AddValue(TimeText(), maxTime);

            list.Add(targetUnit);
        }
    }

    public override void OnExit_Unit(Unit targetUnit)
    {
        base.OnExit_Unit(targetUnit);
        if (list.Contains(targetUnit))
        {
            UI_FloatingText ft = targetUnit.GetValue<UI_FloatingText>(FTText());
            if (ft != null)
            {
                ft.Delete();
            }
            targetUnit.RemoveValue(FTText());
            targetUnit.RemoveValue(TimeText());

            list.Remove(targetUnit);
        }
    }
}
