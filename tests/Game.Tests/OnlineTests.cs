/*
 * Runs the game's online features end to end against a local GameServer.Server. Each test calls
 * Start, which copies the level and its pack into a new temporary folder, starts the server on a
 * system-chosen port, and rewrites the game's cached "GameServer" setting to that port. The test
 * then drives menus, logins and play, and calls Stop in a finally block. Server replies come
 * asynchronously, so every wait goes through Until. The static server and folder are replaced by
 * each Start.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The online service against the plain stand-in for the game's server (stubs/GameServer), started here on
/// a new folder that holds the level AG_OnlineA (of user U1, in the category 玩家创作) and its material pack AG_OnlineP.
/// </summary>
public class OnlineTests
{
    /// <summary>
    /// Set by Start, stopped by Stop; it holds one server at a time.
    /// </summary>
    static GameServer.Server server;
    /// <summary>
    /// Root of the server's data; tests later read REC/onlineA/&lt;user id&gt;.json and edit
    /// GameInfoData.json under it.
    /// </summary>
    static string folder;

    static void Start()
    {
        Harness.Fresh();
        // A fresh GUID folder per run, so no files from an earlier test are seen by the server.
        folder = Path.Combine(Path.GetTempPath(), "gameserver_" + Guid.NewGuid().ToString("N"));
        // Placed under the GF/玩家创作 category, the one ServerTab later opens in the browser.
        Copy(Harness.Data("AG_OnlineA"), Path.Combine(folder, "DataBase/GF/玩家创作/AG_onlineA"));
        Copy(Harness.Data("AG_OnlineP"), Path.Combine(folder, "DataBase/MP/AG_onlineP"));
        // It listens on a free port, which the game's "GameServer" setting (loaded once, from the settings file) is
        // pointed at, so that a stand-in running on this machine at the setting's port is not met.
        server = GameServer.Server.Start(folder, 0);
        // Called first so the static settings dictionary has been filled from the settings file
        // before reflection reads it.
        ServerInfo.GetSetting("GameServer");
        // Reaches the private static dictionary, because the port can only be changed on the
        // loaded entry.
        var settings = (System.Collections.Generic.Dictionary<string, ServerInfo>)typeof(ServerInfo).GetField("settings", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        // Port 0 asked the system for any free port; Server.Port is the one it got.
        settings["GameServer"].port = server.Port;
    }

    static void Stop()
    {
        // The client connection is closed before the server goes away.
        ClientControl.Close(false);
        server.Stop();
    }

    static void Copy(string from, string to)
    {
        // Recursive copy that keeps each file's path relative to the source root.
        foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string dest = Path.Combine(to, Path.GetRelativePath(from, f));
            Directory.CreateDirectory(Path.GetDirectoryName(dest));
            // File.Copy without overwrite throws if the file exists, which is why Play checks for
            // the folder first.
            File.Copy(f, dest);
        }
    }

    /// <summary>Frames at their pace until done: the replies of the server come on their own time.</summary>
    static void Until(Func<bool> done)
    {
        // At most 1500 tries with a 10 ms sleep each, so a wait gives up after at least about 15
        // seconds.
        for (int i = 0; i < 1500 && !done(); i++)
        {
            Engine.Step();
            Thread.Sleep(10);
        }
        // Rechecks after the loop, so a condition met on the last step still passes; on failure
        // the message joins every UI text on screen.
        Assert.True(done(), string.Join(" | ", Object.FindObjectsOfType<UnityEngine.UI.Text>().Select(t => t.text)));
    }

    /// <summary>
    /// Returns null when no such object exists, which Type relies on.
    /// </summary>
    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    /// <summary>The confirmation box of that label, answered yes.</summary>
    static void Confirm(string label)
    {
        // Waits for the box to appear, then answers the first one with that label.
        Until(() => Object.FindObjectsOfType<UI_Confirmed>().Any(c => c.labelText.text == label));
        Object.FindObjectsOfType<UI_Confirmed>().First(c => c.labelText.text == label).OnClickOKButton();
    }

    /// <summary>Some text on the screen starts so.</summary>
    static bool Shown(string text) => Object.FindObjectsOfType<UnityEngine.UI.Text>().Any(t => t.text != null && t.text.StartsWith(text));

    static UI_MainMenu Menu()
    {
        // Two frames after the load let UI_MainMenu set itself up before it is fetched.
        Scene.LoadScene("MainMenu", 0);
        Engine.Run(2);
        return UI_MainMenu.GetMainMenu();
    }

    /// <summary>The login box of the account (opened here unless open): the name typed and confirmed.</summary>
    static void Type(string name)
    {
        // Opens the login box only when none is open, for example after User.Clear.
        if (Find<UI_TextInputBox>() == null) User.Login(null, true);
        UI_TextInputBox box = Find<UI_TextInputBox>();
        box.inputField.text = name;
        // Sends the login; LogIn then waits for the user info to arrive.
        box.OnConfirm();
    }

    static void LogIn(string name)
    {
        Type(name);
        // Done once User.GetUserInfo is no longer null; a failed login leaves it null.
        Until(() => User.GetUserInfo() != null);
    }

    /// <summary>The next start of the program: the engine and the game's statics anew, the same data folder.</summary>
    static void Restart()
    {
        // Saved before the reset and reloaded after, so the prefs written so far survive as they
        // would across program starts.
        PlayerPrefs.Save();
        Engine.Reset();
        PlayerPrefs.Reload();
        // Clears the logged-in user and sets autoLogin, so the menu logs in by itself; the wait at
        // 401 depends on this.
        typeof(User).GetField("userInfo", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(UI_UserPanel).GetField("autoLogin", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
    }

    /// <summary>The old browser from the main menu, with the server category's list loaded.</summary>
    static UI_GameFielSelectPanel ServerTab(UI_MainMenu mm)
    {
        mm.OnClickStartGameButton();
        // Answers No to the confirmation box that the start button opens, which leads to the file
        // browser.
        Find<UI_Confirmed>().OnClickNoButton();
        UI_GameFielSelectPanel gfsp = Find<UI_GameFielSelectPanel>();
        // The category list comes from the server, so it is waited for before 玩家创作 is clicked.
        Until(() => gfsp.sp_New.List.Any(f => f.GetText() == "玩家创作"));
        gfsp.sp_New.List.First(f => f.GetText() == "玩家创作").OnClick();
        // Waits for both the level frames and a nonempty DTText.
        Until(() => gfsp.sp.List.OfType<UI_GameFileSelectFrame>().Any() && gfsp.DTText.text != "");
        return gfsp;
    }

    /// <summary>The downloaded level (a copy of AG_OnlineA unless downloaded) started as the game hall starts it.</summary>
    static void Play()
    {
        string dir = Data.ServerDownloadPath + "/AG_onlineA";
        // Copies only when nothing was downloaded, so after a download the downloaded files are
        // played.
        if (!Directory.Exists(dir)) Copy(Harness.Data("AG_OnlineA"), dir);
        GameInfo gi = GameInfo.Create(dir);
        gi.gid.LocalPath = dir;
        Game.LoadGameCallback(gi);
        Engine.Run(60);
    }

    /// <summary>The level played once the server's info about it came: the player walks to the exit.</summary>
    static void PlayToTheExit()
    {
        Play();
        // Walks only after GameData holds the server's info about the level.
        Until(() => GameData.GetInstance().GetServerGameInfo() != null);
        WalkToTheExit();
    }

    static void WalkToTheExit()
    {
        // D is held across the whole wait and released once the win panel shows.
        Input.SetKey(KeyCode.D, true);
        Until(() => Find<UI_WinPanel>() != null);
        Input.SetKey(KeyCode.D, false);
    }

    [Fact]
    public void AnAccountLogsInSyncsItsSaveToAnotherDeviceLogsInByItselfListsItsLevelsAndLogsOut()
    {
        Start();
        try
        {
            UI_UserPanel up = Menu().GetComponentInChildren<UI_UserPanel>();
            up.OnClickUserButton();
            LogIn("甲");
            // The first account created on this server gets the id U1.
            Assert.Equal("U1", User.GetUserID());
            Assert.Equal("甲", up.nameText.text);
            Confirm("是否启用云同步");                                    // this device
            Until(() => Shown("已成功设置为云同步设备"));
            // Puts a cloud save on the server for the next device to load.
            GameArchive.ServerSave("[GameArchive]onlineA", "{\"gads\":[]}");

            // A fresh local state with the same server plays the part of another device.
            Harness.Fresh();                                            // another device: the cloud save is offered
            up = Menu().GetComponentInChildren<UI_UserPanel>();
            up.OnClickUserButton();
            LogIn("甲");
            Confirm("是否载入云存档");
            Until(() => PlayerPrefs.GetString("[GameArchive]onlineA") == "{\"gads\":[]}");

            Restart();                                                  // its next start logs in by itself
            up = Menu().GetComponentInChildren<UI_UserPanel>();
            Until(() => up.nameText.text == "甲");
            up.gameSelectButton.onClick.Invoke();
            UI_GameFielSelectPanel gfsp = Find<UI_GameFielSelectPanel>();
            Until(() => gfsp.sp.List.OfType<UI_GameFileSelectFrame>().Any());
            // Single: exactly one level of this account is listed.
            Assert.Equal("联网甲", gfsp.sp.List.OfType<UI_GameFileSelectFrame>().Single().gameNameText.text);

            up.quitButton.onClick.Invoke();
            Assert.Equal("未登入", up.nameText.text);
            Assert.False(User.IsHasUserKey());
        }
        finally { Stop(); User.Clear(); }
    }

    [Fact]
    public void TheServerTabDownloadsALevelWithItsPackPlaysItTakesALikeAndUpdatesTheLevelToTheServersVersion()
    {
        Start();
        try
        {
            UI_MainMenu mm = Menu();
            // 甲 is created first as U1, then 乙 logs in, so the like and the download come from
            // another account.
            LogIn("甲");
            User.Clear();
            LogIn("乙");
            UI_GameFielSelectPanel gfsp = ServerTab(mm);
            Assert.Equal("联网甲", gfsp.nameText.text);
            gfsp.likeButton.onClick.Invoke();
            Until(() => gfsp.likeCountText.text == "1");

            gfsp.downloadButton.onClick.Invoke();
            // Done when the pack's file exists and the download panel has closed.
            Until(() => File.Exists(Data.MaterialPackagePath + "/AG_onlineP/Sprite/MP/dot.png") && Find<UI_ServerDownPanel>() == null);
            Assert.True(File.Exists(Data.ServerDownloadPath + "/AG_onlineA/LevelDataArray.json"));
            gfsp.OnClickSelectButton();
            mm.gh.StartGame();
            Engine.Step();
            Assert.Equal("onlineA", GameData.GetInstance().gid.id);
            Assert.NotNull(Unit.GetPlayerUnit());

            string server = Path.Combine(folder, "DataBase/GF/玩家创作/AG_onlineA/GameInfoData.json");
            // Raises ver from 1 to 2 in the server's copy; the Replace needs that exact text, or
            // nothing changes and the wait at 441 times out.
            File.WriteAllText(server, File.ReadAllText(server).Replace("\"ver\": 1", "\"ver\": 2"));
            Play();
            Until(() => Shown("自动更新完成"));
            Assert.Equal(2, GameFile.GetGameInfoData(Data.ServerDownloadPath + "/AG_onlineA").ver);
        }
        finally { Stop(); User.Clear(); }
    }

    [Fact]
    public void AClearUploadsItsResultWhichTheRankingAndTheWorldRecordShowUntilTheAuthorResetsTheRanking()
    {
        Start();
        try
        {
            Menu();
            LogIn("甲");
            PlayToTheExit();
            Until(() => Find<UI_RankingList>() != null);
            // Only the first two ranking rows are compared: the player's own rank line, then 甲.
            Assert.Equal(new[] { "你的排名：1", "甲" }, Object.FindObjectsOfType<UI_RankingListInfo>().Select(r => r.nameText.text).Take(2));

            PlayToTheExit();                                            // the next start shows the world record
            Assert.True(Shown("[ 世界纪录 ]\n名字：甲"));

            Game.Quit();
            Until(() => Find<UI_UserPanel>()?.nameText.text == "甲");
            UI_UserPanel up = Find<UI_UserPanel>();
            up.gameSelectButton.onClick.Invoke();
            // More than one panel can exist; Single picks the one whose Gffi is set.
            UI_GameFielSelectPanel gfsp = Object.FindObjectsOfType<UI_GameFielSelectPanel>().Single(p => p.Gffi != null);
            Until(() => gfsp.sp.List.OfType<UI_GameFileSelectFrame>().Any() && gfsp.confirmButton.gameObject.activeSelf);
            gfsp.OnClickSelectButton();
            up.reGameDataButton.onClick.Invoke();
            Object.FindObjectsOfType<UI_SelectBox>().First(b => b.GetText() == "排行榜").OnClick();
            Confirm("删除数据?");
            Until(() => Shown("已重置游戏数据"));
            JsonTI reply = null;
            RankingList.GetRankingList(GameInfo.Create(Data.ServerDownloadPath + "/AG_onlineA"), r => reply = r, 17);
            Until(() => reply != null);
            // After the author's reset, the server returns an empty ranking.
            Assert.Empty(reply.rl.cis);
        }
        finally { Stop(); User.Clear(); }
    }

    [Fact]
    public void ARecordClearUploadsItsRecordingWhichPlaybackModePlaysAsTheGhostThePlayerRidesOn()
    {
        Start();
        try
        {
            Menu();
            LogIn("甲");
            PlayToTheExit();
            // The server stores a clear's recording as REC/onlineA/<user id>.json.
            Until(() => File.Exists(Path.Combine(folder, "REC/onlineA/U1.json")));
            Game.Quit();
            Engine.Run(2);

            GameInfo gi = GameInfo.Create(Data.ServerDownloadPath + "/AG_onlineA");
            gi.gid.LocalPath = Data.ServerDownloadPath + "/AG_onlineA";
            // Playback mode starts the level with the uploaded recording as a ghost.
            Game.LoadGame(gi, GameLoadInfo.GameLoadMode.Custom, GameMode.Playback);
            Until(() => Find<UnitPlayback>() != null);
            UnitPlayback ghost = Find<UnitPlayback>();
            Until(() => ghost.transform.position.x > 4f);
            // The player rides on the ghost, so both x positions agree to two digits.
            Assert.Equal(ghost.transform.position.x, Unit.GetPlayerUnit().transform.position.x, 2);
        }
        finally { Stop(); User.Clear(); }
    }

    [Fact]
    public void TheRankingListPlaysTheChosenPlayersRecordingsAsGhostsInPlaybackMode()
    {
        Start();
        try
        {
            Menu();
            foreach (string name in new[] { "甲", "乙" })                  // two users clear the level: two recordings
            {
                User.Clear();
                LogIn(name);
                PlayToTheExit();
                // Each user's recording must exist before the next user logs in.
                Until(() => File.Exists(Path.Combine(folder, "REC/onlineA/" + User.GetUserID() + ".json")));
            }
            User.Clear();
            LogIn("丙");
            UI_MainMenu mm = Menu();
            ServerTab(mm).rankingButton.onClick.Invoke();
            Until(() => Find<UI_RankingList>() != null);
            UI_RankingList rl = Find<UI_RankingList>();
            rl.playbackButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            // Every row is clicked between the two presses of the playback button.
            rl.GetComponentsInChildren<UI_RankingListInfo>().ToList().ForEach(r => r.GetComponent<UnityEngine.UI.Button>().onClick.Invoke());
            rl.playbackButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Until(() => Object.FindObjectsOfType<UnitPlayback>().Length == 2 && Object.FindObjectsOfType<UnitPlayback>().All(g => g.transform.position.x > 4f));
            Assert.Equal(GameMode.Playback, Game.gli.gameMode);
            // Sorted, since the order of the chosen recordings is not fixed.
            Assert.Equal(new[] { "U1", "U2" }, Game.gli.uRecArray.OrderBy(u => u));
        }
        finally { Stop(); User.Clear(); Game.gli.uRecArray = null; }
    }

    [Fact]
    public void WithTheServerStoppedEachRequestRefusesWithTheGamesMessageAndPlayGoesOn()
    {
        Start();
        try
        {
            UI_MainMenu mm = Menu();
            LogIn("甲");
            UI_GameFielSelectPanel gfsp = ServerTab(mm);
            // The server stops while the browser is open; the finally block calls Stop again.
            Stop();
            gfsp.downloadButton.onClick.Invoke();
            Until(() => Shown("<color=red>失败！</color>"));
            // Leaving the category and opening it again asks the server for the list, which fails.
            gfsp.sp_New.List.First(f => f.GetText() == "本地游戏").OnClick();
            gfsp.sp_New.List.First(f => f.GetText() == "玩家创作").OnClick();
            Until(() => Shown("连接服务器发生错误！"));

            // The level still plays from local files without the server.
            Play();
            WalkToTheExit();
            Until(() => Shown("无法上传通关信息"));
            // The win panel stays open even though the upload failed.
            Assert.True(Find<UI_WinPanel>().gameObject.activeSelf);
            Game.Quit();
            User.Clear();
            Until(() => Shown("账号未登录"));                          // the browser, open again, asks for the account
            // Typing in the login box that the browser opened.
            Type("甲");
            Until(() => Shown("登录失败"));
            // A failed login leaves no user info.
            Assert.Null(User.GetUserInfo());
        }
        finally { Stop(); User.Clear(); }
    }
}
