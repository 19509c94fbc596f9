/*
 * Maps event data types to the callback method name to run, in a lazily created singleton;
 * XTouch.D_Touch maps to "Run_Touch" and every other type gets "Run".
 */
using System.Collections.Generic;

public class TriggerManager
{
    private static TriggerManager instance;
    private Dictionary<System.Type, string> eventCallbackDic = new Dictionary<System.Type, string>();

    private TriggerManager()
    {
        eventCallbackDic.Add(typeof(XTouch.D_Touch), "Run_Touch");
    }
    public static TriggerManager GetInstance()
    {
        if (instance == null) { instance = new TriggerManager(); }
        return instance;
    }
    public static string GetEventCallbackName(System.Type type)
    {
        if (GetInstance().eventCallbackDic.ContainsKey(type))
        {
            return GetInstance().eventCallbackDic[type];
        }
        return "Run";       // 返回默认的函数名
    }
}
