using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One entry of a UI_SelectPanel: a button with a text (and an optional icon) that carries a string
/// value and any object. Clicking it selects it in its panel; it can also count down a lifetime,
/// answer a keyboard shortcut and report a double click.
/// Subclasses hook in through OnAwake, OnUpdate and OnUseKeySelectNode.
/// </summary>
public class UI_SelectFrame : MonoBehaviour
{
    /// <summary>
    /// The object this entry stands for.
    /// </summary>
    public object obj;
    /// <summary>
    /// The value of this entry; Add(string) sets it to the text.
    /// </summary>
    public string value;

    public Text text;
    public Button button;
    public UI_Node node;
    public Image iconImage;
    /// <summary>
    /// Background of the entry (SetColor, SetAlpha); the button's image when not set.
    /// </summary>
    public Image bgImage;
    /// <summary>
    /// Shown while the entry is the panel's current selection.
    /// </summary>
    public GameObject selectMark;
    /// <summary>
    /// Shows the keyboard shortcut when it is set with showText.
    /// </summary>
    public Text keyText;

    public delegate void D_Callback(UI_SelectFrame sf);
    public delegate bool D_SelectCondition(UI_SelectFrame sf);

    /// <summary>
    /// Raised when the entry is clicked twice within doubleClickTime.
    /// </summary>
    public event D_Callback E_DoubleClickCallback;
    /// <summary>
    /// Raised when the time set by SetTime runs out.
    /// </summary>
    public event D_Callback E_OnTimeEnd;
    /// <summary>
    /// Every condition must hold for the entry to be selected.
    /// </summary>
    public D_SelectCondition De_SelectCondition;

    /// <summary>
    /// The panel that holds this entry (set by UI_SelectPanel.Add).
    /// </summary>
    [System.NonSerialized]
    public UI_SelectPanel panel;

    private bool active = true;
    private bool isSelected;
    private bool isAwake;

    private float time_ = -1;

    private float doubleClickTime = 0.3f;
    private float lastClickTime = -1;

    private KeyCode shortcut = KeyCode.None;

    private UI_NodeManager nm;

    /// <summary>
    /// Whether OnAwake has run (it runs once).
    /// </summary>
    protected bool IsAwake
    {
        get { return isAwake; }
    }

    private void Awake()
    {
        OnAwake();
    }

    /// <summary>
    /// An entry made under an inactive parent is set up before its first use.
    /// </summary>
    void EnsureAwake()
    {
        if (!isAwake)
        {
            OnAwake();
        }
    }

    /// <summary>
    /// Finds the parts the view did not wire and binds the button. Subclasses call it first.
    /// </summary>
    public virtual void OnAwake()
    {
        if (isAwake)
        {
            return;
        }
        isAwake = true;

        if (button == null)
        {
            button = GetComponent<Button>();
        }
        if (text == null)
        {
            text = GetComponentInChildren<Text>(true);
        }
        if (node == null)
        {
            node = GetComponent<UI_Node>();
        }
        if (bgImage == null)
        {
            bgImage = GetComponent<Image>();
        }
        if (button != null)
        {
            button.onClick.AddListener(OnClick);
        }
        if (selectMark != null)
        {
            selectMark.SetActive(isSelected);
        }
    }

    private void Start()
    {
        // Keyboard navigation: the node manager above this entry reports which node the keys
        // landed on.
        nm = GetComponentInParent<UI_NodeManager>();
        if (nm != null)
        {
            nm.E_OnUseKeySelectNode += OnNodeManagerSelectNode;
        }
    }

    private void OnDestroy()
    {
        if (nm != null)
        {
            nm.E_OnUseKeySelectNode -= OnNodeManagerSelectNode;
        }
        if (panel != null)
        {
            panel.OnFrameDestroy(this);
        }
    }

    private void OnNodeManagerSelectNode(UI_Node n)
    {
        if (n != null && node != null && n == node)
        {
            OnUseKeySelectNode(n);
        }
    }

    private void Update()
    {
        if (time_ > 0)
        {
            time_ -= Time.deltaTime;
            if (time_ <= 0)
            {
                time_ = -1;
                if (E_OnTimeEnd != null)
                {
                    E_OnTimeEnd(this);
                }
            }
        }

        if (lastClickTime > 0)
        {
            lastClickTime -= Time.unscaledDeltaTime;
        }

        if (shortcut != KeyCode.None && XInput.IsPressKey(shortcut, 0))
        {
            OnClick();
        }

        OnUpdate();
    }

    /// <summary>
    /// Runs every frame after the entry's own timers.
    /// </summary>
    public virtual void OnUpdate()
    {
    }

    /// <summary>
    /// Called when keyboard or gamepad navigation lands on this entry's node. An entry only takes
    /// the focus; subclasses that act on focus override it.
    /// </summary>
    public virtual void OnUseKeySelectNode(UI_Node n)
    {
    }

    /// <summary>
    /// Selects this entry in its panel. Two clicks within doubleClickTime also raise the double
    /// click.
    /// </summary>
    public virtual void OnClick()
    {
        if (!CanSelect())
        {
            return;
        }

        bool isDouble = lastClickTime > 0;
        lastClickTime = isDouble ? -1 : doubleClickTime;

        if (panel != null)
        {
            panel.Select(this);
        }

        if (isDouble)
        {
            if (E_DoubleClickCallback != null)
            {
                E_DoubleClickCallback(this);
            }
            if (panel != null)
            {
                panel.OnDoubleClickFrame(this);
            }
        }
    }

    /// <summary>
    /// An entry can be selected while it is active, interactable and every select condition holds.
    /// </summary>
    public bool CanSelect()
    {
        if (!active)
        {
            return false;
        }
        if (button != null && !button.interactable)
        {
            return false;
        }
        if (De_SelectCondition != null)
        {
            foreach (D_SelectCondition c in De_SelectCondition.GetInvocationList())
            {
                if (!c(this))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Sets the text and makes it the value too.
    /// </summary>
    public void Set(string str)
    {
        SetText(str);
        value = str;
    }

    public void SetText(string str)
    {
        EnsureAwake();
        if (text != null)
        {
            text.text = str;
        }
    }

    public string GetText()
    {
        EnsureAwake();
        if (text != null)
        {
            return text.text;
        }
        return null;
    }

    public void SetTextColor(Color color)
    {
        EnsureAwake();
        if (text != null)
        {
            text.color = color;
        }
    }

    /// <summary>
    /// Colour of the name, the same text as SetText.
    /// </summary>
    public void SetNameTextColor(Color color)
    {
        SetTextColor(color);
    }

    public void SetTextAlpha(float a)
    {
        EnsureAwake();
        if (text != null)
        {
            Color c = text.color;
            c.a = a;
            text.color = c;
        }
    }

    /// <summary>
    /// Colour of the background.
    /// </summary>
    public void SetColor(Color color)
    {
        EnsureAwake();
        Image image = GetBGImage();
        if (image != null)
        {
            image.color = color;
        }
    }

    public void SetAlpha(float a)
    {
        EnsureAwake();
        Image image = GetBGImage();
        if (image != null)
        {
            Color c = image.color;
            c.a = a;
            image.color = c;
        }
    }

    Image GetBGImage()
    {
        if (bgImage != null)
        {
            return bgImage;
        }
        if (button != null)
        {
            return button.image;
        }
        return null;
    }

    /// <summary>
    /// Shows a sprite and a name.
    /// </summary>
    public void SetObject(Sprite sprite, string name)
    {
        EnsureAwake();
        if (iconImage != null)
        {
            iconImage.sprite = sprite;
        }
        SetText(name);
    }

    public void SetIconAlpha(float a)
    {
        EnsureAwake();
        if (iconImage != null)
        {
            Color c = iconImage.color;
            c.a = a;
            iconImage.color = c;
        }
    }

    public void SetInteractable(bool be)
    {
        EnsureAwake();
        if (button != null)
        {
            button.interactable = be;
        }
    }

    public bool GetInteractable()
    {
        EnsureAwake();
        if (button != null)
        {
            return button.interactable;
        }
        return active;
    }

    /// <summary>
    /// An inactive entry stays in the list, greyed out, and cannot be selected.
    /// </summary>
    public void SetActive(bool be)
    {
        EnsureAwake();
        active = be;
        if (button != null)
        {
            button.interactable = be;
        }
        SetTextAlpha(be ? 1 : 0.35f);
        SetIconAlpha(be ? 1 : 0.35f);
    }

    public bool GetActive()
    {
        return active;
    }

    /// <summary>
    /// Starts (or restarts) a countdown; E_OnTimeEnd is raised when it runs out.
    /// </summary>
    public void SetTime(float time)
    {
        time_ = time;
    }

    /// <summary>
    /// Pressing the key clicks the entry; showText shows the key on the entry.
    /// </summary>
    public void SetKeyboardShortcuts(KeyCode kc, bool showText)
    {
        EnsureAwake();
        shortcut = kc;
        if (keyText != null)
        {
            keyText.gameObject.SetActive(showText && kc != KeyCode.None);
            keyText.text = GetKeyName(kc);
        }
    }

    /// <summary>
    /// The key by its KeyCode name, e.g. "Alpha1"; an unknown name clears the shortcut.
    /// </summary>
    public void SetKeyboardShortcuts(string keyName, bool showText)
    {
        KeyCode kc;
        if (keyName == null || !System.Enum.TryParse(keyName, out kc))
        {
            kc = KeyCode.None;
        }
        SetKeyboardShortcuts(kc, showText);
    }

    public KeyCode GetKeyboardShortcuts()
    {
        return shortcut;
    }

    static string GetKeyName(KeyCode kc)
    {
        string name = kc.ToString();
        if (name.StartsWith("Alpha"))
        {
            return name.Substring(5);
        }
        return name;
    }

    /// <summary>
    /// Called by the panel when the selection changes.
    /// </summary>
    public virtual void SetSelected(bool be)
    {
        EnsureAwake();
        isSelected = be;
        if (selectMark != null)
        {
            selectMark.SetActive(be);
        }
    }

    public bool IsSelected()
    {
        return isSelected;
    }
}
