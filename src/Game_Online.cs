/*
 * Connects the game to an online server so players can see each other's recorded movement and
 * chat. RunNet opens a NetManager connection, and a successful connect sends the client's
 * identity. After that, Update uploads the local player's new recorded actions in batches, while
 * OnRead routes each server message by its type tag to settings, playback, chat or ban handling.
 * Incoming movement becomes UnitPlayback objects in upList, which FixedUpdate steps and drops once
 * they go quiet. A single NetMessage, nm, is reused for every send, so its type and data are
 * overwritten each time.
 */
using UnityEngine;
using System.Collections.Generic;

public class Game_Online : MonoBehaviour
{
    /// <summary>
    /// Seconds a player must wait between chat messages; copied into the countdown
    /// minSendInputInfoTime_ after each send.
    /// </summary>
    float minSendInputInfoTime = 3;
    /// <summary>
    /// Seconds between "tt" game announcements; copied into the countdown minSendGameInfoTime_.
    /// </summary>
    float minSendGameInfoTime = 60;

    GameData gd = null;

    /// <summary>
    /// Upload interval in seconds, set by the server; 0 disables the time-based upload path in
    /// Update.
    /// </summary>
    float updateTime = 0;
    /// <summary>
    /// Seconds accumulated toward updateTime; UpUnitRec resets it to 0.
    /// </summary>
    float updateTime_ = 0;
    float waitUpdateTime = 0;
    /// <summary>
    /// Number of new recorded actions that forces an upload; 0 disables this trigger.
    /// </summary>
    int updateFrame = 0;
    /// <summary>
    /// Remote playbacks idle longer than this are removed in FixedUpdate whatever their animation;
    /// 0 disables the check.
    /// </summary>
    float maxRECWaitTime = 0;
    /// <summary>
    /// Shorter idle limit, applied only to playbacks not showing the "Idle" animation; 0 disables
    /// it.
    /// </summary>
    float RECWaitTime = 0;
    /// <summary>
    /// Chat length limit from the server; 0 or less means no truncation.
    /// </summary>
    int maxInfoLength = 0;
    bool isAdministrator = false;
    bool isBan = false;
    float minSendInputInfoTime_ = 0;
    float minSendGameInfoTime_ = 0;
    /// <summary>
    /// True only between a successful connect and CloseConnect; most sending paths check it first.
    /// </summary>
    bool openOnline = false;

    /// <summary>
    /// Points to the enabled instance; set in OnEnable and cleared in OnDisable only if it still
    /// refers to this one.
    /// </summary>
    public static Game_Online gol = null;

    UnitREC ur;
    NetManager netManager;
    NetMessage nm;
    GameOnlineInfo goi;
    ServerInfo si = null;

    float openOLTextTime = 0;
    /// <summary>
    /// Counts RunNet calls that got past the early checks; OnConnectionServerEnd leaves the info
    /// panel uncleared on the first connection.
    /// </summary>
    int connectionCount = 0;
    /// <summary>
    /// Disconnects since the last clicked retry; the first three schedule an automatic reconnect.
    /// </summary>
    int disconnectCount = 0;
    /// <summary>
    /// Countdown in seconds to an automatic reconnect, run in Update.
    /// </summary>
    float reOpenOLTime = 0;
    /// <summary>
    /// The moderation request being prepared; the confirmation and text-input callbacks read this
    /// field, so they act on the latest selection.
    /// </summary>
    AOControl aoc = null;

    List<UnitPlayback> upList;

    /// <summary>
    /// Settings received with the "[SI]" message; OnRead copies them into the matching fields.
    /// </summary>
    class SyncInfo
    {
        public float waitUpdateTime;
        public float updateTime;
        public int updateFrame;
        public bool openServerRECInfoSync = false;

        public float maxRECWaitTime;
        public float RECWaitTime;
        public int maxInfoLength;
        public bool isAdministrator;
    }

    /// <summary>
    /// Identity sent once as "[CI]" right after connecting.
    /// </summary>
    class ClientInfo
    {
        public string playerName;
        public string playerID;
        public string gameID;
        public string levelID;
        public float ver;
        public GamePlatform gp;
    }

    /// <summary>
    /// Chat payload, sent as "[OI]" and received as "[I]"; a non-null gid turns the shown line into
    /// a join link.
    /// </summary>
    class OnlineInfo
    {
        public string roomID;

        public string playerName;
        public string playerID;
        public string content;
        public GameInfoData gid;
    }

    /// <summary>
    /// Moderation request: used as report data, or sent as "[AOC]" with type "[AO_I]", "[AO_W]" or
    /// "[AO_B]".
    /// </summary>
    class AOControl
    {
        public string id;

        public string name;
        public string targetID;
        public string targetName;
        public string targetInfo;

        public string type;
        public string info;
    }

    /// <summary>
    /// Upload payload for "[OL_U]": the player's position and level plus the newly recorded
    /// actions.
    /// </summary>
    public class GameOnlineInfo
    {
        public string levelID;
        public string gameID;

        public VectorData pos;
        public UnitRECInfo uri;
    }

    /// <summary>
    /// Returns without connecting when si or GameData is missing, when gd.IsDeathReLoad() or
    /// gd.Gatd.unOL is true, or when Game.IsMultiplayerMode is true. If the saved openOL option is
    /// off and si.autoOpen does not force it on, it only schedules the status text for half a
    /// second later through openOLTextTime.
    /// </summary>
    public void RunNet(ServerInfo si)
    {
        this.si = si;
        if (si == null)
            return;

        gd = GameData.GetInstance();
        if (gd == null)
            return;

        // In this case gd is also cleared, so later code sees no game data.
        if (gd.IsDeathReLoad() || gd.Gatd.unOL)
        {
            UI_InfoPanel.AddInfo("\n——非多人关卡——\n无法进入多人游戏模式\n");
            gd = null;
            return;
        }

        if (Game.IsMultiplayerMode())
            return;


        connectionCount++;
        if (si.autoOpen)
            ExtendedSetInfoData.GetInstance().openOL = true;

        if (!ExtendedSetInfoData.GetInstance().openOL)
        {
            openOLTextTime = 0.5f;
            return;
        }

        Debug.Log("[OL]RunNet");
        netManager = NetManager.Create();
        netManager.De_ConnectionServer += OnConnectionServerEnd;
        netManager.De_Disconnect += OnDisconnect;
        netManager.De_Read = OnRead;
        netManager.ConnectServer(si.ip, si.port);

        // A connect attempt ends any pending reconnect.
        reOpenOLTime = 0;
    }

    /// <summary>
    /// A banned client gets a message only. Otherwise the first three disconnects set a 1-second
    /// reconnect countdown, and from the fourth on the player must click the message to retry.
    /// Example: the third drop shows "(3)" and reconnects after 1 s; a fourth waits for a click.
    /// </summary>
    void OnDisconnect(NetCallbackInfo nci)
    {
        disconnectCount++;
        if (isBan)
        {
            UI_InfoPanel.AddInfo("\n<color=red>与OL服务断开连接</color>");
        }
        else if (disconnectCount <= 3)
        {
            reOpenOLTime = 1;
            UI_InfoPanel.AddInfo("\n<color=red>与OL服务断开连接</color>\n - 正在尝试重新连接(" + disconnectCount + ")\n").SetCallback(ReOpenOL);
        }
        else
            UI_InfoPanel.AddInfo("\n<color=red>与OL服务断开连接</color>\n - 点击重试\n").SetCallback(ReOpenOL);

        CloseConnect();
    }

    void ReOpenOL(UI_InfoPanel.UI_TextInfo ti)
    {
        // A retry the player clicks starts the count of automatic reconnects again at 0.
        disconnectCount = 0;
        ReOpenOL_();
    }

    /// <summary>
    /// Clears the panel, then reconnects with the stored server info.
    /// </summary>
    void ReOpenOL_()
    {
        UI_InfoPanel.ClearInfo();
        RunNet(si);
    }

    /// <summary>
    /// Removes every remote player's playback before closing, so none remain after a disconnect or
    /// ban.
    /// </summary>
    void CloseConnect()
    {
        ClearUnitPlayback();
        openOnline = false;
        if (netManager != null)
            netManager.Close();
    }

    void OnEnable()
    {
        UI_InfoInputBox.E_OnInfoInputEnd += OnInputInfo;

        gol = this;
    }

    void OnDisable()
    {
        if (netManager != null)
        {
            netManager.Close();
        }
        UI_InfoInputBox.E_OnInfoInputEnd -= OnInputInfo;
        if (gol == this)
            gol = null;
    }

    /// <summary>
    /// Panel click handler that flips the saved chat option.
    /// </summary>
    void SetInfoState_Auto(UI_InfoPanel.UI_TextInfo ti)
    {
        SetInfoState(!ExtendedSetInfoData.GetInstance().openOLI);
    }

    public void SetInfoState(bool be)
    {
        ExtendedSetInfoData.GetInstance().openOLI = be;
        SetOLText();
    }

    void SetState_Auto(UI_InfoPanel.UI_TextInfo ti)
    {
        SetState(!ExtendedSetInfoData.GetInstance().openOL);
    }

    /// <summary>
    /// With saveState false, only the connection changes; the saved option and the panel text stay
    /// as they are, which is how OnConnectionServerEnd calls it. Turning on while already online,
    /// or off while already offline, leaves the connection alone.
    /// </summary>
    public void SetState(bool be, bool saveState = true)
    {
        if (saveState)
        {
            ExtendedSetInfoData.GetInstance().openOL = be;
            ExtendedSetInfoData.Save();
        }

        if (!be)
        {
            if (openOnline)
                CloseConnect();
        }
        else if (!openOnline)
            RunNet(si);

        if (saveState)
            SetOLText();
    }

    /// <summary>
    /// Replaces the most recently added panel line with the error.
    /// </summary>
    void AddErrorInfo(string errorInfo)
    {
        UI_InfoPanel.UI_TextInfo ti = UI_InfoPanel.UI_TextInfo.lastCreatedTextInfo;
        if (ti != null)
            ti.Remove();
        UI_InfoPanel.AddInfo(errorInfo);       
    }

    /// <summary>
    /// Sends the text from the input box as chat. It is refused while chat is off or while the
    /// 3-second cooldown in minSendInputInfoTime_ runs. Longer text is cut: with maxInfoLength 10,
    /// a 15-character message becomes its first 10 characters plus "...".
    /// </summary>
    void OnInputInfo()
    {
        if (!openOnline)
            return;

        string errorInfo = null;
        if (!ExtendedSetInfoData.GetInstance().openOLI)
        {
            errorInfo = "<color=red>发送信息失败：</color>未开启多人游戏聊天";
        }
        else if(minSendInputInfoTime_ > 0)
        {
            errorInfo = "<color=red>发送信息失败：</color>还需要等待<color=yellow> " + minSendInputInfoTime_.ToString("f1") + " </color>秒才能继续发送";
        }

        if(errorInfo != null)
        {
            AddErrorInfo(errorInfo);
            return;
        }

        // openOnline was checked above, so nm and netManager were already set by
        // OnConnectionServerEnd.
        if (openOnline && User.GetUserInfo() != null)
        {
            
            string content = UI_InfoInputBox.inputInfo;
            if(content != null && content.Length > 0)
            {
                nm.type = "[OI]";

                if (maxInfoLength > 0 && content.Length > maxInfoLength)
                {
                    content = content.Substring(0, maxInfoLength) + "...";
                }
                OnlineInfo oi = new OnlineInfo();
                oi.playerID = User.GetUserID();
                oi.playerName = User.GetUserName();
                // "tt" or "TT" replaces the message with an announcement of the current level's
                // name and author, under its own 60-second cooldown.
                if (content.Equals("tt") || content.Equals("TT"))
                {
                    if (minSendGameInfoTime_ <= 0)
                    {
                        GameInfoData gid = GameData.GetInstance().gid;
                        content = "我正在游玩 <color=yellow> " + gid.author + " </color> 创作的 <color=yellow>" + gid.name + "</color>";

                        // Levels where IsBelvanexPath is true are announced, but no join link is
                        // attached.
                        if (!gid.IsBelvanexPath)
                            oi.gid = gid;

                        minSendGameInfoTime_ = minSendGameInfoTime;
                    }
                    else
                    {
                        errorInfo = "<color=red>推图失败：</color>还需要等待<color=yellow> " + minSendGameInfoTime_.ToString("f1") + " </color>秒才能继续发送";
                        AddErrorInfo(errorInfo);
                        return;
                    }
                }

                // Moderators' messages carry a leading asterisk.
                if (User.GetUserInfo().IsOLAdm())
                    oi.content = "*[" + oi.playerName + "]: " + content;
                else
                    oi.content = "[" + oi.playerName + "]: " + content;

                // The most recently added panel line is overwritten with the formatted message.
                UI_InfoPanel.UI_TextInfo ti = UI_InfoPanel.UI_TextInfo.lastCreatedTextInfo;
                if (ti != null)
                    ti.Set(oi.content);

                nm.data = oi;
                netManager.SendToServer(nm);

                minSendInputInfoTime_ = minSendInputInfoTime;
            }
        }
    }

    /// <summary>
    /// On success, creates the local recorder once (ur survives reconnects), makes a fresh nm and
    /// goi, and sends "[CI]". On failure the error is shown and the manager closed. Either way, if
    /// multiplayer mode is active, the connection is closed again without saving the option.
    /// </summary>
    void OnConnectionServerEnd(NetCallbackInfo nci)
    {
        if (nci.be)
        {
            openOnline = true;
            if (ur == null)
            {
                ur = UnitREC.Create(Unit.GetPlayerUnit(), gd.gid.id, false);
                ur.useMaxRecTime = false;
            }

            nm = new NetMessage();
            goi = new GameOnlineInfo();

            nm.type = "[CI]";
            ClientInfo ci = new ClientInfo();
            ci.gameID = gd.gid.id;
            ci.levelID = LevelManager.CurrentLevel.ld.id;
            ci.playerID = User.GetUserID();
            ci.playerName = User.GetUserName();
            ci.gp = Data.GamePlatform;
            ci.ver = Data.GetGameVer();

            nm.data = ci;
            netManager.SendToServer(nm);
            // Only reconnections clear the panel; the first connection keeps what was shown.
            SetOLText(connectionCount != 1);
        }
        else
        {
            UI_InfoPanel.AddInfo("\n<color=red>连接多人模式失败\n" + nci.error + "</color>");

            netManager.Close();
        }

        if (Game.IsMultiplayerMode())
            SetState(false, false);
    }

    /// <summary>
    /// Shows a clickable toggle for online mode and, while online is on, one for chat; clicks flip
    /// the setting through SetState_Auto or SetInfoState_Auto.
    /// </summary>
    void SetOLText(bool clear = true)
    {
        if (clear)
            UI_InfoPanel.ClearInfo();

        if (!ExtendedSetInfoData.GetInstance().openOL)
        {
            UI_InfoPanel.AddInfo("\n已<color=red>关闭</color>多人游戏模式\n<color=grey> - 点击此处开启</color>", 5).SetCallback(SetState_Auto);
        }
        else
        {
            UI_InfoPanel.AddInfo("\n已<color=yellow>开启</color>多人游戏模式\n<color=grey> - 点击此处关闭</color>", 5).SetCallback(SetState_Auto);
            if (ExtendedSetInfoData.GetInstance().openOLI)
                UI_InfoPanel.AddInfo("\n已<color=yellow>开启</color>聊天\n<color=grey> - 点击此处关闭</color>\n", 5).SetCallback(SetInfoState_Auto);
            else
                UI_InfoPanel.AddInfo("\n已<color=red>关闭</color>聊天\n<color=grey> - 点击此处开启</color>\n", 5).SetCallback(SetInfoState_Auto);
        }
        
    }

    /// <summary>
    /// Routes by message tag: "[S]" is one remote record, "[SE]" ends a sync round, "[SI]" carries
    /// settings, and "[I]" is chat, shown only while chat is on. "[B]" is a ban: it closes the
    /// connection and stops later automatic reconnects.
    /// </summary>
    void OnRead(NetCallbackInfo nci)
    {
        if (nci.type.Equals("[S]"))
        {
            UnitRECInfo uri = nci.GetData<UnitRECInfo>();
            OnSyncInfoEnd(uri);
        }
        else if (nci.type.Equals("[SE]"))
        {
            OnSyncInfoEnd();
        }
        else if (nci.type.Equals("[SI]"))
        {
            SyncInfo si = nci.GetData<SyncInfo>();
            updateFrame = si.updateFrame;
            updateTime = si.updateTime;
            waitUpdateTime = si.waitUpdateTime;

            RECWaitTime = si.RECWaitTime;
            maxRECWaitTime = si.maxRECWaitTime;
            maxInfoLength = si.maxInfoLength;

            // Moderator rights come from the server flag or from the local user's IsOLAdm.
            isAdministrator = si.isAdministrator;
            if (!isAdministrator && User.GetUserInfo() != null)
            {
                if (User.GetUserInfo().IsOLAdm())
                    isAdministrator = true;
            }

            SetServerRECInfoSync(si.openServerRECInfoSync);
        }
        else if (nci.type.Equals("[I]"))
        {
            if(ExtendedSetInfoData.GetInstance().openOLI)
                OnSyncInputInfo(nci);
        }
        else if (nci.type.Equals("[B]"))
        {
            isBan = true;
            CloseConnect();
        }
    }

    /// <summary>
    /// A message without playerID is treated as coming from "System" and gets no type; unless it
    /// carries gid, it also gets no click handler. A player message opens the moderation menu on
    /// click, and any message with gid becomes a join link instead.
    /// </summary>
    void OnSyncInputInfo(NetCallbackInfo nci)
    {
        OnlineInfo ci = nci.GetData<OnlineInfo>();
        if (ci != null)
        {
            UI_InfoPanel.UI_TextInfo tif = UI_InfoPanel.AddInfo(ci.content);        
            if(ci.playerID == null)
                ci.playerID = "System";

            if (ci.playerID != "System")
                tif.SetType("I");
            tif.SetValue(ci);

            if (ci.gid != null)
            {
                tif.Set(ci.content + " - (<color=red>点击加入游戏</color>)");
                tif.SetCallback(JoinGame);
            }
            else
            {
                if (ci.playerID != "System")
                    tif.SetCallback(OnClickInputInfo);
            }
        }
    }

    /// <summary>
    /// Loads the level attached to a clicked announcement.
    /// </summary>
    void JoinGame(UI_InfoPanel.UI_TextInfo ti)
    {
        OnlineInfo ci = ti.GetValue<OnlineInfo>();

        if (ci == null)
            return;

        if (ci.gid != null)
        {
            Game.LoadGame(ci.gid.id);
        }
    }

    /// <summary>
    /// Menu order matters: OnClickSBP maps index 0 to report and 1, 2 and 3 to message, warning and
    /// ban, which only moderators see.
    /// </summary>
    void OnClickInputInfo(UI_InfoPanel.UI_TextInfo ti)
    {
        UI_SelectBoxPanel sbp = UI_SelectBoxPanel.Create("聊天处理 - " + ti.text);
        sbp.Add("举报").SetValue(ti);

        if (isAdministrator)
        {
            sbp.Add("发送消息").SetValue(ti);
            sbp.Add("警告一次").SetValue(ti);
            sbp.Add("账号封禁").SetValue(ti);
        }
        sbp.AddCanacel();
        sbp.E_OnSelect += OnClickSBP;
    }

    /// <summary>
    /// Ignores any entry whose value is not a text line. Otherwise it fills aoc from the clicked
    /// chat line and then asks for confirmation or text; those callbacks do the sending.
    /// </summary>
    void OnClickSBP(UI_SelectBox sb)
    {
        if (sb.GetValue() == null || !(sb.GetValue() is UI_InfoPanel.UI_TextInfo))
            return;

        UI_InfoPanel.UI_TextInfo ti = (UI_InfoPanel.UI_TextInfo)sb.GetValue();
        OnlineInfo ci = ti.GetValue<OnlineInfo>();
        if (ci == null)
            return;

        aoc = new AOControl();
        aoc.id = User.GetUserID();
        aoc.name = User.GetUserName();
        aoc.targetID = ci.playerID;
        aoc.targetName = ci.playerName;
        aoc.targetInfo = ci.content;

        if (sb.index == 0)
        {
            UI_Confirmed.Create("你确定要举报 [" + aoc.targetName + "] 吗", "请确定以下内容是否有违规\n\n" + aoc.targetInfo, SendReport);
        }
        else if (sb.index == 1)
        {
            aoc.type = "[AO_I]";
            UI_TextInputBox.Create(SendAOControl_Info, "向 [" + aoc.targetName + "] 发送系统信息");
        }
        else if (sb.index == 2)
        {
            aoc.type = "[AO_W]";
            UI_Confirmed.Create("你确定要警告 [" + aoc.targetName + "] 吗", "请确定以下内容是否有违规\n\n" + aoc.targetInfo, SendAOControl);
        }
        else if (sb.index == 3)
        {
            aoc.type = "[AO_B]";
            UI_Confirmed.Create("你确定要封禁 [" + aoc.targetName + "] 吗", "请确定以下内容是否有违规\n\n" + aoc.targetInfo, SendAOControl);
        }
    }

    /// <summary>
    /// Reports go through User.Report, not the online connection.
    /// </summary>
    void SendReport()
    {
        if (aoc != null)
        {
            User.Report("OI", aoc.targetInfo, aoc.targetID, GameData.GetInstance().gid, aoc);
        }
    }

    void SendAOControl_Info(string info)
    {
        if (aoc != null)
        {
            aoc.info = info;
            SendAOControl();
        }
    }

    /// <summary>
    /// Reuses nm, overwriting whatever it last carried.
    /// </summary>
    void SendAOControl()
    {
        if (netManager == null)
            return;

        nm.type = "[AOC]";
        nm.data = aoc;
        if (aoc != null)
            netManager.SendToServer(nm);
    }

    /// <summary>
    /// The server's "[SE]" ends a sync round, which lets Update upload again while server sync is
    /// on.
    /// </summary>
    void OnSyncInfoEnd()
    {
        isRECInfoUpEnd = true;
    }

    /// <summary>
    /// With server sync off, Update never reads isRECInfoUpEnd, so its value only matters when be
    /// is true.
    /// </summary>
    void SetServerRECInfoSync(bool be)
    {
        openServerRECInfoSync = be;
        isRECInfoUpEnd = be;
    }

    /// <summary>
    /// Asks ClientControl whether online play is available for this game; a "Y" reply connects
    /// using the "OLServer" setting.
    /// </summary>
    public void ConnectToServer()
    {
        gd = GameData.GetInstance();
        if (gd == null)
            return;
        ClientControl.Send(new JsonTI() { type = "[OL_C]", gid = gd.gid }, OnConnectToServerEnd);
    }

    void OnConnectToServerEnd(JsonTI jti)
    {
        if (jti.content == "Y")
        {
            ServerInfo si = ServerInfo.GetSetting("OLServer");
            RunNet(si);
        }
    }

    #region 同步信息

    void Add(UnitRECInfo[] uris)
    {
        for(int i = 0; i < uris.Length; i++)
        {
            Add(uris[i]);
        }
    }

    /// <summary>
    /// For a known player, the actions are appended to their playback, its id is updated, it is
    /// moved to the current level and its idle timer is reset. An unknown player gets a new
    /// playback.
    /// </summary>
    void Add(UnitRECInfo uri)
    {
        UnitPlayback up = GetUnitPlayback(uri.playerID);

        if (up == null)
        {
            AddUnitPlayback(uri);
        }
        else
        {
            up.AddUnitRECAction(uri.uras);
            up.uri.id = uri.id;

            if (up.GetLevel() != LevelManager.CurrentLevel)
                up.SetLevel(LevelManager.CurrentLevel);

            up.noUraWaitTime = 0;
        }

        if (up != null && ExtendedSetInfoData.GetInstance().playerOLAlpha > 0)
            up.SetAlpha(ExtendedSetInfoData.GetInstance().playerOLAlpha);
    }

    /// <summary>
    /// Linear search by playerID that returns the first match; upList must exist, which
    /// OnSyncInfoEnd ensures before calling Add.
    /// </summary>
    UnitPlayback GetUnitPlayback(string playerID)
    {
        foreach(UnitPlayback up_ in upList)
        {
            if (playerID.Equals(up_.uri.playerID))
                return up_;
        }
        return null;
    }

    void RemoveUnitPlayback(UnitPlayback up)
    {
        upList.Remove(up);
        up.Delete();
    }

    /// <summary>
    /// The increment step "i--,i++" leaves i at 0, so each pass deletes and removes the first
    /// element until the list is empty.
    /// </summary>
    void ClearUnitPlayback()
    {
        if (upList == null)
            return;

        for(int i = 0; i < upList.Count; i--,i++)
        {
            upList[i].Delete();
            upList.RemoveAt(i);
        }
    }
    
    void AddUnitPlayback(UnitRECInfo uri)
    {
        // autoDelete is turned off; playbacks here are removed through RemoveUnitPlayback or
        // ClearUnitPlayback.
        UnitPlayback up = UnitPlayback.Create(uri);
        up.uri = uri;
        upList.Add(up);
        up.autoDelete = false;
    }

    /// <summary>
    /// Packs the actions recorded since lastSyncIndex_ together with position and level, fills
    /// blank animation, scale and level fields of the first action from the live unit, and sends
    /// "[OL_U]". lastSyncIndex_ then becomes the current action count; above 1000 actions the
    /// recording is cleared and the index restarts at 0.
    /// </summary>
    void UpUnitRec()
    {
        goi.uri = UnitRECInfo.Create(User.GetUserInfo(), ur.GetURAS(lastSyncIndex_));
        goi.uri.SetAni(ur.GetUnit());
        goi.uri.id = ur.GetURAListCount();

        goi.gameID = gd.gid.id;
        goi.levelID = LevelManager.CurrentLevel.ld.id;
        Unit curPlayer = ur.GetUnit();
        if (curPlayer != null)
        {
            goi.pos = VectorData.Create(curPlayer.GetPos());
            if(goi.uri != null && goi.uri.uras != null && goi.uri.uras.Length > 0)
            {
                UnitRECAction ura = goi.uri.uras[0];
                if (curPlayer.ua != null && ura.ani == null)
                    ura.ani = curPlayer.ua.GetCurrentAnimationName();
                if (ura.scale == null)
                    ura.scale = VectorData.Create(curPlayer.GetScale());
                if (ura.nScale == null)
                    ura.nScale = VectorData.Create(curPlayer.GetUSLossyScale());
                if (ura.levelID == null)
                    ura.levelID = goi.levelID;
            }
        }

        lastSyncIndex_ = goi.uri.id;

        updateTime_ = 0;
        // While server sync is on, this blocks the next upload until "[SE]" arrives.
        isRECInfoUpEnd = false;

        if(ur.GetURAListCount() > 1000)
        {
            ur.ClearURA();
            lastSyncIndex_ = 0;
        }

        nm.type = "[OL_U]";
        nm.data = goi;
        netManager.SendToServer(nm);
    }

    bool openServerRECInfoSync = false;
    /// <summary>
    /// With server sync on, each upload waits for the server's "[SE]" before the next one goes out.
    /// </summary>
    bool isRECInfoUpEnd = false;
    /// <summary>
    /// Number of recorded actions already uploaded.
    /// </summary>
    int lastSyncIndex_ = 0;

    void OnSyncInfoEnd(UnitRECInfo[] uris)
    {
        if (uris != null)
        {
            if (upList == null) upList = new List<UnitPlayback>();
            Add(uris);
            return;
        }
    }

    void OnSyncInfoEnd(UnitRECInfo uri)
    {
        if (uri != null)
        {
            if (upList == null) upList = new List<UnitPlayback>();
            Add(uri);
            return;
        }
    }
    #endregion


    /// <summary>
    /// Steps each remote playback and removes it once it has been idle too long; i-- keeps the
    /// index on the element that slid into the removed slot.
    /// </summary>
    private void FixedUpdate()
    {
        if (!openOnline)
            return;

        if (upList != null)
        {
            for(int i = 0; i < upList.Count; i++)
            {
                UnitPlayback up = upList[i];
                up.Run(false);
                // Example: with maxRECWaitTime 10 and RECWaitTime 2, a walking playback silent for
                // 3 s is removed, while an idle one stays until past 10 s.
                if ((maxRECWaitTime > 0 && up.noUraWaitTime > maxRECWaitTime) ||
                    (RECWaitTime > 0 && up.noUraWaitTime > RECWaitTime && !up.AnimationNameComparison("Idle")))
                {
                    RemoveUnitPlayback(up);
                    i--;
                }
            }
        }

    }

    /// <summary>
    /// Runs the cooldowns and the reconnect and status-text timers, then uploads new recorded
    /// actions while online.
    /// </summary>
    void Update()
    {
        if (minSendInputInfoTime_ > 0)
        {
            minSendInputInfoTime_ -= Time.deltaTime;
        }

        if (minSendGameInfoTime_ > 0)
            minSendGameInfoTime_ -= Time.deltaTime;

        if (reOpenOLTime > 0)
        {
            reOpenOLTime -= Time.deltaTime;
            if (reOpenOLTime <= 0)
                ReOpenOL_();
        }

        if (openOLTextTime > 0)
        {
            openOLTextTime -= Time.deltaTime;
            if (openOLTextTime <= 0)
                SetOLText(false);
        }
        if (openOnline)
        {
            if (ur == null || openServerRECInfoSync && !isRECInfoUpEnd)
                return;

            // Upload triggers, first match wins: at least updateFrame new actions,
            // ur.GetWaitTime() above waitUpdateTime, or updateTime seconds accumulated. Example:
            // with updateFrame 5, lastSyncIndex_ 10 and a count of 15, it sends at once.
            if (lastSyncIndex_ != ur.GetURAListCount())
            {
                if (updateFrame > 0 && ur.GetURAListCount() - lastSyncIndex_ >= updateFrame)
                {
                    UpUnitRec();
                }
                else if (waitUpdateTime > 0 && ur.GetWaitTime() > waitUpdateTime)
                {
                    UpUnitRec();
                }
                else if (updateTime > 0 && updateTime_ < updateTime)
                {
                    updateTime_ += Time.deltaTime;
                    if (updateTime_ >= updateTime)
                    {
                        UpUnitRec();
                    }
                }
            }
        }

    }

}
