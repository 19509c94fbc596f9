using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 确认框
/// A question with an OK and a No button. The button pressed (the escape key counts as No) raises
/// its event, then the box closes.
/// </summary>
public class UI_Confirmed : MonoBehaviour
{
    public Text labelText;
    public Text contentText;
    public Button okButton;
    public Button noButton;

    public event Data.D_Void E_OnClickOKButton;
    public event Data.D_Void E_OnClickNoButton;

    private bool isClose;

    private void Awake()
    {
        UI_NodeManager nm = GetComponent<UI_NodeManager>();
        if (nm != null)
        {
            nm.E_OnClose += OnClickNoButton;
            nm.SetCurrentNode(okButton.GetComponent<UI_Node>(), false);
        }
    }

    /// <summary>
    /// onOK, when given, runs on OK; more handlers can be added to the events.
    /// </summary>
    public static UI_Confirmed Create(string label, string content, Data.D_Void onOK = null)
    {
        UI_Confirmed c = OBJ.CreateUI("UI/UI_Confirmed").GetComponent<UI_Confirmed>();
        UI_Panel.Create(c.transform);
        c.labelText.text = label;
        c.contentText.text = content;
        if (onOK != null)
        {
            c.E_OnClickOKButton += onOK;
        }
        return c;
    }

    public void OnClickOKButton()
    {
        if (isClose)
        {
            return;
        }
        Close();
        if (E_OnClickOKButton != null)
        {
            E_OnClickOKButton();
        }
    }

    public void OnClickNoButton()
    {
        if (isClose)
        {
            return;
        }
        Close();
        if (E_OnClickNoButton != null)
        {
            E_OnClickNoButton();
        }
    }

    public void Close()
    {
        isClose = true;
        Destroy(gameObject);
    }
}
