/*
 * Turns identifiers such as type and parameter names into Chinese display text using fixed lookup
 * tables. Get translates a whole word case-insensitively, and Replace substitutes every known key
 * inside a longer string. GetEditorValue uses a separate, case-sensitive table of editor field
 * names, reached through the lazily created instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 语言类(单例模式)
/// 提供语言替换功能
/// </summary>
public class Language
{
    private static Language instance = null;
    
    /// <summary>
    /// Keys are all lower case because Get and Replace lower-case their input before matching.
    /// </summary>
    private static Dictionary<string, string> dic = new Dictionary<string, string>
    {
        { "system.int32","整数"},                                 // 整数
        { "system.double","实数"},                                // 实数
        { "system.float","实数"},                                 // 实数（上面两个区别不大）
        { "system.string","文本"},                                // 字符串类型
        { "unityengine.vector3","三维向量"},                      // 三维向量类型
        { "unityengine.vector2","二维向量"},                      // 二维向量类型

        { "sk","技能"},                                           // 技能类型
        { "node","没有"},                                         // node
        { "unit","单位"},                                         // 单位（Unit）
        { "targetunit","目标单位"},                               // 目标单位（Unit）
        { "unitdata","单位类型"},                                 // 单位类型
        { "set","设置"},                                          // 设置
        { "get","获取"},                                          // 获取

        { "pos","坐标"},                                          // 坐标
        { "rotate","旋转"},                                       // 旋转
        { "scale","缩放"},                                        // 缩放
        { "kill","杀死"},                                         // 杀死
        { "depth","深度"},                                        // 深度
        { "value","值"},                                          // 值
        { "targetvalue","目标值"},                                // 目标值
        { "number","数字"},                                       // 数字
        { "targetnumber","目标数字"},                             // 目标数字

        { "comparisonoperator","比较运算符"},                     // 比较运算符

        { "time","时间"},                                         // 时间

        { "playerid","玩家索引"},                                 // 玩家索引

        { "resourcename","资源名字"},                             // 资源名字
        { "type","类型"},                                         // 类型
        { "isequal","是否相等"},                                   //是否相等
    };

    // 以下用于编辑器加载
    private Dictionary<string, string> editorDic = new Dictionary<string, string>()
    {
        {"name","名字"},
        {"iconPath","图标"},
        {"placeType","放置类型（分类）"},
        {"skill","技能"},
        {"describe","描述"}
    };

    /// <summary>
    /// Private, so the only instance is the one GetInstance creates, which GetEditorValue relies on
    /// for editorDic.
    /// </summary>
    private Language()
    {

    }
    
    /// <summary>
    /// 外部获取（如果没有从字典中找到则返回原始值）
    /// </summary>
    public static string Get(string str)
    {
        // str must not be null, since ToLower is called on it.
        string key = str.ToLower();

        if (dic.ContainsKey(key))
        {
            return dic[key];
        }

        // On a miss the original, un-lowered string comes back: Get("Foo") gives "Foo", while
        // Get("POS") gives 坐标.
        return str;
    }

    /// <summary>
    /// 字符串提换
    /// </summary>
    public static string Replace(string str)
    {
        // The whole result stays lower case, including parts that match no key.
        str = str.ToLower();

        // Longest keys go first so compound keys win over their parts: "TargetValue" becomes 目标值
        // rather than "target值". Shorter keys can still match inside other words, e.g. "set"
        // within "reset".
        foreach (string key in dic.Keys.OrderByDescending(k => k.Length))
        {
            str = str.Replace(key, dic[key]);
        }

        return str;
    }



    /// <summary>
    /// 获取实例
    /// </summary>
    public static Language GetInstance()
    {
        if (instance == null)
        {
            instance = new Language();
        }

        return instance;
    }




    /// <summary>
    /// 获得数据描述表的值（如果没有找到则返回key）
    /// </summary>
    /// <param name="key">索引</param>
    public static string GetEditorValue(string key)
    {
        // Case-sensitive, unlike Get: "iconPath" matches, but "iconpath" is returned unchanged.
        if (GetInstance().editorDic.ContainsKey(key))
        {
            return GetInstance().editorDic[key];
        }
        else
        {
            return key;
        }
    }


}
