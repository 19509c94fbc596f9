/*
 * These tests drive the level browsers through the real menus. Each test starts from Harness.Fresh
 * and copies test-data level folders into the game's level or download folders. A level is then
 * picked in the older file panel, the newer display panel or a search by id, and the test checks
 * the hall, the info panel or the game that starts. Engine.Run and Engine.Step sit between a click
 * and the FindObjectOfType that follows, so objects a click creates exist by the lookup.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BrowserTests
{
    /// <summary>
    /// Only the top-level files of the test-data folder are copied. File.Copy without overwrite
    /// throws if a file of that name is already in the target, so each call needs a target holding
    /// none. The target is returned so callers can chain it, as with SetLastWriteTime or a level
    /// path.
    /// </summary>
    static string Copy(string name, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(Harness.Data(name)))
            File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
        return to;
    }

    static UI_MainMenu Menu()
    {
        Scene.LoadScene("MainMenu", 0);
        Engine.Run(2);
        return UI_MainMenu.GetMainMenu();
    }

    /// <summary>The main menu's start button, "no" to the newer browser.</summary>
    static UI_GameFielSelectPanel OldBrowser(UI_MainMenu mm)
    {
        mm.OnClickStartGameButton();
        // No engine run comes between these two lines, so the dialog the start button opens must
        // already exist when it is looked up.
        UnityEngine.Object.FindObjectOfType<UI_Confirmed>().OnClickNoButton();
        Engine.Run(2);
        return UnityEngine.Object.FindObjectOfType<UI_GameFielSelectPanel>();
    }

    /// <summary>
    /// Level frames are matched by their game-name text and every other row (folders, page links,
    /// search entries) by GetText. First throws if nothing matches, which fails the test there.
    /// </summary>
    static UI_SelectFrame Row(UI_GameFielSelectPanel p, string text) =>
        p.sp.List.First(f => (f is UI_GameFileSelectFrame g ? g.gameNameText.text : f.GetText()) == text);

    [Fact]
    public void OldBrowserShowsALevelsDetailsLocksWorldLevelsAndHandsTheChosenLevelToTheHall()
    {
        Harness.Fresh();
        Copy("AG_BrowseA", Data.GameFilePath + "/AG_BrowseA");
        Copy("AG_BrowseA", Data.GameFilePath + "/官方/世界关卡/AG_BrowseW");
        UI_MainMenu mm = Menu();
        UI_GameFielSelectPanel gfsp = OldBrowser(mm);

        Row(gfsp, "浏览甲").OnClick();
        Assert.Equal("一段平地", gfsp.describeText.text);
        // The delete button is expected on a level copied straight into the level folder.
        Assert.True(gfsp.deleteButton.gameObject.activeSelf);
        gfsp.OnClickSelectButton();
        Assert.Equal("浏览甲", mm.gh.gameNameText.text);

        // The hall keeps the chosen level in mm.gh, so the panel is opened again only to list the
        // world-levels copy.
        gfsp = OldBrowser(mm);
        gfsp.LoadLocal(Data.GameFilePath + "/官方/世界关卡");
        Assert.False(((UI_GameFileSelectFrame)Row(gfsp, "未解锁")).button.enabled);
    }

    [Fact]
    public void LocalLevelsComeNewestFirstInPagesOfTwenty()
    {
        Harness.Fresh();
        // 21 copies with write times one minute apart, so AG_Browse20 is newest and AG_Browse0
        // oldest. The first page holds 20 levels, from AG_Browse20 down to AG_Browse1, and the
        // next page holds AG_Browse0 alone. The numbers in the page rows match 1 level beyond and
        // 20 before.
        for (int i = 0; i < 21; i++)
            Directory.SetLastWriteTime(Copy("AG_BrowseA", Data.GameFilePath + "/AG_Browse" + i), new DateTime(2024, 1, 1).AddMinutes(i));
        // Passing null opens the panel without going through the main menu.
        UI_GameFielSelectPanel gfsp = UI_GameFielSelectPanel.Create(null);
        Engine.Run(2);

        var files = gfsp.sp.List.OfType<UI_GameFileSelectFrame>().Select(f => f.GetFileName()).ToList();
        Assert.Equal(20, files.Count);
        Assert.Equal(new[] { "AG_Browse20", "AG_Browse19" }, files.Take(2));
        Row(gfsp, "下一页(1)").OnClick();
        Assert.Equal("AG_Browse0", gfsp.sp.List.OfType<UI_GameFileSelectFrame>().Single().GetFileName());
        Assert.Contains(gfsp.sp.List, f => f.GetText() == "上一页(20)");
    }

    [Fact]
    public void ALevelNeedingANewerGameIsRefused()
    {
        Harness.Fresh();
        Copy("AG_BrowseNew", Data.GameFilePath + "/AG_BrowseNew");
        UI_GameFielSelectPanel gfsp = UI_GameFielSelectPanel.Create(null);
        Engine.Run(2);

        // The copied level's data calls for version 99, so selecting it hides the confirm button
        // and an info box explains why.
        Row(gfsp, "浏览新版").OnClick();
        Assert.False(gfsp.confirmButton.gameObject.activeSelf);
        Assert.Equal("该游戏只支持[99]以上的版本", UnityEngine.Object.FindObjectOfType<UI_InfoBox>().GetContent());
    }

    [Fact]
    public void NewerBrowserBrowsesLocalLevelsKeepsItsStateAndOpensTheRuleSearch()
    {
        Harness.Fresh();
        Copy("AG_BrowseA", Data.GameFilePath + "/合集/AG_BrowseA");
        UI_MainMenu mm = Menu();
        mm.OnClickGDPButton();
        Engine.Run(2);
        UI_GameDisplayPanel gdp = UnityEngine.Object.FindObjectOfType<UI_GameDisplayPanel>();
        gdp.modePanel.List[0].OnClick();
        // The folder row only opens the folder; the Step lets the list rebuild before its level
        // row is looked up.
        Row(gdp.gfsp, "合集").OnClick();
        Engine.Step();
        Row(gdp.gfsp, "浏览甲").OnClick();
        gdp.gfsp.OnClickSelectButton();
        Engine.Step();
        Assert.Equal("浏览甲", mm.gh.gameNameText.text);
        // The hall records that the choice came from the newer panel, and the chosen path is
        // stored in PlayerPrefs under gdpd_file.
        Assert.Equal("gdp", UI_GameHall.defOpenValue);
        Assert.Contains("AG_BrowseA", PlayerPrefs.GetString(InternalData.gdpd_file));

        // Reopening from the hall needs four runs, and the panel then still names the level chosen
        // before.
        mm.gh.selectButton.onClick.Invoke();
        Engine.Run(4);
        gdp = UnityEngine.Object.FindObjectOfType<UI_GameDisplayPanel>();
        Assert.Equal("浏览甲", gdp.gfsp.nameText.text);

        gdp.gameSearchButton.onClick.Invoke();
        Engine.Step();
        UnityEngine.Object.FindObjectOfType<UI_GameSearchPanel>().searchButton.onClick.Invoke();
        // After the search the list holds exactly one row, the search entry, which Single checks.
        Assert.Equal("[ 查找游戏 ]", gdp.gfsp.sp.List.Single().GetText());
    }

    [Fact]
    public void TheHallStartsTheChosenLevelAsACustomGameAndTheMenuReopensItAfterwards()
    {
        Harness.Fresh();
        Copy("AG_BrowseA", Data.GameFilePath + "/AG_BrowseA");
        UI_MainMenu mm = Menu();
        UI_GameFielSelectPanel gfsp = OldBrowser(mm);
        Row(gfsp, "浏览甲").OnClick();
        gfsp.OnClickSelectButton();

        // One Step is enough for the level to load as a Custom game with its own id and a player
        // unit.
        mm.gh.StartGame();
        Engine.Step();
        Assert.Equal(GameLoadInfo.GameLoadMode.Custom, Game.gli.loadMode);
        Assert.Equal("browseA", GameData.GetInstance().gid.id);
        Assert.NotNull(Unit.GetPlayerUnit());

        // After quitting, the menu must show the hall again and recreate the older file panel.
        Game.Quit();
        Engine.Run(3);
        Assert.True(UI_MainMenu.GetMainMenu().gh.gameObject.activeSelf);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<UI_GameFielSelectPanel>());
    }

    [Fact]
    public void AHubStartedFromTheBrowserFindsTheLevelBesideItThroughItsGate()
    {
        Harness.Fresh();
        Copy("AG_BrowseHub", Data.GameFilePath + "/官方/合集/AG_BrowseHub");
        Copy("AG_BrowseSub", Data.GameFilePath + "/官方/合集/AG_BrowseSub");
        UI_MainMenu mm = Menu();
        UI_GameFielSelectPanel gfsp = OldBrowser(mm);
        gfsp.LoadLocal(Data.GameFilePath + "/官方/合集");
        Row(gfsp, "浏览大厅").OnClick();
        gfsp.OnClickSelectButton();
        mm.gh.StartGame();
        // The 60 runs let the hub level load before any key is held.
        Engine.Run(60);

        Input.SetKey(KeyCode.D, true);             // to the gate, then in
        Engine.Run(38);
        Input.SetKey(KeyCode.D, false);
        // The frame counts depend on the hub level's layout and the player's speed: D is held for
        // 38 runs, then O for a single Step, and 3 runs let the sub level load.
        Input.SetKey(KeyCode.O, true);
        Engine.Step();
        Input.SetKey(KeyCode.O, false);
        Engine.Run(3);
        Assert.Equal("browseSub", GameData.GetInstance().gid.id);
    }

    [Fact]
    public void LevelInfoContinuesFromTheArchiveAndRestartClearsIt()
    {
        Harness.Fresh();
        string path = Copy("AG_BrowseA", Data.GameFilePath + "/AG_BrowseA");
        // Slot 0 of the archive for id browseA gets time 100 before the menu opens. The info panel
        // should therefore offer to continue, and starting should load that time.
        GameArchiveArrayData gaa = GameArchiveArrayData.Create();
        gaa.Set(0, new GameArchiveData() { time = 100 });
        GameArchiveArray.Save("browseA", gaa);
        Menu();

        UI_GameInfo.Open(path);
        Assert.Equal("继续游戏", UI_GameInfo.GetInstance().startButton.GetComponentInChildren<UnityEngine.UI.Text>().text);
        UI_GameInfo.GetInstance().StartGame();
        Engine.Step();
        Assert.Equal(100, GameData.GetInstance().Gad.time);
        Game.Quit();
        Engine.Run(3);

        UI_GameInfo.Open(path);
        Assert.True(UI_GameInfo.GetInstance().restartButton.gameObject.activeSelf);
        // Restarting deletes the archive for the id and still starts the level with a player.
        UI_GameInfo.GetInstance().RestartGame();
        Engine.Step();
        Assert.False(GameArchive.ArchiveIsExists("browseA"));
        Assert.NotNull(Unit.GetPlayerUnit());
    }

    [Fact]
    public void FindingALevelByIdStartsTheLocalCopyTheSearchNames()
    {
        Harness.Fresh();
        // The level is placed only in the download folder, under a lower-case name, so the search
        // by id must find this copy.
        string path = Copy("AG_BrowseA", Data.ServerDownloadPath + "/AG_browseA");
        Menu();
        Game.LoadGame("browseA");
        Engine.Step();
        UI_GameFielSelectPanel gfsp = UnityEngine.Object.FindObjectOfType<UI_GameFielSelectPanel>();

        // The server's answer to the "[FAGF]" search: the level of that id.
        ClientControl.Close(false);
        // The level's own GameInfoData.json is wrapped as a JsonData of type GameInfoData. It is
        // handed to the callback as an array of one, with maxCount and endIndex both 1.
        string gidJson = XJson.ToJson(new JsonData() { type = "GameInfoData", json = File.ReadAllText(path + "/GameInfoData.json") });
        gfsp.Load_Server_Callback(new JsonTI() { gfia = new GameFileInfoArray() { gfis = new[] { new GameFileInfo() { gidJson = gidJson } }, maxCount = 1, endIndex = 1 } });
        Row(gfsp, "浏览甲").OnClick();
        gfsp.OnClickSelectButton();
        Engine.Step();
        Assert.Equal(GameLoadInfo.GameLoadMode.Custom, Game.gli.loadMode);
        Assert.Equal("browseA", GameData.GetInstance().gid.id);
    }
}
