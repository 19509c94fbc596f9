/*
 * Shows a notice that fades in, stays up, then fades out and destroys itself. Every Update moves
 * the shared alpha agt_ up, or down once isEnd is set, and copies it onto the background, label
 * and text. showTime counts down from creation and starts the fade-out when it runs out. It uses
 * unscaled time, so the notice keeps animating while the game's time scale is paused.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_UnlockFrame_New : MonoBehaviour
{
    public Image bg;
    public Text text;
    public Text label;

    /// <summary>
    /// Counted from creation, including the fade-in. With agt at 1 second, the notice is fully
    /// shown from about 1 s to 5 s and is destroyed at about 6 s.
    /// </summary>
    float showTime = 5f;

    Color initBGColor;
    Color initLabelColor;
    Color initTextColor;

    Color changeBGColor;
    Color changeLabelColor;
    Color changeTextColor;

    bool isEnd;
    /// <summary>
    /// Fade duration in seconds for both directions; each frame adds or subtracts unscaledDeltaTime
    /// / agt.
    /// </summary>
    float agt = 1f;
    float agt_;

    private void Start()
    {
        initBGColor = bg.color;
        initLabelColor = label.color;
        initTextColor = text.color;

        changeBGColor = new Color(initBGColor.r, initBGColor.g, initBGColor.b, 1f);
        changeLabelColor = new Color(initLabelColor.r, initLabelColor.g, initLabelColor.b, 1f);
        changeTextColor = new Color(initTextColor.r, initTextColor.g, initTextColor.b, 1f);

        MusicManager.CreateSound(MusicManager.Get("Button"), false);
    }
    private void Update()
    {
        // The block runs while fading in, and for the whole fade-out; once fully shown and not
        // ending, the colours are left alone.
        if (agt_ < 1f || (agt_ >= 1f && isEnd))
        {
            if (isEnd)
            {
                agt_ -= Time.unscaledDeltaTime / agt;
                if (agt_ <= 0f)
                {
                    Destroy(gameObject);
                }
            }
            else
            {
                agt_ += Time.unscaledDeltaTime / agt;
            }

            Color col = bg.color;
            col.a = agt_;
            bg.color = col;

            col = label.color;
            col.a = agt_;
            label.color = col;

            col = text.color;
            col.a = agt_;
            text.color = col;
        }
        if (showTime > 0f)
        {
            showTime -= Time.unscaledDeltaTime;
            if (showTime <= 0f)
            {
                // Alpha is reset to exactly 1 so the fade-out always starts from fully opaque and
                // lasts agt seconds.
                agt_ = 1f;
                isEnd = true;
            }
        }
    }
    public void SetText(string text)
    {
        this.text.text = text;
    }
    public void SetLabel(string text)
    {
        label.text = text;
    }
    public static UI_UnlockFrame_New Create(Transform parent)
    {
        UI_UnlockFrame_New it = OBJ.CreateUI("UI/UI_UnlockFrame_New", parent).GetComponent<UI_UnlockFrame_New>();
        return it;
    }
}
