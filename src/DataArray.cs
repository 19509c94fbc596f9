using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Base of the game's data collections (levels, units, items, triggers...). The entries saved in the game file
/// are in da; the built-in entries that LoadInternalData adds are kept apart and never saved.
/// Lookups search the saved entries first, then the built-in ones.
/// </summary>
[JsonConverter(typeof(DataArray.Converter))]
public class DataArray
{
    public delegate void D(DataArray da);

    /// <summary>
    /// 数据(保存在游戏文件内)
    /// </summary>
    public ObjectData[] da = new ObjectData[0];

    /// <summary>
    /// Old ids mapped to their current ones, so data saved with an old id still resolves.
    /// </summary>
    [JsonIgnore]
    public Dictionary<string, string> idCompatibleDic = new Dictionary<string, string>();

    /// <summary>
    /// While true, a failed lookup logs no error.
    /// </summary>
    [JsonIgnore]
    public bool closeNullError = false;

    /// <summary>
    /// Raised when LoadData has finished, also by the arrays that load files.
    /// </summary>
    public event D E_OnLoadDataEnd;

    private Type dataType = typeof(ObjectData);
    private readonly List<ObjectData> internalList = new List<ObjectData>();
    private int internalVersion;

    // The typed arrays handed out, kept until da or the built-in entries change.
    private Array dataCache;
    private ObjectData[] dataCacheDa;
    private Array allCache;
    private ObjectData[] allCacheDa;
    private int allCacheVersion = -1;

    public DataArray() { }

    /// <summary>
    /// 设置数据类型(决定从JSON读出的数据类型)
    /// </summary>
    public void SetType<T>() where T : ObjectData
    {
        dataType = typeof(T);
    }

    /// <summary>
    /// The saved entries as T; the same array on every call while da is unchanged.
    /// </summary>
    public T[] GetDataArray<T>() where T : ObjectData
    {
        if (da == null)
        {
            da = (ObjectData[])Array.CreateInstance(dataType, 0);
        }
        if (da is T[])
        {
            return (T[])da;
        }
        if (dataCacheDa != da || !(dataCache is T[]))
        {
            dataCache = Filter<T>(da, null);
            dataCacheDa = da;
        }
        return (T[])dataCache;
    }

    /// <summary>
    /// The built-in entries followed by the saved ones, as T; the same array on every call while neither changes.
    /// </summary>
    public T[] GetAllDataArray<T>() where T : ObjectData
    {
        if (internalList.Count == 0)
        {
            return GetDataArray<T>();
        }
        if (allCacheDa != da || allCacheVersion != internalVersion || !(allCache is T[]) || !CacheHoldsDa())
        {
            allCache = Filter<T>(internalList, da);
            allCacheDa = da;
            allCacheVersion = internalVersion;
        }
        return (T[])allCache;
    }

    /// <summary>
    /// All entries that the current game allows (GameData.GameInternalData).
    /// </summary>
    public T[] GetAllAvailableDataArray<T>() where T : ObjectData
    {
        T[] all = GetAllDataArray<T>();
        GameData gd = GameData.GetInstance();
        if (gd == null)
        {
            return all;
        }
        List<T> list = new List<T>();
        for (int i = 0; i < all.Length; i++)
        {
            if (gd.GameInternalData.DataIsAvailable(all[i]))
            {
                list.Add(all[i]);
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// The entry with this id (saved ones first, then built-in ones), following idCompatibleDic for old ids.
    /// </summary>
    public T GetData<T>(string id) where T : ObjectData
    {
        if (id == null)
        {
            return null;
        }
        T t = Find<T>(id);
        if (t == null && idCompatibleDic != null && idCompatibleDic.ContainsKey(id))
        {
            t = Find<T>(idCompatibleDic[id]);
        }
        if (t == null && !closeNullError)
        {
            Debug.LogError("找不到数据:" + id + " (" + GetType().Name + ")");
        }
        return t;
    }

    /// <summary>
    /// 所有分类(按出现顺序)
    /// </summary>
    public ClassifyData[] GetAllClassifyData()
    {
        return ClassifyData.Create(GetAllDataArray<ObjectData>());
    }

    /// <summary>
    /// 所有可用分类
    /// </summary>
    public ClassifyData[] GetAllAvailableClassifyData()
    {
        return ClassifyData.Create(GetAllAvailableDataArray<ObjectData>());
    }

    /// <summary>
    /// Rebuilds the built-in entries, then reports the end.
    /// </summary>
    public virtual void LoadData()
    {
        ClearInternalData();
        LoadInternalData();
        OnLoadDataEnd();
    }

    /// <summary>
    /// Adds the built-in entries; subclasses call the base first, then AddInternalData.
    /// </summary>
    public virtual void LoadInternalData()
    {
    }

    /// <summary>
    /// Adds a built-in entry and marks it (IsInternalData, CanEdit).
    /// </summary>
    public void AddInternalData(ObjectData od, bool isInternalData = true, bool canEdit = false)
    {
        if (od == null)
        {
            return;
        }
        od.IsInternalData = isInternalData;
        od.CanEdit = canEdit;
        internalList.Add(od);
        internalVersion++;
    }

    protected void ClearInternalData()
    {
        internalList.Clear();
        internalVersion++;
    }

    /// <summary>
    /// Raises E_OnLoadDataEnd.
    /// </summary>
    protected void OnLoadDataEnd()
    {
        if (E_OnLoadDataEnd != null)
        {
            E_OnLoadDataEnd(this);
        }
    }

    /// <summary>
    /// Whether the cached whole array still ends with exactly the entries of da (they may be replaced in place).
    /// </summary>
    private bool CacheHoldsDa()
    {
        int n = da == null ? 0 : da.Length;
        if (allCache.Length != internalList.Count + n)
        {
            return false;
        }
        for (int i = 0; i < n; i++)
        {
            if (!ReferenceEquals(allCache.GetValue(internalList.Count + i), da[i]))
            {
                return false;
            }
        }
        return true;
    }

    private T Find<T>(string id) where T : ObjectData
    {
        if (da != null)
        {
            for (int i = 0; i < da.Length; i++)
            {
                if (da[i] != null && da[i].id == id && da[i] is T)
                {
                    return (T)da[i];
                }
            }
        }
        for (int i = 0; i < internalList.Count; i++)
        {
            if (internalList[i].id == id && internalList[i] is T)
            {
                return (T)internalList[i];
            }
        }
        return null;
    }

    private static T[] Filter<T>(IEnumerable<ObjectData> a, IEnumerable<ObjectData> b) where T : ObjectData
    {
        List<T> list = new List<T>();
        foreach (IEnumerable<ObjectData> e in new IEnumerable<ObjectData>[] { a, b })
        {
            if (e == null)
            {
                continue;
            }
            foreach (ObjectData od in e)
            {
                if (od is T)
                {
                    list.Add((T)od);
                }
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// Reads a data array from JSON: the other members as usual, da as an array of the type set by SetType, so
    /// every entry comes back as its own class (LevelData, UnitData...). Writing is plain.
    /// </summary>
    public class Converter : JsonConverter
    {
        public override bool CanWrite { get { return false; } }

        public override bool CanConvert(Type objectType)
        {
            return typeof(DataArray).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            JObject jo = JObject.Load(reader);
            DataArray target = existingValue as DataArray;
            if (target == null || !objectType.IsInstanceOfType(target))
            {
                target = (DataArray)Activator.CreateInstance(objectType);
            }
            JToken daToken = jo["da"];
            jo.Remove("da");
            using (JsonReader r = jo.CreateReader())
            {
                serializer.Populate(r, target);
            }
            if (daToken is JArray)
            {
                ObjectData[] a = (ObjectData[])daToken.ToObject(target.dataType.MakeArrayType(), serializer);
                if (Array.IndexOf(a, null) >= 0)
                {
                    // A null entry ("da":[null]) is dropped, so lookups and the typed arrays never meet one.
                    List<ObjectData> list = new List<ObjectData>(a);
                    list.RemoveAll(x => x == null);
                    a = (ObjectData[])Array.CreateInstance(target.dataType, list.Count);
                    list.CopyTo(a);
                }
                target.da = a;
            }
            return target;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
