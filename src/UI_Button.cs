/*
 * Wraps a Unity UI element as a pointer-driven button that passes itself to C# event subscribers
 * on press, release, enter and exit. OnPointerDown sets isDown, and Update then raises
 * E_OnButtonStay on every frame until OnPointerUp clears it. Callers can read value from the
 * button reference they receive.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI_Button : MonoBehaviour, IPointerDownHandler, IPointerUpHandler,
    IPointerEnterHandler, IPointerExitHandler
{
    private Text text;

    public object value;

    public delegate void D_ButtonEvent(UI_Button button);
    public event D_ButtonEvent E_OnButtonDown;
    public event D_ButtonEvent E_OnButtonStay;
    public event D_ButtonEvent E_OnButtonUp;
    public event D_ButtonEvent E_OnButtonEnter;
    public event D_ButtonEvent E_OnButtonExit;

    void Awake()
    {
        // Caches the first Text on this object or its children. It stays null when there is none,
        // which SetText checks.
        text = GetComponentInChildren<Text>();
    }

    public void SetText(string text)
    {
        // Unity's bool conversion is false for a missing or destroyed Text, so buttons without a
        // label ignore the call.
        if (this.text)
        {
            this.text.text = text;
        }
    }

    bool isDown;
    bool isEnter;
    void Update()
    {
        // Fires once per rendered frame while the pointer is held, so the call count depends on
        // frame rate.
        if (isDown && E_OnButtonStay != null)
        {
            E_OnButtonStay(this);
        }
    }

    public static UI_Button Create(Transform parent)
    {
        // Builds the UI/UI_Button resource under parent through OBJ.CreateUI and returns its
        // UI_Button component.
        UI_Button button = OBJ.CreateUI("UI/UI_Button", parent).GetComponent<UI_Button>();

        return button;
    }

    #region IPointerDownHandler接口实现方法
    public void OnPointerDown(PointerEventData eventData)
    {
        isDown = true;
        if (E_OnButtonDown != null)
        {
            E_OnButtonDown(this);
        }
    }
    #endregion

    #region IPointerUpHandler接口实现方法
    public void OnPointerUp(PointerEventData eventData)
    {
        isDown = false;
        if (E_OnButtonUp != null)
        {
            E_OnButtonUp(this);
        }
    }
    #endregion

    #region IPointerEnterHandler接口实现方法
    public void OnPointerEnter(PointerEventData eventData)
    {
        isEnter = true;
        if (E_OnButtonEnter != null)
        {
            E_OnButtonEnter(this);
        }
    }
    #endregion

    #region IPointerExitHandler接口实现方法
    public void OnPointerExit(PointerEventData eventData)
    {
        isEnter = false;
        if (E_OnButtonExit != null)
        {
            E_OnButtonExit(this);
        }
    }
    #endregion
}
