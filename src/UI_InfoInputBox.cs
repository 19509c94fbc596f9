using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 信息输入框
/// The chat line of the game screen. Confirming a text stores it in inputInfo, shows it in the
/// message log (so a listener can rewrite or replace that line) and raises E_OnInfoInputEnd.
/// Player control is off while it is open; the escape key closes it without sending.
/// </summary>
public class UI_InfoInputBox : MonoBehaviour
{
    /// <summary>
    /// Raised when a text was confirmed; it is in inputInfo.
    /// </summary>
    public static event Data.D_Void E_OnInfoInputEnd;
    /// <summary>
    /// The text confirmed last.
    /// </summary>
    public static string inputInfo;

    public InputField inputField;

    private bool isOpen;
    private int openFrame = -1;

    /// <summary>
    /// Whether anyone listens for chat (an online session).
    /// </summary>
    internal static bool CanOpen()
    {
        return E_OnInfoInputEnd != null;
    }

    private void Awake()
    {
        inputField.onEndEdit.AddListener(Confirm);
        UI_NodeManager nm = GetComponent<UI_NodeManager>();
        if (nm != null)
        {
            nm.E_OnClose += Close;
        }
    }

    public bool IsOpen()
    {
        return isOpen;
    }

    public void Open()
    {
        if (isOpen)
        {
            return;
        }
        isOpen = true;
        openFrame = Time.frameCount;
        inputField.text = string.Empty;
        gameObject.SetActive(true);
        if (EventSystem.current != null)
        {
            EventSystem.current.SetSelectedGameObject(inputField.gameObject);
        }
        XInput.CloseControlInput();
    }

    public void Close()
    {
        if (!isOpen)
        {
            return;
        }
        isOpen = false;
        XInput.OpenControlInput();
    }

    /// <summary>
    /// Sends a text that is not empty, and closes the line.
    /// </summary>
    public void Confirm(string text)
    {
        if (!isOpen)
        {
            return;
        }
        Close();
        if (text == null || text.Length <= 0)
        {
            return;
        }
        inputInfo = text;
        UI_InfoPanel.AddInfo(text);
        if (E_OnInfoInputEnd != null)
        {
            E_OnInfoInputEnd();
        }
    }

    private void Update()
    {
        if (isOpen && Time.frameCount != openFrame && XInput.IsPressConfirmKey())
        {
            Confirm(inputField.text);
        }
    }

    /// <summary>
    /// A closed line is hidden only after every Update of the frame, so the key that closed it
    /// is not taken by the game as well (its node manager still counts in this frame).
    /// </summary>
    private void LateUpdate()
    {
        if (!isOpen)
        {
            gameObject.SetActive(false);
        }
    }
}
