using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rebinds the key layouts of KeyManager: pick a layout, click a slot, press the new key (Esc
/// cancels). Layouts can be added and deleted. Edits are made on copies and reach KeyManager (and
/// PlayerPrefs) only through Save; Close drops them.
/// </summary>
public class UI_KeySetPanel : MonoBehaviour
{
    /// <summary>
    /// The layouts, by name.
    /// </summary>
    public UI_SelectPanel keySP;
    /// <summary>
    /// Parent of the slot rows.
    /// </summary>
    public RectTransform content;
    public Text infoText;
    public Button addButton;
    public Button deleteButton;
    public Button saveButton;
    public Button closeButton;

    /// <summary>
    /// Names of the slots, in ControlKey order.
    /// </summary>
    static readonly string[] slotNames = { "上", "下", "左", "右", "跳跃", "物品栏", "交互", "复活", "使用物品", "小跳" };

    private static UI_KeySetPanel instance;

    private List<Key> keyList = new List<Key>();
    private List<UI_EditFrame> slotList = new List<UI_EditFrame>();
    private Key currentKey;
    private int waitSlot = -1;
    private bool isEdit;

    public static UI_KeySetPanel Create()
    {
        if (!instance)
        {
            instance = OBJ.CreateUI("UI/UI_KeySetPanel").GetComponent<UI_KeySetPanel>();
        }
        instance.gameObject.SetActive(true);
        return instance;
    }

    private void Awake()
    {
        keySP.E_OnSelect += OnSelectKey;
        addButton.onClick.AddListener(OnClickAdd);
        deleteButton.onClick.AddListener(OnClickDelete);
        saveButton.onClick.AddListener(Save);
        closeButton.onClick.AddListener(Close);
    }

    private void OnEnable()
    {
        UIManager.AddUI(gameObject);
        Load();
    }

    private void OnDisable()
    {
        UIManager.RemoveUI(gameObject);
        waitSlot = -1;
    }

    /// <summary>
    /// Copies the layouts of KeyManager and lists them.
    /// </summary>
    void Load()
    {
        keyList.Clear();
        List<Key> list = KeyManager.GetInstance().list;
        for (int i = 0; i < list.Count; i++)
        {
            keyList.Add(CopyKey(list[i]));
        }
        isEdit = false;
        UpdateKeyList(0);
    }

    static Key CopyKey(Key key)
    {
        Key copy = Key.StringToKey(key.KeyToString());
        copy.Name = key.Name;
        return copy;
    }

    void UpdateKeyList(int select)
    {
        keySP.Clear();
        for (int i = 0; i < keyList.Count; i++)
        {
            keySP.Add(keyList[i].Name).obj = keyList[i];
        }
        if (keyList.Count > 0)
        {
            keySP.Select(Mathf.Clamp(select, 0, keyList.Count - 1));
        }
        else
        {
            ShowKey(null);
        }
        deleteButton.interactable = keyList.Count > 1;
    }

    void OnSelectKey(UI_SelectFrame sf)
    {
        ShowKey(sf.obj as Key);
    }

    /// <summary>
    /// One row per slot: the slot's name and a button showing its key.
    /// </summary>
    void ShowKey(Key key)
    {
        currentKey = key;
        waitSlot = -1;
        for (int i = 0; i < slotList.Count; i++)
        {
            Destroy(slotList[i].gameObject);
        }
        slotList.Clear();
        if (key == null)
        {
            return;
        }
        for (int i = 0; i < key.kcaArray.Length; i++)
        {
            string name = i < slotNames.Length ? slotNames[i] : ((ControlKey)i).ToString();
            UI_EditFrame title = UI_EditFrame.Create(content, name);
            UI_EditFrame ef = UI_EditFrame.CreateButton(title.transform, key.GetKeyCodeName(i), OnClickSlot);
            ef.value = i;
            slotList.Add(title);
            title.value = ef;
        }
        SetInfo("点击按键进行修改");
    }

    void OnClickSlot(UI_EditFrame ef)
    {
        if (currentKey == null || !(ef.value is int))
        {
            return;
        }
        waitSlot = (int)ef.value;
        ef.SetTextContent("...");
        SetInfo("请按下新的按键 (Esc取消)");
    }

    private void Update()
    {
        if (waitSlot < 0)
        {
            if (UIManager.CurrentUI == gameObject && XInput.IsPressReturnKey())
            {
                Close();
            }
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            int slot = waitSlot;
            waitSlot = -1;
            ShowSlot(slot);
            SetInfo("已取消");
            return;
        }

        foreach (KeyCode kc in Enum.GetValues(typeof(KeyCode)))
        {
            // Mouse buttons select the slot itself, so they are never bound.
            if (kc == KeyCode.None || (kc >= KeyCode.Mouse0 && kc <= KeyCode.Mouse6))
            {
                continue;
            }
            if (Input.GetKeyDown(kc))
            {
                SetSlot(waitSlot, kc);
                return;
            }
        }
    }

    /// <summary>
    /// Binds a key to a slot of the current layout.
    /// </summary>
    void SetSlot(int slot, KeyCode kc)
    {
        waitSlot = -1;
        currentKey.kcaArray[slot] = new KeyCodeArray(kc);
        isEdit = true;
        ShowSlot(slot);
        string name = slot < slotNames.Length ? slotNames[slot] : slot.ToString();
        SetInfo("[" + name + "] 设置为 " + kc + "，保存后生效");
    }

    void ShowSlot(int slot)
    {
        if (slot < 0 || slot >= slotList.Count)
        {
            return;
        }
        UI_EditFrame ef = slotList[slot].value as UI_EditFrame;
        if (ef != null)
        {
            ef.SetTextContent(currentKey.GetKeyCodeName(slot));
        }
    }

    /// <summary>
    /// A new layout starts as a copy of the selected one.
    /// </summary>
    void OnClickAdd()
    {
        Key key = currentKey != null ? CopyKey(currentKey) : new Key(null);
        key.Name = NewName();
        keyList.Add(key);
        isEdit = true;
        UpdateKeyList(keyList.Count - 1);
    }

    string NewName()
    {
        for (int n = keyList.Count + 1; ; n++)
        {
            string name = "按键" + n;
            if (!keyList.Exists(k => k.Name == name))
            {
                return name;
            }
        }
    }

    /// <summary>
    /// The last layout cannot be deleted.
    /// </summary>
    void OnClickDelete()
    {
        if (currentKey == null || keyList.Count <= 1)
        {
            return;
        }
        int index = keyList.IndexOf(currentKey);
        keyList.Remove(currentKey);
        isEdit = true;
        UpdateKeyList(index);
    }

    /// <summary>
    /// Puts the edited layouts into KeyManager and saves them. The players hold KeyManager's layouts by index,
    /// so each layout there takes the edited keys in place and is in force at once.
    /// </summary>
    public void Save()
    {
        waitSlot = -1;
        List<Key> list = KeyManager.GetInstance().list;
        for (int i = 0; i < keyList.Count; i++)
        {
            Key key = CopyKey(keyList[i]);
            if (i < list.Count)
            {
                list[i].kcaArray = key.kcaArray;
                list[i].Name = key.Name;
            }
            else
            {
                list.Add(key);
            }
        }
        list.RemoveRange(keyList.Count, list.Count - keyList.Count);
        KeyManager.Save();
        isEdit = false;
        SetInfo("保存成功");
    }

    public void Close()
    {
        if (isEdit)
        {
            Debug.Log("按键设置未保存");
        }
        gameObject.SetActive(false);
    }

    void SetInfo(string str)
    {
        if (infoText != null)
        {
            infoText.text = str;
        }
    }
}
