/*
 * Pages through a list of credit lines read from the Tool/EG JSON text resource, showing them as
 * floating text. LoadEG records the unit group and resets the cursor, parsing the list only once
 * into a static cache. EGCreate packs as many entries as the group has units into one text near
 * the group's first unit, and EGDelete trims old texts. The singleton is created lazily and
 * cleared when destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

[FunctionClassInfo(Name = "特别鸣谢", Index = 100)]
public class ExpressGratitude : MonoBehaviour
{
    /// <summary>
    /// Texts created by EGCreate, oldest first, so EGDelete removes from the front.
    /// </summary>
    List<UI_FloatingText> ftList = new List<UI_FloatingText>();

    static ExpressGratitude instance;
    public static ExpressGratitude GetInstance()
    {
        if (instance == null)
        {
            instance = new GameObject("ExpressGratitude").AddComponent<ExpressGratitude>();
        }
        return instance;
    }

    private void OnDestroy()
    {
        instance = null;
    }
    /// <summary>
    /// Static, so the parsed list survives the instance being destroyed and the resource is parsed
    /// once per run.
    /// </summary>
    static string[] segList;
    /// <summary>
    /// Cursor into segList, advanced once per entry consumed and reset only by LoadEG.
    /// </summary>
    int segi;
    UnitGroup segug;

    /// <summary>
    /// 加载特别鸣谢
    /// </summary>
    [FunctionInfoAttribute(Name = "加载特别鸣谢", Text = "加载特别鸣谢")]
    public static void LoadEG(UnitGroup ug)
    {
        if (ug == null)
        {
            return;
        }

        LevelManager.CloseWall(0);

        GetInstance().segug = ug;
        GetInstance().segi = 0;

        if (segList == null)
        {
            TextAsset ta = Resources.Load<TextAsset>("Tool/EG");
            string s = ta.text;
            segList = XJson.ToObject<string[]>(s);
        }
    }

    /// <summary>
    /// 创建特别鸣谢
    /// </summary>
    [FunctionInfoAttribute(Name = "创建特别鸣谢", Text = "创建特别鸣谢")]
    public static void EGCreate(Unit targetUnit)
    {
        if (targetUnit == null || GetInstance().segug == null || segList == null)
        {
            return;
        }

        if (GetInstance().segi >= segList.Length || GetInstance().segug.GetUnitCount() <= 0)
        {
            return;
        }

        targetUnit.SetPosOffset(new Vector2(6, 0), 0);

        string s = string.Empty;
        int h;
        // With 3 units and 10 entries, successive calls show entries 0 to 2, 3 to 5 and 6 to 8;
        // the next call reaches index 9, shows only the closing message and returns.
        for (int i = 0; i < GetInstance().segug.GetUnitCount(); i++)
        {
            h = GetInstance().segi;
            // The final entry is never printed; hitting it shows the closing message and advances
            // the index past the end, so later calls return early. Entries already gathered still
            // make their page.
            if (h >= segList.Length - 1)
            {
                UI_FloatingTextManager.CreateFloatingText("谢谢观看\n鸣谢列表大概每月更新一次", Unit.GetPlayerUnit());
                GetInstance().segi++;
                if (s.Length == 0)
                    return;
                break;
            }
            s += "\n\n" + segList[h];
            GetInstance().segi++;
        }

        UI_FloatingText ft = UI_FloatingTextManager.CreateFloatingText(s, GetInstance().segug.GetUnit(0).GetPos(0));
        ft.SetOffset(new Vector2(0, -1));
        GetInstance().ftList.Add(ft);
    }
    /// <summary>
    /// 删除特别鸣谢
    /// </summary>
    [FunctionInfoAttribute(Name = "删除特别鸣谢", Text = "删除特别鸣谢")]
    public static void EGDelete()
    {
        // Once more than 10 texts exist the five oldest are deleted, so 11 drops to 6.
        if (GetInstance().ftList.Count > 10)
        {
            for (int i = 0; i < 5; i++)
            {
                GetInstance().ftList[0].Delete();
                GetInstance().ftList.RemoveAt(0);
            }
        }
    }
}
