/*
 * Wraps Newtonsoft.Json serialization behind one lazily created, shared settings object, and
 * provides a reversible character shuffle for strings. ToJson and ToObject change that shared
 * object before each call, so the settings in effect depend on which call is made. lpcr is a
 * one-shot property filter that the next ToJson consumes. The nested classes plug into these
 * settings: two converters read the raw token value and write values as they are, and a contract
 * resolver keeps or drops properties by name. XEncrypt and XDecrypt run the same three swap passes
 * in opposite order, so each undoes the other.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

public class XJson
{
    public class XJsonConverter : JsonConverter
    {
        /// <summary>
        /// Returns the reader's current token value without conversion; with no reader, the
        /// existing value is kept.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            if (reader == null) { return existingValue; }
            return reader.Value;
        }
        public override bool CanConvert(Type objectType)
        {
            // Only bool targets are handled by this converter.
            if (objectType == typeof(Boolean)) { return true; }
            return false;
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null) { writer.WriteNull(); return; }
            writer.WriteValue(value);
        }
        public override bool CanWrite
        {
            get
            {
                return base.CanWrite;
            }
        }
        public override bool CanRead
        {
            get
            {
                return base.CanRead;
            }
        }
    }
    public class JsonCustomBoolConvert : CustomCreationConverter<bool>
    {
        /// <summary>
        /// Create supplies false, the default bool, while ReadJson below returns the raw token
        /// value.
        /// </summary>
        public override bool Create(Type objectType)
        {
            return false;
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null) { writer.WriteNull(); return; }
            writer.WriteValue(value);
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return reader.Value;
        }
    }
    public class LimitPropsContractResolver : DefaultContractResolver
    {
        string[] props = null;
        bool retain;
        public LimitPropsContractResolver(string[] props, bool retain = true)
        {
            this.props = props;
            this.retain = retain;
        }
        protected override System.Collections.Generic.IList<Newtonsoft.Json.Serialization.JsonProperty> CreateProperties(System.Type type, Newtonsoft.Json.MemberSerialization memberSerialization)
        {
            System.Collections.Generic.IList<Newtonsoft.Json.Serialization.JsonProperty> list = base.CreateProperties(type, memberSerialization);
            // retain true keeps only the listed property names; retain false keeps every property
            // except those. Example: props {"a"} on a type with a and b gives only a, or only b
            // when retain is false.
            return list.Where(p =>
            {
                if (retain)
                {
                    return props.Contains(p.PropertyName);
                }
                return !props.Contains(p.PropertyName);
            }).ToList();
        }
    }


    private static XJson instance;
    private JsonSerializerSettings jss_ = new JsonSerializerSettings();
    public static LimitPropsContractResolver lpcr = null;
    public static JsonSerializerSettings jss
    {
        get
        {
            // Created on first access with nulls omitted; this class never sets NullValueHandling
            // back to Include, so ToJson leaves out null members.
            if (instance == null)
            {
                instance = new XJson();
                instance.jss_.NullValueHandling = NullValueHandling.Ignore;
            }
            return instance.jss_;
        }
    }

    public static string ToJson(object obj, bool ignore = false)
    {
        if (obj == null)
        {
            return null;
        }
        // LevelDataArray values, or any call with ignore true, also omit members equal to their
        // default (0, false, null); every other call includes them.
        if (obj.GetType() == typeof(LevelDataArray) || ignore)
        {
            jss.DefaultValueHandling = DefaultValueHandling.Ignore;
            jss.NullValueHandling = NullValueHandling.Ignore;
        }
        else
        {
            jss.DefaultValueHandling = DefaultValueHandling.Include;
        }
        // lpcr applies to this one call; afterwards both it and the settings' resolver are reset,
        // so a caller must set lpcr right before each ToJson that needs filtering.
        if (lpcr != null)
        {
            jss.ContractResolver = lpcr;
        }
        string result = JsonConvert.SerializeObject(obj, jss);
        jss.ContractResolver = null;
        lpcr = null;
        return result;
    }
    public static T ToObject<T>(string json)
    {
        // Resets DefaultValueHandling, because ToJson may have left it at Ignore on the shared
        // settings.
        jss.DefaultValueHandling = DefaultValueHandling.Include;
        return JsonConvert.DeserializeObject<T>(json, jss);
    }
    public static object ToObject(Type type, string json)
    {
        jss.DefaultValueHandling = DefaultValueHandling.Include;
        return JsonConvert.DeserializeObject(json, type, jss);
    }

    public static T JsonObjectToData<T>(object obj)
    {
        // Converts a parsed JObject or JArray into T; any other input, including null or an
        // already typed object, yields default(T), for example null for a class or 0 for int.
        if (obj is JObject)
        {
            JObject o = (JObject)obj;
            return o.ToObject<T>();
        }
        if (obj is JArray)
        {
            JArray o = (JArray)obj;
            return o.ToObject<T>();
        }
        return default(T);
    }

    /// <summary>
    /// 将字符串加密
    /// </summary>
    public static string XEncrypt(string str)
    {
        return XOperation(str);
    }
    /// <summary>
    /// 将字符串解密
    /// </summary>
    public static string XDecrypt(string str)
    {
        return XOperation(str, true);
    }
    /// <summary>
    /// 通过加解密算法
    /// </summary>
    private static string XOperation(string str, bool reverse = false)
    {
        // The forward pass strips surrogate code units (characters outside the Basic Multilingual
        // Plane, such as most emoji) before shuffling, and the reverse pass does not, so
        // decrypting an encrypted text gives back the input minus those characters.
        if (str == null) { return str; }
        if (!reverse)
        {
            str = Regex.Replace(str, @"\p{Cs}", string.Empty);
        }
        char[] chars = str.ToArray();
        int lenght = chars.Length;
        int half = lenght / 2;
        // Strings shorter than three chars come back unchanged, after surrogate removal on the
        // forward path.
        if (lenght < 3) { return str; }
        int operationIndex, forIndex;
        // Each pass only swaps pairs of positions and so is its own inverse; running passes 0, 1,
        // 2 forward and 2, 1, 0 in reverse restores the text. Example: "abcdef" becomes "fedcba",
        // then "defabc", then "dbfaec", and the reverse steps give "abcdef" back.
        for (forIndex = 0; forIndex < 3; forIndex++)
        {
            if (reverse)
            {
                operationIndex = 2 - forIndex;
            }
            else
            {
                operationIndex = forIndex;
            }

            if (operationIndex == 0)
            {
                // Pass 0 reverses the whole array.
                for (int i = 0; i < half; i++)
                {
                    char temp = chars[lenght - i - 1];
                    chars[lenght - i - 1] = chars[i];
                    chars[i] = temp;
                }
            }
            else if (operationIndex == 1)
            {
                // Pass 1 swaps the first and third char of each full group of three; a trailing
                // group of one or two chars is left alone.
                for (int i = 0; i < lenght; i += 3)
                {
                    if (i + 2 < lenght)
                    {
                        char temp = chars[i + 2];
                        chars[i + 2] = chars[i];
                        chars[i] = temp;
                    }
                }
            }
            else if (operationIndex == 2)
            {
                // Pass 2 swaps each odd position below half with its mirror from the end; for
                // length 6, only position 1 swaps with position 4.
                for (int i = 1; i < half; i += 2)
                {
                    char temp = chars[lenght - i - 1];
                    chars[lenght - i - 1] = chars[i];
                    chars[i] = temp;
                }
            }
        }
        return new string(chars);
    }
}
