/*
 * Lazy singleton kept across scene loads whose IsQuit flag reports whether application quit has
 * begun; OnApplicationQuit sets it and Start clears it. The flag is static, so reading IsQuit
 * needs no instance.
 */
using UnityEngine;

/// <summary>
/// 游戏管理器
/// </summary>
public class GameManager : MonoBehaviour
{
    private static GameManager instance = null;

    private static bool isQuit=false;           //是否正在退出

    public static GameManager GetInstance()
    {
        if (instance == null)
        {
            instance = new GameObject("GameManager").AddComponent<GameManager>();
            DontDestroyOnLoad(instance.gameObject);
        }
        return instance;
    }

    private void OnApplicationQuit()
    {
        isQuit = true;
    }

    private void Start()
    {
        isQuit = false;
    }

    public static bool IsQuit
    {
        get
        {
            return isQuit;
        }
    }
}
