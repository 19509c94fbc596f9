/*
 * Turns one player's input into events each frame. The flagged player also gets joystick axes. For
 * every key slot, two state readings come from the same KeyCodeArray, InputState and
 * InputState_IC. They feed two parallel streams, each with a key event and a direction-axis event.
 * Update must run once per frame: it clears per-frame flags, scans the handle key set (when
 * enabled) and then the main key set, zeroes idle axes, and finally checks registered
 * KeyListeners. The last input seen is kept in an InputInfo. SetInput can replay such a record
 * onto the events, so input captured elsewhere can drive this player.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

public class PlayerInput
{
    /// <summary>
    /// Message type that OnRead accepts before it reads an InputInfo from the callback data.
    /// </summary>
    public const string SETINPUT = "[SetInput]";

    /// <summary>
    /// Entry 0 reads the Unity input axes named here only while axis_ES is zero. Every other entry,
    /// and entry 0 once axis_ES is set, takes axis_ES directly. The last active entry in the array
    /// decides the axis.
    /// </summary>
    public HandleControl[] hcs = new HandleControl[] { new HandleControl("Horizontal_J", "Vertical_J"), new HandleControl("Xbox +X", "Xbox +Y") };

    public List<KeyListeners> keyListenersList = new List<KeyListeners>();

    /// <summary>
    /// Cleared at the start of each Update and overwritten by every detected key or axis change. It
    /// therefore ends each frame holding the last event of that frame, not a full list.
    /// </summary>
    private InputInfo ii = new InputInfo();
    public bool isClose;
    /// <summary>
    /// Calls a callback when XInput.IsPressKey reports the given key in the given state. Update
    /// checks the listeners in the order they were added.
    /// </summary>
    public class KeyListeners
    {
        public int state;
        public KeyCode keyCode;
        public Data.D_Void callback;

        public string Key
        {
            // Matches the text against every KeyCode name by linear scan. If no name matches,
            // keyCode keeps its previous value.
            set
            {
                foreach (KeyCode kc in System.Enum.GetValues(typeof(KeyCode)))
                {
                    if (value == kc.ToString())
                    {
                        keyCode = kc;
                        return;
                    }
                }
            }
        }

        public void Check()
        {
            if (XInput.IsPressKey(keyCode, state))
            {
                // lastKey is set before the callback so that the callback can read which key fired
                // it.
                FunctionVar.lastKey = keyCode;
                if(callback!=null)
                   callback();
            }
        }
    }

    private Player player;

    public void SetPlayer(Player player)
    {
        this.player = player;
    }

    private Key k;
    private Key handleK;
    public bool useHandleK;
    public Vector2 axis_ES;
    //轴力
    private Vector2 axis;
    private Vector2 axis_IC;

    private Vector2 lastAxis;
    private Vector2 lastAxis_IC;

    private bool isHandleAxisInput;
    private bool isAxisInput;
    private bool isAxisInput_IC;
    /// <summary>
    /// Returns null when no key set exists at the index; a negative index becomes 0. The handle key
    /// set puts key code 0 in slots 0-3, the slots KeystrokeDetection treats as directions, and
    /// maps joystick 1 buttons to slots 4-8.
    /// </summary>
    public static PlayerInput Create(int index)
    {
        if (index < 0) index = 0;
        if (!KeyManager.keyExist(index)) return null;
        PlayerInput pi = new PlayerInput();
        pi.k = KeyManager.GetInstance().list[index];
        pi.handleK = KeyManager.CreateKey("手柄", new KeyCodeArray[] {
            new KeyCodeArray(new KeyCode[] { 0 }),
            new KeyCodeArray(new KeyCode[] { 0 }),
            new KeyCodeArray(new KeyCode[] { 0 }),
            new KeyCodeArray(new KeyCode[] { 0}),
            new KeyCodeArray(new KeyCode[] { KeyCode.Joystick1Button0 }),
            new KeyCodeArray(new KeyCode[] { KeyCode.Joystick1Button2 }),
            new KeyCodeArray(new KeyCode[] { KeyCode.Joystick1Button1 }),
            new KeyCodeArray(new KeyCode[] { KeyCode.Joystick1Button3 }),
            new KeyCodeArray(new KeyCode[] { KeyCode.Joystick1Button5 }) }, false);
        return pi;
        
    }

    /// <summary>
    /// Out-of-range indexes are clamped, so with three listeners index 7 returns the third. It
    /// returns null only when the list is empty.
    /// </summary>
    public KeyListeners GetKeyListeners(int index)
    {
        if (keyListenersList.Count <= 0) return null;
        if (index < 0) index = 0;
        if (index >= keyListenersList.Count) index = keyListenersList.Count-1;
        return keyListenersList[index];
    }

    public Key K
    {
        get
        {
            return k;
        }
    }

    /// <summary>
    /// Returns the first key code bound to a slot, or 0 when the key set, the slot or its key list
    /// is absent. GetKeyCode_Handle does the same on the handle set.
    /// </summary>
    public KeyCode GetKeyCode(int index)
    {
        if (k == null) return 0;
        if (k.kcaArray == null || k.kcaArray.Length <= index) return 0;
        if (k.kcaArray[index].keyCode == null || k.kcaArray[index].keyCode.Length <= 0) return 0;
        return k.kcaArray[index].keyCode[0];
    }

    public KeyCode GetKeyCode_Handle(int index)
    {
        if (handleK == null) return 0;
        if (handleK.kcaArray == null || handleK.kcaArray.Length <= index) return 0;
        if (handleK.kcaArray[index].keyCode == null || handleK.kcaArray[index].keyCode.Length <= 0) return 0;
        return handleK.kcaArray[index].keyCode[0];
    }

    public delegate void D_Input(ControlKey ck, int type);
    public event D_Input E_Input;

    public delegate void D_InputAxis(Vector2 axis);
    public event D_InputAxis E_InputAxis;


    public event D_Input E_Input_IC;


    public event D_InputAxis E_InputAxis_IC;

    public Vector2 GetAxis()
    {
        return axis;
    }

    public void AddKeyListeners(int state, string key, Data.D_Void callback)
    {
        KeyListeners kls = new KeyListeners();
        kls.state = state;
        kls.Key = key;
        kls.callback = callback;
        keyListenersList.Add(kls);
    }

    /// <summary>
    /// Returns null when nothing was recorded this frame, meaning all four flags are false after
    /// Update's Init.
    /// </summary>
    public InputInfo GetInputInfo()
    {
        if (ii.IsInit())  return null;
        return ii;
    }

    public class InputInfo
    {
        public int index;
        public bool isInputAxis;
        public bool isInputAxisIC;
        public bool isInput;
        public bool isInputIC;
        public VectorData vd;
        [JsonIgnore]
        public Vector2 axis
        {
            get
            {
                if (vd == null)
                    return Vector2.zero;
                return vd.ToVector2();
            }
            set
            {
                vd = VectorData.Create(value);
            }
        }
        public ControlKey ck;
        public int state;
        public InputInfo()
        {
        }
        public void Init()
        {
            isInput = false;
            isInputIC = false;
            isInputAxis = false;
            isInputAxisIC = false;
        }

        public bool IsInit()
        {
            if (isInput || isInputIC || isInputAxis || isInputAxisIC) return false;
            return true;
        }
    }

    public class HandleControl
    {
        public string xName;
        public string yName;
        public Vector2 handleAxis;
        public Vector2 lastHandleAxis;
        public HandleControl(string x, string y)
        {
            xName = x;
            yName = y;
        }
    }

    /// <summary>
    /// Order matters here. Handle detection runs first so that it can set isHandleAxisInput, which
    /// then keeps direction keys of the main set from changing the axes in the same frame.
    /// Listeners run last and see the final state.
    /// </summary>
    public void Update()
    {
        if (isClose) return;
        isHandleAxisInput = false;
        isAxisInput = false;
        isAxisInput_IC = false;
        ii.Init();
        if (useHandleK)
        {
            KeystrokeDetection(handleK);
        }
        KeystrokeDetection(k);
        // Each check resets its own axis when its stream saw no direction input this frame.
        if (!isAxisInput) axis = Vector2.zero;
        if (!isAxisInput_IC) axis_IC = Vector2.zero;
        for (int i = 0; i < keyListenersList.Count; i++)
        {
            keyListenersList[i].Check();
        }
    }

    private void KeystrokeDetection(Key k)
    {
        if (useHandleK)
        {

            // This block depends on useHandleK, not on the key set passed in, so with useHandleK
            // it runs on both calls in a frame. An entry also writes once when it returns to zero,
            // because lastHandleAxis is still non-zero. That frame pushes (0,0) into both axes
            // before the entry goes idle.
            for (int j = 0; j < hcs.Length; j++)
            {
                if (j == 0 && axis_ES == Vector2.zero)
                {
                    hcs[j].handleAxis = new Vector2(Input.GetAxis(hcs[j].xName), Input.GetAxis(hcs[j].yName));
                }
                else
                {
                    hcs[j].handleAxis = axis_ES;
                }
                if (hcs[j].handleAxis != Vector2.zero || hcs[j].lastHandleAxis != Vector2.zero)
                {

                    axis = hcs[j].handleAxis;
                    axis_IC = hcs[j].handleAxis;
                    hcs[j].lastHandleAxis = hcs[j].handleAxis;
                    isHandleAxisInput = true;
                    isAxisInput = true;
                    isAxisInput_IC = true;
                }
            }
        }
        // Every slot reports on both streams. Only slots 0-3 also move the axes, and only when no
        // joystick axis was active this frame.
        for (int i = 0; i < k.kcaArray.Length; i++)
        {
            int state_IC = k.kcaArray[i].InputState_IC();
            if (state_IC >= 0)
            {
                if (i <= 3 && !isHandleAxisInput)
                {
                    isAxisInput_IC = true;
                    // Slots 0-3 act as up, down, left and right: state 0 adds the slot's unit
                    // direction and state 2 removes it. Any other non-negative state only marks
                    // the axis active, so the sum carries over. Example: up reports 0, giving
                    // (0,1). While direction slots keep reporting, right reporting 0 gives (1,1),
                    // and up then reporting 2 leaves (1,0).
                    if (state_IC == 0)
                    {
                        switch (i)
                        {
                            case 0:
                                axis_IC.y += 1f;
                                break;
                            case 1:
                                axis_IC.y += -1f;
                                break;
                            case 2:
                                axis_IC.x += -1f;
                                break;
                            case 3:
                                axis_IC.x += 1f;
                                break;
                        }
                    }
                    else if (state_IC == 2)
                    {
                        switch (i)
                        {
                            case 0:
                                axis_IC.y -= 1f;
                                break;
                            case 1:
                                axis_IC.y -= -1f;
                                break;
                            case 2:
                                axis_IC.x -= -1f;
                                break;
                            case 3:
                                axis_IC.x -= 1f;
                                break;
                        }
                    }
                }

                ControlKey ck = k.GetControlKey(i);
                if (E_Input_IC != null)
                    E_Input_IC(ck, state_IC);

                ii.ck = ck;
                ii.state = state_IC;
                ii.isInputIC = true;
            }

            int state = k.kcaArray[i].InputState();
            if (state >= 0)
            {
                if (i <= 3 && !isHandleAxisInput)
                {

                    isAxisInput = true;
                    if (state == 0)
                    {
                        switch (i)
                        {
                            case 0:
                                axis.y += 1f;
                                break;
                            case 1:
                                axis.y += -1f;
                                break;
                            case 2:
                                axis.x += -1f;
                                break;
                            case 3:
                                axis.x += 1f;
                                break;
                        }
                    }
                    else if (state == 2)
                    {
                        switch (i)
                        {
                            case 0:
                                axis.y -= 1f;
                                break;
                            case 1:
                                axis.y -= -1f;
                                break;
                            case 2:
                                axis.x -= -1f;
                                break;
                            case 3:
                                axis.x -= 1f;
                                break;
                        }
                    }
                }

                ControlKey ck = k.GetControlKey(i);
                if (E_Input != null)
                    E_Input(ck, state);
                ii.ck = ck;
                ii.state = state;
                ii.isInput = true;
            }

        }

        // An axis event fires only when the sum differs from the last stored one, and the stored
        // value updates even without subscribers. The IC event gets a copy clamped to [-1,1], so
        // (2,0) becomes (1,0). Because the plain block runs second, ii.axis ends with the plain
        // stream's clamped value when both change.
        if (lastAxis_IC != axis_IC)
        {
            if (E_InputAxis_IC != null)
            {
                Vector2 vec = axis_IC;
                vec.x = Mathf.Clamp(vec.x, -1f, 1f);
                vec.y = Mathf.Clamp(vec.y, -1f, 1f);
                E_InputAxis_IC(vec);

                ii.axis = vec;
                ii.isInputAxisIC = true;

            }
            
            lastAxis_IC = axis_IC;
        }
        if (lastAxis != axis)
        {
            if (E_InputAxis != null)
            {
                Vector2 vec = axis;
                vec.x = Mathf.Clamp(vec.x, -1f, 1f);
                vec.y = Mathf.Clamp(vec.y, -1f, 1f);
                E_InputAxis(axis);

                ii.axis = vec;
                ii.isInputAxis = true;
            }

            
            lastAxis = axis;
        }
    }

    /// <summary>
    /// Fires each event whose flag is set in the record. Both axis events receive the same ii.axis,
    /// and both key events the same ck and state.
    /// </summary>
    public void SetInput(InputInfo ii)
    {
        if (ii.isInputAxis)
        {
            if (E_InputAxis != null)
                E_InputAxis(ii.axis);
        }
        if (ii.isInputAxisIC)
        {
            if (E_InputAxis_IC != null)
                E_InputAxis_IC(ii.axis);
        }

        if (ii.isInput)
        {
            if (E_Input != null)
                E_Input(ii.ck, ii.state);
        }
        if (ii.isInputIC)
        {
            if (E_Input_IC != null)
                E_Input_IC(ii.ck, ii.state);
        }

    }

    /// <summary>
    /// Applies a SETINPUT record only when its index equals the attached player's playerID. It does
    /// nothing before SetPlayer or when the data does not parse.
    /// </summary>
    private void OnRead(NetCallbackInfo nci)
    {

        if(nci.type == SETINPUT)
        {
            InputInfo ii = nci.GetData<InputInfo>();
            if (ii == null) return;
            if (player == null) return;
            if(ii.index == player.GetPlayerInfo().playerID)
            {
                player.GetPlayerInput().SetInput(ii);
            }
        }
    }
}
