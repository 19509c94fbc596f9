using UnityEngine;

/// <summary>
/// 预制体管理
/// Makes the game's effects (SE_Jump, SE_Death, SE_Gold, SE_Item ...) from their views
/// (Resources/Prefab/&lt;name&gt;).
/// </summary>
public static class PrefabManager
{
    /// <summary>
    /// The folder of the effects' views in Resources.
    /// </summary>
    const string PrefabPath = "Prefab/";

    /// <summary>
    /// Makes the effect at pos; it is destroyed after time seconds (0: it stays). Null when there is no
    /// such effect.
    /// </summary>
    public static GameObject CreatePrefab(string name, Vector3 pos, float time = 0f)
    {
        GameObject go = OBJ.Create(PrefabPath + name);
        if (go == null)
        {
            Debug.LogError("没有找到预制体：" + name);
            return null;
        }
        go.transform.position = pos;
        if (time > 0)
        {
            Object.Destroy(go, time);
        }
        return go;
    }

    /// <summary>
    /// Makes the effect on parent (at its place; it goes with it). Null when there is no such effect.
    /// </summary>
    public static GameObject CreatePrefab(string name, Transform parent)
    {
        GameObject go = OBJ.Create(PrefabPath + name, parent);
        if (go == null)
        {
            Debug.LogError("没有找到预制体：" + name);
            return null;
        }
        go.transform.localPosition = Vector3.zero;
        return go;
    }
}
