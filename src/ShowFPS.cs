using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 显示FPS
/// A text in the corner showing the frame rate, kept across scenes; shown or removed by Run()
/// according to the "显示FPS" setting.
/// </summary>
public class ShowFPS : MonoBehaviour
{
    /// <summary>
    /// 刷新间隔(秒)
    /// </summary>
    const float updateInterval = 0.5f;

    static ShowFPS instance;

    Text text;
    int frames = 0;
    float elapsed = 0f;

    /// <summary>
    /// 按设置显示或关闭FPS
    /// </summary>
    public static void Run()
    {
        bool show = ExtendedSetInfoData.GetInstance().showFPS;
        if (show && !instance)
        {
            GameObject obj = new GameObject("ShowFPS");
            DontDestroyOnLoad(obj);
            instance = obj.AddComponent<ShowFPS>();
        }
        else if (!show && instance)
        {
            Destroy(instance.gameObject);
            instance = null;
        }
    }

    void Awake()
    {
        text = gameObject.AddComponent<Text>();
        text.fontSize = 14;
        text.alignment = TextAnchor.UpperLeft;
        text.color = Color.green;
        text.text = "FPS: --";
    }

    void Update()
    {
        // Real time, so the rate is still measured while the game is paused.
        frames++;
        elapsed += Time.unscaledDeltaTime;
        if (elapsed >= updateInterval)
        {
            text.text = "FPS: " + Mathf.RoundToInt(frames / elapsed);
            frames = 0;
            elapsed = 0f;
        }
    }
}
