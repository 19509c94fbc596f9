/*
 * Keeps the list of key layouts and stores it in PlayerPrefs. Save has each Key write its own
 * entry and stores the '&'-joined names under SAVE_NAME, and Load splits those names and loads
 * each Key by name. If SAVE_NAME or SAVE_NAME_INIT is missing, Load creates two ten-slot default
 * layouts and saves them. GetInstance builds the instance and runs Load on first use, and the
 * other static methods reach the list through GetInstance.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class KeyManager {
    public const string SAVE_NAME = "[KeyManager]";
    public const string SAVE_NAME_INIT = "[InitKeyManager]";
    public List<Key> list = new List<Key>();
    static KeyManager instance;

    /// <summary>
    /// instance is assigned before Load runs, so the GetInstance calls inside Load, CreateKey and
    /// SetKeyName get this same object and do not start another Load.
    /// </summary>
    public static KeyManager GetInstance() {
        if (instance == null) {
            instance = new KeyManager();
            
            Load();
        }
        return instance;
    }
    public static bool keyExist(int index) {
        // A negative index is raised to 0, so it counts as existing whenever the list is not
        // empty; an index at or past Count gives false.
        if (index < 0) {
            index = 0;
        }
        if (index >= GetInstance().list.Count) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// 创建按键
    /// </summary>
    /// <param name="name"></param>
    /// <param name="KeyCodeArray"></param>
    public static Key CreateKey(string name, KeyCodeArray[] KeyCodeArray, bool addToList = true) {
        // When addToList is false the key is named but not listed, so KeyManager.Save never writes
        // it.
        Key key = new Key(KeyCodeArray);

        if(addToList)
            GetInstance().list.Add(key);

        SetKeyName(key, name);
        return key;
    }

    public static void DeleteKey(int index) {
        GetInstance().list.RemoveAt(index);
    }

    /// <summary>
    /// 保存
    /// </summary>
    public static void Save() {
        // Example: layouts named "A" and "B" store "A&B" under SAVE_NAME. SAVE_NAME_INIT is
        // written only when it is missing, so it keeps the first name list ever saved.
        string str = string.Empty;
        for (int i = 0; i < GetInstance().list.Count; i++) {
            GetInstance().list[i].Save();
            if (i == GetInstance().list.Count - 1) {
                str += GetInstance().list[i].Name;
            }
            else {
                str += GetInstance().list[i].Name + "&";
            }
        }
        PlayerPrefs.SetString(SAVE_NAME, str);
        if (!PlayerPrefs.HasKey(SAVE_NAME_INIT))
        {
            PlayerPrefs.SetString(SAVE_NAME_INIT, str);
        }
    }
    /// <summary>
    /// 读取
    /// </summary>
    public static void Load() {
        string str;
        // Both index entries must exist before anything is read; otherwise the defaults are
        // created, and Save also writes SAVE_NAME_INIT if it is absent.
        if (!PlayerPrefs.HasKey(SAVE_NAME) || !PlayerPrefs.HasKey(SAVE_NAME_INIT)) {
            //新创建KeyManager

            KeyManager.CreateKey("按键1", new KeyCodeArray[] {
                new KeyCodeArray(KeyCode.W),new KeyCodeArray(KeyCode.S),
                new KeyCodeArray(KeyCode.A),new KeyCodeArray(KeyCode.D),
                new KeyCodeArray(KeyCode.J),new KeyCodeArray(KeyCode.I),
                new KeyCodeArray(KeyCode.O),new KeyCodeArray(KeyCode.R),
                new KeyCodeArray(KeyCode.K),new KeyCodeArray(KeyCode.N),
            });

            KeyManager.CreateKey("按键2", new KeyCodeArray[] {
			new KeyCodeArray(KeyCode.UpArrow),new KeyCodeArray(KeyCode.DownArrow),
			new KeyCodeArray(KeyCode.LeftArrow),new KeyCodeArray(KeyCode.RightArrow),
			new KeyCodeArray(KeyCode.Keypad1),new KeyCodeArray(KeyCode.Keypad5),
			new KeyCodeArray(KeyCode.Keypad6),new KeyCodeArray(KeyCode.Keypad4),
			new KeyCodeArray(KeyCode.Keypad2),new KeyCodeArray(KeyCode.Keypad3)
			});

            Save();
            Debug.Log("创建Key");
        }
        else {
            //按键已存在
            Debug.Log("读取Key");
            str = PlayerPrefs.GetString(SAVE_NAME);
            string[] strArray = str.Split('&');

            //逐个加载按键
            for (int i = 0; i < strArray.Length; i++) {
                //读取按键
                Key key = Key.Load(strArray[i]);
                // A name whose Key entry is missing loads as null and is skipped, so the list can
                // be shorter than the stored name list.
                if (key != null) {

                    //按键数量不足时重新创建
                    if(i == 0 && key.kcaArray != null && key.kcaArray.Length < 10)
                    {
                        Debug.Log("重新载入按键");
                        PlayerPrefs.DeleteKey(SAVE_NAME);
                        PlayerPrefs.DeleteKey(SAVE_NAME_INIT);
                        Load();
                        return;
                    }
                    
                    //添加下标
                    GetInstance().list.Add(key);
                    SetKeyName(key, strArray[i]);
                }
            }
        }
    }

    /// <summary>
    /// While the name matches a listed Key's name, "_" and a counter are appended. The suffixes
    /// build up, so "A" becomes "A_1", and then "A_1_2" if "A_1" is also taken.
    /// </summary>
    public static void SetKeyName(Key key, string name) {
        //名字同步
        int i = 1;
        for (int j = 0; j < GetInstance().list.Count; j++) {
            if (name == GetInstance().list[j].Name) {
                name += "_" + i;
                i++;
                j = 0;
            }
        }
        key.Name = name;
    }
}
