using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 对话框
/// The one dialog line at the bottom of the screen: a speaker's name and the text, typed out at
/// the show speed. Next (or a click) first shows the whole text, then closes the dialog; with a show
/// time the dialog also closes that long after the text is complete.
/// </summary>
public class UI_DialogBox : MonoBehaviour
{
    /// <summary>
    /// Speaker of system dialogs: the guide.
    /// </summary>
    const string SystemName = "爱可丝";

    public Text nameText;
    public Text contentText;

    private static UI_DialogBox instance;

    private string content = string.Empty;
    /// <summary>
    /// Characters per second; 0 or less shows the text at once.
    /// </summary>
    private float showSpeed;
    /// <summary>
    /// Seconds the complete text stays; 0 or less keeps it.
    /// </summary>
    private float showTime;
    private float showCount;
    private float showTime_;

    /// <summary>
    /// A unit speaks: its name heads the dialog.
    /// </summary>
    public static UI_DialogBox Create_Unit(Unit unit, string content)
    {
        string name = unit != null && unit.UD != null ? unit.UD.name : string.Empty;
        return Create(name, content);
    }

    /// <summary>
    /// The guide speaks.
    /// </summary>
    public static UI_DialogBox Create_System(string content)
    {
        return Create(SystemName, content);
    }

    /// <summary>
    /// Shows a dialog, in place of the one open.
    /// </summary>
    static UI_DialogBox Create(string name, string content)
    {
        if (instance == null)
        {
            instance = OBJ.CreateUI("UI/Game/UI_DialogBox").GetComponent<UI_DialogBox>();
        }
        instance.nameText.text = name;
        instance.content = content ?? string.Empty;
        instance.showCount = 0;
        instance.showTime_ = 0;
        instance.UpdateText();
        return instance;
    }

    public static bool IsOpen()
    {
        return instance != null;
    }

    /// <summary>
    /// Shows the rest of the text, or closes the dialog when all of it is shown.
    /// </summary>
    public static void Next()
    {
        if (instance == null)
        {
            return;
        }
        if (!instance.IsShowEnd())
        {
            instance.showCount = instance.content.Length;
            instance.UpdateText();
        }
        else
        {
            Close();
        }
    }

    public static void Close()
    {
        if (instance != null)
        {
            Destroy(instance.gameObject);
            instance = null;
        }
    }

    public void SetShowTime(float time)
    {
        showTime = time;
        showTime_ = 0;
    }

    public void SetShowSpeed(float speed)
    {
        showSpeed = speed;
        UpdateText();
    }

    /// <summary>
    /// A click on the dialog.
    /// </summary>
    public void OnClick()
    {
        Next();
    }

    bool IsShowEnd()
    {
        return showSpeed <= 0 || showCount >= content.Length;
    }

    void UpdateText()
    {
        contentText.text = IsShowEnd() ? content : content.Substring(0, (int)showCount);
    }

    private void Update()
    {
        if (!IsShowEnd())
        {
            showCount += showSpeed * Time.unscaledDeltaTime;
            UpdateText();
        }
        else if (showTime > 0)
        {
            showTime_ += Time.unscaledDeltaTime;
            if (showTime_ >= showTime)
            {
                Close();
            }
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
