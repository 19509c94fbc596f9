using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// 函数数据
/// One use of a trigger function: a member marked [FunctionInfo] (a static event, an action or a
/// value function, a field or a property), named "Class.Member", with its parameter values.
/// JSON: {"f": "Math.IntegerComparison", "p": [ {"var": "hp"}, ">", 0 ]}.
/// Each parameter value is a plain value (converted to the parameter's type), a variable
/// {"var": "name"} (a global variable, read as VarManager.GetVariableValue reads it) or a nested
/// function {"f": ..., "p": [...]} whose result is the value. For an instance member the first value
/// is the object it is called on. A missing or null value takes the [VarDataDefaultValue] of that
/// parameter, else its C# default.
/// </summary>
public class FunctionData
{
    /// <summary>"Class.Member"; a nested class as "Outer.Inner" or "Outer+Inner".</summary>
    [JsonProperty("f")]
    public string function;
    /// <summary>参数</summary>
    [JsonProperty("p")]
    public object[] parameters;

    private MemberInfo[] members;
    private string membersOf;
    private bool errorShown;
    //JSON values converted once: the source token, its target type and the result, per index
    private object[] cacheSource;
    private Type[] cacheType;
    private object[] cacheValue;

    private static Dictionary<string, MemberInfo[]> memberDic = new Dictionary<string, MemberInfo[]>();
    private static JsonSerializer serializer;

    /// <summary>
    /// Runs the function. For an event, obj is the trigger to hook onto it (TriggerData.AddEventHandler)
    /// and the result is null; otherwise obj is passed on to nested functions and the result is
    /// the member's value (null for an action). A failure is logged and gives null.
    /// </summary>
    public object Run(object obj)
    {
        MemberInfo[] ms = GetMembers();
        if (ms.Length == 0)
        {
            return null;
        }
        try
        {
            if (ms[0] is EventInfo)
            {
                HookEvent((EventInfo)ms[0], obj as TriggerData);
                return null;
            }
            object[] values = GetValues(obj);
            MemberInfo m = ms.Length == 1 ? ms[0] : Choose(ms, values);
            if (m is MethodInfo)
            {
                return Invoke((MethodInfo)m, values);
            }
            if (m is FieldInfo)
            {
                FieldInfo fi = (FieldInfo)m;
                return fi.IsStatic ? fi.GetValue(null) : GetOnTarget(fi, values);
            }
            if (m is PropertyInfo)
            {
                PropertyInfo pi = (PropertyInfo)m;
                MethodInfo get = pi.GetGetMethod();
                if (get == null)
                {
                    return null;
                }
                return get.IsStatic ? pi.GetValue(null) : GetOnTarget(pi, values);
            }
        }
        catch (TargetInvocationException e)
        {
            Debug.LogError("函数运行出错 " + function + ": " + e.InnerException);
        }
        catch (Exception e)
        {
            Debug.LogError("函数运行出错 " + function + ": " + e);
        }
        return null;
    }

    /// <summary>
    /// Resets what running left behind: the values converted from JSON are dropped, and the event,
    /// condition and action arrays among them (and in nested functions) are reset, which unhooks
    /// triggers registered with them.
    /// </summary>
    public void Init()
    {
        if (cacheValue != null)
        {
            for (int i = 0; i < cacheValue.Length; i++)
            {
                if (cacheValue[i] is FunctionDataArray)
                {
                    ((FunctionDataArray)cacheValue[i]).Init();
                }
            }
        }
        cacheSource = null;
        cacheType = null;
        cacheValue = null;
        if (parameters != null)
        {
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i] is FunctionData)
                {
                    ((FunctionData)parameters[i]).Init();
                }
                else if (parameters[i] is FunctionDataArray)
                {
                    ((FunctionDataArray)parameters[i]).Init();
                }
            }
        }
    }

    /// <summary>
    /// Init, then forgets the member found, so nothing of this run is kept.
    /// </summary>
    public void Delete()
    {
        Init();
        members = null;
        membersOf = null;
        errorShown = false;
    }

    /// <summary>
    /// Whether the named member is an event (what EventDataArray hooks triggers onto), or a method
    /// marked Type "E" that hooks the trigger being registered itself (the unit events of Unit).
    /// </summary>
    internal bool IsEvent()
    {
        MemberInfo[] ms = GetMembers();
        return ms.Length > 0 && (ms[0] is EventInfo || ms[0] is MethodInfo && ms[0].GetCustomAttribute<FunctionInfoAttribute>(true).Type == "E");
    }

    private MemberInfo[] GetMembers()
    {
        if (members == null || membersOf != function)
        {
            members = FindMembers(function);
            membersOf = function;
            errorShown = false;
        }
        if (members.Length == 0 && !errorShown)
        {
            errorShown = true;
            Debug.LogError("找不到触发器函数: " + function);
        }
        return members;
    }

    /// <summary>
    /// The public members of that name in the game's own class that carry [FunctionInfo]; more than
    /// one only for overloads.
    /// </summary>
    private static MemberInfo[] FindMembers(string function)
    {
        if (string.IsNullOrEmpty(function))
        {
            return new MemberInfo[0];
        }
        MemberInfo[] ms;
        if (memberDic.TryGetValue(function, out ms))
        {
            return ms;
        }
        List<MemberInfo> list = new List<MemberInfo>();
        int dot = function.LastIndexOf('.');
        if (dot > 0 && dot < function.Length - 1)
        {
            string typeName = function.Substring(0, dot);
            Assembly asm = typeof(FunctionData).Assembly;
            Type t = asm.GetType(typeName);
            if (t == null)
            {
                t = asm.GetType(typeName.Replace('.', '+'));
            }
            if (t != null)
            {
                MemberInfo[] all = t.GetMember(function.Substring(dot + 1), BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
                for (int i = 0; i < all.Length; i++)
                {
                    if (!(all[i] is Type) && all[i].IsDefined(typeof(FunctionInfoAttribute), true))
                    {
                        list.Add(all[i]);
                    }
                }
            }
        }
        // Events first, so a name that is an event is always hooked.
        list.Sort((a, b) => (b is EventInfo ? 1 : 0) - (a is EventInfo ? 1 : 0));
        ms = list.ToArray();
        memberDic[function] = ms;
        return ms;
    }

    private void HookEvent(EventInfo ei, TriggerData td)
    {
        if (td == null)
        {
            Debug.LogError("事件 " + function + " 只能在触发器的事件中使用");
            return;
        }
        MethodInfo add = ei.GetAddMethod();
        if (add == null || !add.IsStatic)
        {
            Debug.LogError("事件 " + function + " 不是静态事件");
            return;
        }
        td.AddEventHandler(ei);
    }

    /// <summary>
    /// The values before conversion: nested functions run, variables read, plain values as they
    /// are. A nested function read from JSON is made a FunctionData once and kept in its place.
    /// </summary>
    private object[] GetValues(object obj)
    {
        int n = parameters == null ? 0 : parameters.Length;
        object[] values = new object[n];
        for (int i = 0; i < n; i++)
        {
            object p = parameters[i];
            JObject jo = p as JObject;
            if (jo != null)
            {
                if (jo["f"] != null)
                {
                    p = jo.ToObject<FunctionData>(GetSerializer());
                    parameters[i] = p;
                }
                else if (jo["var"] != null)
                {
                    values[i] = VarManager.GetVariableValue((string)jo["var"]);
                    continue;
                }
            }
            if (p is FunctionData)
            {
                values[i] = ((FunctionData)p).Run(obj);
            }
            else
            {
                values[i] = p;
            }
        }
        return values;
    }

    private object Invoke(MethodInfo mi, object[] values)
    {
        ParameterInfo[] pis = mi.GetParameters();
        object target = null;
        int offset = 0;
        if (!mi.IsStatic)
        {
            target = GetTarget(mi, values);
            if (target == null)
            {
                return null;
            }
            offset = 1;
        }
        object[] args = new object[pis.Length];
        for (int i = 0; i < pis.Length; i++)
        {
            int vi = i + offset;
            if (vi < values.Length && values[vi] != null)
            {
                args[i] = ConvertParameter(values[vi], pis[i].ParameterType, vi);
            }
            else
            {
                args[i] = GetDefaultValue(mi, pis[i]);
            }
        }
        return mi.Invoke(target, args);
    }

    private object GetOnTarget(MemberInfo m, object[] values)
    {
        object target = GetTarget(m, values);
        if (target == null)
        {
            return null;
        }
        if (m is FieldInfo)
        {
            return ((FieldInfo)m).GetValue(target);
        }
        return ((PropertyInfo)m).GetValue(target);
    }

    /// <summary>
    /// The object an instance member is used on: the first value, as the class named in "f" (a unit
    /// given for one of its skills gives that skill).
    /// </summary>
    private object GetTarget(MemberInfo m, object[] values)
    {
        object target = null;
        if (values.Length > 0 && values[0] != null)
        {
            target = ConvertParameter(values[0], m.ReflectedType, 0);
        }
        if (target == null || target is UnityEngine.Object && !(UnityEngine.Object)target)
        {
            Debug.LogError("函数 " + function + " 没有对象");
            return null;
        }
        return target;
    }

    private object GetDefaultValue(MethodInfo mi, ParameterInfo pi)
    {
        object[] attrs = mi.GetCustomAttributes(typeof(VarDataDefaultValueAttribute), true);
        for (int i = 0; i < attrs.Length; i++)
        {
            VarDataDefaultValueAttribute a = (VarDataDefaultValueAttribute)attrs[i];
            if (a.Index == pi.Position)
            {
                return VarData.ConvertValue(a.Value, pi.ParameterType);
            }
        }
        if (pi.HasDefaultValue && !(pi.DefaultValue is DBNull))
        {
            return VarData.ConvertValue(pi.DefaultValue, pi.ParameterType);
        }
        return VarData.ConvertValue(null, pi.ParameterType);
    }

    /// <summary>
    /// Converts a value for parameter index; an object or array read from JSON is converted once and
    /// the result kept (an action list passed to a function stays the same list).
    /// </summary>
    private object ConvertParameter(object value, Type type, int index)
    {
        if (type == typeof(object))
        {
            return VarData.Natural(value);
        }
        if (type.IsInstanceOfType(value))
        {
            return value;
        }
        bool keep = value is JContainer && type != typeof(VarData);
        if (keep && cacheSource != null && index < cacheSource.Length && cacheSource[index] == value && cacheType[index] == type)
        {
            return cacheValue[index];
        }
        object r = ConvertTo(value, type);
        if (keep)
        {
            int n = parameters == null ? 0 : parameters.Length;
            if (cacheSource == null || cacheSource.Length < n)
            {
                cacheSource = new object[n];
                cacheType = new Type[n];
                cacheValue = new object[n];
            }
            if (index < n)
            {
                cacheSource[index] = value;
                cacheType[index] = type;
                cacheValue[index] = r;
            }
        }
        return r;
    }

    /// <summary>
    /// Game objects named by id in the data (unit data, items, levels, sprites, triggers), a unit for
    /// one of its components; everything else through VarData.ConvertValue.
    /// </summary>
    private static object ConvertTo(object value, Type type)
    {
        string s = value as string;
        if (s != null)
        {
            if (type == typeof(UnitData))
            {
                GameData gd = GameData.GetInstance();
                return gd == null || gd.uda == null ? null : gd.uda.GetUnitData(s);
            }
            if (type == typeof(ItemData))
            {
                GameData gd = GameData.GetInstance();
                return gd == null || gd.ida == null ? null : gd.ida.GetItemData(s);
            }
            if (type == typeof(TriggerData))
            {
                return FindTrigger(s);
            }
            if (type == typeof(Level))
            {
                return LevelManager.GetLevel(s);
            }
            if (type == typeof(Sprite))
            {
                return SpriteManager.GetSprite(s, false);
            }
        }
        if (typeof(Component).IsAssignableFrom(type))
        {
            if (value is Component)
            {
                return ((Component)value).GetComponent(type);
            }
            if (value is GameObject)
            {
                return ((GameObject)value).GetComponent(type);
            }
        }
        if (type == typeof(GameObject) && value is Component)
        {
            return ((Component)value).gameObject;
        }
        return VarData.ConvertValue(value, type);
    }

    /// <summary>
    /// A trigger of the running game by id, else by name.
    /// </summary>
    private static TriggerData FindTrigger(string s)
    {
        GameData gd = GameData.GetInstance();
        if (gd == null || gd.tda == null)
        {
            return null;
        }
        TriggerData[] tds = gd.tda.tdArray;
        for (int i = 0; i < tds.Length; i++)
        {
            if (tds[i] != null && tds[i].id == s)
            {
                return tds[i];
            }
        }
        for (int i = 0; i < tds.Length; i++)
        {
            if (tds[i] != null && tds[i].name == s)
            {
                return tds[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Of overloads, the one whose parameters take the values best: same type first, convertible
    /// next; one that cannot take a value is left out.
    /// </summary>
    private MemberInfo Choose(MemberInfo[] ms, object[] values)
    {
        MemberInfo best = ms[0];
        int bestScore = int.MinValue;
        for (int m = 0; m < ms.Length; m++)
        {
            MethodInfo mi = ms[m] as MethodInfo;
            if (mi == null)
            {
                continue;
            }
            ParameterInfo[] pis = mi.GetParameters();
            int offset = mi.IsStatic ? 0 : 1;
            if (values.Length > pis.Length + offset)
            {
                continue;
            }
            int score = 0;
            for (int i = 0; i < pis.Length && i + offset < values.Length; i++)
            {
                object v = values[i + offset];
                if (v == null)
                {
                    continue;
                }
                if (pis[i].ParameterType.IsInstanceOfType(v))
                {
                    score += 2;
                    continue;
                }
                try
                {
                    ConvertTo(v, pis[i].ParameterType);
                    score += 1;
                }
                catch (Exception)
                {
                    score -= 100;
                }
            }
            if (score > bestScore)
            {
                bestScore = score;
                best = mi;
            }
        }
        return best;
    }

    private static JsonSerializer GetSerializer()
    {
        if (serializer == null)
        {
            serializer = JsonSerializer.Create(VarData.Jss);
        }
        return serializer;
    }
}
