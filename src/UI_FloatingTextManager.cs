using UnityEngine;

/// <summary>
/// 漂浮文字管理
/// Makes floating texts. The manager is an object of the scene, created on first use, so the
/// texts go with the scene.
/// </summary>
public class UI_FloatingTextManager : MonoBehaviour
{
    private static UI_FloatingTextManager instance;

    static UI_FloatingTextManager GetInstance()
    {
        if (instance == null)
        {
            instance = new GameObject("UI_FloatingTextManager").AddComponent<UI_FloatingTextManager>();
        }
        return instance;
    }

    /// <summary>
    /// A text at the world origin, to be placed by SetPos or SetScreenPos.
    /// </summary>
    public static UI_FloatingText CreateFloatingText(string text)
    {
        UI_FloatingText ft = OBJ.Create("UI/Game/UI_FloatingText", GetInstance().transform).GetComponent<UI_FloatingText>();
        ft.SetText(text);
        return ft;
    }

    /// <summary>
    /// A text that follows target.
    /// </summary>
    public static UI_FloatingText CreateFloatingText(string text, Transform target)
    {
        UI_FloatingText ft = CreateFloatingText(text);
        ft.SetTarget(target);
        return ft;
    }

    /// <summary>
    /// A text that follows a unit and shows in the unit's level.
    /// </summary>
    public static UI_FloatingText CreateFloatingText(string text, Unit unit)
    {
        UI_FloatingText ft = CreateFloatingText(text);
        ft.SetTarget_Unit(unit);
        return ft;
    }

    /// <summary>
    /// A text at a world point.
    /// </summary>
    public static UI_FloatingText CreateFloatingText(string text, Vector2 pos)
    {
        UI_FloatingText ft = CreateFloatingText(text);
        ft.SetPos(pos);
        return ft;
    }
}
