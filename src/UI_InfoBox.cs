using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 信息框
/// A message window with a label, a text and one close button. The button can be locked for a
/// minimum time (a countdown shows on it), hidden, renamed or recoloured; the box can close itself
/// after a time, or report a time running out. Closing it in any way raises E_OnClose.
/// </summary>
public class UI_InfoBox : MonoBehaviour
{
    public Text labelText;
    public Text contentText;
    public Button closeButton;
    public Text buttonText;

    /// <summary>
    /// Raised once when the box closes, by its button, the escape key or Close().
    /// </summary>
    public event Data.D_Void E_OnClose;
    /// <summary>
    /// Raised when the time set by SetTimer runs out.
    /// </summary>
    public event Data.D_Void E_OnTimerExpires;

    private string buttonLabel;
    private float minShowTime;
    private float closeTime;
    private float timer;
    private bool isClose;
    private UI_NodeManager nm;

    private void Awake()
    {
        buttonLabel = buttonText.text;
        nm = GetComponent<UI_NodeManager>();
        if (nm != null)
        {
            nm.E_OnClose += OnClickCloseButton;
            nm.SetCurrentNode(closeButton.GetComponent<UI_Node>(), false);
        }
    }

    public static UI_InfoBox Create(string label, string content)
    {
        UI_InfoBox ib = OBJ.CreateUI("UI/UI_InfoBox").GetComponent<UI_InfoBox>();
        UI_Panel.Create(ib.transform);
        ib.SetLabel(label);
        ib.SetContent(content);
        return ib;
    }

    public void SetLabel(string label)
    {
        labelText.text = label;
    }

    public void SetContent(string content)
    {
        contentText.text = content;
    }

    public string GetContent()
    {
        return contentText.text;
    }

    /// <summary>
    /// Locks the close button for this many seconds (0 unlocks it). Close() still works.
    /// </summary>
    public void SetMinShowTime(float time)
    {
        minShowTime = time;
        UpdateButton();
    }

    /// <summary>
    /// Closes the box after this many seconds.
    /// </summary>
    public void SetCloseTime(float time)
    {
        closeTime = time;
    }

    /// <summary>
    /// Raises E_OnTimerExpires after this many seconds.
    /// </summary>
    public void SetTimer(float time)
    {
        timer = time;
    }

    public void SetButtonText(string text)
    {
        buttonLabel = text;
        UpdateButton();
    }

    public void SetButtonColor(Color color)
    {
        closeButton.image.color = color;
    }

    public void SetCloseButtonActive(bool be)
    {
        closeButton.gameObject.SetActive(be);
    }

    /// <summary>
    /// The close button (and the escape key) closes the box once the minimum time is over.
    /// </summary>
    public void OnClickCloseButton()
    {
        if (!closeButton.gameObject.activeInHierarchy || minShowTime > 0)
        {
            return;
        }
        Close();
    }

    public void Close()
    {
        if (isClose)
        {
            return;
        }
        isClose = true;
        if (E_OnClose != null)
        {
            E_OnClose();
        }
        Destroy(gameObject);
    }

    void UpdateButton()
    {
        if (minShowTime > 0)
        {
            closeButton.interactable = false;
            buttonText.text = buttonLabel + "(" + Mathf.CeilToInt(minShowTime) + ")";
        }
        else
        {
            closeButton.interactable = true;
            buttonText.text = buttonLabel;
        }
    }

    /// <summary>
    /// Unscaled time: the box counts down while the game is paused too.
    /// </summary>
    private void Update()
    {
        if (minShowTime > 0)
        {
            minShowTime -= Time.unscaledDeltaTime;
            if (minShowTime < 0)
            {
                minShowTime = 0;
            }
            UpdateButton();
        }
        if (timer > 0)
        {
            timer -= Time.unscaledDeltaTime;
            if (timer <= 0 && E_OnTimerExpires != null)
            {
                E_OnTimerExpires();
            }
        }
        if (closeTime > 0)
        {
            closeTime -= Time.unscaledDeltaTime;
            if (closeTime <= 0)
            {
                Close();
            }
        }
    }
}
