/*
 * Shows a modal text prompt, filters what the user types, and reports the result once the prompt
 * is confirmed or cancelled. Create loads the prefab, fills in the label and starting text, sets
 * the content type, gives the field keyboard focus and wraps it with UI_Panel. While the user
 * types, OnInput strips characters that numeric modes don't accept. Confirm and cancel store the
 * outcome in the static lastInputText and lastInputIsCancel before raising the static events, so
 * listeners can read LastInputText or LastInputIsCancel. Both paths end in Close, which raises the
 * end event and destroys the box.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Text;
using System.Globalization;

[FunctionClassInfo(Name = "文本输入框")]
public class UI_TextInputBox : MonoBehaviour
{
    public delegate void D_Callback(string str);

    /// <summary>
    /// These events are static, so one subscriber hears every box; the end event fires after both
    /// success and cancel because Close raises it.
    /// </summary>
    [FunctionInfo(Name = "输入结束", Type = "E")]
    public static event Data.D_Void E_OnTextInputBoxInputEnd;
    [FunctionInfo(Name = "输入成功", Type = "E")]
    public static event Data.D_Void E_OnTextInputBoxInputSuccess;
    [FunctionInfo(Name = "输入取消", Type = "E")]
    public static event Data.D_Void E_OnTextInputBoxInputCancel;

    [FunctionInfo(Name = "最后输入的文本", Type = "R")]
    public static string LastInputText()
    {
        return lastInputText;
    }
    [FunctionInfo(Name = "最后输入是否取消", Type = "R")]
    public static bool LastInputIsCancel()
    {
        return lastInputIsCancel;
    }

    /// <summary>
    /// Shared across all boxes and set before any event or callback runs, so a listener reading
    /// them sees the current box's outcome.
    /// </summary>
    public static string lastInputText;
    public static bool lastInputIsCancel;
    public Text labelText;
    public InputField inputField;
    public D_Callback Callback;
    public D_Callback InputEnd;
    public string labelPrefix = string.Empty;
    public Data.D_Void De_OnCancel;

    /// <summary>
    /// When set by CloseCancel, OnCancel returns early, so Esc no longer dismisses the box and only
    /// a confirm can close it.
    /// </summary>
    bool closeCancel;
    InputField.ContentType contentType;

    private void Start()
    {
        // End-of-edit only reports the checked text through InputEnd and does not close the box;
        // value changes run the numeric filter on every edit.
        inputField.onEndEdit.AddListener(OnInputEnd);
        inputField.onValueChanged.AddListener(OnInput);
    }
    [FunctionInfo(Name = "创建", Text = "创建一个文本输入框，标题为·内容为·输入方式为·")]
    public static UI_TextInputBox Create_T(string label = "文本输入框", string text = "请输入一段文本", InputField.ContentType ct = InputField.ContentType.Standard)
    {
        return Create(null, label, text, ct);
    }
    /// <summary>
    /// A null callback is allowed, and Create_T passes one; the result is then only available
    /// through the static events and accessors.
    /// </summary>
    public static UI_TextInputBox Create(D_Callback callback, string labelPrefix = "", string text = "", InputField.ContentType ct = InputField.ContentType.Standard)
    {
        if (text == null) text = string.Empty;
        UI_TextInputBox it = OBJ.CreateUI("UI/UI_TextInputBox").GetComponent<UI_TextInputBox>();
        // labelPrefix has to be assigned before SetInputType, because SetInputType copies it into
        // the label.
        it.labelPrefix = labelPrefix;
        it.inputField.text = text;
        it.SetInputType(ct);
        it.Callback = callback;

        // Selecting the field gives it keyboard focus, so the user can type without clicking it
        // first.
        EventSystem.current.SetSelectedGameObject(it.inputField.gameObject);

        UI_Panel.Create(it.transform, UI_Panel.PanelMode.Common);

        return it;
    }
    public void CloseCancel()
    {
        closeCancel = true;
    }
    public void SetInputType(InputField.ContentType ct)
    {
        RectTransform rt = GetComponent<RectTransform>();
        inputField.contentType = ct;
        labelText.text = labelPrefix;
        if (ct == InputField.ContentType.Standard)
        {
            labelText.text = labelPrefix;
            // In MultiLineSubmit mode the text wraps across lines, but Enter submits instead of
            // inserting a newline.
            inputField.lineType = InputField.LineType.MultiLineSubmit;
        }
        else if (ct == InputField.ContentType.IntegerNumber)
        {
            labelText.text = labelPrefix;
            // Numeric modes hold only a short value, so the box is reduced to a height of 150
            // while keeping its width.
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, 150);
        }
        else if (ct == InputField.ContentType.DecimalNumber)
        {
            labelText.text = labelPrefix;
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, 150);
        }
        contentType = ct;
    }
    public void OnConfirm()
    {
        lastInputIsCancel = false;
        // The stored text is normalised first, so a numeric box reports a parseable number or "0"
        // instead of raw input.
        lastInputText = InputCheck(inputField.text);

        if (E_OnTextInputBoxInputSuccess != null) E_OnTextInputBoxInputSuccess();

        if (Callback != null) Callback(lastInputText);

        Close();
    }
    static List<char> numberTextList = new List<char>(new char[] { '0' ,'1', '2', '3', '4', '5', '6', '7', '8', '9' });

    /// <summary>
    /// Rebuilds the text from allowed characters only: a leading '-', the digits, and in decimal
    /// mode one '.' that directly follows a digit. For example, "-1.2.3" in decimal mode becomes
    /// "-1.23", and "1a2" in integer mode becomes "12".
    /// </summary>
    void OnInput(string str)
    {
        if (contentType == InputField.ContentType.IntegerNumber ||
            contentType == InputField.ContentType.DecimalNumber)
        {
            StringBuilder sb = new StringBuilder(string.Empty);
            char[] cs = str.ToCharArray();
            bool add_point = false;
            // The caret is read before the text is replaced so it can be moved back by the number
            // of characters removed.
            int cp = inputField.caretPosition;
            for (int i = 0; i < cs.Length; i++)
            {
                if ((cs[i] == '-' && i == 0) ||
                numberTextList.Contains(cs[i]) || (contentType == InputField.ContentType.DecimalNumber && !add_point && cs[i] == '.' && i > 0 && numberTextList.Contains(cs[i - 1])))
                {
                    sb.Append(cs[i]);
                    if (cs[i] == '.') add_point = true;
                }
            }
            if (sb.Length <= 0) inputField.text = string.Empty;
            else
            {
                inputField.text = sb.ToString();
            }
            // For example, "1a2" typed with the caret at 3 becomes "12", and the caret moves to 3
            // - (3 - 2) = 2.
            inputField.caretPosition = cp - (cs.Length - inputField.text.Length);
        }
    }
    /// <summary>
    /// Normalises the text by parsing it and printing it again. Integer "007" becomes "7", decimal
    /// "1.50" becomes "1.5" in invariant culture, and anything that fails to parse, such as "", "-"
    /// or an out-of-range value, becomes "0". Standard text passes through unchanged.
    /// </summary>
    public string InputCheck(string str)
    {
        string text = str;
        if (contentType == InputField.ContentType.IntegerNumber)
        {
            try
            {
                text = int.Parse(str).ToString();
            }
            catch
            {
                text = "0";
            }
        }
        else if (contentType == InputField.ContentType.DecimalNumber)
        {
            try
            {
                text = float.Parse(str, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            }
            catch
            {
                text = "0";
            }
        }
        return text;
    }
    public void OnInputEnd(string str)
    {
        string text = InputCheck(str);
        if (InputEnd != null) InputEnd(text);
    }
    public void OnCancel()
    {
        if (closeCancel) return;

        lastInputIsCancel = true;
        // Unlike the confirm path, the cancel path stores the raw field text without passing it
        // through InputCheck.
        lastInputText = inputField.text;

        if (E_OnTextInputBoxInputCancel != null) E_OnTextInputBoxInputCancel();
        if (De_OnCancel != null) De_OnCancel();

        Close();
    }
    public void Close()
    {
        if (E_OnTextInputBoxInputEnd != null) E_OnTextInputBoxInputEnd();

        Destroy(gameObject);
    }
    /// <summary>
    /// Esc and the confirm key are both read for player index 0 on every frame.
    /// </summary>
    private void Update()
    {
        if (XInput.IsPressEscKey(0))
        {
            OnCancel();
        }
        if (XInput.IsPressConfirmKey(0))
        {
            OnConfirm();
        }
    }
}
