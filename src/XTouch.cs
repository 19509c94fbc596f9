/*
 * Turns mouse buttons and phone touches into per-pointer TouchInfo records and raises static touch
 * events for them each frame. Update picks PhoneTouch on Android and iPhone and PCTouch elsewhere.
 * Both look up a record by pointer id and create it on first sight, recording whether the pointer
 * began over UI and which 2D collider lies under it. They then refresh its screen and world
 * positions, raise the start, move or end events for its phase, and delete it when it ends. The
 * _All events fire for every pointer, while the plain events are filtered by the UI flag fixed
 * when the record was created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[FunctionClassInfo(Name = "触摸信息", Type = "R")]
public class TouchInfo
{
     /// <summary>
    /// 获取最后触摸的信息
    /// </summary>
    [FunctionInfo(Name = "最后触摸信息")]
    public static TouchInfo lastTouchInfo;

    /// <summary>
    /// 触摸的ID
    /// </summary>
    [FunctionInfo(Name = "触摸ID", Text = "·触摸的ID")]
    public int touchID;
    /// <summary>
    /// 初始屏幕坐标
    /// </summary>
    [FunctionInfo(Name = "初始屏幕坐标", Text = "·的初始屏幕坐标")]
    public Vector2 initTouchPos;
    /// <summary>
    /// 触摸时的屏幕坐标
    /// </summary>
    [FunctionInfo(Name = "屏幕坐标", Text = "·的屏幕坐标")]
    public Vector2 touchPos;
    /// <summary>
    /// 触摸时的世界坐标
    /// </summary>
    [FunctionInfo(Name = "初始世界坐标", Text = "·的初始世界坐标")]
    public Vector2 initWorldPos;
    /// <summary>
    /// 触摸时的世界坐标
    /// </summary>
    [FunctionInfo(Name = "世界坐标", Text = "·的世界坐标")]
    public Vector2 worldPos;
    /// <summary>
    /// 获取当前世界坐标（x、y轴）
    /// </summary>
    /// <returns></returns>
    public Vector2 WorldPos
    {
        get
        {
            return worldPos;
        }
    }
    /// <summary>
    /// 获取当前世界坐标（BlockSize整数）
    /// </summary>
    /// <returns></returns>
    public Vector3 WorldPos_Grid
    {
        get
        {
            return Tool.WorldPosToGridWorldPos(this.WorldPos);
        }
    }
    /// <summary>
    /// 获取当前世界坐标（BlockSize/2后Floor）
    /// </summary>
    /// <returns></returns>
    public Vector3 WorldPos_Grid_New
    {
        get
        {
            return Tool.WorldPosToGridWorldPos_New(this.WorldPos);
        }
    }
    /// <summary>
    /// 获取屏幕的偏移坐标
    /// </summary>
    /// <returns></returns>
    public Vector3 OffsetPos
    {
        get
        {
            // Screen movement since the touch began; the Vector2 difference becomes a Vector3 with
            // z at 0.
            return touchPos - initTouchPos;
        }
    }
    /// <summary>
    /// 获取世界的偏移坐标
    /// </summary>
    /// <returns></returns>
    public Vector3 OffsetWorldPos
    {
        get
        {
            // World movement since the touch began, computed the same way as OffsetPos.
            return worldPos - initWorldPos;
        }
    }
    /// <summary>
    /// 获取世界的偏移坐标（BlockSize整数）
    /// </summary>
    /// <returns></returns>
    public Vector3 OffsetWorldPos_Grid
    {
        get
        {
            return Tool.WorldPosToGridWorldPos(OffsetWorldPos);
        }
    }
    /// <summary>
    /// 是否触摸到UI
    /// </summary>
    [FunctionInfo(Name = "触摸到UI", Text = "·触摸到UI")]
    public bool TouchUI;

    /// <summary>
    /// 是否已经发送过触摸开始事件（处理移动端）由于安卓设备获取触摸状态容易出现间隙，可能造成判断误差
    /// </summary>
    public bool isSendTouchStartEvent;

    /// <summary>
    /// 触摸的物体
    /// </summary>
    private GameObject touchGameObject_;
    /// <summary>
    /// Unit found in the parent chain of the touched object when it was set, or null if none;
    /// GetTouchUnit returns it.
    /// </summary>
    private Unit touchUnit;
    /// <summary>
    /// 触摸的物体
    /// </summary>
    public GameObject touchGameObject
    {
        set
        {
            // Only a change of object runs this, so the TouchStart unit event fires once per new
            // object. lastTouchInfo points at this record only while that event runs and is null
            // again afterwards, so unit event code must read it during the event.
            if (this.touchGameObject_ != value)
            {
                touchUnit = value.GetComponentInParent<Unit>();
                if (touchUnit != null)
                {
                    lastTouchInfo = this;
                    touchUnit.RunUnitEvnet(UnitEvent.TouchStart);
                    lastTouchInfo = null;
                }
            }
            this.touchGameObject_ = value;
        }
        get
        {
            return this.touchGameObject_;
        }
    }
    /// <summary>
    /// 获取触摸的单位
    /// </summary>
    /// <returns></returns>
    [FunctionInfo(Name = "触摸到的单位", Text = "·触摸到的单位")]
    public Unit GetTouchUnit()
    {
        return touchUnit;
    }
}
/// <summary>
/// The events are static, so handlers subscribe without an instance, but they only fire while an
/// XTouch component exists to run Update.
/// </summary>
[FunctionClassInfo(Name = "触摸", Type = "E")]
public class XTouch : MonoBehaviour
{
    /// <summary>
    /// 触摸事件委托
    /// </summary>
    /// <param name="ti"></param>
    public delegate void D_Touch(TouchInfo ti);
    /// <summary>
    /// 点击开始触发事件
    /// </summary>
    [FunctionInfo(Name = "触摸开始", Type = "E")]
    public static event D_Touch E_TouchStart;
    /// <summary>
    /// 点击中触发事件
    /// </summary>
    [FunctionInfo(Name = "触摸中", Type = "E")]
    public static event D_Touch E_Touch;
    /// <summary>
    /// 点击结束触发事件
    /// </summary>
    [FunctionInfo(Name = "触摸结束", Type = "E")]
    public static event D_Touch E_TouchEnd;
    /// <summary>
    /// 拖拽中触发事件
    /// </summary>
    public static event D_Touch E_Drag;
    /// <summary>
    /// 点击开始触发事件(包括UI)
    /// </summary>
    [FunctionInfo(Name = "触摸开始(包括UI)", Type = "E")]
    public static event D_Touch E_TouchStart_All;
    /// <summary>
    /// 点击中触发事件(包括UI)
    /// </summary>
    [FunctionInfo(Name = "触摸中(包括UI)", Type = "E")]
    public static event D_Touch E_Touch_All;
    /// <summary>
    /// 点击结束触发事件(包括UI)
    /// </summary>
    [FunctionInfo(Name = "触摸结束(包括UI)", Type = "E")]
    public static event D_Touch E_TouchEnd_All;

    /// <summary>
    /// 触摸计数（有多少个触摸点）
    /// </summary>
    private List<TouchInfo> touchInfoList = new List<TouchInfo>();

    /// <summary>
    /// 实例
    /// </summary>
    private static XTouch instance;

    /// <summary>
    /// 获取实例
    /// </summary>
    public static XTouch GetInstance()
    {
        // Unity's bool conversion treats a destroyed component as false, so a destroyed instance
        // is recreated on the next call.
        if (!instance)
        {
            instance = new GameObject("XTouch").AddComponent<XTouch>();
        }
        return instance;
    }

    /// <summary>
    /// 获取触摸计数
    /// </summary>
    public static int GetTouchCount()
    {
        return GetInstance().touchInfoList.Count;
    }
    /// <summary>
    /// 根据下标获取触摸信息
    /// </summary>
    public static TouchInfo GetTouchInfo_Index(int index)
    {
        // Out-of-range indexes are clamped: with 2 pointers, -1 gives index 0 and 5 gives index 1;
        // with no pointers the result is null.
        if (index < 0)
        {
            index = 0;
        }
        if (index >= GetTouchCount())
        {
            index = GetTouchCount() - 1;
            if(index < 0)
            {
                return null;
            }
        }
        return GetInstance().touchInfoList[index];
    }
    /// <summary>
    /// 根据id获取触摸信息
    /// </summary>
    /// <param name="id"></param>
    private TouchInfo GetTouchInfo(int id)
    {
        // Returns the first record with this pointer id, or null; ids are finger ids on phones and
        // -1 to -3 for the mouse buttons on PC.
        for (int i = 0; i < touchInfoList.Count; i++)
        {
            if (touchInfoList[i].touchID == id)
            {
                return touchInfoList[i];
            }
        }
        return null;
    }
    /// <summary>
    /// 添加触摸信息
    /// </summary>
    /// <param name="id"></param>
    /// <param name="pos"></param>
    private TouchInfo AddTouchInfo(int id, Vector2 pos)
    {
        TouchInfo ti = new TouchInfo();
        // The record is already in the list before its fields are filled, so it is counted when
        // the touchGameObject setter runs at the end.
        this.touchInfoList.Add(ti);
        ti.touchID = id;
        if (EventSystem.current)
        {
            // A selected UI object tagged CanTouch lets the pointer through as a non-UI touch;
            // otherwise finger ids query the event system with that id, and the negative mouse ids
            // use the default pointer.
            if (EventSystem.current.currentSelectedGameObject
                && EventSystem.current.currentSelectedGameObject.CompareTag("CanTouch"))
            {
                ti.TouchUI = false;
            }
            else
            if (ti.touchID >= 0)
            {
                ti.TouchUI = EventSystem.current.IsPointerOverGameObject(ti.touchID);
            }
            else
            {
                ti.TouchUI = EventSystem.current.IsPointerOverGameObject();
            }
            // A pointer exactly on the right or top screen edge is always treated as UI.
            if(pos.x == Screen.width || pos.y == Screen.height)
            {
                ti.TouchUI = true;
            }
        }
        ti.initTouchPos = pos;
        ti.touchPos = pos;
        ti.initWorldPos = Camera.main.ScreenToWorldPoint(pos);
        ti.worldPos = Camera.main.ScreenToWorldPoint(pos);

        GameObject tg = null;
        Vector2 v = (Vector2)Camera.main.ScreenToWorldPoint(ti.touchPos);
        // A 2D raycast with zero direction returns the collider containing the world point, if
        // any; when nothing is hit, the touched object stays null.
        RaycastHit2D hit = Physics2D.Raycast(v, Vector2.zero);
        if (hit.collider)
        {
            tg = hit.collider.gameObject;
        }
        // Assigned last so the TouchStart unit event, which reads lastTouchInfo, sees the
        // positions already set.
        ti.touchGameObject = tg;
        return ti;
    }
    /// <summary>
    /// 删除触摸信息
    /// </summary>
    /// <param name="id"></param>
    private void DeleteTouchInfo(int id)
    {
        // Removes only the first record with this id.
        for (int i = 0; i < touchInfoList.Count; i++)
        {
            if (touchInfoList[i].touchID == id)
            {
                touchInfoList[i] = null;
                this.touchInfoList.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// 点击计数
    /// </summary>
    private float clickTime;
    /// <summary>
    /// 点击的位置
    /// </summary>
    Vector2 clickPos;
    /// <summary>
    /// 上一个点击位置
    /// </summary>
    static Vector2 lastMousePosition;
    /// <summary>
    /// 当前帧调用
    /// </summary>
    void Update()
    {
        // Outside editor and game scenes, a mouse click at least 300 pixels from the previous
        // click raises a counter, which decays by about one per second on frames with no button
        // press. At 50, an info box is shown and the counter resets. Example: wide clicks every
        // half second net about 0.5 each, so roughly 99 are needed.
        if (!Scene.IsEditorScene && !Scene.IsGameScene)
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (Vector2.Distance(clickPos, Input.mousePosition) >= 300)
                {
                    clickTime++;
                }
                clickPos = Input.mousePosition;
            }
            else if (clickTime > 0)
            {
                clickTime -= Time.deltaTime;
            }
            if (clickTime >= 50)
            {
                UI_InfoBox.Create("BelvanexGame", "Author:Belvanex\nQQ:10000001");
                clickTime = 0;
            }
        }
        // Only Android and iPhone players read touches; every other platform, the editor included,
        // is read from the mouse.
        if (Application.platform == RuntimePlatform.Android
            || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            PhoneTouch();
            return;
        }
        PCTouch();
    }
    /// <summary>
    /// 移动端触摸
    /// </summary>
    void PhoneTouch()
    {
        if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                // A touch seen for the first time in any phase gets a record here, so a touch
                // whose Began frame was missed still gets move and end events.
                TouchInfo ti = GetTouchInfo(touch.fingerId);
                if (ti == null)
                {
                    ti = AddTouchInfo(touch.fingerId, touch.position);
                }
                ti.touchPos = touch.position;
                ti.worldPos = Camera.main.ScreenToWorldPoint(ti.touchPos);
                // E_TouchStart_All always fires; E_TouchStart fires only when the touch did not
                // begin over UI, and the flag it sets lets later move and end events through.
                if (touch.phase == TouchPhase.Began)
                {
                    if (E_TouchStart_All != null)
                    {
                        E_TouchStart_All(ti);
                    }
                    if (!ti.TouchUI && E_TouchStart != null)
                    {
                        ti.isSendTouchStartEvent = true;
                        E_TouchStart(ti);
                    }
                }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    if (E_TouchEnd_All != null)
                    {
                        E_TouchEnd_All(ti);
                    }
                    // Filtered the same way as the start: a pointer that began over UI gets only
                    // the _All end event.
                    if (!ti.TouchUI || ti.isSendTouchStartEvent)
                    {
                        if (E_TouchEnd != null)
                        {
                            E_TouchEnd(ti);
                        }
                    }
                    // The record is removed on Ended or Canceled.
                    DeleteTouchInfo(touch.fingerId);
                }
                else
                {
                    if (E_Touch_All != null)
                    {
                        E_Touch_All(ti);
                    }
                    // Moved and Stationary phases land here. E_Drag also needs an object under the
                    // touch when it began, and Unity's bool conversion treats a destroyed object
                    // as absent.
                    if (!ti.TouchUI || ti.isSendTouchStartEvent)
                    {
                        if (E_Touch != null)
                        {
                            E_Touch(ti);
                        }
                        if ((bool)ti.touchGameObject && E_Drag != null)
                        {
                            E_Drag(ti);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// PC端触摸
    /// </summary>
    void PCTouch()
    {
        // Mouse buttons 0, 1 and 2 map to pointer ids -1, -2 and -3, so they never collide with
        // finger ids, which start at 0.
        for (int i = 0; i < 3; i++)
        {
            if (Input.GetMouseButtonDown(i) || Input.GetMouseButton(i) || Input.GetMouseButtonUp(i))
            {
                int id = -(i + 1);
                TouchInfo ti = GetTouchInfo(id);
                if (ti == null)
                {
                    ti = AddTouchInfo(id, Input.mousePosition);
                }
                ti.touchPos = Input.mousePosition;
                ti.worldPos = Camera.main.ScreenToWorldPoint(ti.touchPos);
                // Down is checked before held and up, so a button's first frame raises only the
                // start events.
                if (Input.GetMouseButtonDown(i))
                {
                    if (E_TouchStart_All != null)
                    {
                        E_TouchStart_All(ti);
                    }
                    if (!ti.TouchUI && E_TouchStart != null)
                    {
                        ti.isSendTouchStartEvent = true;
                        E_TouchStart(ti);
                    }
                }
                else if (Input.GetMouseButton(i))
                {
                    if (E_Touch_All != null)
                    {
                        E_Touch_All(ti);
                    }
                    if (!ti.TouchUI || ti.isSendTouchStartEvent)
                    {
                        if (E_Touch != null)
                        {
                            E_Touch(ti);
                        }
                        // On PC a drag also requires the mouse to have moved since the previous
                        // frame; Vector2 inequality uses Unity's approximate comparison.
                        if ((bool)ti.touchGameObject
                            && lastMousePosition != ti.touchPos && E_Drag != null)
                        {
                            E_Drag(ti);
                        }
                    }
                }
                else if (Input.GetMouseButtonUp(i))
                {
                    if (E_TouchEnd_All != null)
                    {
                        E_TouchEnd_All(ti);
                    }
                    if (!ti.TouchUI || ti.isSendTouchStartEvent)
                    {
                        if (E_TouchEnd != null)
                        {
                            E_TouchEnd(ti);
                        }
                    }
                    DeleteTouchInfo(id);
                }
            }
        }
        // Stored every frame, even with no button pressed, so the next frame's drag check compares
        // against this frame's position.
        lastMousePosition = Input.mousePosition;
    }
}
