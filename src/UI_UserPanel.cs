/*
 * Runs the user area: the login state, the user's name and icon, a chosen "my game" with open,
 * move, delete and data-reset actions, and the prompts for cloud save sync. Start wires the
 * buttons, resets the display and starts the login. Each login result passes through OnLoginEnd,
 * which refreshes the display and compares the account's save key with this device's
 * "[UserSaveKey]" to choose which sync prompt to show. gi and gid are set together when a game is
 * chosen, and the action buttons are shown only while gid is set. Server actions go through
 * ClientControl.Send and update the UI in their reply callbacks.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class UI_UserPanel : MonoBehaviour
{
    public Image iconImage;
    public Image iconImage_I;
    public Button iconButton_I;
    public Text nameText;
    public InputField nameIF;
    public Button userButton;
    public GameObject infoPanel;
    public Button returnButton;
    public Button saveButton;
    public Button quitButton;
    public Button gameSelectButton;
    public UI_GameHall gameHall;
    public Button openGameButton;
    public Button deleteGameButton;
    public Button reGameDataButton;
    public Button editGameButton;
    public Image gameIconImage;
    public Text gameNameText;
    public Text genuineText;

    UserInfo ui;

    GameInfo gi;
    GameInfoData gid;

    float autoLoginTime = -1f;

    /// <summary>
    /// Static, so only the first panel started in the session attempts the automatic login; later
    /// panels reuse the existing user info.
    /// </summary>
    static bool autoLogin = true;
    /// <summary>
    /// Once the user declines sync, OnLoginEnd skips all save-key prompts for the rest of the
    /// session.
    /// </summary>
    static bool isCancelServerSave;

    UI_InfoBox loadUserSaveIB;

    private void Start()
    {
        iconButton_I.onClick.AddListener(OnClickSelectIcon);

        nameIF.onEndEdit.AddListener(OnInputUserName);

        userButton.onClick.AddListener(OnClickUserButton);

        returnButton.onClick.AddListener(OnClickReturnButton);
        saveButton.onClick.AddListener(OnClickSaveButton);
        quitButton.onClick.AddListener(OnClickQuitButton);
        gameSelectButton.onClick.AddListener(OnClickSelectGame);
        deleteGameButton.onClick.AddListener(OnClickDeleteGame);
        reGameDataButton.onClick.AddListener(OnClickDeleteData);
        editGameButton.onClick.AddListener(OnClickEditGame);
        {
            Text text = editGameButton.GetComponentInChildren<Text>();
            if (text)
            {
                text.text = "移动至我的游戏";
            }
        }

        openGameButton.onClick.AddListener(OnClickOpenGame);

        Init();

        StartLogin();
    }
    public void StartLogin()
    {
        if (autoLogin)
        {
            if (User.IsHasUserKey())
            {
                User.Login(OnLoginEnd, false);
            }
            else
            {
                // With no stored key, the login is delayed by half a second and then done by
                // Update, unless a user has logged in by then.
                autoLoginTime = 0.5f;
            }
            autoLogin = false;
        }
        else
        {
            if (User.GetUserInfo() != null)
            {
                OnLoginEnd(User.GetUserInfo());
            }
        }
    }
    private void Update()
    {
        if (autoLoginTime > 0f)
        {
            // Uses scaled deltaTime, so a time scale of 0 holds the countdown.
            autoLoginTime -= Time.deltaTime;
            if (autoLoginTime <= 0f)
            {
                if (User.GetUserInfo() == null)
                {
                    User.Login(OnLoginEnd, false);
                }
            }
        }
    }
    void Init()
    {
        nameText.text = "未登入";
        nameIF.text = "未登入";
        iconImage.sprite = SpriteManager.GetNullSprite();
        iconImage_I.sprite = SpriteManager.GetNullSprite();

        SetGID(null);
    }
    void OnInputUserName(string name)
    {
        // With no user, SetUserInfo(null) calls Init, so the typed name is replaced by the
        // logged-out text.
        if (ui != null) ui.name = name;
        SetUserInfo(ui);
    }
    void OnClickSelectIcon()
    {
        UI_SpritePanel.Create(OnSelectIconEnd);
    }
    void OnSelectIconEnd(SpriteData sd)
    {
        if (ui != null) ui.iconID = sd.id;
        SetUserInfo(ui);
    }
    void OnClickSelectGame()
    {
        if (ui == null) return;

        UI_GameFielSelectPanel.CreateFind(new GameFileFindInfo() { user = ui.id }, OnSelectGameEnd)
            .OpenConfirmButton();
    }
    void OnClickSaveButton()
    {
        // The length limit is checked on the name held by User.GetUserInfo(), which
        // OnInputUserName edits through ui.
        if (User.GetUserInfo() != null && User.GetUserInfo().name.Length > 10)
        {
            UI_InfoBox.Create("名字过长", "名字不能超过10个字符");
            return;
        }

        User.Save(OnSaveEnd);
    }
    void OnSaveEnd(JsonTI jti)
    {
        CloseInfoPanel();
    }
    void OnClickQuitButton()
    {
        ui = null;
        User.Clear();
        CloseInfoPanel();

        Init();
    }
    void OnSelectGameEnd(GameInfo gi)
    {
        this.gi = gi;

        // The icon is set here because SetGID does not set it for a non-null game; SetGID only
        // resets it when clearing.
        gameIconImage.sprite = gi.icon;

        SetGID(gi.gid);
    }
    /// <summary>
    /// Passing null clears the selection and hides the four action buttons; a game shows its name
    /// and all four buttons.
    /// </summary>
    void SetGID(GameInfoData gid)
    {
        this.gid = gid;
        if (gid == null)
        {
            gameNameText.text = "点击下方选择我的游戏";
            openGameButton.gameObject.SetActive(false);
            editGameButton.gameObject.SetActive(false);
            deleteGameButton.gameObject.SetActive(false);
            reGameDataButton.gameObject.SetActive(false);
            gameIconImage.sprite = SpriteManager.GetNullSprite();
        }
        else
        {
            gameNameText.text = gid.name;
            openGameButton.gameObject.SetActive(true);
            editGameButton.gameObject.SetActive(true);
            deleteGameButton.gameObject.SetActive(true);
            reGameDataButton.gameObject.SetActive(true);
        }
    }
    void OnClickOpenGame()
    {
        if (gameHall && gi != null)
        {
            // A null LocalPath means the game isn't downloaded, so it can't be opened.
            if (gid.LocalPath == null)
            {
                UI_InfoBox.Create("请先下载到本地！", "请先将游戏下载到本地！");
                return;
            }
            CloseInfoPanel();
            gameHall.Open();
            gameHall.SelectGameFileEnd(gi);
        }
    }
    void OnClickEditGame()
    {
        if (gid == null) return;
        if (gid.LocalPath == null)
        {
            UI_InfoBox.Create("请先下载到本地！", "请先将游戏下载到本地！");
            return;
        }

        // Moves the downloaded folder into Data.GameFileSavePath under the same folder name. For
        // example, a folder named Level1 goes to GameFileSavePath + "/Level1". If the source
        // folder is missing, nothing happens and no message is shown.
        DirectoryInfo di = new DirectoryInfo(gid.LocalPath);
        if (!di.Exists) return;

        DirectoryInfo di2 = new DirectoryInfo(Data.GameFileSavePath + "/" + di.Name);

        // An existing target is rejected before the move is tried, so a folder already in my games
        // is never overwritten.
        if (di2.Exists)
        {
            UI_InfoBox.Create("移动失败", "我的游戏中已经存在该关卡");
            return;
        }

        try
        {
            di.MoveTo(di2.FullName);
            UI_InfoBox.Create("移动成功", "已将该关卡移动至我的游戏中");
        }
        catch (Exception e)
        {
            // MoveTo errors, for example a move across drives, are shown to the user instead of
            // being thrown.
            UI_InfoBox.Create("移动失败", e.Message);
        }
    }
    void OnClickDeleteGame()
    {
        if (gid == null) return;

        UI_Confirmed.Create("确定删除?",
            "你确定要删除 <color=green>[" + gid.name + "]</color> 吗?\n\n<color=red>注意：这里是从服务器上删除\n(删除后其他玩家将无法下载)</color>",
            OnConfirmDeleteGame);
    }
    void OnConfirmDeleteGame()
    {
        if (gid == null) return;

        // The server deletes by the game's full server path; the selection is cleared only after
        // the reply arrives.
        ClientControl.Send("<Delete>", gid.GetServerFullPath(), OnDeleteGameEnd);
    }
    void OnDeleteGameEnd(JsonTI jti)
    {
        SetGID(null);
    }
    void OnClickDeleteData()
    {
        // Options are indexed in the order they are added (0 messages, 1 world records, 2
        // rankings, 3 all, 4 cancel), and OnSelectDeleteData relies on that order.
        var it = UI_SelectBoxPanel.Create("需要删除哪些数据");
        it.E_OnSelect += OnSelectDeleteData;
        it.Add("留言");
        it.Add("世界纪录");
        it.Add("排行榜");
        
        it.Add("全部");
        it.Add("取消");
    }
    void OnSelectDeleteData(UI_SelectBox sb)
    {
        if (sb.index == 4) return;
        else if (sb.index == 3)
        {
            // "All" goes through the full reset path, which shows its own confirmation naming the
            // game.
            OnClickReGameData();
        }
        else
        {
            var it = UI_Confirmed.Create("删除数据?", "你确定要删除 <color=red>" + sb.GetText() + "</color> 吗?", null);
            if (sb.index == 0)
            {
                it.E_OnClickOKButton += OnConfirmDeletePMData;
            }
            else if (sb.index == 1)
            {
                it.E_OnClickOKButton += OnConfirmDeleteWRIData;
            }
            else if (sb.index == 2)
            {
                it.E_OnClickOKButton += OnConfirmDeleteRankingData;
            }
        }
    }
    void OnClickReGameData()
    {
        if (gid == null) return;

        UI_Confirmed.Create("重置游戏数据?",
            "你确定要重置 <color=green>[" + gid.name + "]</color> 吗?\n\n<color=red>注意：重置后将清除 下载次数、通关次数、玩家留言、世界纪录等</color>",
            OnConfirmReGameData);
    }
    void OnConfirmReGameData()
    {
        if (gid == null) return;

        SendReGameData(null);
    }
    /// <summary>
    /// A null request sends a plain full reset for gid.id. Otherwise the prepared request is sent
    /// as is, and its label (PM, WRI or RL) picks which data is reset.
    /// </summary>
    void SendReGameData(JsonTI jti)
    {
        if (jti == null) ClientControl.Send("<ReGameData>", gid.id, OnReGameDataEnd);
        else
        {
            ClientControl.Send(jti, OnReGameDataEnd);
        }
    }
    void OnConfirmDeletePMData()
    {
        // gid is checked again because the selection can change or be cleared while the
        // confirmation is open.
        if (gid == null) return;

        var jti = new JsonTI();
        jti.type = "<ReGameData>";
        jti.content = gid.id;
        jti.label = "PM";
        SendReGameData(jti);
    }
    void OnConfirmDeleteDownData()
    {
        if (gid == null) return;

        var jti = new JsonTI();
        jti.type = "<ReGameData>";
        jti.content = gid.id;
        jti.label = "Down";
        SendReGameData(jti);
    }
    void OnConfirmDeleteWRIData()
    {
        if (gid == null) return;

        var jti = new JsonTI();
        jti.type = "<ReGameData>";
        jti.content = gid.id;
        jti.label = "WRI";
        SendReGameData(jti);
    }
    void OnConfirmDeleteRankingData()
    {
        if (gid == null) return;

        var jti = new JsonTI();
        jti.type = "<ReGameData>";
        jti.content = gid.id;
        jti.label = "RL";
        SendReGameData(jti);
    }
    void OnReGameDataEnd(JsonTI jti)
    {
        UI_InfoBox.Create("重置数据完成！", "已重置游戏数据");
    }
    void OnClickReturnButton()
    {
        CloseInfoPanel();
    }
    public void OnClickUserButton()
    {
        if (User.GetUserInfo() != null)
        {
            // When already logged in, the info is refreshed and the detail panel UI_UserPanel_New
            // opens; otherwise the login runs, and its reply does not open that panel.
            OnLoginEnd_OpenInfoPanel(User.GetUserInfo());
        }
        else
        {
            User.Login(OnLoginEnd, true);
        }
    }
    void OpenInfoPanel()
    {
        UI_UserPanel_New.Creator(ui.id, this);
    }
    void CloseInfoPanel()
    {
        infoPanel.SetActive(false);
    }
    void OnLoginEnd_OpenInfoPanel(UserInfo ui)
    {
        SetUserInfo(ui);
        OpenInfoPanel();
    }
    void OnLoginEnd(UserInfo ui)
    {
        SetUserInfo(ui);

        // After sync has been declined this session, only the display is updated.
        if (isCancelServerSave) return;

        string str = InternalData.Load<string>("[UserSaveKey]");
        // The first run on a device creates a random GUID and keeps it as this device's save key.
        if (str == null || str.Length <= 0)
        {
            str = Tool.GetGuid();

            InternalData.Save("[UserSaveKey]", str);
        }
        // Matching keys mean this device is already the synced one, so no prompt appears. An
        // account with no key gets the offer to enable sync. An account bound to another key is
        // offered a cloud load, and declining that falls back to the enable-sync offer.
        if (str != ui.key)
        {
            if (ui.key == null || ui.key.Length <= 0)
            {
                SetUserKeyStart();
            }
            else
            {
                UI_Confirmed.Create("是否载入云存档", "注意：载入云存档后当前存档数据会被覆盖！", LoadUserSave).E_OnClickNoButton += OnCancelUserSave;
            }
        }
    }
    void SetUserKeyStart()
    {
        UI_Confirmed.Create("是否启用云同步", "是否让服务器同步这台设备的游戏存档\n\n<color=red>注意：只有游戏时间大于10分钟的存档才会同步</color>", SetUserKey)
            .E_OnClickNoButton += OnCancelServerSave;
    }
    void OnCancelServerSave()
    {
        isCancelServerSave = true;
    }
    void SetUserKey()
    {
        UserInfo ui = User.GetUserInfo();
        if (ui != null)
        {
            string str = InternalData.Load<string>("[UserSaveKey]");
            // Binding the device key to the account makes the keys match on later logins, so the
            // prompts stop.
            ui.key = str;
            User.Save(SetUserKeyEnd);
        }
    }
    void SetUserKeyEnd(JsonTI jti)
    {
        UI_InfoBox.Create("设置成功", "已成功设置为云同步设备");
    }
    void OnCancelUserSave()
    {
        SetUserKeyStart();
    }
    void LoadUserSave()
    {
        loadUserSaveIB = UI_InfoBox.Create("加载云存档中", "加载云存档中，请稍后...");
        // The box is kept up for at least 10 seconds while the request is pending; the reply
        // lowers the minimum to 0 so it can close.
        loadUserSaveIB.SetMinShowTime(10f);
        var jti = new JsonTI();
        jti.type = "[SAVE]";
        jti.userID = User.GetUserID();

        ClientControl.Send(jti, LoadUserSaveEnd);
    }
    void LoadUserSaveEnd(JsonTI jti)
    {
        if (loadUserSaveIB != null)
        {
            loadUserSaveIB.SetContent("加载完成！");
            loadUserSaveIB.SetMinShowTime(0f);
            if (jti.ssda != null)
            {
                var array = jti.ssda.ssds;
                for (int i = 0; i < array.Length; i++)
                {
                    // Each stored key/json pair is written to PlayerPrefs, replacing local values
                    // with the same key.
                    PlayerPrefs.SetString(array[i].key, array[i].json);
                }
            }
            if (ui != null)
            {
                // After a load, the account is bound to this device's key, so the next login sees
                // matching keys and doesn't ask again.
                string str = InternalData.Load<string>("[UserSaveKey]");
                ui.key = str;
                User.Save(null);
            }
        }
    }
    void SetUserInfo(UserInfo ui)
    {
        this.ui = ui;
        if (ui == null)
        {
            Init();
        }
        else
        {
            nameText.text = ui.name;
            // A user named A with administrator name B is shown as "A - (B)"; the edit field keeps
            // only the plain name.
            if (ui.AdministratorName() != null) nameText.text += " - (" + ui.AdministratorName() + ")";
            nameIF.text = ui.name;
            iconImage.sprite = SpriteManager.GetSprite(ui.iconID);
            iconImage_I.sprite = SpriteManager.GetSprite(ui.iconID);
            if (ui.isSteamUser)
            {
                genuineText.gameObject.SetActive(false);
            }
            else
            {
                genuineText.gameObject.SetActive(false);
            }
        }
    }
}
