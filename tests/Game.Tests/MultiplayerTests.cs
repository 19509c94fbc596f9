/*
 * Runs room and online-ghost scenarios with two players: 甲 is the game itself, logged in through
 * the main menu, and 乙 is a second NetManager whose every read lands in the shared got list. Start
 * brings up a game server and two room servers on free ports, points the game's GameServer setting
 * at the one just started, logs 甲 in and copies the race level into the download folder; Stop
 * tears all of it down and must run even when a test fails, hence each test's try/finally. Most
 * steps act, then poll with Until while the engine steps. Helpers that find a message or a UI text
 * need the engine to have run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Multiplayer rooms and online ghosts against the stand-in (stubs/GameServer: Server, RoomServer) on free
/// ports. 甲 plays through the game; the other player, 乙, is a second connection through the game's NetManager.
/// </summary>
public class MultiplayerTests
{
    /// <summary>
    /// Static, so it lives across tests; each Start replaces it, and Stop shuts it.
    /// </summary>
    static GameServer.Server server;
    /// <summary>
    /// Set by Connect; null until the first Connect, which the ?. in Stop allows for.
    /// </summary>
    static NetManager other;
    /// <summary>
    /// Filled by 乙's NetManager and only emptied at the end of Start, so one test never sees
    /// another's messages.
    /// </summary>
    static readonly List<NetCallbackInfo> got = new List<NetCallbackInfo>();
    /// <summary>
    /// Attached by Send to each message, so the servers see it as coming from 乙 with the ID U9.
    /// </summary>
    static readonly UserInfo yi = new UserInfo { id = "U9", name = "乙" };
    static string level, folder;

    static void Start()
    {
        Harness.Fresh();
        folder = Path.Combine(Path.GetTempPath(), "gameserver_" + Guid.NewGuid().ToString("N"));
        // Port 0 lets the server take a free port; the real one is read back through Port.
        server = GameServer.Server.Start(folder, 0);
        GameServer.RoomServer.Rooms = GameServer.RoomServer.Start(0);
        GameServer.RoomServer.Online = GameServer.RoomServer.Start(0);
        // The returned value is unused; the port is changed on the GameServer entry of the private
        // static settings dictionary read below.
        ServerInfo.GetSetting("GameServer");
        var settings = (Dictionary<string, ServerInfo>)typeof(ServerInfo).GetField("settings", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        settings["GameServer"].port = server.Port;
        // The false argument is passed through unchanged; what it selects is not shown here.
        ClientControl.Close(false);                                        // a connection of an earlier test goes
        Scene.LoadScene("MainMenu", 0);
        Engine.Run(2);
        User.Login(null, true);
        UI_TextInputBox box = Object.FindObjectOfType<UI_TextInputBox>();
        box.inputField.text = "甲";
        box.OnConfirm();
        Until(() => User.GetUserInfo() != null);
        level = Data.ServerDownloadPath + "/AG_mp-race";
        // The copy has the folder name AG_mp-race under the download path, so the level is played
        // from where downloaded levels go.
        Copy(Harness.Data("AG_MPRace"), level);
        // Cleared last, so nothing read before this point counts in the test.
        got.Clear();
    }

    static void Stop()
    {
        // ?. because a test may stop before 乙 ever connected.
        other?.Close();
        ClientControl.Close(false);
        server.Stop();
        GameServer.RoomServer.Rooms.Stop();
        GameServer.RoomServer.Online.Stop();
        User.Clear();
    }

    static void Copy(string from, string to)
    {
        foreach (string f in Directory.GetFiles(from))
        {
            // Inside the loop, so an empty source makes no target folder; File.Copy throws if a
            // file is already there.
            Directory.CreateDirectory(to);
            File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
        }
    }

    static void Until(Func<bool> done)
    {
        // At most 500 rounds of one engine step and a 10 ms sleep, so each wait gives up after
        // about five seconds plus the steps' own time.
        for (int i = 0; i < 500 && !done(); i++)
        {
            Engine.Step();
            Thread.Sleep(10);
        }
        // On failure the message is every UI text joined by " | ", which shows what the screen
        // said when the wait ran out.
        Assert.True(done(), string.Join(" | ", Object.FindObjectsOfType<UnityEngine.UI.Text>().Select(t => t.text)));
    }

    static bool Shown(string text) => Object.FindObjectsOfType<UnityEngine.UI.Text>().Any(t => t.text != null && t.text.Contains(text));

    /// <summary>
    /// The last message of that type, not the first; since got is never trimmed during a test, an
    /// older one of the same type also satisfies a check.
    /// </summary>
    static NetCallbackInfo Got(string type) => got.LastOrDefault(n => n.type == type);

    /// <summary>乙 connects to the room server (or the online server).</summary>
    static void Connect(GameServer.RoomServer at)
    {
        other = NetManager.Create();
        // Kept across scene loads, since 甲 loads levels while 乙 stays connected.
        Object.DontDestroyOnLoad(other.gameObject);
        other.De_Read = got.Add;
        other.ConnectServer("127.0.0.1", at.Port);
        // Waits only for the connect attempt to end; whether it succeeded is not checked here.
        Until(() => other.IsConnectServerEnd());
    }

    static void Send(string type, object data)
    {
        NetMessage m = NetMessage.Create(type, data);
        m.userInfo = yi;
        other.SendToServer(m);
    }

    /// <summary>
    /// Wraps a message in an [MP_FI] envelope for room 甲, carrying its inner type and data for the
    /// room server to pass on.
    /// </summary>
    static void Forward(string type, object data) => Send("[MP_FI]", new { roomID = "甲", type, data });

    static void Play(string dir)
    {
        GameInfo gi = GameInfo.Create(dir);
        gi.gid.LocalPath = dir;
        // Loads the level by its local path, the same way for the race level in the download
        // folder and the copied official one.
        Game.LoadGameCallback(gi);
        Engine.Run(60);
    }

    static void Press(KeyCode k, int frames = 1)
    {
        Input.SetKey(k, true);
        Engine.Run(frames);
        Input.SetKey(k, false);
        // One more step after release, so the key-up frame is processed before the caller looks.
        Engine.Step();
    }

    static void Choose(string text)
    {
        Until(() => Object.FindObjectsOfType<UI_SelectBox>().Any(b => b.GetText() == text));
        // Clicks the first box whose text matches exactly; Until has already made sure there is
        // one.
        Object.FindObjectsOfType<UI_SelectBox>().First(b => b.GetText() == text).OnClick();
        Engine.Step();
    }

    /// <summary>In the level, 甲 makes a room of that mode from the Tab menu, and 乙 joins it.</summary>
    static void HostAndJoin(string create)
    {
        Play(level);
        Press(KeyCode.Tab);
        // The notice appears only the first time, so a missing one is skipped with ?.
        Object.FindObjectOfType<UI_Confirmed>()?.OnClickOKButton();    // the notice of the first time
        Choose(create);
        // Non-null room info means 甲's room now exists on the server.
        Until(() => Multiplayer.GetInstance().gri != null);
        Connect(GameServer.RoomServer.Rooms);
        // The room ID is 甲's name and the level is the one 甲 has loaded.
        Send("[MP_JR]", new { roomID = "甲", gid = GameData.GetInstance().gid });
        // Both the server's answer to 乙 and 乙's line in 甲's player list must appear.
        Until(() => Got("[MP_JR]") != null && Shown("[0] - 乙"));
    }

    /// <summary>The connection of that NetManager drops, as when the network goes.</summary>
    static void Drop(object owner, string field)
    {
        // Reads a private instance field of the owner by name; a wrong name gives a null FieldInfo
        // and the call throws.
        object nm = owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        // The NetManager's private server field holds an object with a public socket field;
        // shutting that socket down both ways ends the link without closing the socket.
        object peer = typeof(NetManager).GetField("server", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(nm);
        ((Socket)peer.GetType().GetField("socket").GetValue(peer)).Shutdown(SocketShutdown.Both);
    }

    static void StartTheGame()
    {
        Press(KeyCode.Tab);
        Choose("开始游戏");
        Until(() => Got("[MP_START]") != null);
        // 300 frames cover the countdown before GO! is expected on screen.
        Engine.Run(300);                                                  // the countdown
        Assert.True(Shown("GO!"));
    }

    [Fact]
    public void TheLobbyListsTheRoomsAndJoinsOneWithItsPasswordInItsLevel()
    {
        Start();
        try
        {
            Connect(GameServer.RoomServer.Rooms);
            // 乙 creates room 乙 with password 1 for the race level, before 甲 opens the lobby.
            Send("[MP_CR]", new Multiplayer.GameRoomInfo { roomID = "乙", roomCode = "1", gm = Multiplayer.GameRoomInfo.GameMode.Racing, gid = GameInfo.Create(level).gid });
            Until(() => Got("[MP_CR]") != null);
            UI_MultiplayerPanel mp = UI_MainMenu.GetMainMenu().mp;
            mp.Open();
            Until(() => mp.griSP.List.Any());
            // The red asterisk marks the password; 1/8 counts only 乙.
            Assert.Equal("<color=red>*</color>MPRace(竞速) - 乙(1/8)", mp.griSP.List.Single().GetText());
            mp.griSP.List[0].OnClick();
            Until(() => mp.buttonSP.List.First(f => f.GetText() == "加入房间").GetInteractable());
            mp.buttonSP.List.First(f => f.GetText() == "加入房间").OnClick();
            UI_TextInputBox box = Object.FindObjectOfType<UI_TextInputBox>();
            box.inputField.text = "2";                                      // a wrong password: the room server refuses it
            box.OnConfirm();
            Until(() => Shown("加入房间失败！- 密码输入错误"));
            // The refused password leaves 甲 in no room.
            Assert.Null(Multiplayer.GetInstance().gri);
            Press(KeyCode.Tab);                                             // the room list of the level
            Choose("<color=red>*</color>MPRace(竞速) - 乙(1/8)");
            box = Object.FindObjectOfType<UI_TextInputBox>();
            box.inputField.text = "1";
            box.OnConfirm();
            Until(() => Multiplayer.GetInstance().gri != null);
            Assert.Equal("MPRace", GameData.GetInstance().gid.name);
            // Two players: 乙 who created the room and 甲 who joined.
            Assert.Equal(2, Multiplayer.GetInstance().gri.playerCount);
            // 乙 is told that 甲 entered.
            Until(() => Got("[MP_PEN]")?.userInfo.name == "甲");
        }
        finally { Stop(); }
    }

    [Fact]
    public void JoiningARoomWhoseLevelIsNotHereDownloadsItFromTheServerAfterAWrongPasswordAndTheRightOne()
    {
        Start();
        try
        {
            // The level is put into the server's player-creation folder and removed here, so 甲 can
            // get it only by downloading.
            Copy(level, Path.Combine(folder, "DataBase/GF/玩家创作/AG_mp-race"));
            Directory.Delete(level, true);
            Connect(GameServer.RoomServer.Rooms);
            Send("[MP_CR]", new Multiplayer.GameRoomInfo { roomID = "乙", roomCode = "1", gm = Multiplayer.GameRoomInfo.GameMode.Racing, gid = GameInfo.Create(Harness.Data("AG_MPRace")).gid });
            Until(() => Got("[MP_CR]") != null);
            UI_MultiplayerPanel mp = UI_MainMenu.GetMainMenu().mp;
            mp.Open();
            Until(() => mp.griSP.List.Any());
            mp.griSP.List[0].OnClick();
            UI_SelectFrame join = mp.buttonSP.List.First(f => f.GetText() == "加入房间");
            Until(() => join.GetInteractable());                            // the level's info, found by its id
            // The first pass gives a wrong password, the second the right one; each starts again
            // from the 加入房间 button.
            foreach (string code in new[] { "2", "1" })                     // a wrong password, then 加入房间 again
            {
                join.OnClick();
                Until(() => Object.FindObjectOfType<UI_TextInputBox>() != null);
                Object.FindObjectOfType<UI_TextInputBox>().inputField.text = code;
                Object.FindObjectOfType<UI_TextInputBox>().OnConfirm();
                Engine.Step();
            }
            Until(() => Object.FindObjectOfType<UI_TextInputBox>() != null); // asked again once it is downloaded
            Object.FindObjectOfType<UI_TextInputBox>().inputField.text = "1";
            Object.FindObjectOfType<UI_TextInputBox>().OnConfirm();
            Until(() => Multiplayer.GetInstance().gri != null);
            // The downloaded level is saved where Start copied it before.
            Assert.True(File.Exists(level + "/GameInfoData.json"));
            Assert.Equal("MPRace", GameData.GetInstance().gid.name);
        }
        finally { Stop(); }
    }

    [Fact]
    public void TheHostsTabMenuShowsTheRoomSetsItKicksAPlayerAndLeaves()
    {
        Start();
        try
        {
            HostAndJoin("创建OL房间");
            Press(KeyCode.Tab);
            Choose("房间信息");
            Until(() => Shown("房间玩家数 - 2"));
            Press(KeyCode.Tab);
            Choose("设置房间");
            // Only the reference is kept; the saved settings are unchanged, so a different object
            // means 甲 replaced its room info with the server's reply.
            Multiplayer.GameRoomInfo set = Multiplayer.GetInstance().gri;
            Object.FindObjectOfType<UI_ObjectAttributesEditor>().Save();
            Until(() => Got("[MP_SR]") != null && Multiplayer.GetInstance().gri != set);   // 甲 has the server's answer too
            Press(KeyCode.Tab);
            Choose("请出玩家");
            Choose("乙");
            Choose("确定");
            // 乙 receives the kick notice naming exactly one player, 乙.
            Until(() => Got("[MP_KILL_PLAYER]")?.GetData<Multiplayer.MPlayerInfo[]>().Single().name == "乙");
            Press(KeyCode.Tab);
            Choose("退出房间");
            // 甲 has left, and 乙 is told so.
            Until(() => Multiplayer.GetInstance().gri == null && Got("[MP_PEX]")?.userInfo.name == "甲");
        }
        finally { Stop(); }
    }

    [Fact]
    public void ADroppedConnectionReconnectsAndRejoinsTheRoomWithItsPassword()
    {
        Start();
        try
        {
            HostAndJoin("创建OL房间");
            Press(KeyCode.Tab);
            Choose("设置房间");
            ((Multiplayer.GameRoomInfo)typeof(Multiplayer).GetField("createGameRoomInfo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Multiplayer.GetInstance())).roomCode = "1";
            Object.FindObjectOfType<UI_ObjectAttributesEditor>().Save();
            // Confirms the password reached 甲's room info before the link is cut.
            Until(() => Multiplayer.GetInstance().gri.roomCode == "1");
            Drop(Multiplayer.GetInstance(), "nm");
            // Losing the link clears 甲's room info first.
            Until(() => Multiplayer.GetInstance().gri == null);
            Until(() => Multiplayer.GetInstance().gri != null);            // after the reconnect wait
            // A count of two shows 甲 came back into the same room 乙 is still in.
            Assert.Equal(2, Multiplayer.GetInstance().gri.playerCount);
        }
        finally { Stop(); }
    }

    [Fact]
    public void ARaceCountsDownAndRanksBothFinishersWhenTheHostEndsIt()
    {
        Start();
        try
        {
            HostAndJoin("创建竞速房间");
            StartTheGame();
            // 乙's finish, time 99, passed on through the room.
            Forward("[MP_WIN]", new ClearanceInfo { n = "乙", u = "U9", t = 99 });
            // Held until 甲's own finish reaches 乙, which the test takes as 甲 having walked to the
            // goal.
            Input.SetKey(KeyCode.D, true);
            Until(() => Got("[MP_WIN]")?.userInfo.name == "甲");
            Input.SetKey(KeyCode.D, false);
            Until(() => Object.FindObjectOfType<UI_WinPanel>() != null);
            Object.FindObjectOfType<UI_WinPanel>().Return();                // back into the room; the host's countdown goes on
            Until(() => Got("[MP_OVER]") != null);
            // The ranking must list 甲 then 乙 once the host ends the race.
            Until(() => Object.FindObjectsOfType<UI_RankingList>().Any(l => l.GetComponentsInChildren<UI_RankingListInfo>().Select(r => r.nameText.text).SequenceEqual(new[] { "甲", "乙" })));
        }
        finally { Stop(); }
    }

    [Fact]
    public void InTeamPlayASavePointTakenByTheOtherIsTakenHereToo()
    {
        Start();
        try
        {
            HostAndJoin("创建合作房间");
            StartTheGame();
            Forward("[MP_MAIN_SAVE]", new GameArchiveData.SpawnPointData { id = "Save", levelID = "L1", pos = VectorData.Create(new Vector2(3.52f, 0.96f)) });
            // 甲 shows where 乙 reached, by the position sent.
            Until(() => Shown("乙 到达了 (3.52, 0.96)"));
            // Taking 乙's save point makes 甲 send a save of its own.
            Until(() => Got("[MP_SAVE]")?.userInfo.name == "甲");             // 甲's own save point, from 乙's
        }
        finally { Stop(); }
    }

    [Fact]
    public void EachSeesTheOtherAsAMovingGhostChatsAndViewModeFollowsTheGhost()
    {
        Start();
        try
        {
            HostAndJoin("创建OL房间");
            Press(KeyCode.D, 30);
            Until(() => Got("[S]") != null);
            // 甲's recorded moves come back as 乙's by swapping the player ID U1 for U9.
            JObject uri = Got("[S]").GetData<JObject>();                    // 甲's moves, sent back as 乙's
            Assert.Equal("U1", (string)uri["playerID"]);
            uri["playerID"] = "U9";
            Send("[OL_U]", new { roomID = "甲", uri });
            // A playback unit shows that 甲 now draws 乙 as a ghost.
            Until(() => Object.FindObjectOfType<UnitPlayback>() != null);
            Send("[OI]", new { roomID = "甲", playerID = "U9", playerName = "乙", content = "[乙]: 你好" });
            Until(() => Shown("[乙]: 你好"));
            Object.FindObjectsOfType<UI_InfoPanel.UI_TextInfo>().First(t => t.text == "[乙]: 你好").OnClick();
            Choose("举报");                                                 // 甲 is no admin: the report is all it offers
            // The ban choice must not be offered to 甲.
            Assert.DoesNotContain(Object.FindObjectsOfType<UI_SelectBox>(), b => b.GetText() == "账号封禁");

            Press(KeyCode.Tab);
            Choose("进入观看模式");
            float x = Unit.GetPlayerUnit().transform.position.x;
            Press(KeyCode.D, 30);
            // In view mode D changes the view, so the player unit must not move.
            Assert.Equal(x, Unit.GetPlayerUnit().transform.position.x);     // the keys turn the view, not the player
        }
        finally { Stop(); }
    }

    [Fact]
    public void AnOfficialLevelWithOnlineModeOnShowsThePublicGhostsAndChat()
    {
        Start();
        try
        {
            // Online mode is turned on in the extended settings before the official level is
            // played.
            ExtendedSetInfoData.GetInstance().openOL = true;
            string official = Data.GameFilePath + "/官方/AG_MPRace";
            Copy(Harness.Data("AG_MPRace"), official);
            Connect(GameServer.RoomServer.Online);
            // 乙 joins the public game mp-race; [SI] is the server's answer.
            Send("[CI]", new { gameID = "mp-race", playerID = "U9", playerName = "乙" });
            Until(() => Got("[SI]") != null);
            Play(official);
            Until(() => Game_Online.gol != null && Shown("已<color=yellow>开启</color>多人游戏模式"));
            Press(KeyCode.D, 30);
            Until(() => Got("[S]") != null);
            // Unlike room chat, public chat carries no room ID.
            Send("[OI]", new { playerID = "U9", playerName = "乙", content = "[乙]: 大家好" });
            Until(() => Shown("[乙]: 大家好"));
            // Each of three drops must show its numbered retry and then come back to online mode.
            for (int i = 1; i <= 3; i++)
            {
                Drop(Game_Online.gol, "netManager");
                Until(() => Shown("正在尝试重新连接(" + i + ")"));
                Until(() => !Shown("正在尝试重新连接") && Shown("已<color=yellow>开启</color>多人游戏模式"));
            }
            // A fourth drop is expected to end with the click-to-retry prompt instead of another
            // automatic retry.
            Drop(Game_Online.gol, "netManager");
            Until(() => Shown("点击重试"));
        }
        finally { Stop(); }
    }
}
