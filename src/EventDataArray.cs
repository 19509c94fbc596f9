using System.Collections.Generic;

/// <summary>
/// 事件组
/// A trigger's events: static events marked [FunctionInfo], e.g. {"fd": [ {"f": "Game.E_GameStart"} ]},
/// and unit events, e.g. {"f": "Unit.E_PlayerUnit", "p": ["CollisionStart"]}.
/// </summary>
public class EventDataArray : FunctionDataArray
{
    //触发器 hooked by Run, unhooked by Init
    private List<TriggerData> tdList = new List<TriggerData>();

    /// <summary>
    /// Hooks the trigger (obj) onto each event of the list, through TriggerData.AddEventHandler, so
    /// that raising one runs the trigger. A trigger already hooked by this list is unhooked first,
    /// so registering twice does not run it twice. Entries that are not events are skipped.
    /// </summary>
    public override void Run(object obj = null)
    {
        TriggerData td = obj as TriggerData;
        if (td == null || fdArray == null)
        {
            return;
        }
        if (tdList.Contains(td))
        {
            td.RemoveEventHandler();
        }
        else
        {
            tdList.Add(td);
        }
        for (int i = 0; i < fdArray.Length; i++)
        {
            if (fdArray[i] == null)
            {
                continue;
            }
            if (fdArray[i].IsEvent())
            {
                fdArray[i].Run(td);
            }
            else
            {
                UnityEngine.Debug.LogWarning("不是事件，已跳过: " + fdArray[i].function);
            }
        }
    }

    /// <summary>
    /// Unhooks every trigger this list hooked.
    /// </summary>
    public override void Init()
    {
        base.Init();
        for (int i = 0; i < tdList.Count; i++)
        {
            if (tdList[i] != null)
            {
                tdList[i].RemoveEventHandler();
            }
        }
        tdList.Clear();
    }
}
