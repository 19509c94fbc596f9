/*
 * Gives a UI element a slow back-and-forth rotation, a timed sprite swap, and helpers for its
 * image, colour and label. On Start it registers with UI_WidgetManager and restores an anchored
 * position saved in InternalData under its id.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Widget : MonoBehaviour
{
    public string id;

    private float initMaxRange;
    private float maxRange = 1.5f;
    private float currentRange;
    private float swingSpeed = 1;

    private Vector2 initPos;

    public void RePos()
    {
        GetComponent<RectTransform>().anchoredPosition = initPos;
    }

    Sprite initSprite;
    float reSpriteTime;

    public void ReplaceSprite(Sprite sp, float reTime = -1)
    {
        if (GetComponent<Image>() == null) return;
        initSprite = GetComponent<Image>().sprite;
        GetComponent<Image>().sprite = sp;
        // Only a positive reTime schedules Update to put back the sprite saved here.
        if (reTime > 0) reSpriteTime = reTime;
    }

    public void SetColor(Color c)
    {
        if (GetComponent<Image>() == null) return;
        // default(Color) is treated as no colour and becomes white.
        if (c == default(Color)) c = Color.white;
        GetComponent<Image>().color = c;
    }

    public void RunScaleTween()
    {

    }

    public void SetSprite(Sprite sp)
    {
        var img = GetComponent<Image>();
        if (img != null)
        {
            if(sp == null)
            {
                // A null sprite hides the image instead of showing an empty one.
                img.enabled = false;
            }
            else
            {
                img.enabled = true;
                img.sprite = sp;
            }
        }
    }

    public void SetText(string text)
    {
        var tb = GetComponentInChildren<Text>();
        if (tb != null) tb.text = text;
    }

    public void SetTextColor(Color c)
    {
        var tb = GetComponentInChildren<Text>();
        if (tb != null) tb.color = c;
    }

    private void Awake()
    {
        initPos = GetComponent<RectTransform>().anchoredPosition;
    }

    private void Start()
    {
        UI_WidgetManager.AddWidget(this);
        initMaxRange = maxRange;

        VectorData vd = InternalData.Load<VectorData>("[Widget]" + id);
        if(vd != null)
        GetComponent<RectTransform>().anchoredPosition = vd.ToVector2();
    }

	private void Update () {
        // Rotation runs at swingSpeed degrees per second, and after currentRange passes maxRange
        // the direction flips. The first flip doubles maxRange from 1.5 to 3: the element turns
        // 1.5 one way from rest, then swings 3 degrees each time, centred on the rest angle.
        if (currentRange > maxRange)
        {
            swingSpeed *= -1;
            currentRange = 0;
            if (maxRange == initMaxRange)
            {
                maxRange *= 2;
            }
        }

        if(reSpriteTime > 0)
        {
            reSpriteTime -= Time.deltaTime;
            if(reSpriteTime <= 0)
            {
                GetComponent<Image>().sprite = initSprite;
            }
        }

        float v = swingSpeed * Time.deltaTime;
        currentRange += Mathf.Abs(v);

        transform.Rotate(new Vector3(0, 0, v));

	}
}
