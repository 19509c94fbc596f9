/*
 * Runs one play session of a level as a Unity component. It loads a level file into GameData,
 * builds the levels, player units and resource counters, and then handles pausing, timing, saving,
 * victory scoring, uploads and quitting. Static events and Skill callback lists let other code
 * react to player death, revival, jumps, start, pause and recovery, and many static members carry
 * FunctionInfo tags. Most static helpers reach the live component through GetInstance, which Awake
 * sets and OnQuit clears, so they need a running game scene. During play, the cached archive
 * record CacheGameArchiveData gathers time, resources and spawn points, and SaveGame writes it
 * out.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// One component per game scene. Awake stores it in the static instance field, and OnQuit clears
/// that field when the component is disabled or the application quits.
/// </summary>
[FunctionClassInfo(Name = "游戏", Index = 0)]
public class Game : MonoBehaviour
{
    /// <summary>
    /// D_GameEvent is the parameterless signature shared by every game-wide event here.
    /// D_OnGameResourceReachMax passes the resource that reached its maximum.
    /// </summary>
    public delegate void D_GameEvent();
    public delegate void D_OnGameResourceReachMax(GameResourceData grd);

    [FunctionInfo(Name = "游戏开始")]
    public static event D_GameEvent E_GameStart;
    [FunctionInfo(Name = "游戏开始(延迟)")]
    public static event D_GameEvent E_GameStart_Delay;
    public event D_GameEvent E_GameEnd;
    [FunctionInfo(Name = "游戏暂停")]
    public static event D_GameEvent E_GamePause;
    [FunctionInfo(Name = "游戏恢复")]
    public static event D_GameEvent E_GameRecovery;

    /// <summary>
    /// Skills that receive OnAllPlayerDeath. SendAllPlayerDeathEvent_SK walks this list after each
    /// player unit death, and null entries are pruned during that walk instead of on removal.
    /// </summary>
    public List<Skill> allPlayerDeathSKList = new List<Skill>();

    /// <summary>
    /// 玩家被杀死时运行
    /// </summary>
    [FunctionInfo(Name = "玩家死亡", Type = "E", Explain = "玩家角色死亡时运行")]
    public static event D_GameEvent E_PlayerDeath;
    [FunctionInfo(Name = "所有玩家死亡", Type = "E", Explain = "所有玩家角色死亡时运行")]
    public static event D_GameEvent E_AllPlayerDeath;
    /// <summary>
    /// 添加所有玩家死亡回调
    /// </summary>
    public static void AddAllPlayerDeathSKCallback(Skill sk)
    {
        // Registration is silently dropped when no game instance exists, so a skill must register
        // after Awake has run in the game scene.
        if(GetInstance() == null)
        {
            return;
        }

        GetInstance().allPlayerDeathSKList.Add(sk);
    }
    /// <summary>
    /// 删除所有玩家死亡回调
    /// </summary>
    public static void RemoveAllPlayerDeathSKCallback(Skill sk)
    {
        if (GetInstance() == null)
        {
            return;
        }

        GetInstance().allPlayerDeathSKList.Remove(sk);
    }

    /// <summary>
    /// 被调用 - 所有玩家死亡时调用
    /// </summary>
    void OnPlayerDeath()
    {
        // Called back on the Death event of every player unit (registered in AddPlayerUnit). It
        // first assumes everyone is dead and sets the count to the number of players. Then, for
        // each player unit still without a Death state, it clears the flag and lowers the count by
        // one. Example: three players with one unit each, one still alive, gives a count of 2 and
        // isAllPlayerDeath false.
        isAllPlayerDeath = true;
        PlayerGroup pg = PlayerGroup.GetAllPlayer();
        deathPlayerCount = pg.list.Count;
        for (int i = 0; i < pg.list.Count; i++)
        {
            List<Unit> ul = pg.list[i].uc.list;
            for(int j = 0; j < ul.Count; j++)
            {
                if(ul[j].GetState(UnitStateType.Death) == null)
                {
                    isAllPlayerDeath = false;
                    deathPlayerCount--;
                }
            }
        }

        // The per-death event fires before the all-dead event. The Skill list is then notified
        // whether or not every player is dead.
        if(E_PlayerDeath != null)
        {
            E_PlayerDeath();
        }
        if(isAllPlayerDeath && E_AllPlayerDeath != null)
        {
            E_AllPlayerDeath();
        }

        if(GetInstance() != null)
        {
            GetInstance().SendAllPlayerDeathEvent_SK();
        }
    }

    /// <summary>
    /// 发送全部玩家死亡SK回调
    /// </summary>
    void SendAllPlayerDeathEvent_SK()
    {
        // Removing a null entry shifts the later entries left, so i steps back to re-check the
        // same slot. For [a, null, b], a is called, the null is dropped, and then b is called.
        for(int i = 0; i < allPlayerDeathSKList.Count; i++)
        {
            if (allPlayerDeathSKList[i] == null)
            {
                allPlayerDeathSKList.RemoveAt(i);
                i--;
                continue;
            }
            allPlayerDeathSKList[i].OnAllPlayerDeath();
        }
    }

    /// <summary>
    /// 玩家重生时运行
    /// </summary>
    [FunctionInfo(Name = "玩家重生", Type = "E", Explain = "玩家角色重生时运行")]
    public static event D_GameEvent E_PlayerRevive;
    [FunctionInfo(Name = "第一个玩家重生", Type = "E", Explain = "所有玩家死亡后，第一个玩家重生时运行")]
    public static event D_GameEvent E_FirstPlayerRevive;

    /// <summary>
    /// Skills that receive OnReGame on each revival. Like the death list, null entries are pruned
    /// while sending.
    /// </summary>
    public List<Skill> playerReviveSKList = new List<Skill>();
    /// <summary>
    /// 添加玩家重生SK回调
    /// </summary>
    public static void AddPlayerReviveSKCallback(Skill sk)
    {
        if (GetInstance() == null)
        {
            return;
        }

        GetInstance().playerReviveSKList.Add(sk);
    }
    /// <summary>
    /// 删除玩家重生SK回调
    /// </summary>
    public static void RemovePlayerReviveSKCallback(Skill sk)
    {
        if (GetInstance() == null)
        {
            return;
        }

        GetInstance().playerReviveSKList.Remove(sk);
    }

    /// <summary>
    /// 被调用 - 玩家重生时调用
    /// </summary>
    public static void SendPlayerReEvent()
    {
        // Only OnPlayerDeath sets isAllPlayerDeath to true. E_FirstPlayerRevive therefore fires on
        // the first revival after everyone died, and the reset on the next line keeps later
        // revivals from firing it again.
        if(isAllPlayerDeath && E_FirstPlayerRevive != null)
        {
            E_FirstPlayerRevive();
        }
        isAllPlayerDeath = false;
        if (E_PlayerRevive != null)
        {
            E_PlayerRevive();
        }

        if (GetInstance() != null)
        {
            GetInstance().SendPlayerReEvent_SK();
        }
    }
    /// <summary>
    /// 发送玩家重生SK回调
    /// </summary>
    void SendPlayerReEvent_SK()
    {
        for (int i = 0; i < playerReviveSKList.Count; i++)
        {
            if (playerReviveSKList[i] == null)
            {
                playerReviveSKList.RemoveAt(i);
                i--;
                continue;
            }
            playerReviveSKList[i].OnReGame();
        }
    }

    /// <summary>
    /// 玩家跳跃（角色跳跃时运行，非物体跳跃）
    /// </summary>
    [FunctionInfo(Name = "玩家跳跃", Type = "E", Explain = "玩家角色跳跃时运行")]
    public static event D_GameEvent E_PlayerJump;
    /// <summary>
    /// 被调用 - 玩家跳跃时调用
    /// </summary>
    public static void OnPlayerJump()
    {
        if (E_PlayerJump != null)
        {
            E_PlayerJump();
        }
    }

    /// <summary>
    /// Not assigned anywhere in this class; player units are created in AddPlayerUnit and held by
    /// each Player's unit collection.
    /// </summary>
    public CharacterUnit player;
    /// <summary>
    /// 游戏时间
    /// </summary>
    public GameTime gameTime;
    /// <summary>
    /// 游戏模式
    /// </summary>
    public GameMode gameMode;

    /// <summary>
    /// 游戏是否已重新加载
    /// </summary>
    public static bool isReGame = false;
    /// <summary>
    /// 是否已开始游戏
    /// </summary>
    bool isStart = false;

    /// <summary>
    /// Exposes isStart, which GameStart_ sets to true just before the start events fire.
    /// </summary>
    public bool IsStart
    {
        get { return isStart; }
    }

    /// <summary>
    /// Static load settings that survive scene reloads: load mode, game mode, restart and
    /// archive-clearing flags, and chosen replays. LoadGame, Restart_Run and ReGame_Run write them
    /// before the scene loads, and Init and GameStart_ read them afterwards.
    /// </summary>
    public static GameLoadInfo gli = new GameLoadInfo();

    static Game instance;
    /// <summary>
    /// GameData of the running session. GameStart_ fetches it and OnQuit drops it, and most
    /// instance methods use it without a null check.
    /// </summary>
    GameData gd;
    /// <summary>
    /// 退出游戏
    /// </summary>
    bool isQuit = false;
    /// <summary>
    /// 服务端关闭游戏
    /// </summary>
    public static bool isServerQuit = false;
    /// <summary>
    /// 加载游戏
    /// </summary>
    public static void LoadGame(string id)
    {
        // Loading by id goes through the file selection panel's find mode, which hands the
        // matching GameInfo to LoadGameCallback.
        GameFileFindInfo ffi = new GameFileFindInfo();
        ffi.id = id;
        UI_GameFielSelectPanel.CreateFind(ffi, LoadGameCallback);
    }
    /// <summary>
    /// 加载游戏
    /// </summary>
    public static void LoadGame(GameInfo gi, GameLoadInfo.GameLoadMode lm, GameMode gm)
    {
        // Requires a local file path. Entries that are not downloaded yet go through
        // LoadGameCallback first, which downloads them and then comes back here.
        if(gi == null || gi.gid == null || gi.gid.LocalPath == null)
        {
            return;
        }

        // When leaving a running multiplayer load, saving is turned off on the current game before
        // the next level is loaded.
        if (IsMultiplayerModeRun() && GetInstance() != null)
        {
            GetInstance().openSave = false;
        }

        string path = gi.gid.LocalPath;
        // World-mode levels are handed to GameWorld with the path split into folder and file name,
        // and none of the standalone setup below runs for them.
        if (gm == GameMode.World)
        {
            gi.SetPathInfo(path);
            GameWorld.ToGameWorld(gi.filePath, gi.fileName, lm);
            return;
        }

        if(GameData.GetInstance() != null)
        {
            GameData.GetInstance().ClearNextGameInfo();
        }

        GameData gd = GameEditor.GameFileToGameData(path);
        Debug.Log(path + "___" + gd);
        // A missing archive array is replaced by a fresh one, and slot 0 is selected as the active
        // archive.
        GameArchiveArrayData gad = GameArchiveArray.Load(gd);
        if (gad == null)
        {
            gad = GameArchiveArrayData.Create();
        }
        gd.gameArchiveDataArray = gad;
        gd.gameArchiveIndex = 0;
        // Clearing the world data makes WorldGameArchiveData return null while a standalone level
        // runs.
        GameWorld.gameWorldData = null;
        // The new game scene receives the parsed data. The load and game modes go into the static
        // gli so that Init and GameStart_ can read them after the scene change.
        Scene.LoadGameScene(null).gameGD = gd;
        gli.loadMode = lm;
        gli.gameMode = gm;
    }
    /// <summary>
    /// Keeps the GameInfo across an asynchronous download so LoadGameDownCallback can resume with
    /// it. It is cleared once resumed.
    /// </summary>
    static GameInfo gi = null;
    public static void LoadGameCallback(GameInfo gi)
    {
        if(gi == null || gi.gid == null)
        {
            return;
        }

        Game.gi = gi;
        if(gi.gid.LocalPath == null)
        {
            // A level without a local path is downloaded into the server download folder under a
            // name built from its id. The panel then calls LoadGameDownCallback, which runs this
            // method again with the stored GameInfo that now has a path.
            gi.gid.LocalPath = Data.ServerDownloadPath + "/AG_" + gi.gid.id;
            UI_ServerDownPanel.Create(gi.gid.id, gi.gid.LocalPath, LoadGameDownCallback);
            return;
        }

        GameMode gm = GameMode.None;

        // Archive info that marks world mode sends the load down the GameWorld branch. Every other
        // level loads with GameMode.None and the Custom load mode.
        if(gi.gad != null && gi.gad.isWorldMode)
        {
            gm = GameMode.World;
        }

        LoadGame(gi, GameLoadInfo.GameLoadMode.Custom, gm);
    }

    static void LoadGameDownCallback(UI_ServerDownPanel sdp)
    {
        LoadGameCallback(gi);
        gi = null;
    }

    /// <summary>
    /// 是否退出时保存游戏存档
    /// </summary>
    bool saveGameArchive = true;
    /// <summary>
    /// 开启动作回放判定
    /// </summary>
    bool openUnitPlayback = true;
    /// <summary>
    /// 开启动作记录判定
    /// </summary>
    bool openREC = true;

    void SaveLevelInfoToLocal(string text)
    {
        string path = "F:\\直播关卡\\" + System.DateTime.Now.ToString("yyyy_MM_dd") + ".txt";
        string LRC_text = FileManager.Read(path);
        if (LRC_text != null && LRC_text.Length > 0)
        {
            LRC_text = LRC_text + "\r\n" + gd.gid.id + " " + gd.gid.name + " " + text;
        }
        else
        {
            LRC_text = gd.gid.id + " " + gd.gid.name + " " + text;
        }
        FileManager.Writer(path, LRC_text);
    }

    /// <summary>
    /// OnApplicationQuit and OnDisable both call this method, and the isQuit guard limits it to one
    /// save per component. Without GameData it returns before saving.
    /// </summary>
    void OnQuit()
    {
        if(isQuit == true)
        {
            return;
        }
        isQuit = true;
        if (gd == null)
        {
            return;
        }
        // The cached replay record is kept only while a recorder exists, has not run over time,
        // and the session is not reloading through ReGame. Otherwise it is dropped before the
        // save. Reading urec here can itself delete a recorder past 360 s of game time.
        if (urec != null && !urec.IsOvertime() && !isReGame)
        {
        }
        else
        {
            CacheGameArchiveData.uri = null;
        }
        

        // Server-side saving is enabled only around this final save, and only when not reloading
        // through ReGame. It is switched off again right after.
        if(isReGame == false)
        {
            GameArchive.useServerSave = true;
        }

        SaveGame();
        GameArchive.useServerSave = false;
        if (gd != null)
        {
            gd.tda.Init();
        }
        // Clearing the instance makes GetInstance return null, so static helpers that check it
        // become no-ops until the next Awake.
        instance = null;
        gd = null;
    }

    /// <summary>
    /// 保存游戏
    /// </summary>
    public void SaveGame()
    {
        // Nothing is saved in playback, in a multiplayer load, before a player unit has enabled
        // saving through openSave, or after jumping to a save point in multiplayer (mp.isGoToSPD).
        if (gli.gameMode == GameMode.Playback || gli.loadMode == GameLoadInfo.GameLoadMode.MP || openSave == false || mp.isGoToSPD)
        {
            return;
        }

        // Fills the cached record with the current resource values, game time and timing-drift
        // statistics, so a later Save stores the live state.
        if(CacheGameArchiveData.grdList != null)
        {
            CacheGameArchiveData.grds = GameResourceManager.GetAllSaveResourceData(CacheGameArchiveData.grdList);
        }
        CacheGameArchiveData.time = gameTime.GetTime();
        CacheGameArchiveData.cc = changeCount;
        CacheGameArchiveData.ct = changeTime_T;

        //开启存档
        if (gd.GameArchiveKey != null || (clearGameArchive == false && saveGameArchive && gd.Gatd.isWorldMode))
        {
            // A file is written only when the level has an archive key, or when it is a world-mode
            // level whose archive was not cleared with Ctrl+F12 while saving on quit is still
            // enabled.
            Save();
        }
    }
    /// <summary>
    /// 保存
    /// </summary>
    public void Save()
    {
        // The cached record replaces the data's archive before GameArchive.Save writes it, so
        // whatever was changed through CacheGameArchiveData is what gets stored.
        gd.Gad = CacheGameArchiveData;
        //保存游戏
        GameArchive.Save(gd);
    }

    void Awake()
    {
        // Must run before any static helper that calls GetInstance, because instance is assigned
        // only here.
        instance = this;
    }

    void Start()
    {
        // Only reports a failed load when no GameData exists. The session itself starts
        // separately, through GameStart.
        if (GameData.GetInstance() == null)
        {
            UI_InfoBox.Create("游戏加载失败！", "游戏文件不完整！");
            return;
        }
    }

    void Start_()
    {
        Data.ResolutionData rd = Data.GetResolutionData();
        Data.SetResolution(rd);
    }

    /// <summary>
    /// Timing-drift statistics. Each window of about three seconds of unscaled frame time is
    /// compared with wall-clock time. changeTime_T adds up the differences, and changeCount counts
    /// windows that differ by more than 0.7 s. Both are saved in the archive and sent with
    /// clearance info.
    /// </summary>
    int changeCount = 0;
    System.DateTime changeDT;

    bool changeCancel = false;
    float changeTime = 0f;
    float changeTime_T = 0f;

    /// <summary>
    /// Set by Ctrl+F12. Once set, SaveGame no longer writes world-mode archives that have no
    /// archive key.
    /// </summary>
    bool clearGameArchive = false;

    void Update()
    {
        // A single frame longer than half a second cancels the current window, so a hitch or load
        // stall is not measured. The window then restarts from the current wall-clock time.
        if (Time.unscaledDeltaTime > 0.5f)
        {
            changeCancel = true;
        }
        if(changeTime > 3 || changeCancel)
        {
            System.DateTime dt = System.DateTime.Now;
            if(changeCancel == false)
            {
                // The first window only records the wall-clock reference. Example: 3.02 s of
                // summed frame time against 4.00 s of wall time since the reference gives s =
                // 0.98. That adds 0.98 to changeTime_T and, being over 0.7, increments
                // changeCount.
                if (changeDT != default(System.DateTime))
                {
                    changeDT.AddSeconds(changeTime);
                    TimeSpan ts = dt - changeDT;
                    float s = Mathf.Abs(changeTime - Mathf.Abs((float)ts.TotalSeconds));
                    changeTime_T += s;

                    if (s > 0.7f)
                    {
                        changeCount++;
                    }
                }
            }
            
            changeDT = dt;
            changeTime = 0f;
            changeCancel = false;
        }
        else
        {
            changeTime += Time.unscaledDeltaTime;
        }

        // Ctrl+F12 clears the stored archive of the current level and blocks further saves of
        // world-mode archives without a key.
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.F12))
        {
            clearGameArchive = true;
            GameArchive.Clear(gd);
        }

        AddPlayer();
        // Esc closes the menu when it is open and is the only UI node, or opens it when no UI node
        // is open. With other panels open it does nothing.
        if (XInput.IsPressEscKey(0) && Scene.IsGameScene)
        {
            if (UI_Menu.Instance && UI_Menu.Instance.gameObject.activeSelf && UI_NodeManager.NMCount <= 1)
            {
                UI_Menu.Instance.Close();
            }
            else if (UI_NodeManager.NMCount <= 0)
            {
                UI_Menu.Create();
            }
        }
        // OnServerInfoLoadEnd sets this to 0.5 s when the server has a newer version. When it runs
        // out, the level file is downloaded over its local path through an auto-closing panel, and
        // AutoUpdateEnd runs when the download finishes.
        if(autoUpdateTime > 0)
        {
            autoUpdateTime -= Time.deltaTime;
            if(autoUpdateTime <= 0)
            {
                UI_ServerDownPanel sdp = UI_ServerDownPanel.Create(gd.gid.id, gd.gid.GetFileFullPath(), AutoUpdateEnd);
                sdp.autoClose = true;
                sdp.SetLabel("自动更新");
            }
        }

        // Tab opens the multiplayer flow with usekey set, which drops the shortcut hint from the
        // first confirmation box.
        if (XInput.IsPressKey(KeyCode.Tab, 0))
        {
            OpenMPMode(true);
        }
    }

    /// <summary>
    /// Stays false until a player unit is created outside a multiplayer load. SaveGame returns
    /// without doing anything while this is false.
    /// </summary>
    public bool openSave = false;
    UI_Confirmed openMPCon = null;

    public void OpenMPMode(bool usekey = false)
    {
        // The multiplayer flow is refused in replay playback. While a confirmation box is still
        // open, repeated calls return without creating a second box.
        if (gli.gameMode == GameMode.Playback)
        {
            UI_InfoBox ib = UI_InfoBox.Create("失败", "在录像回放模式下无法进入多人模式");
            return;
        }
        if(openMPCon != null)
        {
            return;
        }
        // Until the room list has been opened once (isOpenMPModeEnd), a test-stage warning comes
        // first. After that, the room list opens directly.
        if(isOpenMPModeEnd == false)
        {
            if (usekey == true)
                openMPCon = UI_Confirmed.Create("多人模式", "多人模式还处于测试阶段\n游玩过程中可能会遇到较多BUG！", OpenMPMode_);
            else
                openMPCon = UI_Confirmed.Create("多人模式", "多人模式还处于测试阶段\n游玩过程中可能会遇到较多BUG！\n\n你可以使用快捷键 <color=green>[Tab]</color> 来直接开启多人模式界面", OpenMPMode_);
        }
        else
        {
            OpenMPMode_();
        }
    }

    private void OpenMPMode_()
    {
        mp.GetRoomList();
        isOpenMPModeEnd = true;
    }

    static Multiplayer mp
    {
        get { return Multiplayer.GetInstance(); }
    }

    /// <summary>
    /// IsMultiplayerModeRun reads the load mode only. IsMultiplayerMode instead checks live state:
    /// a game instance plus a Multiplayer instance that holds room info.
    /// </summary>
    public static bool IsMultiplayerModeRun()
    {
        return gli.loadMode == GameLoadInfo.GameLoadMode.MP;
    }

    public static bool IsMultiplayerMode()
    {
        if (GetInstance() == null)
        {
            return false;
        }
        if (mp != null && mp.gri != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 增加玩家
    /// </summary>
    void AddPlayer()
    {
        // Active only in levels that allow players to join mid-game. Keys F2 through F13 toggle
        // player IDs 1 through 12. For example, F3 removes player 2 if present; otherwise it adds
        // player 2 when a key binding for that ID exists.
        if(gd == null || gd.Gatd.canAddPlayersInTheGame == false)
        {
            return;
        }
        for (int i = 1; i <= 12; i++)
        {
            if (XInput.IsPressKey("F" + (i + 1)))
            {
                if (PlayerManager.GetPlayer_ID(i))
                {
                    //存在的话就删除玩家
                    Player player = PlayerManager.GetPlayer_ID(i);
                    PlayerManager.Remove(player);
                    // The player info array is kept in step with PlayerManager, so
                    // PlayerManager.Create in the next GameStart rebuilds the same roster after a
                    // reload.
                    PlayerManager.gamePlayerInfoArray = Tool.ArrayDeleteObject(PlayerManager.gamePlayerInfoArray, player.GetPlayerInfo());
                    RemovePlayerUnit(player);
                }
                else
                {
                    //不存在就添加玩家
                    if (KeyManager.keyExist(i) == true)
                    {
                        PlayerInfo pi = PlayerInfoManager.GetInstance().Get(i);
                        Player player = PlayerManager.Add(pi);
                        PlayerManager.gamePlayerInfoArray = Tool.ArrayAddObject(PlayerManager.gamePlayerInfoArray, player.GetPlayerInfo());
                        AddPlayerUnit(player);
                    }
                    else
                    {
                        UI_InfoPanel.AddInfo("<color=red>没有足够的按键控制！若你想更多的玩家加入，请到按键设置中添加</color>", -1f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 添加玩家单位
    /// </summary>
    void AddPlayerUnit(Player player)
    {
        // Falls back to the unit data named "Player" when the level's chosen role is missing or is
        // not of unit type "CU", because the result is cast to CharacterUnit below.
        UnitData role_ud = gd.uda.GetUnitData(gd.Gatd.playerRole);
        if (role_ud == null || role_ud.unitType != "CU")
        {
            role_ud = gd.uda.GetUnitData("Player");
        }

        Unit.CreateParameter createParameter = new Unit.CreateParameter();
        createParameter.isPlayerUnit = true;
        CharacterUnit cu = (CharacterUnit)Unit.Create(role_ud, gd.Gad.InitPoint, createParameter);
        // On a network connection, units of non-local players get their position and rotation
        // frozen in the 2D rigidbody.
        if(NetManager.GetInstance().IsConnect() && player.GetPlayerInfo().IsLocalPlayer == false)
        {
            cu.r2d.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY;
        }
        // Players with an odd index (1, 3, …) get the "Player2" animation instead of the role's
        // own. The skin below can still override this for the main player.
        if (player.GetPlayerIndex() % 2 != 0)
        {
            cu.SetUnitAnimation(gd.ada.GetAnimationData("Player2"));
        }
        // The skin chosen in the main menu dresses the main player when the skin panel lets it be applied (a hidden
        // skin activated; one locked by a condition or an achievement level unlocked); else the level's own.
        GameSkinManager.GameSkin skin = GameSkinManager.GetInstance().GetCurrentGameSkin();
        if (player.IsMainPlayer() && skin != null && skin.ad != null && (!skin.isHide || skin.isActivate)
            && (skin.uc != null ? skin.uc() : skin.al <= 0 || AchievementSystem.GetInstance().GetLevel() >= skin.al))
        {
            cu.SetUnitAnimation(skin.ad);
            if (skin.color != default(Color)) cu.SetColor(skin.color);
        }

        cu.SetCollisionLayer("Player");

        cu.transform.position -= new UnityEngine.Vector3(0, 0, 0.01f);
        player.uc.SelectUnit(cu);
        cu.SetTag("Player");
        cu.SetPlayer(player);
        // Target types tag the main and local player units, so code that filters by target type
        // can tell them apart from other players.
        if (player.IsMainPlayer())
        {
            cu.UD.AddTargetType("MainPlayer");
            cu.UD.AddTargetType("HostPlayer");
        }
        if (player.IsLocalPlayer)
        {
            cu.UD.AddTargetType("LocalPlayer");
        }

        // Floating name labels appear on any network connection, or whenever more than one player
        // exists. The join message itself is only shown in world mode.
        bool isAddPlayerText = false;
        if(NetManager.GetInstance().IsConnect())
        {
            isAddPlayerText = true;
        }
        if (PlayerManager.GetPlayerCount() > 1)
        {
            if(gameMode == GameMode.World)
            {
                UI_InfoPanel.AddInfo("<color=blue>[" + player.GetPlayerName() + "]</color> 加入了游戏！", -1f);
            }
            isAddPlayerText = true;
        }

        if (isAddPlayerText)
        {
            UI_FloatingText ft = UI_FloatingTextManager.CreateFloatingText(player.GetPlayerName(), cu.transform);
            ft.SetTarget_Unit(cu);
            ft.SetOffset(cu.GetSize_Scale(new Vector2(0, 0.3f), true));
        }

        // Offline, every player unit is added to the camera's follow targets. Online, only local
        // players are added.
        if(NetManager.GetInstance().IsConnect() == false || (NetManager.GetInstance().IsConnect() && player.IsLocalPlayer))
        {
            GameCamera.GetInstance().clt.AddTarget(cu.transform);
        }

        // The player respawns at the archive's initial level and point, which
        // MovePlayerUnitToLevel_ updates when a move is saved.
        player.SetSpawnLevel(gd.Gad.InitLevel);
        player.SetSpawnPoint(gd.Gad.InitPoint);

        // In playback the created unit loses its skills and is deactivated, because the replay
        // manager drives the player unit.
        if (gli.gameMode == GameMode.Playback)
        {
            cu.RemoveAllSkill();
            cu.SetActive(false);
        }

        // Links the unit to OnPlayerDeath, which updates the death flags and raises the death
        // events.
        cu.AddUnitEventCallback(UnitEvent.Death, OnPlayerDeath);

        // This is the only place saving gets enabled. It happens as soon as any player unit is
        // created outside a multiplayer load.
        if (IsMultiplayerModeRun())
        {
            openSave = false;
        }
        else
        {
            openSave = true;
        }

        // The unit ID is "PU_" followed by the player ID, so player 3's unit becomes "PU_3".
        cu.ID = "PU_" + player.GetPlayerID();
    }
    /// <summary>
    /// 移除玩家单位
    /// </summary>
    public void RemovePlayerUnit(Player player)
    {
        // Removes only the player's first unit (index 0), along with its camera follow target.
        Unit u = player.uc.GetUnit(0);

        UI_InfoPanel.AddInfo("<color=red>[" + player.GetPlayerName() + "]</color> 离开了游戏！", -1f);

        GameCamera.GetInstance().clt.RemoveTarget(u.transform);
        u.Delete();
    }

    /// <summary>
    /// 创建玩家单位
    /// </summary>
    public void CreatePlayerUnit()
    {
        // In playback, units are created only on the first call. Elsewhere, each call adds a unit
        // for every player, and the end flag has no effect.
        if (gli.gameMode == GameMode.Playback == true && isCreatePlayerUnitEnd == true)
        {
            return;
        }
        isCreatePlayerUnitEnd = true;
        // A spawn point left by ReGame_Run overrides the archive's initial point once, and is then
        // reset to the sentinel so later calls keep the archive value.
        if(initPoint != Data.NullVector2)
        {
            gd.Gad.InitPoint = initPoint;
            initPoint = Data.NullVector2;
        }
        GameCamera.GetInstance().SetCameraMode(GameCamera.CameraMode.LockTransform);
        for (int i = 0; i < PlayerManager.GetInstance().list.Count; i++)
        {
            AddPlayerUnit(PlayerManager.GetInstance().list[i]);
            // Playback creates a unit only for the first player in the list.
            if (gli.gameMode == GameMode.Playback == true) //回放模式下只创建第一个玩家
            {
                break;
            }
        }

        // A level and position chosen in the editor, when not uploading, move the fresh units
        // there with the default transition and save, and are then cleared.
        if (UI_GameEditor.isUploadGame == false && GameEditor.useLevelId != null && GameEditor.usePos != Data.NullVector2)
        {
            MovePlayerUnitToLevel(LevelManager.SelectLevel(LevelManager.GetLevel(GameEditor.useLevelId)), GameEditor.usePos);
            GameEditor.useLevelId = null;
            GameEditor.usePos = Data.NullVector2;
        }

        CacheGameArchiveData.SetAllSpawnPointData();
    }

    #region 计时器

    /// <summary>
    /// Starts one looping one-second timer. A second call while the countdown runs is ignored, so
    /// the first duration stands.
    /// </summary>
    void SetEndCountdown(float time)
    {
        if (endCountdownTimer != null)
        {
            return;
        }
        endCountdown = time;
        UI_InfoPanel.AddInfo("开始倒计时！", 60f).color = Color.yellow;
        endCountdownTimer = Timer.Create(OnCountdownRun, 1f);
        endCountdownTimer.isLoop = true;
    }
    /// <summary>
    /// Starting at 10, the ticks print 10 down to 1. On the eleventh tick the value has reached 0,
    /// so the game is won and the timer is deleted.
    /// </summary>
    void OnCountdownRun()
    {
        if (endCountdown <= 0)
        {
            UI_InfoPanel.AddInfo("结束！", 60f).color = Color.green;
            Win();
            endCountdownTimer.Delete();
            endCountdownTimer = null;
        }
        else
        {
            UI_InfoPanel.AddInfo(((int)endCountdown).ToString() + "...", 60f);
        }
        endCountdown--;
    }
    #endregion

    /// <summary>
    /// 游戏重新开始
    /// </summary>
    public static void Restart()
    {
        // Online, the server broadcasts the restart and runs it locally, while a client only asks
        // the server and does not restart by itself. Offline, the restart runs directly.
        if (NetManager.GetInstance().IsConnect())
        {
            if (NetManager.GetInstance().IsServer)
            {
                NetManager.GetInstance().SendAll(NetMessage.Create("[RestartGame]"));
                Restart_Run();
            }
            else
            {
                NetManager.GetInstance().SendToServer(NetMessage.Create("[RestartGame]"));
            }
        }
        else
        {
            Restart_Run();
        }
    }
    /// <summary>
    /// 游戏重新开始
    /// </summary>
    public static void Restart_Run()
    {
        // Deletes this level's recorded replay and reloads the game scene. isRestart and
        // clearGameArchiveData make the next GameStart_ discard the cached archive.
        DeleteUREC();
        Scene.LoadGameScene();
        gli.isRestart = true;
        gli.clearGameArchiveData = true;
    }
    public static void ReGame()
    {
        // Ignored while a reload is already pending, since isReGame stays true until GameStart_
        // resets it.
        if (isReGame)
        {
            return;
        }
        if (NetManager.GetInstance().IsConnect())
        {
            if (NetManager.GetInstance().IsServer)
            {
                NetManager.GetInstance().SendAll(NetMessage.Create("[ReGame]"));
                ReGame_Run();
            }
            else
            {
                NetManager.GetInstance().SendToServer(NetMessage.Create("[ReGame]"));
            }
        }
        else
        {
            ReGame_Run();
        }
    }
    public static void ReGame_Run()
    {
        // The multiplayer object is kept alive across the scene load. The current level, spawn
        // point and cached archive are stored statically so the reloaded game resumes from them,
        // with clearGameArchiveData off.
        if (IsMultiplayerMode())
        {
            DontDestroyOnLoad(mp.gameObject);
        }
        isReGame = true;
        InitLevel = LevelManager.CurrentLevel;
        InitPoint = GameData.GetInstance().Gad.SpawnPoint;
        InitGameArchiveData = CacheGameArchiveData;
        Scene.LoadGameScene();
        gli.clearGameArchiveData = false;
    }

    bool isCreatePlayerUnitEnd = false;
    float endCountdown = 0f;
    Timer endCountdownTimer = null;

    /// <summary>
    /// Created by OnUnitRECLoadEnd when replay data exists. It stays null otherwise, and
    /// SetUnitPlaybackEnable then does nothing.
    /// </summary>
    UnitPlaybackManager upm = null;

    public void SetUnitPlaybackEnable(bool be)
    {
        if (upm)
        {
            if (be)
            {
                upm.UnPause();
            }
            else
            {
                upm.Pause();
            }
        }
    }

    UI_InfoPanel.UI_TextInfo playbackTextInfo = null;
    /// <summary>
    /// Playback starts at the fixed-step frame matching the saved game time, falling back to the
    /// live timer when the saved time is 0. For example, 12 s with a fixed step of 0.02 s gives
    /// frame 600.
    /// </summary>
    void OnUnitRECLoadEnd()
    {
        if (gd.GetUnitRECInfoArray() != null)
        {
            float t = CacheGameArchiveData.time;
            if (t == 0)
                t = gameTime.GetTime();
            upm = UnitPlaybackManager.Create(gd.GetUnitRECInfoArray(), (int)(t / Time.fixedDeltaTime));
            if (gli.gameMode == GameMode.Playback)
            {
                upm.LockUnitPlayback(Unit.GetPlayerUnit());
            }
            // Playback follows the timer state, so replay units start paused when timing is
            // stopped.
            SetUnitPlaybackEnable(!TimingIsStop());
            if (playbackTextInfo != null)
            {
                playbackTextInfo.SetText("<color=yellow>加载录像回放结束</color>");
            }
        }
        else
        {
            UI_InfoPanel.AddInfo("无录像回放！", -1f);
            if (playbackTextInfo != null)
            {
                playbackTextInfo.SetText("<color=red>加载录像回放失败</color>");
            }
        }
    }
    /// <summary>
    /// 关闭联机模式
    /// </summary>
    public void CloseOLMode()
    {
        // Online play is turned off only through an existing Game_Online component. Nothing is
        // created for this.
        if (Game_Online.gol != null)
        {
            Game_Online.gol.SetState(false);
        }
    }
    /// <summary>
    /// 开启联机模式
    /// </summary>
    public void OpenOLMode()
    {
        // Online play starts only when allowed by load mode, when the level is official or has at
        // least one download, and when the server info carries connection data. The Game_Online
        // component is added on first use and reused afterwards.
        if(CanOpenOLMode() == true)
        {
            if(gd.gid.IsBelvanexPath || gd.GetServerGameInfo().downloadTimes > 0)
            {
                if(gd.GetServerGameInfo().si != null)
                {
                    Game_Online gol = Game_Online.gol;
                    if (gol == null)
                    {
                        gol = gameObject.AddComponent<Game_Online>();
                    }
                    gol.RunNet(gd.GetServerGameInfo().si);
                }
            }
        }
    }

    /// <summary>
    /// True unless the game runs in test load mode or multiplayer is active.
    /// </summary>
    bool CanOpenOLMode()
    {
        //存档模式和测试模式和联机模式下不存在联机，录像模式下无效
        if (gli.loadMode != GameLoadInfo.GameLoadMode.Test && IsMultiplayerMode() == false)
        {
            return true;
        }
        return false;
    }

    float autoUpdateTime = 0f;
    /// <summary>
    /// Static, so a version already auto-downloaded is not offered again in later sessions of the
    /// same run.
    /// </summary>
    static int lastAutoUpdateVer = 0;

    /// <summary>
    /// Runs when the server game info request ends. From that info it may start online play,
    /// schedule auto-update, enable the server features, and show the world record and level info.
    /// </summary>
    void OnServerInfoLoadEnd()
    {
        
        if (gd.GetServerGameInfo() != null)
        {
            //存档模式和测试模式和联机模式下不存在联机，录像模式下无效
            OpenOLMode();

            //检测自动更新
            if (gd.GetServerGameInfo().autoUpdate || gd.Gatd.autoUpdate)
            {
                // Example: server version 7, local version 5, last auto-update 0 schedules a
                // download. After AutoUpdateEnd records 7, the same version is not offered again.
                if (gd.GetServerGameInfo().ver != lastAutoUpdateVer && gd.GetServerGameInfo().ver > gd.gid.ver)
                {
                    autoUpdateTime = 0.5f;
                }
            }

            // Server features (recording, playback, world record saving) are turned on whenever
            // server info arrived, whatever GameStart_ set from the level path.
            SetServerFunctionActive(true);

            //世界纪录相关
            if(serverFunctionActiveSelf && gd.GetServerGameInfo().wri != null)
            {
                wri = gd.GetServerGameInfo().wri;
                UI_InfoPanel.AddInfo("[ 世界纪录 ]\n名字：" + wri.worldRecordName + "\n时间：" + wri.worldRecordTime, 10f);
            }

            if(gd.gid.IsCPPath)
            {
                // The clear rate is shown as a whole percentage, so a rate of 0.376 appears as
                // 37%. When a stored clearance exists, clicking the message finishes the level
                // with it.
                UI_InfoPanel.AddInfo("——————————\n[ 关卡信息 ]\n名字：" + gd.gid.name + "\n作者：" + gd.gid.author + "\n通关率：" + (int)(gd.GetServerGameInfo().GetCR() * 100f) + "%", 10f);

                if (gd.GetServerGameInfo().ci != null)
                {
                    UI_InfoPanel.AddInfo("\n<color=yellow>你已经通关过此关卡</color>\n<color=grey> - 点击此处直接通关</color>", 7f).SetCallback(OnClickDirectWin);
                }
            }
        }
        
        // Replay data is loaded in playback mode. Outside it, replay data loads only while the
        // saved game time is under 360 s and playback is enabled in the game state, the extended
        // settings and the level.
        if (gli.gameMode == GameMode.Playback || (CacheGameArchiveData.time < 360f && openUnitPlayback && ExtendedSetInfoData.GetInstance().openPlayback && gd.Gatd.unUnitPlayback == false))
        {
            gd.LoadUnitRECInfo(OnUnitRECLoadEnd, gli.uRecArray);
        }
    }

    /// <summary>
    /// Finishing directly copies the stored clearance time and death count into the timer and the
    /// Death resource before Win, so the clearance reflects the earlier result.
    /// </summary>
    void OnClickDirectWin(UI_InfoPanel.UI_TextInfo ti)
    {
        if(gd.GetServerGameInfo() != null)
        {
            if(gd.GetServerGameInfo().ci != null)
            {
                SetGameTime(gd.GetServerGameInfo().ci.t);
                GameResourceManager.TSetResource("Death", gd.GetServerGameInfo().ci.d);
                Win();
            }
        }
    }

    /// <summary>
    /// The downloaded version takes effect only after re-entering the game. Its number is recorded
    /// so the same version does not trigger another auto-update.
    /// </summary>
    void AutoUpdateEnd(UI_ServerDownPanel sdp)
    {
        UI_InfoBox ib = UI_InfoBox.Create("自动更新完成", "重新进入游戏后生效");
        if(gd != null && gd.GetServerGameInfo() != null)
        {
            lastAutoUpdateVer = gd.GetServerGameInfo().ver;
        }
    }

    /// <summary>
    /// Needs a live instance with GameData. It deletes this level's recorder and drops the cached
    /// replay record.
    /// </summary>
    static void DeleteUREC()
    {
        UnitREC urec = UnitRECManager.Get(GetInstance().gd.gid.id);
        if (urec != null)
        {
            urec.Delete();
        }
        CacheGameArchiveData.uri = null;
    }  

    /// <summary>
    /// Every read re-evaluates the game time. At 360 s or more the recorder is deleted and null is
    /// returned. Within the first second, a missing recorder is rebuilt from the archive's cached
    /// replay record. In every other case the cached record is dropped.
    /// </summary>
    static UnitREC urec
    {
        get {
            float gt = GetGameTime();
            if (gt >= 360)
            {
                DeleteUREC();
                return null;
            }
            UnitREC urec = UnitRECManager.Get(GetInstance().gd.gid.id);
            if (urec == null && gt <= 1f)
            {
                UnitRECInfo uri = CacheGameArchiveData.uri;
                if (uri != null)
                {
                    //重建录像记录
                    urec = UnitREC.Create(Unit.GetPlayerUnit(), GetInstance().gd.gid.id, true);
                    urec.SetURAS(uri.uras);
                    urec.SetRECTime(gt);
                    Debug.Log(urec + "___" + gt);
                    CacheGameArchiveData.uri = null;
                    Debug.Log("清空了存档uri");
                }
            }
            else
            {
                CacheGameArchiveData.uri = null;
            }
            return urec;
        }
    }

    /// <summary>
    /// Starts a recorder for the player unit, or resumes the existing one bound to the current
    /// player unit. This happens only outside playback, when recording is enabled in settings and
    /// level, and only under 360 s for a new recorder.
    /// </summary>
    void UnitRECRun()
    {
        openREC = true;
        if (openREC && gli.gameMode != GameMode.Playback && ExtendedSetInfoData.GetInstance().openREC && gd.Gatd.unUnitREC == false && Unit.GetPlayerUnit() != null)
        {
            if(urec == null && GetGameTime() < 360f)
            {
                UnitREC.Create(Unit.GetPlayerUnit(), gd.gid.id, true);
            }
            else if(urec != null)
            {
                urec.SetUnit(Unit.GetPlayerUnit());
                urec.UnPause();
            }
        }
    }

    /// <summary>
    /// Resets per-session static state. Setting the cached archive to null makes the next
    /// CacheGameArchiveData read pull the current GameData's archive.
    /// </summary>
    private void Init()
    {
        isAllPlayerDeath = false;
        deathPlayerCount = 0;
        isWin = false;
        if(gli != null)
        {
            gameMode = gli.gameMode;
        }
        CacheGameArchiveData = null;
        pauseCount = 0;
        deathPlayerCount = 0;
    }

    /// <summary>
    /// One switch for recording, replay playback, world record saving and the flag that gates the
    /// world record message.
    /// </summary>
    void SetServerFunctionActive(bool be)
    {
        openREC = be;
        openUnitPlayback = be;
        saveWorldRecordInfo = be;
        serverFunctionActiveSelf = be;
    }
    bool serverFunctionActiveSelf = false;
    bool saveWorldRecordInfo = false;
    WorldRecordInfo wri = null;

    /// <summary>
    /// Builds the player roster from the stored info array. Offline the session starts immediately;
    /// online it is handed to NetGame. Errors are logged instead of propagating.
    /// </summary>
    public void GameStart()
    {
        try
        {
            PlayerManager.Create(PlayerManager.gamePlayerInfoArray);
            if (!NetManager.GetInstance().IsConnect())
            {
                GameStart_();
            }
            else
            {
                NetGame.GetInstance().SetGame(this);
            }
        }
        catch(Exception e)
        {
            Debug.LogError("运行游戏发生错误：" + e.Message);
        }
    }

    /// <summary>
    /// The order matters. Static state is reset and GameData configured first, then the archive may
    /// be cleared, then variables are emptied before the data and levels load. Resources are built
    /// before the start events fire, and the saved time is applied after them.
    /// </summary>
    public void GameStart_()
    {
        Debug.Log("GameStart");
        UI_InfoPanel.ClearInfo();

        Init();
        
        gd = GameData.GetInstance();
        if (gd == null || gd.IsNullData())
        {
            return;
        }

        // Server features start enabled only for official level paths. OnServerInfoLoadEnd may
        // enable them later.
        SetServerFunctionActive(gd.gid.IsBelvanexPath);

        gd.Gli = gli;
        gd.Init();

        Physics2D.gravity = new Vector2(0, gd.Gatd.gravity);

        // Cheat, item and invincibility flags reset on a fresh start but carry over through
        // ReGame. The archive values assigned below then replace the cheat and item flags.
        if (isReGame == false)
        {
            isUseItem = false;
            isUseCoder = false;
            isInvincible = false;
        }

        isReGame = false;


        //没有游戏存档文件，清除一次
        if (gd.GameArchiveKey == null || (gd.GameArchiveKey != null && gli.isRestart))
        {
            //清除缓存存档
            if (gli.clearGameArchiveData || gd.Gatd.startClearCGAD)
            {
                // Runs only when there is no archive key or a restart is pending, and only if the
                // load asked for clearing or the level clears on start. It resets the time, drops
                // the archive, blocks archive loading and deletes any recorder.
                Debug.Log("清除缓存存档-" + gd.gid.name);
                InitGameArchiveData = null;
                gd.Gad.time = 0f;
                gd.Gad = null;
                gd.canLoadGameArchiveData = false;
                if (urec != null)
                {
                    urec.Delete();
                }
            }
        }
        gli.isRestart = false;
        gd.isClearance = false;
        isUseCoder = gd.Gad.isUseCoder;
        isUseItem = gd.Gad.isUseItem;

        // Server info is requested only offline and outside test mode. Its result arrives in
        // OnServerInfoLoadEnd.
        if(NetManager.GetInstance().IsConnect() == false && gli.loadMode != GameLoadInfo.GameLoadMode.Test && isReGame == false)
        {
            gd.LoadServerGameInfo(OnServerInfoLoadEnd);
        }

        // Both variable dictionaries are emptied before LoadData, so values from the previous
        // session cannot leak into this one.
        VarManager.varDataDic.Clear();
        EventManager.varDataDic.Clear();
        gd.LoadData(false);
        Create(gd);
        LoadGameResource();
        gd.tda.RegisterEvent();

        // isStart becomes true just before the start events fire. The delayed-start event fires
        // right after the normal one in the same call, and then the current level receives its
        // enter event.
        isStart = true;
        if(E_GameStart != null)
        {
            E_GameStart();
        }
        if (E_GameStart_Delay != null)
        {
            E_GameStart_Delay();
        }
        if (Level.GetCurrentLevel() != null)
        {
            Level.GetCurrentLevel().SendEnterLevelEvent_New();
        }
        
        // Data kept by ReGame_Run has been used by LoadGameResource through GameArchiveData.
        // Clearing it makes later reads fall back to the current GameData's archive.
        InitGameArchiveData = null;

        // The timer and the drift statistics continue from the cached archive, so a reload or
        // saved game keeps its elapsed time.
        gameTime.SetTime(CacheGameArchiveData.time);

        changeTime_T = CacheGameArchiveData.ct;
        changeCount = CacheGameArchiveData.cc;

        UnitRECRun();

        if (User.GetUserInfo() == null)
        {
            UI_InfoPanel.AddInfo("注意：当前账号未登入！", -1f);
        }

        // The version warning appears only when a different level id starts, and only for custom
        // loads made with a newer editor version.
        if (gd.gid.id != lastGameID)
        {
            if (gli.loadMode == GameLoadInfo.GameLoadMode.Custom || gli.loadMode == GameLoadInfo.GameLoadMode.Custom_Net)
            {
                if (gd.gid.gVer > Data.GetGameVer())
                {
                    UI_InfoBox.Create("游戏版本低于关卡版本", "这个关卡是由更高的版本 (" + gd.gid.gVer + ") 创建的\n因此可能会导致无法正常游戏");
                }
            }
        }
        lastGameID = gd.gid.id;

        // Playback stays paused until the replay data has been loaded.
        if (gli.gameMode == GameMode.Playback)
        {
            playbackTextInfo = UI_InfoPanel.AddInfo("加载录像回放中...", -1f);
            Pause();
        }

        //截取世界最终纪录
        if (gd.gid.id.Equals("deb1af88-1f9e-47d0-815e-f188f0ddf61d"))
        {
            // Only for this one level id, the cached archive is passed to the achievement system.
            AchievementSystem.GetInstance().SetWorldLevel(CacheGameArchiveData);
        }
    }

    /// <summary>
    /// Static, so the version warning stays quiet when the same level restarts or reloads.
    /// </summary>
    static string lastGameID = null;

    /// <summary>
    /// 加载游戏资源
    /// </summary>
    void LoadGameResource()
    {
        // Registers the built-in counters in a fixed order: gold, diamond, star, death, optional
        // save, one per player in competitive mode, key and time. It then restores extra resources
        // from the archive. Score weights and visibility are set per mode.
        GameResourceData grd = null;

        //金币
        grd = new GameResourceData();
        grd.icon = SpriteManager.GetSprite("Gold&Idle&1", false);
        grd.name = "Gold";
        grd.value = 0f;
        grd.wsm = GameResourceData.WorldSaveMode.Extra;
        grd.score = 50f;
        if(gameMode == GameMode.Competitive)
        {
            //竞技模式下不显示
            grd.isShow = false;
        }
        GameResourceManager.AddResourceData(grd);

        //钻石
        grd = new GameResourceData();
        grd.icon = SpriteManager.GetSprite("Diamond&Idle&1", false);
        grd.name = "Diamond";
        grd.value = 0f;
        // Diamonds are visible only inside a game world, and never in competitive mode.
        if (GameWorld.IsGameWorld)
        {
            //游戏世界中显示
            grd.isShow = true;
        }
        else
        {
            grd.isShow = false;
        }
        grd.wsm = GameResourceData.WorldSaveMode.Extra;
        grd.score = 300f;
        if (gameMode == GameMode.Competitive)
        {
            //竞技模式下不显示
            grd.isShow = false;
        }
        GameResourceManager.AddResourceData(grd);

        //星星
        grd = new GameResourceData();
        grd.icon = SpriteManager.GetSprite("Star", false);
        grd.name = "Star";
        grd.value = 0f;
        grd.score = 100f;
        if (GameWorld.IsGameWorld == false)
        {
            grd.isShow = false;
        }
        GameResourceManager.AddResourceData(grd);

        //死亡
        grd = new GameResourceData();
        grd.icon = SpriteManager.GetSprite("Death", false);
        grd.name = "Death";
        grd.value = 0f;
        grd.OverstepBaseValueColor = Color.white;
        grd.wsm = GameResourceData.WorldSaveMode.Extra;
        grd.score = -20f;
        if (gameMode == GameMode.Competitive)
        {
            //竞技模式下不显示
            grd.isShow = false;
        }
        GameResourceManager.AddResourceData(grd);
        // A positive base death count is shown in green. A positive maximum lets the count trigger
        // OnGameResourceReachMax once reached.
        if (GameData.GetInstance().Gatd.baseDeath > 0)
        {
            grd.baseValue = GameData.GetInstance().Gatd.baseDeath;
            grd.defaultColor = Color.green;
        }
        if (GameData.GetInstance().Gatd.maxDeath > 0)
        {
            grd.maxValue = GameData.GetInstance().Gatd.maxDeath;
        }

        //存档
        if (GameData.GetInstance().Gatd.baseSave > 0 || GameData.GetInstance().Gatd.maxSave > 0)
        {
            // The save counter exists only when the level sets a base or a maximum number of
            // saves.
            grd = new GameResourceData();
            grd.icon = SpriteManager.GetSprite("Savepoint", false);
            grd.name = "Save";
            grd.value = 0f;
            grd.OverstepBaseValueColor = Color.white;
            GameResourceManager.AddResourceData(grd);
            grd.baseValue = GameData.GetInstance().Gatd.baseSave;
            grd.defaultColor = Color.green;
            if (GameData.GetInstance().Gatd.maxSave > 0)
            {
                grd.maxValue = GameData.GetInstance().Gatd.maxSave;
            }
        }

        //竞技模式
        if (gameMode == GameMode.Competitive)
        {
            // Competitive mode adds an icon-less counter named after each player.
            for (int i = 0; i < PlayerManager.GetPlayerCount(); i++)
            {
                grd = new GameResourceData();
                grd.icon = SpriteManager.GetSprite("");
                grd.name = PlayerManager.GetPlayer(i).GetPlayerName();
                grd.value = 0;
                grd.useIcon = false; // 禁用图标
                GameResourceManager.AddResourceData(grd);
            }
        }

        //钥匙
        grd = new GameResourceData();
        grd.icon = SpriteManager.GetSprite("Key", false);
        grd.name = "Key";
        grd.value = 0f;
        GameResourceManager.AddResourceData(grd);

        //计时器
        grd = new GameResourceData();
        grd.icon = SpriteManager.GetSprite("Timer", false);
        grd.name = "Time";
        grd.value = 0f;
        grd.useAnimation = false;
        grd.sm = GameResourceData.ShowMode.Time;
        grd.OverstepBaseValueColor = Color.white;
        grd.wsm = GameResourceData.WorldSaveMode.Extra;
        GameResourceManager.AddResourceData(grd);
        // The timer and the game UI share this same time resource.
        gameTime.timeGRD = grd;
        UI_Game.GetInstance().timeGRD = grd;
        if (GameData.GetInstance().Gatd.baseTime > 0)
        {
            grd.baseValue = GameData.GetInstance().Gatd.baseTime;
            grd.defaultColor = Color.green;
        }
        if (GameData.GetInstance().Gatd.timeLimit > 0)
        {
            grd.maxValue = GameData.GetInstance().Gatd.timeLimit;
        }

        //添加额外游戏资源（需要获得存档）
        GameArchiveData gad = GameArchiveData;
        // Resources stored in the archive (ReGame data first, else the current archive) get their
        // values back. Names not yet registered are created with the stored name and icon.
        if (gad != null)
        {
            if (gad.grds != null)
            {
                for (int i = 0; i < gad.grds.Length; i++)
                {
                    grd = GameResourceManager.GetResourceData(gad.grds[i].name);
                    if (grd == null)
                    {
                        grd = new GameResourceData();
                        grd.name = gad.grds[i].name;
                        grd.icon = gad.grds[i].icon;
                        GameResourceManager.AddResourceData(grd);
                    }
                    GameResourceManager.SetResource(grd, gad.grds[i].value);
                }
            }
        }
        // The full resource list is cached so SaveGame can collect save data from it.
        CacheGameArchiveData.grdList = GameResourceManager.GetResourceDataList();
    }

    /// <summary>
    /// When set, this handler takes over from the default failure screen once time or deaths reach
    /// their maximum.
    /// </summary>
    public D_OnGameResourceReachMax De_OnGameResourceReachMax;

    void OnGameResourceReachMax()
    {
        GameResourceData grd = GameResourceManager.triggerResourceData;
        if(grd == null)
        {
            return;
        }
        Debug.Log(grd + grd.name);
        // Only the time and death counters reaching their maximum end the game. Other resources
        // reaching their maximum are ignored.
        if (grd.name == "Time" || grd.name == "Death")
        {
            if (De_OnGameResourceReachMax != null)
            {
                De_OnGameResourceReachMax(grd);
            }
            else
            {
                Over();
            }
        }
    }

    /// <summary>
    /// 获取游戏管理实例
    /// </summary>
    public static Game GetInstance()
    {
        return instance;
    }
    /// <summary>
    /// 删除
    /// </summary>
    public static void Delete()
    {
        LevelManager.Delete();
    }
    /// <summary>
    /// 创建
    /// </summary>
    public static void Create(GameData gd)
    {
        // Only builds the levels. Resources and players are set up elsewhere in GameStart_ and
        // CreatePlayerUnit.
        if (gd == null)
        {
            return;
        }

        //创建关卡
        CreateLevel(gd);
    }

    /// <summary>
    /// 是否全部玩家死亡
    /// </summary>
    [FunctionInfo(Name = "全部玩家死亡", Type = "R")]
    public static bool isAllPlayerDeath = false;
    /// <summary>
    /// 死亡玩家数量
    /// </summary>
    [FunctionInfo(Name = "死亡玩家数量", Type = "R")]
    public static int deathPlayerCount = 0;

    /// <summary>
    /// 移动所有玩家单位到指定关卡
    /// </summary>
    /// <param name="level">目标关卡</param>
    /// <param name="pos">目的地位置</param>
    /// <param name="time">过度时间</param>
    /// <param name="save">是否存档</param>
    [FunctionInfo(Name = "移动所有玩家单位到指定关卡", Text = "移动所有玩家单位到·关卡的·位置,过度时间·,存档·")]
    public static void MovePlayerUnitToLevel(Level level, Vector2 pos, float time = 1f, bool save = true)
    {
        // The game pauses at once and the target is kept in static fields. With a positive time,
        // the transition panel calls the move when it finishes; otherwise the move runs
        // immediately. MovePlayerUnitToLevel_ then undoes the pause.
        Pause();
        toLevel = level;
        toLevelPos = pos;
        movePlayerUnitToLevelEndSave = save;
        if (time > 0)
        {
            UI_FilterPanel.Create(time, MovePlayerUnitToLevel_);
        }
        else
        {
            MovePlayerUnitToLevel_();
        }
    }

    [FunctionInfo(Name = "创建关卡传送面板", Text = "创建关卡传送面板", Explain = "可以选择传送到之前去过的关卡")]
    public static void CreateLevelPortalPanel()
    {
        // Lists every level stored in the cached archive's spawn points, most recently added
        // first. Entries with missing data or unknown levels are skipped.
        GameArchiveData gad = CacheGameArchiveData;
        GameArchiveData.SpawnPointData[] spdArray = gad.aspd;
        if(spdArray == null || spdArray.Length <= 0)
        {
            UI_InfoPanel.AddInfo("没有可传送关卡！", -1f);
            return;
        }

        UI_SelectBoxPanel sbp = UI_SelectBoxPanel.Create("关卡传送");
        sbp.E_OnSelect = OnSelectLevelPorta;

        Level level = null;
        for(int i = spdArray.Length - 1; i >= 0; i--)
        {
            if(spdArray[i] == null || spdArray[i].levelID == null || spdArray[i].pos == null)
            {
                continue;
            }

            level = LevelManager.GetLevel(spdArray[i].levelID);
            if (level != null)
            {
                sbp.Add(level.name).SetValue(spdArray[i]);
            }
        }

        sbp.AddCanacel();
    }

    /// <summary>
    /// The selected box carries a SpawnPointData. An unknown level or an unexpected value only
    /// shows an error message.
    /// </summary>
    static void OnSelectLevelPorta(UI_SelectBox sb)
    {
        if(sb != null)
        {
            object value = sb.GetValue();
            if (value != null && value is GameArchiveData.SpawnPointData)
            {
                GameArchiveData.SpawnPointData spd = (GameArchiveData.SpawnPointData)value;
                Level level = LevelManager.GetLevel(spd.levelID);
                if(level == null)
                {
                    UI_InfoPanel.AddInfo("传送关卡错误！", -1f);
                    return;
                }
                MovePlayerUnitToLevel(level, spd.pos.ToVector2());
            }
            else
            {
                UI_InfoPanel.AddInfo("传送目标错误！", -1f);
            }
        }
    }

    [FunctionInfo(Name = "创建过渡动画", Text = "过度时间·")]
    public static void CreateFilterPanel(float time)
    {
        UI_FilterPanel.Create(time);
    }

    [FunctionInfo(Name = "设置游戏时间", Text = "设置游戏时间为·")]
    public static void SetGameTime(float time)
    {
        // These time helpers need a live game instance and act on its timer.
        GetInstance().gameTime.SetTime(time);
    }
    [FunctionInfo(Name = "增加游戏时间", Text = "增加游戏时间·")]
    public static void AddGameTime(float time)
    {
        GetInstance().gameTime.SetTime(GetGameTime() + time);
    }
    [FunctionInfo(Name = "游戏时间", Text = "游戏时间", Type = "R")]
    public static float GetGameTime()
    {
        return GetInstance().gameTime.GetTime();
    }

    /// <summary>
    /// Recovery balances the Pause taken in MovePlayerUnitToLevel. Every unit of every player is
    /// moved and has its forces cleared before the level is selected and the camera re-checked.
    /// </summary>
    static void MovePlayerUnitToLevel_()
    {
        Recovery();
        //按列表移动所有玩家
        for (int i = 0; i < PlayerManager.GetInstance().list.Count; i++)
        {
            for(int j = 0; j < PlayerManager.GetInstance().list[i].uc.list.Count; j++)
            {
                PlayerManager.GetInstance().list[i].uc.list[j].SetLevel(toLevel);
                PlayerManager.GetInstance().list[i].uc.list[j].SetPosAndClearForce(toLevelPos);
            }
        }
        LevelManager.SelectLevel(toLevel);
        //摄像机更新检测
        GameCamera.GetInstance().clt.Set(false);

        // Without saving, the move ends here, and spawn points and the archive are left as they
        // were.
        if (movePlayerUnitToLevelEndSave == false)
        {
            return;
        }
        Unit pu = Unit.GetPlayerUnit();
        if (pu)
        {
            // The player control skill stores its control data before the archive is updated.
            SK_PlayerControl sk = (SK_PlayerControl)pu.GetSkill(typeof(SK_PlayerControl));
            if (sk)
            {
                sk.SavePlayerControlData(false);
            }
        }

        // The archive's initial level and point and every player's respawn point now refer to the
        // destination.
        GameData.GetInstance().Gad.InitLevel = toLevel;
        GameData.GetInstance().Gad.InitPoint = toLevelPos;

        PlayerGroup pg = PlayerGroup.GetAllPlayer();
        for(int i = 0; i < pg.list.Count; i++)
        {
            pg.list[i].SetSpawnLevel(toLevel);
            pg.list[i].SetSpawnPoint(toLevelPos);
        }
        
        // aspd holds one entry per visited level. If it holds A and B, moving to C grows it to
        // three entries with C last. Moving back to A only saves, so A keeps its first stored
        // position.
        string spawnlevelid = toLevel.ld.id;
        if (CacheGameArchiveData.aspd == null)
        {
            CacheGameArchiveData.aspd = new GameArchiveData.SpawnPointData[1];
        }
        else
        {
            for (int i = 0; i < CacheGameArchiveData.aspd.Length; i++)
            {
                if (CacheGameArchiveData.aspd[i].levelID == spawnlevelid)
                {
                    GameData.GetInstance().Gad.autoClear = false;
                    GetInstance().SaveGame();
                    return;
                }
            }
            CacheGameArchiveData.aspd = Tool.ArrayAddObject(CacheGameArchiveData.aspd, null);
        }
        CacheGameArchiveData.aspd[CacheGameArchiveData.aspd.Length - 1] = new GameArchiveData.SpawnPointData();
        CacheGameArchiveData.aspd[CacheGameArchiveData.aspd.Length - 1].levelID = spawnlevelid;
        CacheGameArchiveData.aspd[CacheGameArchiveData.aspd.Length - 1].pos = VectorData.Create(toLevelPos);
        GameData.GetInstance().Gad.autoClear = false;
        GetInstance().SaveGame();
    }

    /// <summary>
    /// Target of the move that MovePlayerUnitToLevel_ performs, possibly after the transition panel
    /// finishes.
    /// </summary>
    private static Level toLevel = null;
    private static Vector2 toLevelPos = Vector2.zero;
    private static bool movePlayerUnitToLevelEndSave = true;
    /// <summary>
    /// 初始点
    /// </summary>
    public static Vector2 InitPoint
    {
        get
        {
            return initPoint;
        }
        set
        {
            initPoint = value;
        }
    }

    /// <summary>
    /// Data.NullVector2 marks "no pending spawn point". CreatePlayerUnit applies any other value
    /// once and resets it.
    /// </summary>
    private static Vector2 initPoint = Data.NullVector2;
    private static string initLevelID = null;
    public static string InitLevelID
    {
        set { initLevelID = value; }
    }
    /// <summary>
    /// A stored level id that no longer resolves falls back to the level manager's initial level.
    /// The setter keeps only the level's id.
    /// </summary>
    public static Level InitLevel
    {
        get
        {
            Level level = null;
            if(initLevelID != null)
            {
                level = LevelManager.GetLevel(initLevelID);
            }
            if (level == null)
            {
                level = LevelManager.GetInitLevel();
            }
            return level;
        }
        set
        {
            initLevelID = value.ld.id;
        }
    }
    /// <summary>
    /// ReGame data that GameArchiveData prefers over the current archive until GameStart_ clears
    /// it.
    /// </summary>
    private static GameArchiveData initGameArchiveData = null;

    public static GameArchiveData InitGameArchiveData
    {
        get { return initGameArchiveData; }
        set { initGameArchiveData = value; }
    }

    private static GameArchiveData cacheGameArchiveData = null;
    /// <summary>
    /// 缓存游戏存档
    /// </summary>
    public static GameArchiveData CacheGameArchiveData
    {
        get
        {
            // Filled lazily from the current GameData's archive. Init sets it to null so each
            // session pulls its own archive on first use.
            if(cacheGameArchiveData == null)
            {
                cacheGameArchiveData = GameData.GetInstance().Gad;
            }
            return cacheGameArchiveData;
        }
        set
        {
            cacheGameArchiveData = value;
        }
    }

    /// <summary>
    /// 游戏加载数据
    /// </summary>
    public static GameArchiveData GameArchiveData
    {
        // ReGame data wins. Otherwise this is the current GameData's archive.
        get
        {
            if(initGameArchiveData != null)
            {
                return initGameArchiveData;
            }
            return GameData.GetInstance().Gad;
        }
    }

    /// <summary>
    /// 游戏世界加载数据
    /// </summary>
    public static GameArchiveData WorldGameArchiveData
    {
        get
        {
            if (GameWorld.gameWorldData != null)
            {
                return GameWorld.gameWorldData.Gad;
            }
            return null;
        }
    }

    /// <summary>
    /// 创建游戏关卡
    /// </summary>
    public static void CreateLevel(GameData gd)
    {
        // Creates a level for every LevelData. In the game scene, each level's border offsets are
        // first copied into the _Game fields used for range checks.
        if (gd.lda == null)
        {
            return;
        }

        LevelData[] ldArray = gd.lda.ldArray;
        for (int i = 0; i < ldArray.Length; i++)
        {
            LevelData ld = ldArray[i];
            
            //用于判断区域是否超出预定范围
            if (Scene.IsGameScene)
            {
                ldArray[i].upOffset_Game = ldArray[i].upOffset;
                ldArray[i].downOffset_Game = ldArray[i].downOffset;
                ldArray[i].leftOffset_Game = ldArray[i].leftOffset;
                ldArray[i].rightOffset_Game = ldArray[i].rightOffset;
            }
            Level level = LevelManager.CreateLevel(ld);
        }
        //选择关卡

        if(initLevelID != null)
        {
            // A level kept by ReGame_Run becomes the archive's initial level once, before that
            // initial level is selected.
            gd.Gad.InitLevel = InitLevel;
            initLevelID = null;
        }
        LevelManager.SelectLevel(gd.Gad.InitLevel);
    }

    [FunctionInfo(Name = "设置世界重力", Text = "设置世界重力为·")]
    public static void SetGravity(Vector2 v)
    {
        Physics2D.gravity = v;
    }
    [FunctionInfo(Name = "世界重力", Text = "世界重力", Type = "R")]
    public static Vector2 GetGravity()
    {
        return Physics2D.gravity;
    }

    [FunctionInfo(Name = "停止计时")]
    public static void StopTiming()
    {
        // Stops the game timer and pauses replay playback together.
        GetInstance().gameTime.isPause = true;
        GetInstance().SetUnitPlaybackEnable(false);
    }

    [FunctionInfo(Name = "恢复计时")]
    public static void StartTiming()
    {
        GetInstance().gameTime.isPause = false;
        GetInstance().SetUnitPlaybackEnable(true);
    }

    [FunctionInfo(Name = "计时是停止的", Type = "R")]
    public static bool TimingIsStop()
    {
        // Reads the timer component's enabled flag, not the isPause flag that StopTiming sets.
        return !GetInstance().gameTime.enabled;
    }
    static bool isForcePause = false;

    /// <summary>
    /// Forces the time-scale pause even on a network connection, then drops the flag so later calls
    /// behave normally again.
    /// </summary>
    public static void Pause_Force()
    {
        isForcePause = true;
        Pause();
        isForcePause = false;
    }

    [FunctionInfo(Name = "暂停", Explain = "暂停游戏")]
    public static void Pause()
    {
        // Pauses nest. Two Pause calls leave pauseCount at 2, and only the second Recovery_
        // resumes play. Outside the game scene, time just stops and the count is left untouched.
        if (Scene.IsGameScene == false)
        {
            Time.timeScale = 0;
            return;
        }
        pauseCount++;
        if (pauseCount > 0)
        {
            // Online, a non-forced pause still increments the count but leaves time running. Music
            // stops only in levels that enable pgapm.
            if (isForcePause || NetManager.GetInstance().IsConnect() == false)
            {
                if (GameData.GetInstance().Gatd.pgapm)
                {
                    MusicManager.StopPlaying(MusicManager.GetCurrentBGMusic());
                }
                Time.timeScale = 0;
                if (E_GamePause != null)
                {
                    E_GamePause();
                }
            }
        }
    }

    [FunctionInfo(Name = "恢复", Explain = "恢复游戏")]
    public static void Recovery()
    {
        // Normally the recovery is deferred by one frame. While the application quits it runs at
        // once, and during a scene load it does not run at all.
        if (Scene.IsLoadScene == false && GameManager.IsQuit == false)
        {
            Timer.Create_DelayFrame(Recovery_);
        }
        else if(Scene.IsLoadScene == false)
        {
            Recovery_();
        }
    }
    public static void Recovery_()
    {
        // Outside the game scene, or without an instance, time simply resumes. Otherwise time
        // resumes only when the last pause is released, using the speed set by SetGameSpeed.
        if (Scene.IsGameScene == false || GetInstance() == null)
        {
            Time.timeScale = 1;
            return;
        }
        pauseCount--;
        if (pauseCount <= 0)
        {
            if (GameData.GetInstance().Gatd.pgapm)
            {
                MusicManager.StartPlaying(MusicManager.GetCurrentBGMusic());
            }
            Time.timeScale = GetInstance().timeScale;
            if (E_GameRecovery != null)
            {
                E_GameRecovery();
            }
        }
    }


    static int pauseCount = 0;
    [FunctionInfo(Name = "是暂停的", Explain = "游戏是暂停的", Type = "R")]
    public static bool IsPause()
    {
        if (pauseCount > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Speed restored by Recovery_. SetGameSpeed changes it together with Time.timeScale.
    /// </summary>
    float timeScale = 1f;

    [FunctionInfo(Name = "设置游戏速度", Text = "设置游戏速度为·")]
    public static void SetGameSpeed(float timeScale = 1f)
    {
        GetInstance().timeScale = timeScale;
        Time.timeScale = GetInstance().timeScale;
    }

    [FunctionInfo(Name = "游戏速度", Text = "游戏速度")]
    public static float GetGameSpeed()
    {
        return GetInstance().timeScale;
    }

    /// <summary>
    /// Player credited by the next Win_Game in competitive mode. It is cleared after scoring.
    /// </summary>
    public static Player winPlayer;
    public int winPlayerCount;

    /// <summary>
    /// 胜利
    /// </summary>
    public static void Win_Net(Player winPlayer)
    {
        // Online, the server broadcasts the win with the player ID and runs it locally, while a
        // client only notifies the server. Offline, the win runs directly.
        Game.winPlayer = winPlayer;
        if(NetManager.GetInstance().IsConnect())
        {
            if (NetManager.GetInstance().IsServer)
            {
                NetManager.GetInstance().SendAll(NetMessage.Create("[Win]", winPlayer.GetPlayerID()));
                Win_Run();
            }
            else
            {
                NetManager.GetInstance().SendToServer(NetMessage.Create("[Win]", winPlayer.GetPlayerID()));
            }
        }
        else
        {
            Win_Run();
        }
    }

    [FunctionInfo(Name = "设置是否作弊", Text = "设置游戏的作弊状态为·")]
    public static void SetUseCode(bool be)
    {
        // Marks cheating both for this session and in the cached archive, so it survives saves and
        // reloads.
        isUseCoder = be;
        CacheGameArchiveData.isUseCoder = be;
    }

    [FunctionInfo(Name = "胜利", Explain = "让游戏直接胜利")]
    public static void Win()
    {
        Win_Run();
    }
    public static void Win_Run()
    {
        Win_Game();
    }

    public static bool IsUnHD()
    {
        return GameData.GetInstance().Gatd.unHD;
    }

    public static bool isUseCoder = false;
    public static bool isUseItem = false;

    /// <summary>
    /// Set once the win panel has been filled. Later wins return early, and a client's Quit asks
    /// the server instead of closing the connection.
    /// </summary>
    public static bool isWin = false;

    /// <summary>
    /// 启用物品
    /// </summary>
    public static void UserItem()
    {
        // Marks item use in the archive. GameStart_ copies it into isUseItem, which keeps
        // clearance data out of the upload.
        GameData.GetInstance().Gad.isUseItem = true;
    }

    UI_InfoBox errorIB = null;

    /// <summary>
    /// 游戏文件缺失时调用
    /// </summary>
    public static void OnUseNullData()
    {
        // Shows one error box per game instance. Closing it calls Quit.
        if (GetInstance() != null && GetInstance().errorIB == null)
        {
            GetInstance().errorIB = UI_InfoBox.Create("游戏文件缺失", "因游戏文件缺失，无法继续游戏");
            GetInstance().errorIB.E_OnClose += Quit;
        }
    }

    public static bool isInvincible = false;

    /// <summary>
    /// False once the replay upload conditions fail. Closing the world record box then goes
    /// straight to the win panel without offering a retry.
    /// </summary>
    private static bool canUpRec = true;

    /// <summary>
    /// 胜利
    /// </summary>
    static void Win_Game()
    {
        // Ignored in playback. Builds the clearance record from the time, the level id and all
        // saved resources, and in multiplayer reports it to Multiplayer.
        if (gli.gameMode == GameMode.Playback)
        {
            return;
        }
        GameArchiveData.ClearanceData cd = new GameArchiveData.ClearanceData();
        cd.useTime = GetInstance().gameTime.GetTime();
        cd.gameID = GameData.GetInstance().egid.id;
        cd.grds = GameResourceManager.GetAllSaveResourceData();
        if (IsMultiplayerMode())
        {
            ClearanceInfo ci = new ClearanceInfo();
            ci.v = GetInstance().gd.gid.ver;
            ci.time = cd.useTime;
            ci.grds = cd.grds;
            ci.cc = GetInstance().changeCount;
            ci.ct = GetInstance().changeTime_T;
            mp.Win(ci);
        }
        // Multiplayer loads record no clearance except in MP_R mode. A jump to a save point also
        // cancels recording.
        if(gli.loadMode == GameLoadInfo.GameLoadMode.MP && gli.gameMode != GameMode.MP_R)
        {
            //多人模式不记录通关
            return;
        }
        if(mp.isGoToSPD == true)
        {
            UI_InfoBox.Create("不记录通关成绩", "由于跳转过存档点，将不记录通关成绩");
            return;
        }
        if (isWin == true)
        {
            return;
        }
        GetInstance().gd.isClearance = true;
        // Each win in competitive mode scores by finishing order: 500, 300, 200, then 100. While
        // players remain, a 10-second countdown starts, and the last finisher cancels it.
        if (GetInstance().gameMode == GameMode.Competitive)
        {
            if(winPlayer != null)
            {
                GetInstance().winPlayerCount++;
                if(GetInstance().winPlayerCount == 1)
                {
                    winPlayer.AddScore(500);
                }
                else if (GetInstance().winPlayerCount == 2)
                {
                    winPlayer.AddScore(300);
                }
                else if (GetInstance().winPlayerCount == 3)
                {
                    winPlayer.AddScore(200);
                }
                else
                {
                    winPlayer.AddScore(100);
                }
                winPlayer = null;
                if(PlayerManager.GetPlayerCount() > GetInstance().winPlayerCount)
                {
                    GetInstance().SetEndCountdown(10);
                    return;
                }
                if (GetInstance().endCountdownTimer != null)
                {
                    GetInstance().endCountdownTimer.Delete();
                    GetInstance().endCountdownTimer = null;
                }
            }
        }
        wp = UI_WinPanel.Create();
        if (GetInstance().gameMode == GameMode.Competitive)
        {
            isWin = true;
            Player[] pArray = PlayerManager.GetAllPlayer();
            //按得分排序
            for (int i = 0; i < pArray.Length; i++)
            {
                // Sorts players by descending score with pairwise swaps, so the highest score is
                // ranked first.
                for (int j = i + 1; j < pArray.Length; j++)
                {
                    if (pArray[i].GetScore() < pArray[j].GetScore())
                    {
                        //交换
                        Player p = pArray[i];
                        pArray[i] = pArray[j];
                        pArray[j] = p;
                    }
                }
            }
            for (int i = 0; i < pArray.Length; i++)
            {
                UI_WinInfoFrame wpf = wp.AddInfo("第" + (i + 1) + "名：" + pArray[i].GetPlayerName() + " - 得分：" + pArray[i].GetScore());
            }
        }
        else
        {
            GameResourceData deathGRD = cd.GetGameResourceData("Death");
            GameResourceData saveGRD = cd.GetGameResourceData("Save");
            GameResourceData timeGRD = cd.GetGameResourceData("Time");
            GameResourceData goldGRD = cd.GetGameResourceData("Gold");
            GameResourceData diamondGRD = cd.GetGameResourceData("Diamond");
            GameResourceData starGRD = cd.GetGameResourceData("Star");

            int star = 0;

            UI_WinInfoFrame wpf = null;
            // Without cheats, each configured target is listed and turns green when met. For gold,
            // diamonds and stars that means at least the base; for deaths and time, at most the
            // base.
            if (isUseCoder == false)
            {
                if(goldGRD != null && goldGRD.baseValue > 0)
                {
                    wpf = wp.AddInfo("金币：" + goldGRD.value + " / " + goldGRD.baseValue);
                    if (goldGRD.value >= goldGRD.baseValue)
                    {
                        wpf.SetColor(Color.green);
                    }
                }
                if (deathGRD != null && deathGRD.baseValue > 0)
                {
                    wpf = wp.AddInfo("死亡次数：" + deathGRD.value + " / " + deathGRD.baseValue);
                    if (deathGRD.value <= deathGRD.baseValue)
                    {
                        wpf.SetColor(Color.green);
                    }
                }
                if (timeGRD != null && timeGRD.baseValue > 0)
                {
                    wpf = wp.AddInfo("时间：" + timeGRD.value + " / " + timeGRD.baseValue);
                    if (timeGRD.value <= timeGRD.baseValue)
                    {
                        wpf.SetColor(Color.green);
                    }
                }
                if (diamondGRD != null && diamondGRD.baseValue > 0)
                {
                    wpf = wp.AddInfo("钻石：" + diamondGRD.value + " / " + diamondGRD.baseValue);
                    if (diamondGRD.value >= diamondGRD.baseValue)
                    {
                        wpf.SetColor(Color.green);
                    }
                }
                if (starGRD != null && starGRD.baseValue > 0)
                {
                    wpf = wp.AddInfo("星星：" + starGRD.value + " / " + starGRD.baseValue);
                    if (starGRD.value >= starGRD.baseValue)
                    {
                        wpf.SetColor(Color.green);
                    }
                }
                if (deathGRD != null)
                {
                    wpf = wp.AddInfo("一命通关");
                    if (deathGRD.value <= 0)
                    {
                        wpf.SetColor(Color.green);
                    }
                }

                // One star for each met condition: deaths, gold, time, diamonds, any star
                // collected, saves, and no deaths. Example: 2 deaths with base 3, gold 10 with
                // base 0, time 80 with base 60, no diamond or save data, one star collected gives
                // 5.
                if (deathGRD == null || (deathGRD != null && (deathGRD.value <= deathGRD.baseValue || deathGRD.baseValue < 0)))
                {
                    star++;
                }//死亡
                if (goldGRD == null || (goldGRD != null && (goldGRD.value >= goldGRD.baseValue || goldGRD.baseValue < 0)))
                {
                    star++;
                }//金币
                if (timeGRD == null || (timeGRD != null && (timeGRD.value <= timeGRD.baseValue || timeGRD.baseValue < 0)))
                {
                    star++;
                }//时间
                if (diamondGRD == null || (diamondGRD != null && (diamondGRD.value >= diamondGRD.baseValue || diamondGRD.baseValue < 0)))
                {
                    star++;
                }//钻石
                if (starGRD != null && starGRD.value > 0)
                {
                    star++;
                }//星星
                if (saveGRD == null || (saveGRD != null && (saveGRD.value <= saveGRD.baseValue || saveGRD.baseValue < 0)))
                {
                    star++;
                }//存点
                if (deathGRD == null || (deathGRD != null && deathGRD.value == 0))
                {
                    star++;
                }//一命


                isWin = true;
                // Clearance is uploaded only when logged in, outside test mode, and with at most
                // one player. The win panel stays up for at least 5 s while the upload runs.
                if (User.GetUserInfo() != null && gli.loadMode != GameLoadInfo.GameLoadMode.Test && PlayerManager.GetPlayerCount() <= 1)
                {
                    wp.SetMinShowTime(5f);

                    JsonTI jti = new JsonTI();
                    if(GameData.GetInstance().Gatd.rr == true)
                    {
                        jti.label = "R";
                    }
                    jti.content = GetInstance().gd.gid.id;
                    jti.type = "<SGI_C>";
                    jti.userInfo = User.GetUserInfo();
                    Debug.Log("isUseItem - " + isUseItem);
                    // When items were used, the upload carries no clearance info.
                    if (isUseItem == false)
                    {
                        jti.ci = new ClearanceInfo();
                        jti.ci.v = GetInstance().gd.gid.ver;
                        jti.ci.time = cd.useTime;
                        jti.ci.grds = cd.grds;
                        jti.ci.cc = GetInstance().changeCount;
                        jti.ci.ct = GetInstance().changeTime_T;
                    }

                    ClientControl.Send(jti, UploadClearanceInfoEnd);
                }
            }
            else
            {
                wpf = wp.AddInfo("作弊！");
                wpf.SetColor(Color.green);
            }
            // The star total picks the grade and its color. A cheating run keeps 0 stars.
            cd.star = star;
            wpf = wp.AddInfo("最终评分：" + cd.GetGrade().grade);
            wpf.SetColor(cd.GetGrade().color);
        }
        // The clearance is stored on the game data and the cached archive, and passed to
        // achievements only for official levels.
        GetInstance().gd.Cd = cd;
        CacheGameArchiveData.CD = cd;
        if (IsOfficialLevel())
        {
            AchievementSystem.GetInstance().SetClearanceData(cd);
        }
    }

    /// <summary>
    /// Marks the upload done and releases the win panel. An upload answered with "UREC" leads to
    /// the replay upload, but only without items and with world record saving on. First place on
    /// the ranking counts as a new record.
    /// </summary>
    static void UploadClearanceInfoEnd(JsonTI jti)
    {
        CacheGameArchiveData.CD.isUpDataToServerEnd = true;

        wp.SetMinShowTime(0f);
        canUpRec = true;
        if (jti.IsError())
        {
            UI_InfoBox.Create("无法上传通关信息", jti.GetErrorText());
        }
        else if (jti.content == "UREC" && isUseItem == false && GetInstance().saveWorldRecordInfo)
        {
            if (jti.rl != null && jti.rl.playerRanking == 1)
            {
                UpURECIB(true);
            }
            else
            {
                UpURECIB();
            }
        }
        if (jti.rl != null)
        {
            UI_RankingList.Create(null, jti.rl, false);
        }
    }

    static void OnCloseRankingList()
    {
        if(wp != null)
        {
            wp.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        }
    }

    private static UI_WinPanel wp = null;
    /// <summary>
    /// 世界纪录IB
    /// </summary>
    private static UI_InfoBox worldRecordIB = null;

    /// <summary>
    /// A new record shows old and new name and time, or only the new ones when no record was known.
    /// Either way, the replay upload starts at once and the box stays up for at least 5 s.
    /// </summary>
    private static void UpURECIB(bool isNewWR = false)
    {
        //关卡通关录像
        if (isNewWR == true)
        {
            if (GetInstance().wri != null)
            {
                worldRecordIB = UI_InfoBox.Create("新世界纪录！", "<b>名字：<color=blue>[" + GetInstance().wri.worldRecordName + "]</color>  >>>  <color=red>[" + User.GetUserInfo().name + "]</color>\n用时：<color=blue>[" + GetInstance().wri.worldRecordTime + "]</color>  >>>  <color=red>[" + GetInstance().gameTime.GetTime() + "]</color></b>");
            }
            else
            {
                worldRecordIB = UI_InfoBox.Create("新世界纪录！", "<b>名字：<color=red>[" + User.GetUserInfo().name + "]</color>\n用时：<color=red>[" + GetInstance().gameTime.GetTime() + "]</color></b>");
            }
        }
        else
        {
            worldRecordIB = UI_InfoBox.Create("上传通关信息", "");
        }
        worldRecordIB.E_OnClose += OnCloseWorldRecordIB;
        worldRecordIB.SetMinShowTime(5f);
        UploadWorldRecordEnd_();
    }

    static void UploadWorldRecordEnd(JsonTI jti)
    {
        UploadWorldRecordEnd_();
    }
    /// <summary>
    /// 重新上传世界纪录录像
    /// </summary>
    static void ReUploadWorldRecordREC()
    {
        // A retry recreates the box if it is gone, then starts the upload again.
        if(worldRecordIB == null)
        {
            UpURECIB();
        }
        UploadWorldRecordEnd_();
    }

    /// <summary>
    /// 创建录像记录信息
    /// </summary>
    /// <returns></returns>
    static UnitRECInfo CreateUnitRECInfo()
    {
        // Needs a live recorder and a logged-in user. The info holds the recorded data and the
        // recorded unit's animation.
        if (urec == null || User.GetUserInfo() == null)
        {
            return null;
        }
        //添加动画
        UnitRECInfo uriArray = UnitRECInfo.Create(User.GetUserInfo(), urec.GetURAS());
        uriArray.SetAni(urec.GetUnit());
        return uriArray;
    }

    static bool UploadWorldRecordRECEnd = false;

    /// <summary>
    /// 上传世界纪录录像
    /// </summary>
    static void UploadWorldRecordEnd_()
    {
        // Appends a blank line before each new status message so successive attempts stay
        // readable. The replay is uploaded only while the recorder has not run over time;
        // otherwise retries are disabled.
        Debug.Log(urec + "_____" + worldRecordIB);
        if(worldRecordIB == null)
        {
            return;
        }
        //添加换行
        if (worldRecordIB.GetContent() != null && worldRecordIB.GetContent().Length > 0)
        {
            worldRecordIB.SetContent(worldRecordIB.GetContent() + "\n\n");
        }

        if (urec != null && urec.IsOvertime() == false && worldRecordIB != null)
        {
            UploadWorldRecordRECEnd = false;
            worldRecordIB.SetContent(worldRecordIB.GetContent() + "<color=green>上传录像中，请稍后！</color>");
            //上传录像 - <GFREC> - 关卡id - [UnitRECInfo]
            JsonTI jti = new JsonTI();
            jti.content = GetInstance().gd.gid.id;
            jti.type = "<GFREC>";
            jti.uri = CreateUnitRECInfo();
            ClientControl.Send(jti, OnUnitRECInfoUploadEnd);
            worldRecordIB.SetMinShowTime(5f);
        }
        else
        {
            worldRecordIB.SetContent(worldRecordIB.GetContent() + "<color=green>不满足上传录像条件！</color>");
            worldRecordIB.SetMinShowTime(0f);
            canUpRec = false;
        }
    }

    /// <summary>
    /// Closing the box shows the win panel when the upload succeeded or cannot be done. Otherwise
    /// it asks whether to retry, and declining shows the panel.
    /// </summary>
    static void OnCloseWorldRecordIB()
    {
        if(UploadWorldRecordRECEnd == true || canUpRec == false)
        {
            ShowWP();
        }
        else
        {
            //是否重试
            UI_Confirmed ic = UI_Confirmed.Create("是否重试", "当前没有完成通关录像的上传，是否需要重试");
            ic.E_OnClickOKButton += ReUploadWorldRecordREC;
            ic.E_OnClickNoButton += ShowWP;
        }
    }

    static void ShowWP()
    {
        if (wp)
        {
            wp.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// A reply content of "Y" counts as success. Any other reply lets the user close the box, which
    /// then offers a retry.
    /// </summary>
    static void OnUnitRECInfoUploadEnd(JsonTI jti)
    {
        if(worldRecordIB != null)
        {
            if (jti.content == "Y")
            {
                worldRecordIB.SetContent(worldRecordIB.GetContent() + "\n<color=green>上传成功！</color>");
                UploadWorldRecordRECEnd = true;
            }
            else
            {
                worldRecordIB.SetContent(worldRecordIB.GetContent() + "\n<color=red>上传失败！</color>");
            }
            worldRecordIB.SetMinShowTime(0f);
        }
    }

    /// <summary>
    /// 失败
    /// </summary>
    [FunctionInfo(Name = "失败", Explain = "让游戏直接失败")]
    public static void Over()
    {
        UI_Over.Create();
    }

    /// <summary>
    /// 是否官方关卡
    /// </summary>
    public static bool IsOfficialLevel()
    {
        // False without a live instance. Otherwise it reports whether the level comes from the
        // official path.
        if(GetInstance() == null)
        {
            return false;
        }
        return GetInstance().gd.gid.IsBelvanexPath;
    }

    void OnApplicationQuit()
    {
        OnQuit();
    }

    /// <summary>
    /// Unsubscribing here pairs with OnEnable, so a disabled game no longer receives resource-limit
    /// notifications. The save in OnQuit still runs once.
    /// </summary>
    void OnDisable()
    {
        GameResourceManager.E_OnGameResourceReachMax -= OnGameResourceReachMax;
        OnQuit();
    }
    void OnEnable()
    {
        GameResourceManager.E_OnGameResourceReachMax += OnGameResourceReachMax;
    }

    /// <summary>
    /// 退出游戏
    /// </summary>
    public static void Quit()
    {
        // Unless the server closed the game, the server tells all peers to quit. A client that has
        // won only asks the server and stays in the scene; any other client closes its connection
        // before the main menu loads.
        if(isServerQuit == false)
        {
            if (NetManager.GetInstance().IsServer)
            {
                NetManager.GetInstance().SendAll(NetMessage.Create("[QuitGame]"));
            }
            else if (NetManager.GetInstance().IsClient)
            {
                if (isWin == true)
                {
                    NetManager.GetInstance().SendToServer(NetMessage.Create("[QuitGame]"));
                    return;
                }
                else
                {
                    NetManager.GetInstance().Close();
                }
            }
        }
        // The chosen replays (UI_RankingList) belong to the replay that ends here.
        gli.uRecArray = null;
        Scene.LoadScene("MainMenu", 0.01f);
    }

    /// <summary>
    /// 是否已开启多人模式
    /// </summary>
    public static bool isOpenMPModeEnd = false;
}
