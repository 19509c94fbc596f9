/*
 * Tracks keyboard state each frame and answers "is this key in state N" queries, using 0 for press
 * start, 1 for held, 2 for release and -1 for idle. Each query combines three sources: injected
 * KeyControlInfo entries, registered VirtualKey objects, and Unity's Input. A singleton component
 * is created by GetInstance and kept across scene loads. Its Update refreshes per-key states and
 * raises the any-key events, and its LateUpdate ages the injected and virtual key states.
 * Controller-style queries go through IsPressKey_Control, which a nesting counter can block;
 * CloseControlInput and OpenControlInput change that counter, and the end of a scene load resets
 * it to zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[FunctionClassInfo(Name = "按键")]
public class XInput : MonoBehaviour
{
    /// <summary>
    /// Only GetInstance assigns this, so an XInput added any other way never becomes the instance.
    /// </summary>
    private static XInput instance;

    /// <summary>
    /// 触发的按键
    /// </summary>
    static KeyCode triggerKey;
    /// <summary>
    /// 按键信息
    /// </summary>
    private List<KeyInfo> kiList = new List<KeyInfo>();
    /// <summary>
    /// 按键代码列表
    /// </summary>
    private List<int> keyList = new List<int>();
    

    /// <summary>
    /// 按键信息
    /// </summary>
    public class KeyInfo
    {
        /// <summary>
        /// 按键
        /// </summary>
        public KeyCode kc;
        /// <summary>
        /// 状态0为按下开始，1为按下中，2为按下结束
        /// </summary>
        public int state;
    }

    /// <summary>
    /// 敲击键盘时发生
    /// </summary>
    [FunctionInfo(Name = "任意按键按下")]
    public static event Data.D_Void E_AnyKeyDown;
    /// <summary>
    /// 键盘按键弹起时发生
    /// </summary>
    [FunctionInfo(Name = "任意按键弹起")]
    public static event Data.D_Void E_AnyKeyUp;

    /// <summary>
    /// 实例化是调用
    /// </summary>
    void Awake()
    {
        // Resets the static block counter and virtual key list, so a newly awakened XInput starts
        // unblocked with no virtual keys, even if static state remains from an earlier instance.
        controlInputIndex = 0;
        vkList.Clear();
    }

    /// <summary>
    /// 开始是
    /// </summary>
    void Start()
    {
        // Registers every KeyCode value at state -1 in the singleton's list; Update polls all of
        // them each frame.
        foreach (KeyCode kc in Enum.GetValues(typeof(KeyCode)))
        {
            KeyInfo ki = new KeyInfo();
            ki.kc = kc;
            ki.state = -1;
            XInput.GetInstance().kiList.Add(ki);
        }

        // Subscribed here and removed in OnDestroy, so the reset at the end of a scene load only
        // runs while this component exists.
        Scene.ES_OnLoadSceneEnd += OnLoadSceneEnd;
    }
    void OnDestroy()
    {
        Scene.ES_OnLoadSceneEnd -= OnLoadSceneEnd;
    }

    /// <summary>
    /// 当场景加载结束
    /// </summary>
    void OnLoadSceneEnd()
    {
        // A finished scene load drops all outstanding closes, so input is unblocked even if a
        // CloseControlInput call never got its matching open.
        controlInputIndex = 0;
    }

    /// <summary>
    /// 比较触发的按键名称
    /// </summary>
    [FunctionInfo(Name = "按键比较", Text = "触发的按键··", Type = "R")]
    public static bool KeyCompare(ComparisonOperator2 co, string name)
    {
        // triggerKey is set only while Update raises an any-key event, so outside those handlers
        // this compares KeyCode.None's name; co turns the match into the returned result.
        bool b = triggerKey.ToString() == name;
        return co.Get(b);
    }
    /// <summary>
    /// 比较触发的按键代码
    /// </summary>
    [FunctionInfo(Name = "按键比较2", Text = "触发的按键··", Type = "R")]
    public static bool KeyCompare2(ComparisonOperator2 co, KeyCode kc)
    {
        // Same check as KeyCompare, but compares the KeyCode itself instead of its name.
        bool b = triggerKey == kc;
        return co.Get(b);
    }
    /// <summary>
    /// 获取触发的按键名称
    /// </summary>
    [FunctionInfo(Name = "触发的按键名字", Type = "R")]
    public static string TriggerKeyName()
    {
        return triggerKey.ToString();
    }
    /// <summary>
    /// 获取触发的按键代码
    /// </summary>
    public static KeyCode TriggerKeyCode()
    {
        return triggerKey;
    }
    
    /// <summary>
    /// 获取实例
    /// </summary>
    public static XInput GetInstance()
    {
        // Created on a new GameObject on first use and marked DontDestroyOnLoad, so the same
        // instance and its lists survive scene changes.
        if (instance == null)
        {
            instance = new GameObject("XInput").AddComponent<XInput>();
            DontDestroyOnLoad(instance.gameObject);
        }
        return instance;
    }

    /// <summary>
    /// 打开控制输入（会阻塞其他打开）
    /// </summary>
    public static void OpenControlInput()
    {
        // While a scene is loading or the game is quitting, the open is applied at once; otherwise
        // it is deferred one frame through Timer, just as CloseControlInput always is.
        if (Scene.IsLoadScene || GameManager.IsQuit)
        {
            OpenControlInput_();
            return;
        }
        Timer.Create_DelayFrame(OpenControlInput_);
    }
    /// <summary>
    /// 打开控制输入（会阻塞其他打开）
    /// </summary>
    public static void OpenControlInput_()
    {
        // controlInputIndex counts nested closes. Input stays blocked until every close has a
        // matching open; an open left over from before a scene load's reset does not take it
        // below zero.
        controlInputIndex--;
        if (controlInputIndex <= 0)
        {
            controlInputIndex = 0;
            // Reopening raises isReControlKey, which lets IsPressKey_Control report keys still
            // held at this moment as fresh presses until the next LateUpdate clears the flag.
            ReControlKey();
        }
    }
    /// <summary>
    /// 实例化的按键列表
    /// </summary>
    static List<int> KeyList
    {
        get { return XInput.GetInstance().keyList; }
    }
    /// <summary>
    /// 关闭控制输入（会阻塞其他打开）
    /// </summary>
    public static void CloseControlInput()
    {
        Timer.Create_DelayFrame(CloseControlInput_);
    }
    /// <summary>
    /// 关闭控制输入（会阻塞其他打开）
    /// </summary>
    public static void CloseControlInput_()
    {
        // Each close adds one and OpenControlInput_ removes one; while the count is above zero,
        // IsPressKey_Control returns false except in the release and reopen cases it handles.
        controlInputIndex++;
        if (controlInputIndex > 0)
        {
            // KeyList is a reusable scratch list: the keys are collected first because assigning
            // into ControlKeyDic while enumerating its Keys would invalidate the enumerator.
            KeyList.Clear();
            foreach (int kc in ControlKeyDic.Keys)
            {
                // Keys last seen as press start or held are marked 3. Example: Space is held when
                // input closes, so its entry is 1 and becomes 3; on release,
                // IsPressKey_Control(Space, 2) reads old state 3 and returns true despite the
                // block, as long as no other query for Space overwrote the 3 first.
                if (ControlKeyDic[kc] == 0 || ControlKeyDic[kc] == 1)
                {
                    KeyList.Add(kc);
                }
            }
            for (int i = 0; i < KeyList.Count; i++)
            {
                ControlKeyDic[KeyList[i]] = 3;
            }
        }
    }

    /// <summary>
    /// 按键缓存
    /// </summary>
    private Dictionary<string, KeyCode> kcDic = new Dictionary<string, KeyCode>();

    /// <summary>
    /// 按键是否处于状态
    /// </summary>
    /// <param name="name">按键名字</param>
    /// <param name="state">状态</param>
    public static bool IsPressKey(string name, int state = 0)
    {
        // KeyCode 0 is KeyCode.None; if no enum name matches, the query runs with None and nothing
        // is cached.
        KeyCode kc = 0;
        // Names found by the enum scan are cached in kcDic, so the scan over all KeyCode values
        // runs once per name.
        if (XInput.GetInstance().kcDic.ContainsKey(name))
        {
            kc = XInput.GetInstance().kcDic[name];
        }
        else
        {
            foreach (KeyCode kc2 in Enum.GetValues(typeof(KeyCode)))
            {
                if (kc2.ToString() == name)
                {
                    kc = kc2;
                    XInput.GetInstance().kcDic.Add(name, kc2);
                }
            }
        }
        return IsPressKey(kc, state);
    }

    /// <summary>
    /// 每帧调用
    /// </summary>
    void Update()
    {
        // States are recomputed every frame in this order: a press this frame wins over held, and
        // held wins over release, so each key gets exactly one of 0, 1, 2 or -1.
        for (int i = 0; i < kiList.Count; i++)
        {
            if (Input.GetKeyDown(kiList[i].kc))
            {
                kiList[i].state = 0;
                if (E_AnyKeyDown != null)
                {
                    // triggerKey is set only when a handler is subscribed and is reset to None
                    // right after the event, which is why TriggerKeyName and the KeyCompare
                    // methods are meaningful only inside the handlers.
                    triggerKey = kiList[i].kc;
                    E_AnyKeyDown();
                    triggerKey = 0;
                }
            }
            else if (Input.GetKey(kiList[i].kc))
            {
                kiList[i].state = 1;
            }
            else if (Input.GetKeyUp(kiList[i].kc))
            {
                kiList[i].state = 2;
                if (E_AnyKeyUp != null)
                {
                    triggerKey = kiList[i].kc;
                    E_AnyKeyUp();
                    triggerKey = 0;
                }
            }
            else
            {
                kiList[i].state = -1;
            }
        }
    }

    /// <summary>
    /// 控制输入次数
    /// </summary>
    public static int controlInputIndex = 0;
    /// <summary>
    /// 假按键列表
    /// </summary>
    private static List<VirtualKey> vkList = new List<VirtualKey>();
    /// <summary>
    /// 添加虚拟按键
    /// </summary>
    public static void AddVirtualKey(VirtualKey vk)
    {
        // Makes sure the singleton exists so its LateUpdate will age this key's state; adding a
        // key that is already registered does nothing.
        GetInstance();
        if (vkList.Contains(vk))
        {
            return;
        }
        vkList.Add(vk);
    }
    /// <summary>
    /// 移除虚拟按键
    /// </summary>
    public static void RemoveVirtualKey(VirtualKey vk)
    {
        if (!vkList.Contains(vk))
        {
            return;
        }
        vkList.Remove(vk);
    }
    /// <summary>
    /// 设置虚拟按键层级
    /// </summary>
    public static void SetVirtualKeyIndex(VirtualKey vk, int index)
    {
        // Unregistered keys are ignored. After removal the list is one shorter, so index must lie
        // between 0 and that count, or Insert throws ArgumentOutOfRangeException.
        if (vkList.Contains(vk))
        {
            vkList.Remove(vk);
            vkList.Insert(index, vk);
        }
    }

    /// <summary>
    /// 按键控制器信息
    /// </summary>
    private List<KeyControl.KeyControlInfo> kciList = new List<KeyControl.KeyControlInfo>();
    /// <summary>
    /// 添加按键控制器信息
    /// </summary>
    public static void AddKeyControlInfo(KeyControl.KeyControlInfo kci)
    {
        if (kci == null) return;
        List<KeyControl.KeyControlInfo> kciList = XInput.GetInstance().kciList;
        for (int i = 0; i < kciList.Count; i++)
        {
            if (kciList[i].kc == kci.kc)
            {
                kciList[i] = kci;
                break;
            }
        }
        kciList.Add(kci);
    }
    /// <summary>
    /// 按键控制器信息
    /// </summary>
    void LateUpdate()
    {
        // Injected entries report state 0 for one frame and then 1; an entry that reaches 2 is
        // visible to queries until this LateUpdate and is then removed. After each RemoveAt, i--
        // keeps the index on the element that shifted into place.
        for (int i = 0; i < kciList.Count; i++)
        {
            if (kciList[i] == null)
            {
                kciList.RemoveAt(i);
                i--;
                continue;
            }
            if (kciList[i].state == 0)
            {
                kciList[i].state = 1;
            }
            else if (kciList[i].state == 2)
            {
                kciList.RemoveAt(i);
                i--;
            }
        }
        // Virtual keys age the same way but stay registered: 0 becomes 1 and 2 becomes -1, so
        // press start and release each last until the next LateUpdate.
        for (int i = 0; i < vkList.Count; i++)
        {
            if (vkList[i] == null)
            {
                vkList.RemoveAt(i);
                i--;
                continue;
            }
            if (vkList[i].state == 0)
            {
                vkList[i].state = 1;
            }
            else if (vkList[i].state == 2)
            {
                vkList[i].state = -1;
            }
        }
        // Clearing the flag here limits the reopen behaviour in IsPressKey_Control to queries made
        // before this LateUpdate.
        if (isReControlKey)
        {
            isReControlKey = false;
        }
    }

    /// <summary>
    /// 控制器输入的按键（首次按下）
    /// </summary>
    private Dictionary<int, int> controlKeyDic = new Dictionary<int, int>();
    /// <summary>
    /// 按键信息列表
    /// </summary>
    List<string> pkList;
    /// <summary>
    /// 按键信息字典
    /// </summary>
    Dictionary<string, int> pkDic;
    /// <summary>
    /// 重写控制按键
    /// </summary>
    bool isReControlKey;
    /// <summary>
    /// 更新按键状态
    /// </summary>
    public void UpdatePKState()
    {
        // Keys are copied to pkList first because assigning into pkDic while enumerating its Keys
        // would invalidate the enumerator; states then age as virtual keys do, 0 to 1 and 2 to -1.
        pkList.Clear();
        foreach(string n in this.pkDic.Keys)
        {
            pkList.Add(n);
        }
        for (int i = 0; i < pkList.Count; i++)
        {
            string name = pkList[i];
            int state = pkDic[name];
            if (state == 0)
            {
                pkDic[name] = 1;
            }
            else if (state == 2)
            {
                pkDic[name] = -1;
            }
        }
    }
    /// <summary>
    /// 按键是否处于状态
    /// </summary>
    /// <param name="kc">按键代码</param>
    /// <param name="state">状态0为按下开始，1为按下中，2为按下结束</param>
    [FunctionInfo(Name = "按键状态检测", Text = "按键·处于·状态", Type = "R", Explain = "状态0为按下开始，1为按下中，2为按下结束")]
    public static bool IsPressKey(KeyCode kc, int state = 0)
    {
        // Sources are checked in order: injected entries, then virtual keys, then Unity's real key
        // state; the first match returns true. A state other than 0, 1 or 2 can only match an
        // injected or virtual entry.
        List<KeyControl.KeyControlInfo> kciList = XInput.GetInstance().kciList;
        for (int i = 0; i < kciList.Count; i++)
        {
            if (kciList[i] == null)
            {
                continue;
            }
            if (kciList[i].kc == kc && kciList[i].state == state)
            {
                return true;
            }
        }
        for (int i = 0; i < vkList.Count; i++)
        {
            if (vkList[i] == null)
            {
                continue;
            }
            if (vkList[i].GetKeyCode() == kc && vkList[i].GetState() == state)
            {
                return true;
            }
        }
        if (Input.GetKeyUp(kc) && state == 2)
        {
            return true;
        }
        if (Input.GetKeyDown(kc) && state == 0)
        {
            return true;
        }
        if (Input.GetKey(kc) && state == 1)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 控制器输入的按键（首次按下）
    /// </summary>
    private static Dictionary<int, int> ControlKeyDic
    {
        get { return XInput.GetInstance().controlKeyDic; }
    }
    /// <summary>
    /// 重写控制按键
    /// </summary>
    public static void ReControlKey()
    {
        GetInstance().isReControlKey = true;
    }
    /// <summary>
    /// 控制器的按键（首次按下）
    /// </summary>
    /// <param name="kc">按键代码</param>
    /// <param name="state">状态0为按下开始，1为按下中，2为按下结束</param>
    public static bool IsPressKey_Control(KeyCode kc, int state = 0)
    {
        // Uses the same sources as IsPressKey; what this method adds is per-key memory in
        // ControlKeyDic and the block counter.
        bool b = IsPressKey(kc, state);
        int iKeyCode = (int)kc;
        // There is one entry per key, shared by every state queried: the old value is read, then
        // overwritten with the queried state if it held, or with -1 if not, so querying one key
        // with different states makes the calls overwrite each other.
        if (!ControlKeyDic.ContainsKey(iKeyCode)) { ControlKeyDic.Add(iKeyCode, state); }
        int oldState = ControlKeyDic[iKeyCode];
        if (b)
        {
            ControlKeyDic[iKeyCode] = state;
        }
        else
        {
            ControlKeyDic[iKeyCode] = -1;
        }
        #region 进入编辑界面按键卡进行点击确认
        // Right after input is reopened, a press-start query for a key already held counts as
        // pressed. It returns false instead if any player's input maps slot 6 (keyboard or handle)
        // to this key. This path ignores controlInputIndex.
        if (state == 0 && GetInstance().isReControlKey)
        {
            if (IsPressKey(kc, 1))
            {
                List<Player> playerList = PlayerManager.GetAllPlayerList();
                for (int i = 0; i < playerList.Count; i++)
                {
                    if (playerList[i] != null && playerList[i].GetPlayerInput() != null)
                    {
                        if (playerList[i].GetPlayerInput().GetKeyCode(6) != kc
                            && playerList[i].GetPlayerInput().GetKeyCode_Handle(6) != kc)
                            continue;
                        return false;
                    }
                }
                return true;
            }
        }
        #endregion
        // A key marked 3 by CloseControlInput_ still reports its release while input is closed.
        if (oldState == 3 && state == 2)
        {
            return true;
        }
        // Otherwise the raw result is returned when no close is outstanding, and false while any
        // close is.
        if (controlInputIndex <= 0)
        {
            return b;
        }
        return false;
    }
    /// <summary>
    /// 是否按下与物体交互的键
    /// </summary>
    /// <param name="state">状态0为按下开始，1为按下中，2为按下结束</param>
    public static bool IsPressInteractiveKey(int state = 0)
    {
        return IsPressKey(KeyCode.Space, state);
    }
    /// <summary>
    /// 是否按下确认键
    /// </summary>
    /// <param name="state">状态0为按下开始，1为按下中，2为按下结束</param>
    public static bool IsPressConfirmKey(int state = 0)
    {
        // Either Return or keypad Enter satisfies the query.
        return IsPressKey(KeyCode.Return, state) || IsPressKey(KeyCode.KeypadEnter, state);
    }
    /// <summary>
    /// 是否按下altl键
    /// </summary>
    /// <param name="state">状态0为按下开始，1为按下中，2为按下结束</param>
    public static bool IsPressAltlKey(int state = 0)
    {
        return IsPressKey(KeyCode.LeftAlt, state) || IsPressKey(KeyCode.RightAlt, state);
    }
    /// <summary>
    /// 是否按下control键
    /// </summary>
    /// <param name="state">状态0为按下开始，1为按下中，2为按下结束</param>
    public static bool IsPressControlKey(int state = 0)
    {
        return IsPressKey(KeyCode.LeftControl, state) || IsPressKey(KeyCode.RightControl, state);
    }
    /// <summary>
    /// 是否按下shift键
    /// </summary>
    /// <param name="state">状态0为按下开始，1为按下中，2为按下结束</param>
    public static bool IsPressShiftKey(int state = 0)
    {
        return IsPressKey(KeyCode.LeftShift, state) || IsPressKey(KeyCode.RightShift, state);
    }
    /// <summary>
    /// （手机触摸）是否按下esc键
    /// </summary>
    /// <param name="state">状态0为按下开始，1为按下中，2为按下结束</param>
    public static bool IsPressEscKey(int state = 0)
    {
        // On the phone platform a press-start query is turned into a release query, so the check
        // fires when the key is let go; joystick button 7 counts the same as Escape.
        if(state == 0)
        {
            if(Data.GamePlatform == GamePlatform.Phone)
            {
                state = 2;
            }
        }
        return IsPressKey(KeyCode.Escape, state) || IsPressKey(KeyCode.JoystickButton7, state);
    }
    /// <summary>
    /// 是否按下返回键
    /// </summary>
    /// <param name="state">状态0为按下开始，1为按下中，2为按下结束</param>
    public static bool IsPressReturnKey(int state = 0)
    {
        return IsPressKey(KeyCode.Escape, state);
    }
}
