/*
 * Drives the online multiplayer lobby. When the panel is enabled, it either asks the user to log
 * in or starts a one-second countdown in FixedUpdate. When the countdown ends it opens the
 * Multiplayer connection, whose callback fills buttonSP with the room actions and requests the
 * room list. The returned rooms are split into joinable and locked rooms, each sorted by player
 * count and shown in griSP. Selecting a room loads its game info into gib asynchronously, and the
 * join button becomes interactable only after that load. Creating a room runs game selection, a
 * room-settings editor and a level start; joining runs a password check and may download the level
 * first.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_MultiplayerPanel : MonoBehaviour
{
    public UI_SelectPanel griSP;
    public UI_SelectPanel buttonSP;
    public RectTransform rightRT;

    private UI_GameInfoBox gib;
    private UI_InfoBox ib;
    /// <summary>
    /// Creates the shared info box on first use and reuses it afterwards. It is created again once
    /// the box is destroyed, because Unity's == treats destroyed objects as null.
    /// </summary>
    UI_InfoBox IB
    {
        get
        {
            if (ib == null)
            {
                ib = UI_InfoBox.Create("信息", string.Empty);
            }
            return ib;
        }
    }
    /// <summary>
    /// runTime is the connect delay in seconds. runTime_ is the live countdown, armed in OnEnable
    /// and run down in FixedUpdate.
    /// </summary>
    float runTime = 1;
    float runTime_;
    UI_SelectFrame joinSF;
    const string CREATE_ROOM = "创建房间";
    const string JOIN_ROOM = "加入房间";
    const string RANDOM_JOIN_ROOM = "随机加入";
    const string UPDATE_ROOM = "刷新";
    const string EXIT = "退出";

    /// <summary>
    /// openGRISFList holds only the frames of joinable rooms that need no code, and it is the pool
    /// for random join. griList and griList_Lock are scratch lists rebuilt on every refresh.
    /// </summary>
    List<UI_SelectFrame> openGRISFList = new List<UI_SelectFrame>();
    List<Multiplayer.GameRoomInfo> griList = new List<Multiplayer.GameRoomInfo>();
    List<Multiplayer.GameRoomInfo> griList_Lock = new List<Multiplayer.GameRoomInfo>();

    Color defColor = Color.white;
    Color lockColor = Color.black;
    Color runColor = Color.green;


    public void Open()
    {
        this.gameObject.SetActive(true);
    }
    public void Close()
    {
        this.gameObject.SetActive(false);
    }

    GameInfo gi;
    bool autoJoin;
    public void Start()
    {
        griSP.fontColor_New = defColor;

        gib = UI_GameInfoBox.Create(rightRT);
        SetGameInfoBoxActive();

        buttonSP.E_OnSelect += OnClickButton;
        griSP.E_OnSelect += OnSelectRoomEnd;
        // OnSelectRoomEnd depends on receiving repeated selections of the same frame to detect a
        // double click.
        griSP.canRepeat = true;
    }

    void Update()
    {
        if (XInput.IsPressEscKey())
        {
            Close();
        }
    }

    void OnEnable()
    {
        // Every enable starts with only the exit button; OnOpenMultiplayer adds the room actions
        // after connecting.
        buttonSP.Clear();
        buttonSP.Add(EXIT);

        // Without a logged-in user, runTime_ is never armed, so no connection is attempted.
        if (User.GetUserInfo() == null)
        {
            IB.SetContent("多人模式需要登录账号！");
        }
        else
        {
            IB.SetContent("正在连接多人服务器");
            IB.SetMinShowTime(5);
            runTime_ = runTime;
        }
    }

    public static bool isMultiplayerRun = false;
    void FixedUpdate()
    {
        // Runs down the 0.3 s double-click window that OnSelectRoomEnd sets.
        if (doubleTime > 0)
        {
            doubleTime -= Time.fixedDeltaTime;
        }

        // For example, OnEnable sets runTime_ to 1, so with a 0.02 s fixed step it crosses zero
        // after fifty steps and Open is called once.
        if (runTime_ > 0)
        {
            runTime_ -= Time.fixedDeltaTime;
            if (runTime_ <= 0)
            {
                Multiplayer.GetInstance().Open(OnOpenMultiplayer);
            }
        }
    }

    void OnClickButton(UI_SelectFrame sf)
    {
        if (sf == null)
        {
            return;
        }
        // Values that match none of the labels are ignored.
        switch (sf.value)
        {
            case CREATE_ROOM:
                OnCreateRoom();
                break;
            case JOIN_ROOM:
                OnJoinRoom();
                break;
            case RANDOM_JOIN_ROOM:
                OnRandomJoinRoom();
                break;
            case UPDATE_ROOM:
                OnUpdateRoom();
                break;
            case EXIT:
                OnExit();
                break;
        }
    }

    /// <summary>
    /// 完全的检查，让gib的GameInfoBox引用任一为空时隐藏
    /// </summary>
    void SetGameInfoBoxActive()
    {
        gib.gameObject.SetActive(gib.egid != null && gib.gid != null);
    }

    void SetJoinButtonInteractable()
    {
        // Join is enabled only when a room is selected, that room reports CanJoin, and gib is
        // visible (which requires both game info references to be loaded). A disabled join frame
        // is dimmed to 25% alpha.
        bool interactable = gri_Join != null && gri_Join.CanJoin() && gib.gameObject.activeSelf;

        joinSF.SetInteractable(interactable);
        if (interactable)
        {
            joinSF.SetAlpha(1);
            joinSF.SetTextAlpha(1);
        }
        else
        {
            joinSF.SetAlpha(0.25f);
            joinSF.SetTextAlpha(0.25f);
        }
    }

    /// <summary>
    /// 创建房间
    /// </summary>
    void OnCreateRoom()
    {
        UI_GameDisplayPanel.Create(OnSelectGameEnd);
    }

    Multiplayer.GameRoomInfo gri_Create;
    Multiplayer.GameRoomInfo gri_Join;

    /// <summary>
    /// 选择游戏结束，打开编辑器面板
    /// </summary>
    void OnSelectGameEnd(GameInfo gi)
    {
        // Levels flagged unOL or deathReload are refused before any room data is created.
        if (gi.gad != null)
        {
            if (gi.gad.unOL)
            {
                UI_InfoBox.Create("无法开启多人模式", "这个关卡禁止开启多人模式");
                return;
            }
            if (gi.gad.deathReload)
            {
                UI_InfoBox.Create("无法开启多人模式", "这个关卡使用了死亡重新载入，无法开启多人模式");
                return;
            }
        }


        // gri_Create is made once per panel, with the user name as roomID, and then reused.
        // Settings edited for an earlier room therefore carry over to the next one.
        if (gri_Create == null)
        {
            gri_Create = new Multiplayer.GameRoomInfo();
            gri_Create.roomID = User.GetUserName();
        }


        UI_ObjectAttributesEditor oae = UI_ObjectAttributesEditor.Create(null);
        oae.Add(gri_Create, null);
        oae.E_OnSave += OnSetRoomInfoEnd;

        // gi is stored after the editor opens; OnSetRoomInfoEnd reads it when the editor saves.
        this.gi = gi;
    }

    void OnSetRoomInfoEnd()
    {
        if (gi == null || gri_Create == null)
        {
            return;
        }

        // The room info is handed to Multiplayer before the level starts, and isMultiplayerRun is
        // set last.
        Multiplayer.GetInstance().SetAutoCreateRoomInfo(gri_Create);

        UI_MainMenu.OnSelectLevelAndStart(gi);

        isMultiplayerRun = true;
    }

    void OnRandomJoinRoom()
    {
        if (openGRISFList.Count <= 0)
        {
            UI_InfoBox.Create("失败", "没有可加入房间！");
            return;
        }
        // autoJoin makes OnLoadGameInfoEnd join as soon as the chosen room's info has loaded. If
        // the random frame is already selected, selecting it again would go through the
        // double-click path, so join is called directly instead.
        autoJoin = true;

        UI_SelectFrame sf = openGRISFList[UnityEngine.Random.Range(0, openGRISFList.Count)];
        if (griSP.GetCurrentSelectFrame() == sf)
        {
            OnJoinRoom();
        }
        else
        {
            griSP.Select(sf);
        }
    }

    void OnDoubleJoinRoom(UI_SelectFrame sf)
    {
        OnJoinRoom();
    }

    void OnJoinRoom()
    {
        // Prevents joining while the join button is disabled or before gib holds both references.
        if (joinSF.GetInteractable() && gib.gid != null && gib.egid != null)
        {
            Multiplayer.GetInstance().PasswordDetection(gri_Join, OnPasswordDetectionOK);
        }
    }

    void OnPasswordDetectionOK()
    {
        // If the level is not stored locally, it is downloaded first. OnDownLevelEnd then
        // re-enters OnJoinRoom, which repeats the password check before SetGotoRoomInfo and the
        // level start.
        gib.gid.LoadLocalPath();
        if (gib.gid.LocalPath == null)
        {
            UI_ServerDownPanel.Create_ID(gib.gid.id, OnDownLevelEnd);
            return;
        }
        Multiplayer.GetInstance().SetGotoRoomInfo(gri_Join);

        UI_MainMenu.OnSelectLevelAndStart(GameInfo.Create(gib.gid, gib.egid, null));
        isMultiplayerRun = true;
    }

    /// <summary>
    /// 刷新房间列表
    /// </summary>
    void OnUpdateRoom()
    {
        IB.SetContent("正在刷新房间列表");
        IB.SetMinShowTime(5);
        Multiplayer.GetInstance().GetAllRoomInfo(OnGetAllRoomInfoEnd);
    }

    void OnExit()
    {
        Close();
    }

    void OnDownLevelEnd(UI_ServerDownPanel sdp)
    {
        OnJoinRoom();
    }


    void OnOpenMultiplayer()
    {
        // Game.isOpenMPModeEnd is static and set right after this check, so the notice appears
        // only on the first connect of a run.
        if (Game.isOpenMPModeEnd == false)
        {
            UI_InfoBox.Create("关于多人模式", "多人模式还处于初级阶段，目前只有一些简单的影像显示，交互方面的功能还不完善，等改完编辑器后还会重做一次(･∀･)");
        }
        Game.isOpenMPModeEnd = true;
        buttonSP.Clear();
        buttonSP.Add(CREATE_ROOM);
        // joinSF must be assigned before SetJoinButtonInteractable, which dereferences it.
        joinSF = buttonSP.Add(JOIN_ROOM);
        SetJoinButtonInteractable();
        buttonSP.Add(RANDOM_JOIN_ROOM);
        buttonSP.Add(UPDATE_ROOM);
        buttonSP.Add(EXIT);

        OnUpdateRoom();
    }

    void OnGetAllRoomInfoEnd(NetCallbackInfo nci)
    {
        IB.SetCloseTime(1);
        // A null array just leaves the room list empty.
        Multiplayer.GameRoomInfo[] gris = nci.GetData<Multiplayer.GameRoomInfo[]>();
        AddGameRoomInfoArray(gris);
    }

    /// <summary>
    /// 加入房间列表到面板引用完成
    /// </summary>
    void AddGameRoomInfoArray(Multiplayer.GameRoomInfo[] gris)
    {
        // All lists are cleared before the null check, so a refresh without data shows an empty
        // list.
        griSP.Clear();
        openGRISFList.Clear();
        griList.Clear();
        griList_Lock.Clear();

        if (gris == null)
        {
            return;
        }

        // Joinable rooms are listed first, then locked ones, each group in descending player
        // count.
        for (int i = 0; i < gris.Length; i++)
        {
            if (gris[i].CanJoin())
            {
                griList.Add(gris[i]);
            }
            else
            {
                griList_Lock.Add(gris[i]);
            }
        }
        PlayerCountSort(griList);
        PlayerCountSort(griList_Lock);
        AddGameRoomInfoArray(griList);
        AddGameRoomInfoArray(griList_Lock);
    }

    /// <summary>
    /// Exchange sort in descending playerCount, O(n²). For example, counts 1,3,2 become 3,1,2 on
    /// the first pass and 3,2,1 on the second.
    /// </summary>
    void PlayerCountSort(List<Multiplayer.GameRoomInfo> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            for (int ii = i + 1; ii < list.Count; ii++)
            {
                if (list[i].playerCount < list[ii].playerCount)
                {
                    Multiplayer.GameRoomInfo t = list[i];
                    list[i] = list[ii];
                    list[ii] = t;
                }
            }
        }
    }

    void AddGameRoomInfoArray(List<Multiplayer.GameRoomInfo> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            // Rooms without a gid are skipped, so they can be neither selected nor randomly
            // joined.
            if (list[i].gid == null)
            {
                continue;
            }

            UI_SelectFrame sf = griSP.Add(list[i].GetRoomText());
            sf.obj = list[i];
            // Locked rooms get black text. Joinable rooms that are running and allow halfway joins
            // get green text, and the rest keep the white set in Start. Only joinable rooms that
            // need no code go into the random-join pool.
            if (!list[i].CanJoin())
            {
                sf.SetTextColor(lockColor);
            }
            else
            {

                if (list[i].IsRunAndCanHalfwayJoin())
                {
                    sf.SetTextColor(runColor);
                }
                if (!list[i].NeedCode())
                {
                    openGRISFList.Add(sf);
                }
            }
        }
    }

    UI_SelectFrame lastSelectGRISF;
    float doubleTime;
    void OnSelectRoomEnd(UI_SelectFrame sf)
    {
        // A second selection of the same frame within 0.3 s joins the room; a slower second
        // selection only rearms the window.
        if (lastSelectGRISF == sf)
        {
            if (doubleTime > 0)
            {
                OnDoubleJoinRoom(sf);
            }
            else
            {
                doubleTime = 0.3f;
            }
            return;
        }

        // A newly selected room resets gib and disables join until LoadGameInfo calls back into
        // OnLoadGameInfoEnd.
        if (sf.obj is Multiplayer.GameRoomInfo)
        {
            lastSelectGRISF = sf;
            doubleTime = 0.3f;
            gri_Join = ((Multiplayer.GameRoomInfo)sf.obj);
            gib.Clear();
            SetGameInfoBoxActive();
            SetJoinButtonInteractable();
            gib.LoadGameInfo(gri_Join.gid, OnLoadGameInfoEnd);
            gib.Set(gri_Join.gid);
        }
    }

    void OnLoadGameInfoEnd()
    {
        SetGameInfoBoxActive();
        SetJoinButtonInteractable();
        // Random join waits for this callback so that the join button state is current when
        // OnJoinRoom checks it.
        if (autoJoin == true)
        {
            autoJoin = false;
            OnJoinRoom();
        }
    }
}
