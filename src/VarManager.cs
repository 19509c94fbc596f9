/*
 * Stores script variables in three scopes, each a name-to-object dictionary: one static global
 * dictionary, the current trigger's dictionary, and each unit's own dictionary. Array elements are
 * plain entries keyed by the name plus "[index]". Every getter that finds a value records the key,
 * the dictionary and the value in the shared vi, and the varSO_* self-operations write back only
 * when handed that exact object, so a getter must run just before them. SaveVar and LoadVar copy
 * global variables to and from the cached archive.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[FunctionClassInfo(Name = "变量", Index = 1)]
public class VarManager
{
    /// <summary>
    /// Values are stored boxed, so repeated lookups of a value-type entry return the same box until
    /// the entry is overwritten.
    /// </summary>
    public static Dictionary<string, object> varDataDic = new Dictionary<string, object>();
    public static string GetVarArrayKey(string name, int index)
    {
        // Key format: name "hp" with index 2 gives "hp[2]", so a plain variable literally named
        // "hp[2]" shares that entry.
        return name + "[" + index + "]";
    }
    /// <summary>
    /// ↓ 全局变量
    /// </summary>
    /// <returns></returns>
    #region 全局变量
    [FunctionInfoAttribute(Name = "设置全局变量", Text = "设置·· = ·", Explain = "如果有同名变量，则会覆盖掉前面的。你可以在所有函数中使用")]
    static public void SetVariable(VariableType type, VariableName name, VarData value)
    {
        // Add for a new name, indexer for an existing one, so a repeat set overwrites; the type
        // argument plays no part in storing.
        if (!varDataDic.ContainsKey(name.value))
        {
            varDataDic.Add(name.value, value.Get());
        }
        else
        { varDataDic[name.value] = value.Get(); }
    }
    [FunctionInfoAttribute(Name = "设置全局变量(数组)", Text = "设置··下标· = ·", Explain = "如果有同名变量，则会覆盖掉前面的。你可以在所有函数中使用")]
    static public void SetVariable_Array(VariableType type, VariableName name, int index, VarData value)
    {
        // Each index is its own key, so setting index 5 alone creates no entries for 0 to 4.
        string key = GetVarArrayKey(name.value, index);
        if (!varDataDic.ContainsKey(key))
        {
            varDataDic.Add(key, value.Get());
        }
        else
        { varDataDic[key] = value.Get(); }
    }
    [FunctionInfoAttribute(Name = "从变量中获取", Text = "变量:·", Type = "R")]
    static public object GetVariableValue(string name)
    {
        if (varDataDic.ContainsKey(name))
        {
            // Recorded so a following varSO_* call can write back to this exact entry.
            vi.key = name;
            vi.dic = varDataDic;
            vi.value = varDataDic[name];
            return varDataDic[name];
        }
        return null;
    }
    [FunctionInfoAttribute(Name = "从变量中获取(数组)", Text = "变量:·下标·", Type = "R")]
    static public object GetVariableValue_Array(string name, int index)
    {
        string key = GetVarArrayKey(name, index);
        if (varDataDic.ContainsKey(key))
        {
            vi.key = key;
            vi.dic = varDataDic;
            vi.value = varDataDic[key];
            return varDataDic[key];
        }
        return null;
    }
    [FunctionInfoAttribute(Name = "变量是否存在", Text = "变量··存在的", Type = "R")]
    static public bool ContainsVariable(string name, ComparisonOperator2 co)
    {
        // The existence test passes through co.Get, whose operator decides the final bool.
        return co.Get(varDataDic.ContainsKey(name));
    }
    [FunctionInfoAttribute(Name = "变量是否存在(数组)", Text = "变量·下标··存在的", Type = "R")]
    static public bool ContainsVariable_Array(string name, int index, ComparisonOperator2 co)
    {
        return co.Get(varDataDic.ContainsKey(GetVarArrayKey(name, index)));
    }
    #endregion
    /// <summary>
    /// ↓ 局部变量
    /// </summary>
    /// <returns></returns>
    #region 局部变量
    [FunctionInfoAttribute(Name = "设置局部变量", Text = "设置局部变量·· = ·", Explain = "如果有同名变量，则会覆盖掉前面的。你可以在当前触发器中使用")]
    static public void SetLocalVariable(VariableType type, VariableName name, VarData value)
    {
        // With no current trigger the set is dropped.
        var t = TriggerData.GetCurrentTrigger();
        if (t == null) { return; }
        if (!t.VarDataDic.ContainsKey(name.value))
        {
            t.VarDataDic.Add(name.value, value.Get());
        }
        else
        { t.VarDataDic[name.value] = value.Get(); }
    }
    [FunctionInfoAttribute(Name = "设置局部变量(数组)", Text = "设置局部变量··下标· = ·", Explain = "如果有同名变量，则会覆盖掉前面的。你可以在当前触发器中使用")]
    static public void SetLocalVariable_Array(VariableType type, VariableName name, int index, VarData value)
    {
        string key = GetVarArrayKey(name.value, index);
        var t = TriggerData.GetCurrentTrigger();
        if (t == null) { return; }
        if (!t.VarDataDic.ContainsKey(key))
        {
            t.VarDataDic.Add(key, value.Get());
        }
        else
        { t.VarDataDic[key] = value.Get(); }
    }
    [FunctionInfoAttribute(Name = "从局部变量中获取", Text = "局部变量:·", Type = "R")]
    static public object GetLocalVariableValue(string name)
    {
        var td = TriggerData.GetCurrentTrigger();
        // Null comes back both when no trigger runs and when the name is missing, so callers
        // cannot tell these apart.
        if (td == null) { return null; }
        if (td.VarDataDic.ContainsKey(name))
        {
            vi.key = name;
            vi.dic = td.VarDataDic;
            vi.value = td.VarDataDic[name];
            return td.VarDataDic[name];
        }
        return null;
    }
    [FunctionInfoAttribute(Name = "从局部变量中获取(数组)", Text = "局部变量:·下标·", Type = "R")]
    static public object GetLocalVariableValue_Array(string name, int index)
    {
        var td = TriggerData.GetCurrentTrigger();
        if (td == null) { return null; }
        string key = GetVarArrayKey(name, index);
        if (td.VarDataDic.ContainsKey(key))
        {
            vi.key = key;
            vi.dic = td.VarDataDic;
            vi.value = td.VarDataDic[key];
            return td.VarDataDic[key];
        }
        return null;
    }
    [FunctionInfoAttribute(Name = "局部变量是否存在", Text = "局部变量··存在的", Type = "R")]
    static public bool ContainsLocalVariable(string name, ComparisonOperator2 co)
    {
        TriggerData td = TriggerData.GetCurrentTrigger();
        // With no current trigger the existence test is false before co.Get sees it.
        return co.Get(td != null && td.VarDataDic.ContainsKey(name));
    }
    [FunctionInfoAttribute(Name = "局部变量是否存在(数组)", Text = "局部变量·下标··存在的", Type = "R")]
    static public bool ContainsLocalVariable_Array(string name, int index, ComparisonOperator2 co)
    {
        TriggerData td = TriggerData.GetCurrentTrigger();
        return co.Get(td != null && td.VarDataDic.ContainsKey(GetVarArrayKey(name, index)));
    }
    #endregion
    /// <summary>
    /// ↓ 单位变量
    /// </summary>
    /// <returns></returns>
    #region 单位变量
    [FunctionInfoAttribute(Name = "设置单位变量", Text = "为·设置变量·· = ·", Explain = "在一个单位上设置变量，如果有同名变量，则会覆盖掉前面的。你可以在所有函数中使用")]
    public static void SetUnitVariable(Unit unit, VariableType type, VariableName name, VarData value)
    {
        // A null unit makes the set a no-op.
        if (unit == null) { return; }
        if (!unit.VarDataDic.ContainsKey(name.value))
        {
            unit.VarDataDic.Add(name.value, value.Get());
        }
        else
        { unit.VarDataDic[name.value] = value.Get(); }
    }
    [FunctionInfoAttribute(Name = "设置单位变量(数组)", Text = "为·设置变量··下标· = ·", Explain = "在一个单位上设置变量，如果有同名变量，则会覆盖掉前面的。你可以在所有函数中使用")]
    static public void SetUnitVariable_Array(Unit unit, VariableType type, VariableName name, int index, VarData value)
    {
        if (unit == null) { return; }
        string key = GetVarArrayKey(name.value, index);
        if (!unit.VarDataDic.ContainsKey(key))
        {
            unit.VarDataDic.Add(key, value.Get());
        }
        else
        { unit.VarDataDic[key] = value.Get(); }
    }
    [FunctionInfoAttribute(Name = "从单位变量中获取", Text = "单位·中变量:·", Type = "R")]
    static public object GetUnitVariableValue(Unit unit, string name)
    {
        if (unit == null) { return null; }
        if (unit.VarDataDic.ContainsKey(name))
        {
            vi.key = name;
            vi.dic = unit.VarDataDic;
            vi.value = unit.VarDataDic[name];
            return unit.VarDataDic[name];
        }
        return null;
    }
    [FunctionInfoAttribute(Name = "从单位变量中获取(数组)", Text = "单位·中变量:·下标·", Type = "R")]
    static public object GetUnitVariableValue_Array(Unit unit, string name, int index)
    {
        if (unit == null) { return null; }
        string key = GetVarArrayKey(name, index);
        if (unit.VarDataDic.ContainsKey(key))
        {
            vi.key = key;
            vi.dic = unit.VarDataDic;
            vi.value = unit.VarDataDic[key];
            return unit.VarDataDic[key];
        }
        return null;
    }
    [FunctionInfoAttribute(Name = "单位变量是否存在", Text = "单位·中变量··存在的", Type = "R")]
    static public bool ContainsUnitVariable(Unit unit, string name, ComparisonOperator2 co)
    {
        return co.Get(unit != null && unit.VarDataDic.ContainsKey(name));
    }
    [FunctionInfoAttribute(Name = "单位变量是否存在(数组)", Text = "单位·中变量·下标··存在的", Type = "R")]
    static public bool ContainsUnitVariable_Array(Unit unit, string name, int index, ComparisonOperator2 co)
    {
        // Unlike ContainsUnitVariable, a null unit returns false directly without going through
        // co.Get.
        if (unit == null) { return false; }
        return co.Get(unit != null && unit.VarDataDic.ContainsKey(GetVarArrayKey(name, index)));
    }
    #endregion
    /// <summary>
    /// ↓ 变量自身运算
    /// </summary>
    /// <returns></returns>
    #region 变量自身运算
    [FunctionInfoAttribute(Name = "变量自身运算 - [整数]", Text = "设置···", Explain = "注意：不要使用 [整数] 以外的变量类型", Type = "A")]
    static public void varSO_Int(object value, ArithmeticOperator ao, int v)
    {
        // Both guards must pass: value is an int, and it is the very object vi.value holds,
        // compared by reference since both are typed object; a box not read by the most recent
        // VarManager getter leaves the variable unchanged.
        if (!(value is int)) { return; }
        if (value != vi.value) { return; }
        int s = (int)value;
        // The operator's result goes to vi.Set, which holds the key and dictionary the getter
        // recorded.
        s = ao.GetInter(s, v);
        vi.Set(s);
    }
    [FunctionInfoAttribute(Name = "变量自身运算 - [实数]", Text = "设置···", Explain = "注意：不要使用 [实数] 以外的变量类型", Type = "A")]
    static public void varSO_Float(object value, ArithmeticOperator ao, float v)
    {
        if (!(value is float)) { return; }
        if (value != vi.value) { return; }
        float s = (float)value;
        s = ao.GetFloat(s, v);
        vi.Set(s);
    }
    [FunctionInfoAttribute(Name = "变量自身运算 - [二维向量]", Text = "设置···", Explain = "注意：不要使用 [二维向量] 以外的变量类型", Type = "A")]
    static public void varSO_Vector2(object value, ArithmeticOperator_Vector ao, Vector2 v)
    {
        if (!(value is Vector2)) { return; }
        if (value != vi.value) { return; }
        Vector2 s = (Vector2)value;
        s = ao.Get(s, v);
        vi.Set(s);
    }
    [FunctionInfoAttribute(Name = "变量自身运算2 - [二维向量]", Text = "设置···", Explain = "注意：不要使用 [二维向量] 以外的变量类型", Type = "A")]
    static public void varSO2_Vector2(object value, ArithmeticOperator_Vector2 ao, float v)
    {
        // Same guards as varSO_Vector2, but the operand is a single float.
        if (!(value is Vector2)) { return; }
        if (value != vi.value) { return; }
        Vector2 s = (Vector2)value;
        s = ao.Get(s, v);
        vi.Set(s);
    }
    [FunctionInfoAttribute(Name = "变量自身运算 - [字符串]", Text = "设置···", Explain = "注意：不要使用 [字符串] 以外的变量类型", Type = "A")]
    static public void varSO_Str(object value, AO_String ao, string v)
    {
        if (!(value is string)) { return; }
        // The reference test also applies to strings, so an equal string built separately is
        // rejected.
        if (value != vi.value) { return; }
        string s = (string)value;
        s = ao.Get(s, v);
        vi.Set(s);
    }
    #endregion
    /// <summary>
    /// ↓ 储存
    /// </summary>
    /// <returns></returns>
    #region 储存变量
    [FunctionInfoAttribute(Name = "保存变量", Text = "保存变量·", Explain = "将变量保存到存档中")]
    static public void SaveVar(string name)
    {
        // Reading through GetVariableValue also updates vi; a missing name saves a VarData set
        // from null.
        object value = GetVariableValue(name);
        VarData vd = new VarData();
        vd.Set(value);
        Game.CacheGameArchiveData.AddVar_New(name, vd);
    }
    [FunctionInfoAttribute(Name = "加载变量", Text = "加载变量·")]
    static public void LoadVar(string name)
    {
        // Only global variables are restored; when the archive has no entry or its value is null,
        // any existing variable keeps its current value.
        VarData vd = Game.CacheGameArchiveData.GetVar_New(name);
        if (vd != null)
        {
            object value = vd.Get();
            if (value != null)
            {
                if (!varDataDic.ContainsKey(name))
                {
                    varDataDic.Add(name, value);
                }
                else
                { varDataDic[name] = value; }
            }
        }
    }
    #endregion

    /// <summary>
    /// Shared across all scopes and callers; each successful getter overwrites it, so it only
    /// describes the latest read.
    /// </summary>
    public static VariableInfo vi = new VariableInfo();
}
