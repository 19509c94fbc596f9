/*
 * Wraps PlayerPrefs as a string store: values are turned into JSON with XJson on save and read
 * back on load, and errors are logged instead of thrown.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

public class InternalData  {

    /// <summary>The key of UI_GameDisplayPanel's saved state.</summary>
    public const string gdpd_file = "[GameDisplayPanelData]";

    public InternalData() {
    }

    /// <summary>
    /// 保存内部数据
    /// </summary>
    public static string Save(string name, object value) {
        // Returns the JSON that was written, or null when an exception occurs; the exception is
        // logged, not rethrown.
        try {
            string json = XJson.ToJson(value, false);

            Debug.Log("Save - " + json.Length + " - " + name);

            PlayerPrefs.SetString(name, json);
            return json;
        } catch (Exception e) {
            Debug.LogError("SaveInternalDataError:" + e.Message);
            return null;
        }
    }

    /// <summary>
    /// 删除内部数据
    /// </summary>
    /// <param name="name"></param>
    public static void Delete(string name) {
        // Delete and Clear have the same effect: the key is removed only when it exists, and a
        // missing key is a no-op.
        if (IsExists(name)) {
            PlayerPrefs.DeleteKey(name);
        }
    }

    /// <summary>
    /// 删除内部数据
    /// </summary>
    /// <param name="key"></param>
    public static void Clear(string key) {
        if (PlayerPrefs.HasKey(key)) {
            PlayerPrefs.DeleteKey(key);
        }
    }

    /// <summary>
    /// 判断内部数据是否存在
    /// </summary>
    public static bool IsExists(string key) {
        if (PlayerPrefs.HasKey(key)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 加载内部数据
    /// </summary>
    /// <returns></returns>
    public static T Load<T>(string name) {
        // Gives default(T), null for reference types, both when the key is missing and when its
        // text fails to deserialize, so AchievementData.Load treats both as no data.
        T t = default(T);
        try {
            if (PlayerPrefs.HasKey(name)) {
                var content = PlayerPrefs.GetString(name);
                t = XJson.ToObject<T>(content);
            }
        } catch (Exception e) {
            Debug.LogError("加载内部数据发生错误：" + e.Message);
        }
        return t;
    }

}
