using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 过渡面板
/// A screen-wide colour that turns from the start colour to the end colour in the given time,
/// runs the callback (the screen is covered then), turns back in the same time and goes. By
/// default it fades to black and back.
/// </summary>
public class UI_FilterPanel : MonoBehaviour
{
    public Image image;

    private Color startColor = new Color(0, 0, 0, 0);
    private Color endColor = new Color(0, 0, 0, 1);
    private float time;
    private float time_;
    private bool isBack;
    private Data.D_Void callback;

    public static UI_FilterPanel Create(float time, Data.D_Void callback = null)
    {
        UI_FilterPanel fp = OBJ.CreateUI("UI/Game/UI_FilterPanel").GetComponent<UI_FilterPanel>();
        fp.transform.SetAsLastSibling();
        fp.time = time;
        fp.callback = callback;
        fp.image.color = fp.startColor;
        return fp;
    }

    public void SetStartColor(Color color)
    {
        startColor = color;
        UpdateColor();
    }

    public void SetEndColor(Color color)
    {
        endColor = color;
        UpdateColor();
    }

    void UpdateColor()
    {
        float t = time > 0 ? Mathf.Clamp01(time_ / time) : 1;
        image.color = isBack ? Color.Lerp(endColor, startColor, t) : Color.Lerp(startColor, endColor, t);
    }

    /// <summary>
    /// Unscaled time: the game is usually paused during the change.
    /// </summary>
    private void Update()
    {
        time_ += Time.unscaledDeltaTime;
        UpdateColor();
        if (time_ < time)
        {
            return;
        }
        if (!isBack)
        {
            isBack = true;
            time_ = 0;
            if (callback != null)
            {
                callback();
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
