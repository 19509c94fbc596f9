/*
 * Defines a trigger as three function arrays (events, conditions, actions), plus the group that
 * owns the saved triggers and any created at run time. RegisterEvent makes the trigger the static
 * current trigger and runs its event array, which hooks reflected events back to this trigger
 * through AddEventHandler. When an event fires, Run checks the in-game closed flag, raises
 * De_OnRunStart, sets the current trigger, tests the conditions and runs the actions. Init
 * detaches every recorded event and clears the per-trigger variables. TriggerDataArray registers
 * every saved trigger not marked closed, and it resets both saved and run-time triggers.
 */
using UnityEngine;
using static Data;
using System.Collections.Generic;
using System.Reflection;

//这是和JSON文件对应的类
/// <summary>
/// 触发器数据
/// </summary>
[FunctionClassInfo(Name = "触发器")]
public class TriggerData : ObjectData
{
    [Newtonsoft.Json.JsonProperty("e")]
    public FunctionDataArray eventData;
    [Newtonsoft.Json.JsonProperty("c")]
    public FunctionDataArray conditionData;
    [Newtonsoft.Json.JsonProperty("a")]
    public FunctionDataArray actionData;
    
    /// <summary>
    /// isClose is the saved switch that TriggerDataArray.RegisterEvent reads. isClose_Game is
    /// run-time state that Open and Close change and that Run checks.
    /// </summary>
    public bool isClose=false;
    private bool isClose_Game = false;
    [Newtonsoft.Json.JsonIgnore]
    public bool isRegister=false;
    //触发器运行结束后自动删除
    private bool runEndDelete = false;

    //存储变量数据
    private Dictionary<string, object> varDataDic;
    //存储事件
    private List<EventInfo> eventInfoList;
    //当前运行中的触发器
    static TriggerData currentTrigger = null;

    //--------无视条件判断
    //不执行条件判断(用于无条件触发场景机关。而使用特定的触发器)
    private bool ignoreCondition = false;
    //-----------

    /// <summary>
    /// 触发器被运行时
    /// </summary>
    public D_Void De_OnRunStart;
    

    /// <summary>
    /// Each array is created and Set here, so a new trigger starts with three non-null arrays.
    /// </summary>
    public TriggerData()
    {
        name = "新的触发器";
        eventData = new EventDataArray();
        eventData.Set();
        conditionData = new ConditionDataArray();
        conditionData.Set();
        actionData = new ActionDataArray();
        actionData.Set();
    }

    /// <summary>
    /// These setter-only properties let JSON with the long keys fill the same fields as the short
    /// "e"/"c"/"a" keys. They have no getter, so writing JSON emits only the short keys.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("eventData")]
    public EventDataArray EventData
    {
        set
        {
            eventData = value;
        }
    }

    [Newtonsoft.Json.JsonProperty("conditionData")]
    public ConditionDataArray ConditionData
    {
        set
        {
            conditionData = value;
        }
    }

    [Newtonsoft.Json.JsonProperty("actionData")]
    public ActionDataArray ActionData
    {
        set
        {
            actionData = value;
        }
    }

    /// <summary>
    /// 获取全局变量
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public Dictionary<string, object> VarDataDic
    {
        get
        {
            // The dictionary is created on first access, so callers never get null.
            if (varDataDic == null)
            {
                varDataDic = new Dictionary<string, object>();
            }
            return varDataDic;
        }
    }

    /// <summary>
    /// 注册事件
    /// </summary>
    public void RegisterEvent()
    {
        Debug.Log("注册事件：" + name);
        // Registering also reopens the trigger. A trigger that was closed in game runs again after
        // it is registered again.
        isClose_Game = false;
        isRegister = true;
        // The unit events (Unit.E_AnyUnit, ...) hook the current trigger.
        currentTrigger = this;
        // currentTrigger is set just before this call. The event functions can then attach their
        // handlers to this trigger.
        if (eventData != null)
        {
            eventData.Run(this);
        }
    }

    public void AddEventHandler(EventInfo ei)
    {
        if (ei == null)
        {
            return;
        }

        // Each hooked event is kept so RemoveEventHandler can detach it later. A null event is
        // ignored before anything is recorded.
        if (eventInfoList == null)
        {
            eventInfoList = new List<EventInfo>();
        }

        //存储事件数据，以便删除
        //第一个参数是对像头，静态方法用空即可
        ei.AddEventHandler(null, System.Delegate.CreateDelegate(ei.EventHandlerType, this, TriggerManager.GetEventCallbackName(ei.EventHandlerType)));
        eventInfoList.Add(ei);
    }

    public void RemoveEventHandler()
    {
        if (eventInfoList != null)
        {
            for (int a = 0; a < eventInfoList.Count; a++)
            {
                // A fresh delegate with the same target and method compares equal to the one
                // added, so removing it detaches the original handler.
                eventInfoList[a].RemoveEventHandler(null, System.Delegate.CreateDelegate(eventInfoList[a].EventHandlerType, this, TriggerManager.GetEventCallbackName(eventInfoList[a].EventHandlerType)));
            }
            eventInfoList.Clear();
        }
    }

    /// <summary>
    /// 用于重置拥有初始化过的参数
    /// </summary>
    public void Init()
    {
        //初始化数据
        if (eventData != null)
        {
            eventData.Init();
        }
        if (conditionData != null)
        {
            conditionData.Init();
        }
        if (actionData != null)
        {
            actionData.Init();
        }

        //停止注册事件
        RemoveEventHandler();

        //清理变量数据
        if (varDataDic != null)
        {
            varDataDic.Clear();
        }
    }

    /// <summary>
    /// 注册一个新的触发器，注册的原始触发器运行结束后自动删除(一次性)
    /// </summary>
    [FunctionInfo(Name = "注册触发器(一次性)", Text = "注册一个新的触发器，运行后自动销毁")]
    public static TriggerData RegisterTrigger_Disposable(EventDataArray e, ConditionDataArray c, ActionDataArray a)
    {
        // The trigger is created through the game's TriggerDataArray. It lands in that array's
        // run-time list and is reset by its Init.
        TriggerData newTD = GameData.GetInstance().tda.RegisterTrigger();
        newTD.eventData = e;
        newTD.conditionData = c;
        newTD.actionData = a;
        newTD.RegisterEvent();
        //第一次运行结束后删除
        newTD.runEndDelete = true;

        return newTD;
    }

    /// <summary>
    /// 注册一个新的触发器
    /// </summary>
    [FunctionInfo(Name = "注册触发器", Text = "注册一个新的触发器")]
    public static TriggerData RegisterTrigger(EventDataArray e, ConditionDataArray c, ActionDataArray a)
    {
        TriggerData newTD = GameData.GetInstance().tda.RegisterTrigger();
        newTD.eventData = e;
        newTD.conditionData = c;
        newTD.actionData = a;
        newTD.RegisterEvent();

        return newTD;
    }
    
    /// <summary>
    /// 运行一个触发器(用于触屏触发器)
    /// </summary>
    public void Run_Touch(TouchInfo ti)
    {
        // The touch is published statically only for the duration of this run, so actions can read
        // it. It is cleared afterwards.
        TouchInfo.lastTouchInfo = ti;
        Run();
        TouchInfo.lastTouchInfo = null;
    }

    /// <summary>
    /// 运行一个触发器
    /// </summary>
    [FunctionInfo(Name = "运行触发器", Text = "运行·")]
    public void Run()
    {
        //判断是否关闭(Game与是否有运行冲突？因为Editor关闭了Game的触发器运行会报错,开发关闭后Game变为启用)
        if (isClose_Game)
        {
            return;
        }
        if (De_OnRunStart != null)
        {
            De_OnRunStart();
        }

        // The trigger stays current after the run ends, until another trigger registers or runs.
        currentTrigger = this;
        //如果忽略条件则进行运行，没忽略则判断条件
        if (ignoreCondition || ConditionDetection())
        {
            if (actionData != null)
            {
                // Actions run with a null argument. Event functions, by contrast, receive the
                // trigger itself.
                actionData.Run(null);
            }

            if (runEndDelete)
            {
                Close();
            }
        }
    }

    /// <summary>
    /// 无视是否符合条件强制运行
    /// </summary>
    [FunctionInfo(Name = "运行触发器(无视条件)", Text = "无视条件运行·")]
    public void Run_IgnoreCondition()
    {
        // The flag is restored after the run, so later event-driven runs check conditions again.
        ignoreCondition = true;
        Run();
        ignoreCondition = false;
    }

    /// <summary>
    /// 获取当前触发器
    /// </summary>
    [FunctionInfo(Name = "当前触发器", Type = "R")]
    public static TriggerData GetCurrentTrigger()
    {
        return currentTrigger;
    }

    /// <summary>
    /// 条件成立
    /// </summary>
    [FunctionInfo(Name = "条件成立", Text = "·的条件成立", Type = "R")]
    public bool ConditionDetection()
    {
        // A missing condition array counts as satisfied.
        if (conditionData == null || conditionData != null && conditionData.CheckingCondition())
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 开启触发器
    /// </summary>
    [FunctionInfo(Name = "开启触发器", Text = "开启·")]
    public void Open()
    {
        isClose_Game = false;
        // Open hooks the events only the first time. Reopening a registered trigger just clears
        // the closed flag.
        if (!isRegister)
        {
            RegisterEvent();
        }
    }

    /// <summary>
    /// 触发器是开启的
    /// </summary>
    [FunctionInfo(Name = "触发器是开启的", Text = "·是开启的", Type = "R")]
    public bool IsOpen()
    {
        return !isClose_Game;
    }

    /// <summary>
    /// 关闭触发器
    /// </summary>
    [FunctionInfo(Name = "关闭触发器", Text = "关闭·")]
    public void Close()
    {
        // Closing only makes Run return early. The event handlers stay attached.
        isClose_Game = true;
    }


}


/// <summary>
/// 谭发器组数据
/// </summary>
public class TriggerDataArray : DataArray
{
    //存储运行过的
    List<TriggerData> registerTriggerList = new List<TriggerData>();

    public TriggerDataArray()
    {
        // Sets the element type and starts with an empty array, so tdArray has zero entries.
        this.SetType<TriggerData>();
        da = new TriggerData[0];
    }
    [Newtonsoft.Json.JsonIgnore]
    public TriggerData[] tdArray
    {
        // This is rebuilt from the underlying data on each access rather than stored.
        get
        {
            return GetAllDataArray<TriggerData>();
        }
    }

    /// <summary>
    /// 设置谭发器名称
    /// </summary>
    public void SetTriggerDataName(TriggerData td, string name)
    {
        Debug.Log("SetName");
        // On a clash the name gets "_" appended and the scan restarts from index 0 (a = -1, then
        // a++). For example, "A" with "A" and "A_" taken becomes "A__". td itself is also compared
        // if it is in the array.
        for (int a = 0; a < tdArray.Length; a++)
        {
            Debug.Log(tdArray[a].name + "__" + name);
            if (name == tdArray[a].name)
            {
                name += "_";
                a = -1;
            }
        }
        td.name = name;
    }

    /// <summary>
    /// 注册触发器
    /// </summary>
    public void RegisterEvent()
    {
        if (tdArray == null)
        {
            return;
        }
        for (int a = 0; a < tdArray.Length; a++)
        {
            //先设为未开启关闭，再判断是否关闭(临时)
            tdArray[a].isRegister = false;
            if (tdArray[a].isClose == false)
            {
                tdArray[a].RegisterEvent();
            }
        }
    }

    /// <summary>
    /// 用于重置拥有初始化过的参数
    /// </summary>
    public void Init()
    {
        if (tdArray != null)
        {
            for (int a = 0; a < tdArray.Length; a++)
            {
                tdArray[a].Init();
            }
        }
        // Run-time triggers are reset with the saved ones, then dropped from tracking.
        if (registerTriggerList.Count > 0)
        {
            for (int a = 0; a < registerTriggerList.Count; a++)
            {
                registerTriggerList[a].Init();
            }
        }
        registerTriggerList.Clear();
    }

    /// <summary>
    /// 组册一个新的触发器
    /// </summary>
    public TriggerData RegisterTrigger()
    {
        // The new trigger has empty default arrays until the caller assigns its own.
        TriggerData newTD = new TriggerData();
        registerTriggerList.Add(newTD);
        return newTD;
    }
}
