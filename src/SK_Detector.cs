/*
 * Reveals hidden units. On run it collects every unit in the current level that carries
 * SK_FalseUnit and starts a filter panel fading from transparent to opaque white. When the filter
 * ends, it shows each collected unit permanently and posts a message saying whether any were
 * found.
 */
using UnityEngine;
using System.Collections.Generic;

public class SK_Detector : Skill
{
    private List<SK_FalseUnit> falseUnitList = new List<SK_FalseUnit>();

    public override void OnRun()
    {
        // The list is filled before the filter starts, so OnFilterEnd sees it. An empty result
        // marks the run failed, but the filter still plays.
        Check();

        UI_FilterPanel uifp = UI_FilterPanel.Create(1, OnFilterEnd);

        uifp.SetStartColor(new Color(1,1,1,0));
        uifp.SetEndColor(new Color(1, 1, 1, 1));
    }

    void Check()
    {
        Level level = LevelManager.CurrentLevel;

        Unit[] units = level.GetAllUnit();

        falseUnitList.Clear();

        for (int i = 0; i < units.Length; i++)
        {
            SK_FalseUnit falseUnit = (SK_FalseUnit)units[i].GetSkill(typeof(SK_FalseUnit));

            if (falseUnit)
            {
                falseUnitList.Add(falseUnit);
            }
        }

        if (falseUnitList.Count <= 0)
        {
            Skill.isRunSuccess = false;
        }
    }

    private void OnFilterEnd()
    {
        //显示所有操作单位 并设置为永久显示
        for (int i = 0; i < falseUnitList.Count; i++)
        {
            // Setting the flag before Show keeps each revealed unit visible from then on.
            falseUnitList[i].permanentDisplay = true;

            falseUnitList[i].Show();
        }

        if (falseUnitList.Count > 0)
        {
            UI_InfoPanel.ClearAndAddInfo("<color=yellow>已显示当前关卡中的虚假单位！</color>", -1);
        }
        else
        {
            UI_InfoPanel.ClearAndAddInfo("当前关卡并没有虚假单位！", -1);
        }
    }
}
