/*
 * Converts key bindings between KeyCode arrays and the strings kept in PlayerPrefs, and polls
 * their input state through XInput. A KeyCodeArray holds one combination, and a Key holds one
 * combination per slot. Key.Save writes KeyToString under SAVE_PREFIX plus the key's name.
 * Key.Load reads that entry and rebuilds the slots through StringToKey, which hands each slot's
 * text to StringToKeyCodeArray.
 */
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// A key combination; its string form joins key names with '+', as a layout's slots are joined with '&amp;'.
/// </summary>
public class KeyCodeArray {
    public KeyCode[] keyCode;
    public KeyCodeArray() { }
    public KeyCodeArray(params KeyCode[] keyCode) {
        this.keyCode = keyCode;
    }

    /// <summary>
    /// Each '+'-separated token is compared with the name of every KeyCode value, and the first
    /// match wins. A token with no match stays KeyCode.None, and so does the empty token that an
    /// empty string or a trailing '+' produces. For example, "W+Foo" parses to [W, None].
    /// </summary>
    public static KeyCodeArray StringToKeyCodeArray(string keyCodeString) {

        string[] strArray = keyCodeString.Split('+');

        KeyCode[] kcArray = new KeyCode[strArray.Length];

        for (int j = 0; j < strArray.Length; j++) {
            kcArray[j] = KeyCode.None;
            foreach (KeyCode s in System.Enum.GetValues(typeof(KeyCode))) {
                if (s.ToString() == strArray[j]) {
                    kcArray[j] = s; break;
                }
            }
        }

        return new KeyCodeArray(kcArray);
    }
    public string KeyCodeArrayToString() {
        return KeyCodeArrayToString(this);
    }
    /// <summary>
    /// Needs a non-null argument with a non-null keyCode array; an empty array gives an empty
    /// string.
    /// </summary>
    public static string KeyCodeArrayToString(KeyCodeArray keyCodeArray) {
        string str = string.Empty;
        // Single-key example: [W] becomes "W"; [W,A] becomes "W+A".
        for (int i = 0; i < keyCodeArray.keyCode.Length; i++) {
            //只有一个按键时不使用+
            if (i == keyCodeArray.keyCode.Length - 1) {
                str += keyCodeArray.keyCode[i].ToString();
            }
            else {
                str += keyCodeArray.keyCode[i].ToString() + "+";
            }

        }
		return str;
    }
    /// <summary>
    /// 获取组合输入的状态
    /// </summary>
    /// <returns>0=OnDown,1=On,2=OnUp,-1=其它</returns>
    public int InputState_IC()
    {
        if(keyCode == null)
        {
            return -1;
        }
        for (int i = 0; i < keyCode.Length; i++)
        {
            if (XInput.IsPressKey(keyCode[i], (int)ButtonStatus.OnUp))
            {
                return (int)ButtonStatus.OnUp;
            }
            else if (XInput.IsPressKey(keyCode[i], (int)ButtonStatus.OnDown))
            {
                return (int)ButtonStatus.OnDown;
            }
            else if (XInput.IsPressKey(keyCode[i], (int)ButtonStatus.On))
            {
                return (int)ButtonStatus.On;
            }
            
        }
        return -1;
    }
	/// <summary>
	/// 获取组合输入的状态
	/// </summary>
	/// <returns>0=OnDown,1=On,2=OnUp,-1=其它</returns>
    public int InputState()
    {
        if (keyCode == null)
        {
            return -1;
        }
        for (int i = 0; i < keyCode.Length; i++)
        {
            if (XInput.IsPressKey_Control(keyCode[i], (int)ButtonStatus.OnUp))
            {
                return (int)ButtonStatus.OnUp;
            }
            else if (XInput.IsPressKey_Control(keyCode[i], (int)ButtonStatus.OnDown))
            {
                return (int)ButtonStatus.OnDown;
            }
            else if (XInput.IsPressKey_Control(keyCode[i], (int)ButtonStatus.On))
            {
                return (int)ButtonStatus.On;
            }

        }
        return -1;
    }
}

/// <summary>
/// A named binding layout: each kcaArray slot is one combination, and GetControlKey reads a slot
/// index as a ControlKey value.
/// </summary>
public class Key {
    public const string SAVE_PREFIX = "[Key]";

    public KeyCodeArray[] kcaArray;
    
    string name = "Key";

    public Key(KeyCodeArray[] KeyCodeArray) {
		// A null argument gives eight slots, each holding the single key KeyCode.None.
		if (KeyCodeArray == null) {
			kcaArray = new KeyCodeArray[] {
				new KeyCodeArray(KeyCode.None),
				new KeyCodeArray(KeyCode.None),
				new KeyCodeArray(KeyCode.None),
				new KeyCodeArray(KeyCode.None),
				new KeyCodeArray(KeyCode.None),
				new KeyCodeArray(KeyCode.None),
				new KeyCodeArray(KeyCode.None),
				new KeyCodeArray(KeyCode.None)
			};
		}
		else {

            kcaArray = KeyCodeArray;
        }

    }
    /// <summary>
    /// 按键的名字
    /// </summary>
    public string Name {
        get {
            return name;
        }
        set {
            name = value;
        }
    }
	public ControlKey GetControlKey(int index)
	{
		return (ControlKey)index;
	}
	/// <summary>
	/// An out-of-range index is clamped to the first or last slot. Only the first key of a
	/// combination is named, so [LeftShift, W] gives "LeftShift". An empty layout, a null slot or
	/// an empty combination gives "Null".
	/// </summary>
	public string GetKeyCodeName(int index) {
        if(kcaArray.Length <= 0)
        {
            return "Null";
        }
        if (index >= kcaArray.Length) {
            index = kcaArray.Length - 1;
        }
        if(index < 0)
        {
            index = 0;
        }
        KeyCodeArray kca = kcaArray[index];
        if(kca != null && kca.keyCode.Length > 0)
        {
            return kca.keyCode[0].ToString();
        }
        return "Null";
    }
    /// <summary>
    /// 将数组内容转为字符
    /// </summary>
    /// <returns></returns>
    public string KeyToString() {
        // Example: slots [W] and [S, LeftShift] give "W&S+LeftShift", which StringToKey splits
        // back into the same two slots.
        string str = string.Empty;
        for (int i = 0; i < kcaArray.Length; i++) {
            //只有一个按键时不使用&
            if (i == kcaArray.Length - 1) {
                str += kcaArray[i].KeyCodeArrayToString();
            }
            else {
                str += kcaArray[i].KeyCodeArrayToString() + "&";
            }
        }
        return str;
    }
    /// <summary>
    /// 将字符解析成键码列表
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static Key StringToKey(string str) {

        // Every '&' part becomes one slot, so the slot count is the separator count plus one. An
        // empty string gives one slot holding None.
        string[] strArray = str.Split('&');

        KeyCodeArray[] kcaArray = new KeyCodeArray[strArray.Length];

        for (int i = 0; i < strArray.Length; i++) {
            kcaArray[i] = KeyCodeArray.StringToKeyCodeArray(strArray[i]);
        }



        return new Key(kcaArray);
    }

    /// <summary>
    /// 保存
    /// </summary>
    public void Save() {
        // The entry is keyed by the current Name, so renaming a key and saving again writes a new
        // entry and leaves the old one in place.
        string saveName = SAVE_PREFIX + name;
        PlayerPrefs.SetString(saveName, this.KeyToString());
    }
    /// <summary>
    /// 加载
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static Key Load(string name) {

        // When no entry exists, an error is logged and null is returned; KeyManager.Load skips
        // such results.
        string saveName = SAVE_PREFIX + name;
        if (PlayerPrefs.HasKey(saveName)) {
            return Key.StringToKey(PlayerPrefs.GetString(saveName));
        }
        Debug.LogError("一个空的Key");
        return null;
    }
}
