using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One labelled control of a form row: a plain label, a button, an input field or a toggle.
/// Frames made inside another frame are laid out to its right, so a row is a chain of frames
/// (title, operator button, input field, delete button). value carries what the control edits.
/// </summary>
public class UI_EditFrame : MonoBehaviour
{
    /// <summary>
    /// The label; for a button frame, the button's caption.
    /// </summary>
    public Text text;
    public Button button;
    public InputField inputField;
    public Toggle toggle;
    /// <summary>
    /// Shows what is typed into the input field.
    /// </summary>
    public Text inputText;
    /// <summary>
    /// Shows whether the toggle is on.
    /// </summary>
    public Text toggleText;
    /// <summary>
    /// The control of the frame (button, input field or toggle), moved by SetNodeOffset.
    /// </summary>
    public RectTransform node;
    /// <summary>
    /// What the frame edits or stands for.
    /// </summary>
    public object value;

    public delegate void D_OnEditFrame(UI_EditFrame ef);

    private D_OnEditFrame onEditFrame;
    private Data.D_Void onClick;
    private InputField.ContentType contentType = InputField.ContentType.Standard;

    private const string PATH = "UI/UI_EditFrame";
    private const float LABEL_WIDTH = 80;
    private const float HEIGHT = 30;
    private const float SPACE = 5;

    private Vector2 basePos;
    private Vector2 offset;

    #region 创建

    static UI_EditFrame CreateFrame(Transform parent, string label)
    {
        UI_EditFrame ef = OBJ.CreateUI(PATH, parent).GetComponent<UI_EditFrame>();
        ef.text.text = label;
        ef.button.gameObject.SetActive(false);
        ef.inputField.gameObject.SetActive(false);
        ef.toggle.gameObject.SetActive(false);
        ef.node = null;
        if (label != null && label.Length > 0)
        {
            // The controls are named after the label, so they can be found by it.
            ef.button.gameObject.name = label;
            ef.inputField.gameObject.name = label;
            ef.toggle.gameObject.name = label;
        }
        return ef;
    }

    /// <summary>
    /// A frame that only shows a label.
    /// </summary>
    public static UI_EditFrame Create(Transform parent, string label)
    {
        UI_EditFrame ef = CreateFrame(parent, label);
        ef.Layout();
        return ef;
    }

    /// <summary>
    /// A button showing label; clicking it calls callback with the frame.
    /// </summary>
    public static UI_EditFrame CreateButton(Transform parent, string label, D_OnEditFrame callback)
    {
        UI_EditFrame ef = CreateButton(parent, label);
        ef.onEditFrame = callback;
        return ef;
    }

    /// <summary>
    /// A button showing label; clicking it calls callback.
    /// </summary>
    public static UI_EditFrame CreateButton(Transform parent, string label, Data.D_Void callback)
    {
        UI_EditFrame ef = CreateButton(parent, label);
        ef.onClick = callback;
        return ef;
    }

    static UI_EditFrame CreateButton(Transform parent, string label)
    {
        UI_EditFrame ef = CreateFrame(parent, label);
        // The label moves onto the button.
        ef.text.gameObject.SetActive(false);
        ef.button.gameObject.SetActive(true);
        ef.text = ef.button.GetComponentInChildren<Text>(true);
        ef.text.text = label;
        ef.node = ef.button.GetComponent<RectTransform>();
        ef.button.onClick.AddListener(ef.OnClickButton);
        ef.Layout();
        return ef;
    }

    /// <summary>
    /// A label followed by an input field.
    /// </summary>
    public static UI_EditFrame CreateInputField(Transform parent, string label)
    {
        return CreateInputField(parent, label, null, InputField.ContentType.Standard);
    }

    /// <summary>
    /// A label followed by an input field; ending the edit calls onEnd with the frame. Numbers
    /// only keep their digits (and one point for decimals).
    /// </summary>
    public static UI_EditFrame CreateInputField(Transform parent, string label, D_OnEditFrame onEnd, InputField.ContentType contentType)
    {
        UI_EditFrame ef = CreateFrame(parent, label);
        ef.contentType = contentType;
        ef.onEditFrame = onEnd;
        ef.text.gameObject.SetActive(label != null && label.Length > 0);
        ef.inputField.gameObject.SetActive(true);
        if (ef.inputField.placeholder != null)
        {
            Text ph = ef.inputField.placeholder.GetComponent<Text>();
            if (ph != null)
            {
                ph.text = label;
            }
        }
        ef.node = ef.inputField.GetComponent<RectTransform>();
        ef.inputField.onValueChanged.AddListener(ef.OnInputValueChanged);
        ef.inputField.onEndEdit.AddListener(ef.OnInputEnd);
        ef.Layout();
        return ef;
    }

    /// <summary>
    /// A label followed by a toggle; switching it calls callback with the frame.
    /// </summary>
    public static UI_EditFrame CreateToggle(Transform parent, string label, D_OnEditFrame callback)
    {
        UI_EditFrame ef = CreateFrame(parent, label);
        ef.onEditFrame = callback;
        ef.toggle.gameObject.SetActive(true);
        ef.node = ef.toggle.GetComponent<RectTransform>();
        ef.toggle.onValueChanged.AddListener(ef.OnToggle);
        ef.ShowToggle();
        ef.Layout();
        return ef;
    }

    #endregion

    #region 回调

    void OnClickButton()
    {
        if (onEditFrame != null)
        {
            onEditFrame(this);
        }
        if (onClick != null)
        {
            onClick();
        }
    }

    void OnInputValueChanged(string str)
    {
        string filtered = Filter(str);
        if (filtered != str)
        {
            // Setting the text raises this again with the filtered text.
            inputField.text = filtered;
            return;
        }
        if (inputText != null)
        {
            inputText.text = str;
        }
    }

    void OnInputEnd(string str)
    {
        if (onEditFrame != null)
        {
            onEditFrame(this);
        }
    }

    void OnToggle(bool be)
    {
        ShowToggle();
        if (onEditFrame != null)
        {
            onEditFrame(this);
        }
    }

    void ShowToggle()
    {
        if (toggleText != null)
        {
            toggleText.text = toggle.isOn ? "[√]" : "[  ]";
        }
    }

    /// <summary>
    /// Keeps the digits of a number (with a leading minus, and one point for a decimal).
    /// </summary>
    string Filter(string str)
    {
        if (str == null || (contentType != InputField.ContentType.IntegerNumber && contentType != InputField.ContentType.DecimalNumber))
        {
            return str;
        }
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        bool point = false;
        for (int i = 0; i < str.Length; i++)
        {
            char c = str[i];
            if (char.IsDigit(c) || (c == '-' && sb.Length == 0))
            {
                sb.Append(c);
            }
            else if (c == '.' && contentType == InputField.ContentType.DecimalNumber && !point && sb.Length > 0)
            {
                point = true;
                sb.Append(c);
            }
        }
        return sb.ToString();
    }

    #endregion

    #region 设置

    /// <summary>
    /// Sets the label (the caption of a button frame).
    /// </summary>
    public void SetTextContent(string content)
    {
        if (text != null)
        {
            text.text = content;
        }
    }

    /// <summary>
    /// Moves the frame by offset from where it was laid out.
    /// </summary>
    public void SetOffset(Vector2 offset)
    {
        this.offset = offset;
        GetComponent<RectTransform>().anchoredPosition = basePos + offset;
    }

    /// <summary>
    /// Moves the control within the frame.
    /// </summary>
    public void SetNodeOffset(Vector2 offset)
    {
        if (node != null)
        {
            node.anchoredPosition += offset;
        }
    }

    public void SetInputFieldWidth(float width)
    {
        RectTransform rt = inputField.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(width, rt.sizeDelta.y);
        Layout();
    }

    /// <summary>
    /// Label on the left, control after it; a frame inside another frame goes to its right.
    /// </summary>
    void Layout()
    {
        float width = 0;
        if (text != null && text.gameObject.activeSelf && text.transform.parent == transform)
        {
            RectTransform lrt = text.rectTransform;
            lrt.sizeDelta = new Vector2(LABEL_WIDTH, HEIGHT);
            lrt.anchoredPosition = new Vector2(LABEL_WIDTH * 0.5f, 0);
            width += LABEL_WIDTH + SPACE;
        }
        if (node != null)
        {
            node.anchoredPosition = new Vector2(width + node.sizeDelta.x * 0.5f, 0);
            width += node.sizeDelta.x;
        }
        RectTransform rt = GetComponent<RectTransform>();
        rt.pivot = new Vector2(0, 0.5f);
        rt.sizeDelta = new Vector2(width, HEIGHT);

        basePos = Vector2.zero;
        UI_EditFrame parentFrame = transform.parent != null ? transform.parent.GetComponent<UI_EditFrame>() : null;
        if (parentFrame != null)
        {
            basePos = new Vector2(parentFrame.GetComponent<RectTransform>().sizeDelta.x + SPACE, 0);
        }
        rt.anchoredPosition = basePos + offset;
    }

    #endregion
}
