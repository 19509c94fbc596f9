/*
 * Sets one public instance member of an object from a stored attribute value. SetObjectAttributes
 * looks up a field, or else a writable property, by the value's name, and ConvertValue turns the
 * stored value into that member's type. ConvertValue tries these in order: pass-through, unit or
 * level lookup by ID string, unit arrays, enums, JSON tokens, IConvertible types, and finally a
 * JSON round trip. Errors are logged, not thrown.
 */
using System;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Applies stored attribute values (ObjectAttributesData) to objects: the public field (or settable property)
/// named by the value, converted to its type. A unit field takes a unit ID (a unit array, an array of them), a
/// level field a level ID.
/// </summary>
public static class ObjectAttributesEditor
{
    public static void SetObjectAttributes(object obj, ObjectAttributesData oad)
    {
        if (obj == null || oad == null || oad.vd == null || oad.vd.name == null)
        {
            return;
        }
        Type t = obj.GetType();
        FieldInfo fi = t.GetField(oad.vd.name, BindingFlags.Public | BindingFlags.Instance);
        // A property is looked up only when no field has that name; a read-only property is
        // skipped without a log.
        PropertyInfo pi = fi == null ? t.GetProperty(oad.vd.name, BindingFlags.Public | BindingFlags.Instance) : null;
        if (fi == null && (pi == null || !pi.CanWrite))
        {
            return;
        }
        Type type = fi != null ? fi.FieldType : pi.PropertyType;
        try
        {
            object value = ConvertValue(oad.Get(), type);
            // A null for a value-type member is skipped, so the member keeps its current value.
            if (value == null && type.IsValueType)
            {
                return;
            }
            if (fi != null)
            {
                fi.SetValue(obj, value);
            }
            else
            {
                pi.SetValue(obj, value);
            }
        }
        catch (Exception e)
        {
            // Catches failures in both conversion and assignment, such as Enum.Parse with an
            // unknown name.
            Debug.LogError("属性设置失败:" + t.Name + "." + oad.vd.name + " " + e.Message);
        }
    }

    private static object ConvertValue(object value, Type type)
    {
        if (value == null || type.IsInstanceOfType(value))
        {
            return value;
        }
        if (typeof(Unit).IsAssignableFrom(type))
        {
            return UnitManager.GetInstance().GetUnit(value.ToString());
        }
        if (typeof(Level).IsAssignableFrom(type))
        {
            return LevelManager.GetLevel(value.ToString());
        }
        if (type.IsArray && typeof(Unit).IsAssignableFrom(type.GetElementType()))
        {
            // The value is first made into string[] by recursion, for example from a JSON array,
            // and then each ID is resolved through the Unit branch. ["U1","U2"] gives a
            // two-element array, and a null list gives an empty array.
            string[] ids = (string[])ConvertValue(value, typeof(string[]));
            Array units = Array.CreateInstance(type.GetElementType(), ids == null ? 0 : ids.Length);
            for (int i = 0; i < units.Length; i++)
            {
                units.SetValue(ConvertValue(ids[i], type.GetElementType()), i);
            }
            return units;
        }
        if (type.IsEnum)
        {
            if (value is string)
            {
                // Parsing ignores case; numeric values go through Int64.
                return Enum.Parse(type, (string)value, true);
            }
            return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
        }
        if (value is JToken)
        {
            return ((JToken)value).ToObject(type);
        }
        if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
        {
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
        // As a last resort, the value is serialized with XJson and read back with Json.NET as the
        // target type.
        return JToken.Parse(XJson.ToJson(value)).ToObject(type);
    }
}
