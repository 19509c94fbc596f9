/*
 * Instantiates prefabs loaded from Resources. Create parents the copy only when a parent is given.
 * CreateUI looks for a UI parent in this order: the given one, then UIParent, then the object
 * tagged UI_GameEditor, then the root canvas of any canvas found. Both return null when the
 * resource is missing.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// OBJ类(无实例)
/// 负责对象的基础操作
/// </summary>
public class OBJ
{
    /// <summary>
    /// UI的父节点
    /// 当使用CreateUI方法时出现错误可以设置此类
    /// </summary>
    public static Transform UIParent = null;

    /// <summary>
    /// 创建对象
    /// </summary>
    /// <param name="path">资源路径.</param>
    /// <param name="parent">父节点.</param>
    public static GameObject Create(string path, Transform parent = null)
    {
        GameObject obj = Resources.Load<GameObject>(path);

        if (obj)
        {
            obj = Object.Instantiate(obj);

            //设置父节点
            if (parent)
            {
                // SetParent with one argument keeps the copy's world position.
                obj.transform.SetParent(parent);
            }
        }

        return obj;
    }

    /// <summary>
    /// 创建UI对象
    /// </summary>
    /// <param name="path">资源路径.</param>
    /// <param name="parent">父节点.</param>
    public static GameObject CreateUI(string path, Transform parent = null)
    {
        // An explicit parent always wins over UIParent.
        if (UIParent != null && parent == null) parent = UIParent;
        
        GameObject obj = Resources.Load<GameObject>(path);

        if (obj)
        {
            if(parent == null)
            {
                GameObject editor = GameObject.FindWithTag("UI_GameEditor");

                if (editor)
                {
                    parent = editor.transform;
                }
                else
                {
                    Canvas c = Object.FindObjectOfType<Canvas>();
                    // If the found canvas is nested, climb to the canvas on its root object.
                    if (c && c.transform.root.GetComponent<Canvas>()) c = c.transform.root.GetComponent<Canvas>();
                    if (c)
                    {
                        parent = c.transform;
                    }
                }

            }


            obj = Object.Instantiate(obj);


            //设置父节点
            if (parent)
            {
                // Passing false keeps the prefab's local position, rotation and scale relative to
                // the new parent instead of preserving its world position.
                obj.transform.SetParent(parent, false);
            }
        }

        return obj;
    }

}
