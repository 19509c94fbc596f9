/*
 * World-map gate that launches another game file and shows how far it has been cleared. On start
 * it links to the gate on leadLevel by setting that gate's nextLevelSK. It then loads clearance
 * data from the file at GamePath, falling back to server info in sgid, shows the grade as floating
 * text and, after a short timer, locks itself if it has no game name, is marked initLock, or its
 * lead gate has no clearance record. Entering shows a per-grade info panel. Interacting loads the
 * file, checks server versions when server info exists, then either switches GameData and loads
 * the game scene or opens a download panel whose completion retries the interaction.
 */
using static Data;
using System.Collections.Generic;
using UnityEngine;

public class SK_LoadGame : InteractiveSkill, IPointing
{
    [Info(Name = "默认路径")]
    public string defPath;
    /// <summary>
    /// An empty or null defPath falls back to the current game's file path; for example defPath "X"
    /// with gameName "A" gives "X/AG_A".
    /// </summary>
    public string GamePath
    {
        get
        {
            if (defPath == null || defPath.Length <= 0)
            {
                return GameData.GetInstance().gid.GetFilePath() + "/AG_" + gameName;
            }
            else
            {
                return defPath + "/AG_" + gameName;
            }
        }
    }
    [Info(Name = "游戏名字(文件名)")]
    public string gameName;
    [Info(Name = "前置关卡")]
    public Unit leadLevel;
    /// <summary>
    /// leadLevelSK and nextLevelSK link neighbouring gates in both directions; they are set in
    /// OnStart_ from leadLevel.
    /// </summary>
    public SK_LoadGame leadLevelSK;
    public SK_LoadGame nextLevelSK;
    public string icon = "window";
    public string icon_Close = "window_close";
    [Info(Name = "初始锁定")]
    public bool initLock;

    private string path;
    private string playerPath;
    private GameInfoData gid;
    private ExtendedGameInfoData egid;
    /// <summary>
    /// A null cd means no clearance record; the lock check here and SK_PassInspection both treat it
    /// as not cleared.
    /// </summary>
    public GameArchiveData.ClearanceData cd;
    private UI_FloatingText ft_;
    public GameInfoData sgid;
    private Unit targetUnit;
    private UI_InfoPanel.UI_TextInfo ti;
    private bool isLock;
    private GameData gd;
    private UI_InfoBox ib;
    private UI_ServerDownPanel sdp;

    public void OnPointing(Unit unit)
    {
        leadLevel = unit;
    }

    /// <summary>
    /// 失能
    /// </summary>
    private void OnDisable()
    {
        if (ft_ != null)
        {
            ft_.SetShowState(false);
        }
        gd = null;
    }

    /// <summary>
    /// 可能
    /// </summary>
    private void OnEnable()
    {
        if (ft_ != null)
        {
            ft_.SetShowState(true);
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();
        // Only units matching "HostPlayer" can interact with or collide with the gate.
        interactiveUnitTargetType = "HostPlayer";
        collisionUnitTargetType = "HostPlayer";
    }

    /// <summary>
    /// 开始
    /// </summary>
    protected override void OnStart_()
    {
        base.OnStart_();
        if (leadLevel != null)
        {
            leadLevelSK = (SK_LoadGame)leadLevel.GetSkill(typeof(SK_LoadGame));
            if (leadLevelSK != null)
            {
                leadLevelSK.nextLevelSK = this;
            }
        }
        LoadClearanceData();
        ShowStar();
        // The lock check runs on a timer rather than immediately because the lead gate fills its
        // cd in its own OnStart_, which may not have run yet.
        Timer.Create(SetLockStatus_, 0.01f);
    }

    /// <summary>
    /// 载入通关数据
    /// </summary>
    private void LoadClearanceData()
    {
        path = GamePath;
        playerPath = Data.GameFilePath + "/编辑器教程相关/AG_" + gameName;
        gid = GameEditor.GameFileToData<GameInfoData>(path);
        // When the local file is missing, server info in sgid is used and pointed at the same
        // path.
        if(gid == null)
        {
            gid = sgid;
        }
        if (gid != null)
        {
            gid.SetFilePath(path);
            cd = GameData.GetInstance().Gad.GetClearanceData(gid.id);
        }
    }

    /// <summary>
    /// 显示星级
    /// </summary>
    private void ShowStar()
    {
        if (cd != null)
        {
            GameArchiveData.ClearanceData.GradeData gd = cd.GetGrade();
            if (ft_ == null)
            {
                // The first grade line is placed above the gate's top-centre pivot; later calls
                // append to the existing text.
                ft_ = UI_FloatingTextManager.CreateFloatingText("[ " + gd.grade + " ]\n", unit.GetPos_Pivot(new Vector2(0, 1)));
            }
            else
            {
                ft_.SetText(ft_.GetText() + "[ " + gd.grade + " ]\n");
            }
            ft_.SetColor(gd.color);
        }
    }

    /// <summary>
    /// Replaces gameName with the server id, which changes GamePath. It then clears the text,
    /// reloads clearance, shows the grade and updates the lock; when unlocked, the name and author
    /// text replaces the grade text.
    /// </summary>
    public void SetServerGameInfoData(GameInfoData gid)
    {
        if (gid != null)
        {
            sgid = gid;
            gameName = gid.id;
            path = GamePath;
            if (ft_ != null)
            {
                ft_.SetText(string.Empty);
            }
            LoadClearanceData();
            ShowStar();
            SetLockStatus_();
            if (!isLock)
            {
                string gName = gid.name;
                // Names over six characters are cut, so "abcdefgh" becomes "abcdef...".
                if (gName.Length > 6)
                {
                    gName = gName.Substring(0, 6) + "...";
                }
                string aName = gid.author;
                if (aName.Length > 6)
                {
                    aName = aName.Substring(0, 6) + "...";
                }
                string text = gName + "\n作者 - " + aName + "\n\n";
                if (ft_ != null)
                {
                    ft_.SetText(text);
                }
                else
                {
                    ft_ = UI_FloatingTextManager.CreateFloatingText(text, unit.GetPos_Pivot(new Vector2(0, 1)));
                }
            }
        }
    }

    /// <summary>
    /// 开始游戏
    /// </summary>
    private void OnStartGame()
    {
        // Records this level and the gate's position in the current world's archive data before
        // another GameData replaces it.
        GameData.GetInstance().Gad.InitLevel = level;
        GameData.GetInstance().Gad.InitPoint = (Vector2)transform.position;
    }

    public override string GetPromptText()
    {
        if (isLock)
        {
            return TextData.GetText("@<LevelLock>");
        }
        return TextData.GetText("@<InteractionLoadGame>");
    }

    private void SetLockStatus_()
    {
        // A null gameName locks the gate, but an empty string does not; locking also clears the
        // floating text.
        if (gameName == null
            || ((leadLevelSK != null && leadLevelSK.cd == null) || initLock))
        {
            SetLockStatus(true);
            if (ft_ != null)
            {
                ft_.SetText(string.Empty);
            }
        }
        else
        {
            SetLockStatus(false);
        }
    }

    public void SetLockStatus(bool be)
    {
        if (be)
        {
            isLock = true;
            unit.SetSprite(SpriteManager.GetSprite(icon_Close));
        }
        else
        {
            isLock = false;
            unit.SetSprite(SpriteManager.GetSprite(icon));
        }
    }

    public bool GetLockStatus()
    {
        return isLock;
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);
        if (cd != null && gid != null)
        {
            string text = string.Empty;
            if(cd.grds != null)
            {
                for (int i = 0; i < cd.grds.Length; i++)
                {
                    if (cd.grds[i].name == "Star")
                    {
                        // The "Star" entry shows the star count against the maximum and always
                        // ends with a newline; other entries show value against baseValue only
                        // when baseValue is positive.
                        text += "<color=yellow>" + cd.grds[i].Name + "</color> : " +cd.star+" / " +cd.GetStarMax() + "\n";
                    }
                    else
                    {
                        if (cd.grds[i].baseValue > 0)
                        {
                            text += "<color=yellow>" + cd.grds[i].Name + "</color> : " + cd.grds[i].value + " / " +cd.grds[i].baseValue;
                        }
                        else
                        {
                            text += "<color=yellow>" + cd.grds[i].Name + "</color> : " + cd.grds[i].value;
                        }
                        // A newline is added after every non-star entry except the last.
                        if (i < cd.grds.Length - 1)
                        {
                            text += "\n";
                        }
                    }
                }
            }
            ti = UI_InfoPanel.AddInfo(text, 0);
        }
    }

    public override void OnExit_Unit(Unit targetUnit)
    {
        base.OnExit_Unit(targetUnit);
        if(ti != null)
        {
            ti.Remove(true);
        }
    }

    public override void OnInteraction(Unit target)
    {
        base.OnInteraction(target);
        if (isLock)
        {
            return;
        }
        if(Game.IsMultiplayerMode() || Game.IsMultiplayerModeRun())
        {
            UI_InfoBox.Create("无法进入关卡", "多人模式下无法进入关卡！");
            return;
        }
        // Interaction is ignored while UI_GameInfo is open.
        if (UI_GameInfo.IsOpen == false)
        {
            targetUnit = target;
            GameWorld.lastGameName = gameName;
            DeletePromptText();
            Debug.Log(GameData.GetInstance().gid.name);
            gd = GameEditor.GameFileToGameData(path);
            // For a server-known game with a local file, the version check runs asynchronously,
            // and the notice box stays up at least 5 seconds.
            if(gd != null && sgid != null)
            {
                ib = UI_InfoBox.Create("检测更新", "检测更新中，请稍后...");
                ib.SetMinShowTime(5);
                gd.LoadServerGameInfo(LoadServerInfoEnd);
            }
            else
            {
                if(gd != null)
                {
                    // A local file with no official local path is reported as an error and not
                    // started; a missing file goes on to StartGame with null, which can offer a
                    // download.
                    string an = GameFile.GetOfficialLevelLocalPath(gd.gid.id);
                    if(an == null)
                    {
                        Debug.LogError("关卡文件错误 - " + path);
                        return;
                    }
                }
                StartGame(gd);
            }
        }
    }

    private void LoadServerInfoEnd()
    {
        if(ib !=  null)
        {
            ib.Close();
        }
        if (gd != null&& gd.GetServerGameInfo() != null)
        {
            // If the server version is newer, the local data is discarded, so StartGame falls
            // through to the download panel.
            if (gd.GetServerGameInfo().ver > gd.gid.ver)
            {
                gd = null;
            }
        }
        StartGame(gd);
    }

    private void StartGame(GameData gd)
    {
        bool cga = false;
        if (gd != null)
        {
            // A missing archive is replaced by a new one, and play starts at archive index 0.
            GameArchiveArrayData gaa = GameArchiveArray.Load(gd);
            if (gaa == null)
            {
                gaa = GameArchiveArrayData.Create();
            }
            gd.gameArchiveDataArray = gaa;
            gd.gameArchiveIndex = 0;
        }

        if (gd != null)
        {
            OnStartGame();
            // The next gates' paths are read while the world is still the current game.
            if (nextLevelSK != null)
                gd.SetNextGameInfo(nextLevelSK);
            // The instance switch has to follow OnStartGame and SetNextGameInfo, because both act
            // on data belonging to the current world.
            GameData.SetInstance(gd);
            Scene.LoadGameScene();
            Game.gli.loadMode = GameLoadInfo.GameLoadMode.World;
            Game.gli.gameMode = GameMode.None;
            Game.gli.clearGameArchiveData = cga;
            if (sgid != null)
            {
                // Server-sourced games are flagged with unUseWroldItem.
                Game.gli.unUseWroldItem = true;
            }
        }
        else if (sgid != null && sdp == null)
        {
            sdp = UI_ServerDownPanel.Create(sgid.id, GamePath, OnDownEnd);
        }
        else
        {
            Debug.LogError("关卡文件不存在 - " + path);
        }
    }

    private void OnDownEnd(UI_ServerDownPanel sdp_)
    {
        // After the download finishes, the interaction is repeated with the stored unit, which now
        // finds the file on disk.
        sdp.Close();
        OnInteraction(targetUnit);
    }
}
