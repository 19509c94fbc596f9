using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// 变量数据
/// One named value with its type, kept so that it can be saved as text (archives, object
/// attributes, network). JSON: {"name": "fadeTime", "type": "System.Single", "value": "0.25"}.
/// A value set in code is held as it is (a unit stays that unit) and only written as text when the
/// text is asked for; a value read from text is built anew from it on every Get.
/// </summary>
public class VarData
{
    /// <summary>变量名</summary>
    public string name;
    /// <summary>值的类型, as Type.ToString() writes it: "System.Single", "UnityEngine.Vector2".</summary>
    public string type;

    private string text;
    private object obj;
    private bool isHeld;

    /// <summary>
    /// Reads "value" as text whatever JSON it holds, so a hand-written file may give an object or an
    /// array plainly ("value": {"fd": [...]}) instead of as an escaped string; writes the text.
    /// </summary>
    internal class ValueTextConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            if (token.Type == JTokenType.Null)
            {
                return null;
            }
            if (token.Type == JTokenType.Object || token.Type == JTokenType.Array)
            {
                return token.ToString(Formatting.None);
            }
            return ToText(((JValue)token).Value);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue((string)value);
        }
    }

    private static Dictionary<string, Type> typeDic = new Dictionary<string, Type>();
    private static JsonSerializerSettings jss_;

    /// <summary>
    /// Own settings, so writing a value never disturbs XJson's shared settings while an outer
    /// XJson.ToJson is running.
    /// </summary>
    internal static JsonSerializerSettings Jss
    {
        get
        {
            if (jss_ == null)
            {
                jss_ = new JsonSerializerSettings();
                jss_.NullValueHandling = NullValueHandling.Ignore;
                jss_.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
            }
            return jss_;
        }
    }

    /// <summary>
    /// The value as text: numbers in invariant form ("0.25"), enums by name, strings as they are,
    /// anything else as JSON. A scene object (a unit) has no text: null.
    /// </summary>
    [JsonProperty("value")]
    [JsonConverter(typeof(ValueTextConverter))]
    public string Value
    {
        get
        {
            if (isHeld)
            {
                return ToText(obj);
            }
            return text;
        }
        set
        {
            text = value;
            obj = null;
            isHeld = false;
        }
    }

    public VarData()
    {
    }

    /// <summary>
    /// Holds value with its own type. Another VarData is copied (its name is not); a null keeps the
    /// type already set.
    /// </summary>
    public void Set(object value)
    {
        VarData vd = value as VarData;
        if (vd != null)
        {
            type = vd.type;
            text = vd.text;
            obj = vd.obj;
            isHeld = vd.isHeld;
            return;
        }
        if (value is JValue)
        {
            value = ((JValue)value).Value;
        }
        if (value != null)
        {
            type = value.GetType().ToString();
        }
        obj = value;
        text = null;
        isHeld = true;
    }

    /// <summary>
    /// Sets name and type and holds value converted to that type: "0.25" for a float becomes 0.25f,
    /// 12 for a float becomes 12f, "Up" for an enum becomes its member.
    /// </summary>
    public void Set(string name, Type type, object value)
    {
        this.name = name;
        if (type == null)
        {
            Set(value);
            return;
        }
        this.type = type.ToString();
        obj = ConvertValue(value, type);
        text = null;
        isHeld = true;
    }

    /// <summary>
    /// Clears the value; name and type stay.
    /// </summary>
    public void SetToNull()
    {
        obj = null;
        text = null;
        isHeld = false;
    }

    /// <summary>
    /// The value: the object held, or one built from the text and type. A type that cannot be found
    /// or a text that does not parse gives null, logged unless logError is false (data from other
    /// players may name types this side does not have).
    /// </summary>
    public object Get(bool logError = true)
    {
        if (isHeld)
        {
            return obj;
        }
        if (text == null)
        {
            return null;
        }
        if (type == null)
        {
            return text;
        }
        Type t = FindType(type);
        if (t == null)
        {
            if (logError)
            {
                Debug.LogError("VarData: 找不到类型 " + type + " (" + name + ")");
            }
            return null;
        }
        try
        {
            return ConvertValue(text, t);
        }
        catch (Exception e)
        {
            if (logError)
            {
                Debug.LogError("VarData: 无法把 \"" + text + "\" 转换为 " + type + " (" + name + "): " + e.Message);
            }
            return null;
        }
    }

    /// <summary>
    /// The value as the editor shows it: a scene object by its name, anything else by its text.
    /// </summary>
    public string GetValueText()
    {
        if (isHeld && obj is UnityEngine.Object)
        {
            UnityEngine.Object o = (UnityEngine.Object)obj;
            return o ? o.name : string.Empty;
        }
        string s = Value;
        return s == null ? string.Empty : s;
    }

    /// <summary>
    /// Finds a type by the name Type.ToString() gives (nested types with "+"), in the game, in the
    /// engine and in the loaded libraries.
    /// </summary>
    internal static Type FindType(string typeName)
    {
        if (string.IsNullOrEmpty(typeName))
        {
            return null;
        }
        Type t;
        if (typeDic.TryGetValue(typeName, out t))
        {
            return t;
        }
        t = typeof(VarData).Assembly.GetType(typeName);
        if (t == null)
        {
            t = typeof(Vector2).Assembly.GetType(typeName);
        }
        if (t == null)
        {
            t = Type.GetType(typeName);
        }
        if (t == null)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = a.GetType(typeName);
                if (t != null)
                {
                    break;
                }
            }
        }
        if (t != null)
        {
            typeDic[typeName] = t;
        }
        return t;
    }

    /// <summary>
    /// A value as text (see Value).
    /// </summary>
    internal static string ToText(object v)
    {
        if (v == null || v is UnityEngine.Object)
        {
            return null;
        }
        if (v is string)
        {
            return (string)v;
        }
        if (v is JValue)
        {
            return ToText(((JValue)v).Value);
        }
        Type t = v.GetType();
        if (t.IsEnum || v is bool)
        {
            return v.ToString();
        }
        if (t.IsPrimitive || v is decimal)
        {
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }
        try
        {
            return JsonConvert.SerializeObject(v, Jss);
        }
        catch (Exception e)
        {
            Debug.LogError("VarData: 无法保存 " + t + ": " + e.Message);
            return null;
        }
    }

    /// <summary>
    /// A JSON token as a plain value: whole numbers as int (long when too big), other numbers as
    /// float, strings and bools as they are; objects and arrays stay tokens.
    /// </summary>
    internal static object Natural(object value)
    {
        if (value is JValue)
        {
            value = ((JValue)value).Value;
        }
        if (value is long)
        {
            long l = (long)value;
            if (l >= int.MinValue && l <= int.MaxValue)
            {
                return (int)l;
            }
            return l;
        }
        if (value is double)
        {
            return (float)(double)value;
        }
        return value;
    }

    /// <summary>
    /// Converts value to type t: numbers and texts into numbers, bools, enums (by name or number),
    /// strings, vectors ("(1, 2)", "1,2", [1,2], {"x":1,"y":2}, VectorData), operator drop-downs
    /// from their symbol, and JSON (text or token) into any other type. Null becomes the type's
    /// default (a fresh drop-down for EnumValue types, an empty VarData).
    /// </summary>
    internal static object ConvertValue(object value, Type t)
    {
        if (t == null || t == typeof(object))
        {
            return Natural(value);
        }
        t = Nullable.GetUnderlyingType(t) ?? t;
        if (value is JValue)
        {
            value = ((JValue)value).Value;
        }
        if (value == null)
        {
            if (t.IsValueType || t == typeof(VarData) || typeof(EnumValue).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
            {
                return Activator.CreateInstance(t);
            }
            return null;
        }
        if (t.IsInstanceOfType(value))
        {
            return value;
        }
        if (value is VarData)
        {
            return ConvertValue(((VarData)value).Get(), t);
        }
        if (t == typeof(VarData))
        {
            VarData vd = new VarData();
            vd.Set(Natural(value));
            return vd;
        }
        if (t == typeof(string))
        {
            if (value is JToken)
            {
                return ((JToken)value).ToString(Formatting.None);
            }
            return ToText(value);
        }
        if (value is string)
        {
            return FromString((string)value, t);
        }
        if (t.IsEnum)
        {
            return Enum.ToObject(t, Convert.ToInt64(value, CultureInfo.InvariantCulture));
        }
        if (t == typeof(bool))
        {
            return Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
        }
        if (t.IsPrimitive || t == typeof(decimal))
        {
            if (IsIntegral(t) && (value is float || value is double || value is decimal))
            {
                // Truncates toward zero like a cast, 2.7 gives 2.
                value = System.Math.Truncate(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }
            return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
        }
        if (t == typeof(Vector2))
        {
            if (value is Vector3) { return (Vector2)(Vector3)value; }
            if (value is VectorData) { return ((VectorData)value).ToVector2(); }
        }
        if (t == typeof(Vector3))
        {
            if (value is Vector2) { return (Vector3)(Vector2)value; }
            if (value is VectorData) { return ((VectorData)value).ToVector3(); }
        }
        if (t == typeof(VectorData))
        {
            if (value is Vector2) { return VectorData.Create((Vector2)value); }
            if (value is Vector3) { return VectorData.Create((Vector3)value); }
        }
        if (value is JArray && (t == typeof(Vector2) || t == typeof(Vector3)))
        {
            JArray ja = (JArray)value;
            float x = ja.Count > 0 ? ja[0].ToObject<float>() : 0;
            float y = ja.Count > 1 ? ja[1].ToObject<float>() : 0;
            float z = ja.Count > 2 ? ja[2].ToObject<float>() : 0;
            return t == typeof(Vector2) ? (object)new Vector2(x, y) : new Vector3(x, y, z);
        }
        if (value is JToken)
        {
            return ((JToken)value).ToObject(t, JsonSerializer.Create(Jss));
        }
        if (value is EnumValue && typeof(EnumValue).IsAssignableFrom(t))
        {
            return FromString(((EnumValue)value).value, t);
        }
        // One data class into another of the same shape, through its JSON.
        return JsonConvert.DeserializeObject(JsonConvert.SerializeObject(value, Jss), t, Jss);
    }

    private static bool IsIntegral(Type t)
    {
        return t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(byte)
            || t == typeof(uint) || t == typeof(ulong) || t == typeof(ushort) || t == typeof(sbyte);
    }

    private static object FromString(string s, Type t)
    {
        string st = s.Trim();
        if (t.IsEnum)
        {
            return Enum.Parse(t, st, true);
        }
        if (t == typeof(bool))
        {
            if (st == "1") { return true; }
            if (st == "0" || st.Length == 0) { return false; }
            return bool.Parse(st);
        }
        if (t.IsPrimitive || t == typeof(decimal))
        {
            if (st.Length == 0)
            {
                return Activator.CreateInstance(t);
            }
            if (IsIntegral(t))
            {
                long l;
                if (long.TryParse(st, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
                {
                    return Convert.ChangeType(l, t, CultureInfo.InvariantCulture);
                }
                return Convert.ChangeType(System.Math.Truncate(double.Parse(st, CultureInfo.InvariantCulture)), t, CultureInfo.InvariantCulture);
            }
            return Convert.ChangeType(double.Parse(st, NumberStyles.Float, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
        }
        if ((t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(VectorData)) && !st.StartsWith("{"))
        {
            // "(1, 2)", "1,2" or "1 2 3".
            string[] parts = st.Trim('(', ')', '[', ']').Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            float[] f = new float[3];
            for (int i = 0; i < parts.Length && i < 3; i++)
            {
                f[i] = float.Parse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            if (t == typeof(Vector2)) { return new Vector2(f[0], f[1]); }
            if (t == typeof(Vector3)) { return new Vector3(f[0], f[1], f[2]); }
            return new VectorData(f[0], f[1]) { z = f[2] };
        }
        if (typeof(EnumValue).IsAssignableFrom(t) || t == typeof(VariableName))
        {
            if (!st.StartsWith("{"))
            {
                // An operator or a name written plainly: ">=", "hp".
                object o = Activator.CreateInstance(t);
                if (o is EnumValue)
                {
                    ((EnumValue)o).value = s;
                }
                else
                {
                    ((VariableName)o).value = s;
                }
                return o;
            }
        }
        return JsonConvert.DeserializeObject(s, t, Jss);
    }
}
