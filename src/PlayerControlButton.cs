/*
 * Turns pointer presses on a UI element into three UnityEvents. scriptDown fires on press and
 * scriptUp on release. script fires once per frame in between, driven by the isTrigger flag that
 * the pointer handlers set.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class PlayerControlButton : MonoBehaviour ,IPointerDownHandler,IPointerUpHandler
{
    public UnityEvent script;
    public UnityEvent scriptDown;
    public UnityEvent scriptUp;
    bool isTrigger;
    public void OnPointerDown(PointerEventData eventData)
    {
        scriptDown.Invoke();
        isTrigger = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        scriptUp.Invoke();
        isTrigger = false;
        
    }
    private void Update()
    {
        if (isTrigger)
        {
            script.Invoke();
        }
    }
}
