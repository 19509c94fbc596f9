/*
 * Settings menu kept as a single reused instance that is created once and reactivated afterward.
 * OnEnable copies the current volume, resolution and fullscreen state into the controls and
 * registers with UIManager. OnDisable writes them to PlayerPrefs and unregisters. The key-setting
 * and extended-settings buttons open sub-windows and turn off node key control until those windows
 * close.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_SetMenu : MonoBehaviour {

    public const string MUSIC_SIZE_KEY = "[音乐大小]";
    public const string SOUND_SIZE_KEY = "[音效大小]";

    public const string GAME_RESOLUTION = "[游戏分辨率]";
    public const string FULL_SCREEN_DISPLAY = "[全屏显示]";

    public Slider musicSlider;
    public Slider soundSlider;

    public Dropdown resolutionDropdown;

    public Toggle fullScreenDisplayToggle;

    public Button keySetButton;

    private UI_NodeManager nm;

    private static UI_SetMenu instance;

    private UI_ObjectAttributesEditor oae;

    public static UI_SetMenu Instance {
        get {
            return instance;
        }
    }

    public static UI_SetMenu Create() {
        // Unity's object bool check treats a destroyed instance as missing, so the menu is
        // recreated.
        if (!instance) {
            instance = OBJ.CreateUI("UI/UI_SetMenu").GetComponent<UI_SetMenu>();
        }
        else {
            instance.gameObject.SetActive(true);
        }
        return instance;
    }

    private void Awake() {
        nm = GetComponent<UI_NodeManager>();
        if (Data.GamePlatform == GamePlatform.Phone) {
            resolutionDropdown.interactable = false;
        }
    }

    private void OnEnable() {
        musicSlider.value = MusicManager.GetInstance().MusicVolume;
        soundSlider.value = MusicManager.GetInstance().SoundVolume;
        // The last option is reserved for native fullscreen and is chosen when in fullscreen.
        // Otherwise an option such as "1280x720" is matched against the screen size, and the loop
        // falls back to the last option when none match.
        for (int i = 0; i < resolutionDropdown.options.Count; i++) {
            if (i == resolutionDropdown.options.Count - 1 || Screen.fullScreen) {
                resolutionDropdown.value = resolutionDropdown.options.Count - 1;
                break;
            }
            int[] ss = Tool.SplitStringToInt(resolutionDropdown.options[i].text, 'x');
            if (ss == null || ss.Length < 2) {
                continue;
            }
            if (Screen.width == ss[0] && Screen.height == ss[1]) {
                resolutionDropdown.value = i;
                break;
            }
        }
        fullScreenDisplayToggle.isOn = Screen.fullScreen;
        UIManager.AddUI(gameObject);
    }

    private void OnDisable() {
        PlayerPrefs.SetFloat(MUSIC_SIZE_KEY, musicSlider.value);
        PlayerPrefs.SetFloat(SOUND_SIZE_KEY, soundSlider.value);
        // Stored as "W&H", not in the dropdown's "WxH" form.
        PlayerPrefs.SetString(GAME_RESOLUTION, Screen.width + "&" + Screen.height);
        PlayerPrefs.SetString(FULL_SCREEN_DISPLAY, Screen.fullScreen.ToString());
        UIManager.RemoveUI(gameObject);
    }

    private void Update() {
        // Reacts to the return key only while this menu is the topmost UI.
        if (UIManager.CurrentUI == gameObject) {
            if (XInput.IsPressReturnKey()) {
                Close();
            }
        }
    }

    public void SetMusicVolume() {
        MusicManager.SetMusicVolume(musicSlider.value);
    }

    public void SetSoundVolume() {
        MusicManager.SetSoundVolume(soundSlider.value);
    }

    public void SetFullScreenDisplay() {
        Screen.fullScreen = fullScreenDisplayToggle.isOn;
        Data.SetResolutionData(Screen.width, Screen.height, Screen.fullScreen);
    }

    public void OnClickSetVK() {
        // The editor is allowed through on any platform. The main-menu check still applies.
        if (Data.GamePlatform != GamePlatform.Phone && ! Application.isEditor) {
            UI_InfoBox.Create("无法设置", "虚拟按键只有在 [手机] 平台下才能进行设置");
            return;
        }
        if (!Scene.IsMainMenuScene) {
            UI_InfoBox.Create("无法设置", "虚拟按键只有在 [主菜单] 才能进行设置");
            return;
        }
        UI_VirtualKeyManager vkm = UI_VirtualKeyManager.Create(true);
        vkm.E_OnClose += OnSetVKEnd;
        // Stays disabled until the virtual key manager closes and OnSetVKEnd restores it.
        nm.CloseKeyControl = true;
    }

    private void OnSetVKEnd() {
        nm.CloseKeyControl = false;
    }

    public void SetGameResolution() {
        // The last option uses the monitor's current resolution in fullscreen, and every other
        // option applies windowed.
        if (resolutionDropdown.value == resolutionDropdown.options.Count - 1) {
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
            Data.SetResolutionData(Screen.currentResolution.width, Screen.currentResolution.height, true);
            return;
        }
        int[] ss = Tool.SplitStringToInt(resolutionDropdown.options[resolutionDropdown.value].text, 'x');
        if (ss == null || ss.Length < 2) {
            return;
        }
        Screen.SetResolution(ss[0], ss[1], false);
        Data.SetResolutionData(ss[0], ss[1], false);
    }

    public void OnClickExtendedSet() {
        UI_ObjectAttributesEditor oae = UI_ObjectAttributesEditor.Create();
        // The editor works on the shared settings instance, and saving persists it through
        // ExtendedSetInfoData.Save.
        oae.Add(ExtendedSetInfoData.GetInstance());
        oae.E_OnSave += OnSaveExtendedSet;
        oae.E_OnClose += OnCloseExtendedSet;
        nm.CloseKeyControl = true;
    }

    private void OnSaveExtendedSet() {
        ExtendedSetInfoData.Save();
    }

    private void OnCloseExtendedSet() {
        nm.CloseKeyControl = false;
    }

    public void Close() {
        gameObject.SetActive(false);
    }

    public void Return() {
        Close();
    }



    public void OnClickKeySet() {
        // On non-PC platforms this goes through OnClickSetVK, including its platform and scene
        // checks.
        if (Data.GamePlatform == GamePlatform.PC) {
            UI_KeySetPanel.Create();
        }
        else {
            OnClickSetVK();
        }
    }


}
