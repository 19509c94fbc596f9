/*
 * Describes overrides of individual fields. Each ObjectAttributesData names its target by
 * objectName and carries the field name, type and value in a VarData, plus an optional default
 * used to tell whether it was changed. ObjectAttributesDataArray collects these entries, adds or
 * refills them by field lookup, searches and merges them, and applies them to live objects through
 * ObjectAttributesEditor.SetObjectAttributes. Runtime helpers such as the Info attribute, help
 * text and target objects are kept out of JSON.
 */
using System.Collections.Generic;
using System.Reflection;
using System;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 类属性
/// </summary>
[Serializable]
public class ObjectAttributesData
{
    /// <summary>
    /// Stored under the short key on; SetObjectAttributes matches it either against a type name or
    /// against a field name of the target.
    /// </summary>
    [JsonProperty(PropertyName = "on")]
    //对象类名
    public string objectName;
    //变量名
    [JsonIgnore]
    public InfoAttribute via;

    private object obj;
    private object valueObj;
    private VarData vd_;
    /// <summary>
    /// Created on first read, so callers can use vd without a null check.
    /// </summary>
    public VarData vd
    {
        get
        {
            if (vd_ == null)
            {
                vd_ = new VarData();
            }
            return vd_;
        }
        set
        {
            vd_ = value;
        }
    }

    [JsonIgnore]
    public bool IsRevise
    {
        get
        {
            // Without a default there is nothing to compare against, so the entry is logged and
            // treated as changed.
            if (initValue == null)
            {
                Debug.LogError("空的初始值");
                return true;
            }

            if (initValue.vd.Value == vd.Value)
            {
                return false;
            }
            return true;
        }
    }
    
    [JsonIgnore]
    public string helpText;
    [JsonIgnore]
    public VarData[] vds;

    /// <summary>
    /// 默认值
    /// </summary>
    [JsonIgnore]
    public ObjectAttributesData initValue;

    public ObjectAttributesData() { }

    public void SetInitValue(object value)
    {
        // The default holder is created once, and later calls only overwrite its value.
        if (initValue == null)
        {
            initValue = new ObjectAttributesData();
        }
        initValue.vd.Set(value);
    }

    [JsonIgnore]
    public string varName
    {
        get
        {
            if (via != null)
            {
                return via.Name;
            }
            else
            {
                return vd.name;
            }
        }
        // Writes vd.name even when via is set, in which case the getter keeps returning via.Name.
        set
        {
            vd.name = value;
        }
    }
    [JsonIgnore]
    public Type varType
    {
        get
        {
            if (GetValueObject() != null)
            {
                return GetValueObject().GetType();
            }
            return vd.GetType();
        }
        // Stores the type's ToString() text, the same form GetObjectAttributesData compares
        // against.
        set
        {
            vd.type = value.ToString();
        }
    }
    [JsonIgnore]
    public string varValue
    {
        get
        {
            return vd.GetValueText();
        }
        set
        {
            vd.Value = value;
        }
    }

    public object Get()
    {
        // Copies vds into the stored array element by element up to the shorter length. With a
        // 3-element array and 2 entries in vds, elements 0 and 1 are replaced and element 2 is
        // kept. The array is then written back before being returned.
        if (vds != null && vd.Get() is Array)
        {
            Array t = (Array)vd.Get();
            for (int i = 0; i < t.Length; i++)
            {
                if (vds.Length <= i)
                {
                    break;
                }
                t.SetValue(vds[i].Get(), i);
                Debug.Log(vds[i].Get());
            }
            vd.Set(t);
        }
        return vd.Get();
    }

    [FunctionInfo(Name = "创建(技能属性)", Text = "创建一个类型为·,属性为·，值为·的对象属性")]
    public static ObjectAttributesData Create_Skill(SkillData t, ObjectAttributesEnum a, VarData v)
    {
        return new ObjectAttributesData { vd = v };
    }

    /// <summary>
    /// obj and valueObj are private, so Json.NET's default settings do not write them; they exist
    /// only at run time.
    /// </summary>
    public void SetObject(object obj)
    {
        this.obj = obj;
    }

    public object GetObject()
    {
        return obj;
    }

    public void SetValueObject(object obj)
    {
        this.valueObj = obj;
    }

    public object GetValueObject()
    {
        return this.valueObj;
    }
}


[Serializable]
public class ObjectAttributesDataArray
{
    /// <summary>
    /// Serialized under the key a; starts empty rather than null.
    /// </summary>
    [JsonProperty(PropertyName = "a")]
    public ObjectAttributesData[] oadArray = new ObjectAttributesData[0];
    public ObjectAttributesDataArray() { }
    public ObjectAttributesDataArray(ObjectAttributesData[] oadArray)
    {
        this.oadArray = oadArray;
    }

    public void Add(Type type, string name, object value)
    {
        // GetField finds only public fields, so a missing or non-public name returns without
        // adding anything.
        FieldInfo fi = type.GetField(name);
        if (fi == null)
        {
            return;
        }

        bool isNull = false;
        // An existing entry for the same field is reused and refilled in place; otherwise a new
        // entry is added through Tool.ArrayAddObject.
        ObjectAttributesData oad = Get(type, fi.FieldType, name);
        if (oad == null)
        {
            oad = new ObjectAttributesData();
            isNull = true;
        }
        oad.objectName = type.Name;
        oad.vd.SetToNull();
        oad.vd.Set(name, fi.FieldType, value);
        if (isNull)
        {
            oadArray = Tool.ArrayAddObject(oadArray, oad);
        }
    }

    public bool IsNullValue()
    {
        if (oadArray.Length <= 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 是否包含一个对象属性?
    /// </summary>
    /// <param name="oad"></param>
    /// <returns></returns>
    public bool Contains(ObjectAttributesData oad)
    {
        for (int i = 0; i < oadArray.Length; i++)
        {
            // An entry counts as contained only when object name, field name, type and value all
            // match.
            if (oadArray[i].objectName == oad.objectName &&
                oadArray[i].vd.name == oad.vd.name &&
                oadArray[i].vd.type == oad.vd.type && oadArray[i].vd.Value == oad.vd.Value)
            {
                return true;
            }
        }
        return false;
    }

    public ObjectAttributesData Get(Type type, Type varType, string varName)
    {
        for (int i = 0; i < oadArray.Length; i++)
        {
            if (oadArray[i].objectName == type.ToString() && oadArray[i].vd.name == varName && oadArray[i].vd.GetType() == varType)
            {
                return oadArray[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 合并两个对象属性数组
    /// </summary>
    /// <param name="oada">数据来源</param>
    /// <param name="overlay">覆盖本身数据</param>
    public void MergeObjectAttributesDataArray(ObjectAttributesDataArray oada, bool overlay = false)
    {
        if (oada == null || this.oadArray == null || oada.oadArray == null)
        {
            return;
        }

        // Worked case: this holds A=1 and the source holds A=2 and B=5. A differs in value, so
        // with overlay A becomes 2 in place, and without overlay it stays 1. B has no match and is
        // collected. The result puts collected source entries first, giving [B=5, A=2] or [B=5,
        // A=1].
        var oadlist = new List<ObjectAttributesData>();
        for (int i = 0; i < oada.oadArray.Length; i++)
        {
            int si = GetSameObjectAttributesDataIndex(oada.oadArray[i]);
            if (si < 0)
            {
                oadlist.Add(oada.oadArray[i]);
            }
            else if (overlay)
            {
                this.oadArray[si] = oada.oadArray[i];
            }
        }
        for (int i = 0; i < this.oadArray.Length; i++)
        {
            oadlist.Add(this.oadArray[i]);
        }

        this.oadArray = oadlist.ToArray();
        oadlist.Clear();
        oadlist = null;
    }

    /// <summary>
    /// 设置所有对象属性
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public bool SetObjectAttributes(object obj)
    {
        if (this.oadArray == null)
        {
            return false;
        }

        bool isSet = false;
        for (int i = 0; i < this.oadArray.Length; i++)
        {
            // An entry applies to obj itself when its object name equals obj's short type name.
            // Otherwise the name is tried, case-insensitively, as a public instance field of obj,
            // and the entry is applied to that field's current value.
            if (obj.GetType().Name == this.oadArray[i].objectName)
            {
                ObjectAttributesEditor.SetObjectAttributes(obj, this.oadArray[i]);
                isSet = true;
            }
            else if (this.oadArray[i].objectName != null)
            {
                FieldInfo fi = obj.GetType().GetField(this.oadArray[i].objectName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (fi != null)
                {
                    ObjectAttributesEditor.SetObjectAttributes(fi.GetValue(obj), this.oadArray[i]);
                    isSet = true;
                }
            }
        }
        // True when at least one entry was applied, and false when none matched or the array is
        // empty.
        if (isSet)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 得到相同类型的变量，并且数值不同(主要用于查找复写同变量)
    /// </summary>
    /// <param name="oad"></param>
    /// <returns></returns>
    public int GetSameObjectAttributesDataIndex(ObjectAttributesData oad)
    {
        if (oadArray == null)
        {
            return -1;
        }

        Debug.Log("合并数据");
        for (int i = 0; i < this.oadArray.Length; i++)
        {
            if (this.oadArray[i].objectName == oad.objectName &&
                this.oadArray[i].vd.name == oad.vd.name &&
                this.oadArray[i].vd.type == oad.vd.type)
            {
                Debug.Log(this.oadArray[i].vd.Value + "___" + oad.vd.Value);
                // Only a differing value counts, so an entry that already holds the same value
                // yields -1, as does a null array.
                if (this.oadArray[i].vd.Value != oad.vd.Value)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    public ObjectAttributesData GetSameObjectAttributesData(ObjectAttributesData oad)
    {
        if (oadArray == null)
        {
            return null;
        }

        // Same test as GetSameObjectAttributesDataIndex, returning the entry instead of its index
        // and without logging.
        for (int i = 0; i < this.oadArray.Length; i++)
        {
            if (this.oadArray[i].objectName == oad.objectName &&
                this.oadArray[i].vd.name == oad.vd.name &&
                this.oadArray[i].vd.type == oad.vd.type &&
                this.oadArray[i].vd.Value != oad.vd.Value)
            {
                return this.oadArray[i];
            }
        }
        return null;
    }

    public ObjectAttributesData GetObjectAttributesData(string objectName, string varName, Type varType)
    {
        for (int i = 0; i < this.oadArray.Length; i++)
        {
            // The type is compared as ToString() text, matching what the varType setter stores.
            if (this.oadArray[i].objectName == objectName &&
                this.oadArray[i].vd.name == varName &&
                this.oadArray[i].vd.type == varType.ToString())
            {
                return this.oadArray[i];
            }
        }
        return null;
    }
}
