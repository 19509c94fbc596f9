using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 弹幕
/// One line crossing the barrage panel from its right edge to its left in crossTime seconds, then
/// gone. obj names what the line stands for.
/// </summary>
public class UI_Barrage : MonoBehaviour
{
    /// <summary>
    /// Seconds a line takes to cross.
    /// </summary>
    public float crossTime = 8;
    public Text text;

    /// <summary>
    /// What the line stands for (e.g. the sign that sent it); set by its sender.
    /// </summary>
    [System.NonSerialized]
    public object obj;

    private float schedule;
    private float width;
    private float y;

    public static UI_Barrage Create(Transform parent)
    {
        return OBJ.CreateUI("UI/Game/UI_Barrage", parent).GetComponent<UI_Barrage>();
    }

    public void SetText(string content)
    {
        text.text = content;
    }

    public void SetColor(Color color)
    {
        text.color = color;
    }

    /// <summary>
    /// How far the line has crossed, 0 at the right edge to 1 at the left.
    /// </summary>
    public float GetSchedule()
    {
        return schedule;
    }

    /// <summary>
    /// Starts the crossing of a panel this wide, at height y.
    /// </summary>
    public void Run(float width, float y)
    {
        this.width = width;
        this.y = y;
        schedule = 0;
        UpdatePos();
    }

    void UpdatePos()
    {
        float textWidth = text.preferredWidth;
        float from = width / 2 + textWidth / 2;
        float to = -width / 2 - textWidth / 2;
        GetComponent<RectTransform>().anchoredPosition = new Vector2(Mathf.Lerp(from, to, schedule), y);
    }

    private void Update()
    {
        schedule += Time.unscaledDeltaTime / crossTime;
        if (schedule >= 1)
        {
            Destroy(gameObject);
            return;
        }
        UpdatePos();
    }
}
