using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Playing a level: the levels of Data/AG_Play*, started after the main menu as the game hall
/// starts a chosen game (Game.LoadGameCallback), or as the official list starts a world (GameWorld).
/// </summary>
public class PlayTests
{
    static string files;

    /// <summary>A new data folder holding the levels under GameFile/folder, and the main menu.</summary>
    static void Setup(string folder, params string[] levels)
    {
        files = Path.Combine(Harness.Fresh(), "GameFile");
        foreach (string level in levels)
        {
            string dest = Path.Combine(files, folder, level);
            Directory.CreateDirectory(dest);
            foreach (string f in Directory.GetFiles(Harness.Data(level))) File.Copy(f, Path.Combine(dest, Path.GetFileName(f)));
        }
        Scene.LoadScene("MainMenu", 0);
        Engine.Run(5);
    }

    /// <summary>Starts a level of 我的游戏 as the game hall does, and lets the player unit land.</summary>
    static Unit Start(string level)
    {
        string dir = Path.Combine(files, "我的游戏", level);
        GameInfo gi = GameInfo.Create(dir);
        gi.gid.LocalPath = dir;
        Game.LoadGameCallback(gi);
        Engine.Run(60);
        return Unit.GetPlayerUnit();
    }

    static Unit Play(string level)
    {
        Setup("我的游戏", level);
        return Start(level);
    }

    static void Press(KeyCode key, int frames = 1, int after = 5)
    {
        Input.SetKey(key, true);
        Engine.Run(frames);
        Input.SetKey(key, false);
        Engine.Run(after);
    }

    static void Click(string name)
    {
        GameObject.Find(name).GetComponent<Button>().onClick.Invoke();
        Engine.Step();
    }

    static float Resource(string name) => GameResourceManager.GetResourceData(name).value;

    /// <summary>The highest y of the unit over the next frames.</summary>
    static float Apex(Unit u, int frames)
    {
        float top = u.GetYPos();
        for (int i = 0; i < frames; i++) { Engine.Step(); top = Mathf.Max(top, u.GetYPos()); }
        return top;
    }

    [Fact]
    public void DefaultKeysWalkJumpAndClimbUnderTheLevelsGravityAndTheCameraFollows()
    {
        Unit p = Play("AG_PlayControls");
        Assert.Equal(new Vector2(0, -20), Physics2D.gravity); // the level's start trigger
        float ground = p.GetYPos();

        Press(KeyCode.D, 60, 30);
        Assert.InRange(p.GetXPos(), 4.4f, 4.8f);

        // Held, the jump goes higher than a tap.
        Input.SetKey(KeyCode.J, true);
        float held = Apex(p, 40) - ground;
        Input.SetKey(KeyCode.J, false);
        Engine.Run(60);
        Press(KeyCode.J, 1, 0);
        float tap = Apex(p, 40) - ground;
        Assert.InRange(held, 1.1f, 1.4f);
        Assert.InRange(tap, 0.2f, 0.5f);

        // The level allows three jumps: the fourth press in the air does nothing.
        Engine.Run(60);
        for (int i = 0; i < 3; i++) Press(KeyCode.J, 12, 3);
        float y = p.GetYPos();
        Press(KeyCode.J, 12, 3);
        Assert.True(p.GetYPos() < y);

        // Against the climbable wall (x 14.08), the player slides down at 0.5 a second.
        Engine.Run(120);
        Input.SetKey(KeyCode.D, true);
        Engine.Run(240);
        Press(KeyCode.J, 20, 20);
        y = p.GetYPos();
        Engine.Run(60);
        Input.SetKey(KeyCode.D, false);
        Assert.Equal(y - 0.5f, p.GetYPos(), 1);
        Assert.InRange(p.GetXPos(), 13.6f, 13.8f);
        Assert.Equal(p.GetXPos(), Camera.main.transform.position.x, 1);
    }

    [Fact]
    public void ACrumblingBrickPlaysItsBuiltInAnimationWhenTouched()
    {
        Unit p = Play("AG_PlayBrick");
        Press(KeyCode.D, 20);                      // onto the brick at the end of the floor
        Assert.Equal("Brick_Danger", UnitManager.GetInstance().GetUnit("danger").GetUnitAnimation().id);
    }

    [Fact]
    public void LandingGivesTheJumpsBack()
    {
        Unit p = Play("AG_PlayControls");
        for (int i = 0; i < 3; i++) Press(KeyCode.J, 12, 3);
        Engine.Run(120);
        Assert.Equal(0, SK_PlayerControl.TGetCurrentJumpCount(p));
        Press(KeyCode.J, 12, 3);
        Assert.Equal(1, SK_PlayerControl.TGetCurrentJumpCount(p));
    }

    [Fact]
    public void HazardsKillTheReviveKeyBringsThePlayerBackAndDeathReloadRestartsTheLevel()
    {
        // Lava overhead (SK_CollisionDeath of the level's player), spikes on the left (SK_CollisionDamage),
        // a spikeweed on the right (SK_Spikeweed).
        Setup("我的游戏", "AG_PlayDeath", "AG_PlayReload");
        Unit p = Start("AG_PlayDeath");
        Vector2 spawn = p.GetPos();
        Press(KeyCode.J, 30, 20);
        Assert.True(p.IsDeath());
        Press(KeyCode.R);
        Assert.False(p.IsDeath());
        Assert.Equal(spawn.x, p.GetXPos(), 2);
        Press(KeyCode.A, 60);
        Assert.True(p.IsDeath());
        Press(KeyCode.R, 1, 20);
        Press(KeyCode.D, 25, 200);
        Assert.True(p.IsDeath());
        Assert.Equal(3, Resource("Death"));

        // Where the level says so, the revive key loads the level again (Game.ReGame), deaths kept.
        p = Start("AG_PlayReload");
        Game game = Game.GetInstance();
        Press(KeyCode.D, 60, 10);
        Press(KeyCode.R, 1, 30);
        Assert.NotSame(game, Game.GetInstance());
        Assert.False(Unit.GetPlayerUnit().IsDeath());
        Assert.Equal(1.6f, Unit.GetPlayerUnit().GetXPos(), 2);
        Assert.Equal(1, Resource("Death"));
    }

    /// <summary>Back to the main menu through the pause menu, then the level again.</summary>
    static Unit QuitAndStartAgain(string level)
    {
        Press(KeyCode.Escape);
        Click("ReturnButton");
        Engine.Run(70); // the menu opens the game hall again, as the player left it
        Assert.True(Scene.IsMainMenuScene);
        return Start(level);
    }

    [Fact]
    public void ASavePointKeepsThePlayersPlaceOverAQuitUntilCtrlF12ClearsIt()
    {
        Unit p = Play("AG_PlaySave");
        Press(KeyCode.D, 78, 20);
        Press(KeyCode.O);
        Press(KeyCode.D, 60, 10); // onto the spikes
        Press(KeyCode.R, 1, 30);
        Assert.Equal(5.44f, p.GetXPos(), 2);

        p = QuitAndStartAgain("AG_PlaySave");
        Assert.Equal(5.44f, p.GetXPos(), 2);
        Assert.Equal(1, Resource("Death"));

        Input.SetKey(KeyCode.LeftControl, true);
        Press(KeyCode.F12);
        Input.SetKey(KeyCode.LeftControl, false);
        p = QuitAndStartAgain("AG_PlaySave");
        Assert.Equal(1.6f, p.GetXPos(), 2);
        Assert.Equal(0, Resource("Death"));
    }

    [Fact]
    public void EachGameKeepsItsOwnArchive()
    {
        Setup("我的游戏", "AG_PlaySave", "AG_PlayDeath");
        Start("AG_PlaySave");
        Press(KeyCode.D, 78, 20);
        Press(KeyCode.O);
        Engine.Quit(); // the next start of the program
        Engine.Reset();
        PlayerPrefs.Reload();
        Scene.LoadScene("MainMenu", 0);
        Engine.Run(5);
        Unit p = Start("AG_PlayDeath");
        Assert.Equal(4.16f, p.GetXPos(), 2);
        p = QuitAndStartAgain("AG_PlaySave");
        Assert.Equal(5.44f, p.GetXPos(), 2);
    }

    [Fact]
    public void EscPausesTheGameAndTheMenuResumesRestartsOpensSettingsAndReturns()
    {
        Unit p = Play("AG_PlaySave");
        Press(KeyCode.D, 78, 20);
        Press(KeyCode.O);
        Press(KeyCode.Escape);
        Assert.True(Game.IsPause());
        float time = Game.GetInstance().gameTime.GetTime();
        float x = p.GetXPos();
        Press(KeyCode.A, 30, 30);
        Assert.Equal(time, Game.GetInstance().gameTime.GetTime());
        Assert.Equal(x, p.GetXPos());

        Click("CloseButton"); // 继续游戏
        Engine.Run(30);
        Assert.False(Game.IsPause());
        Assert.True(Game.GetInstance().gameTime.GetTime() > time);

        Press(KeyCode.Escape);
        Click("SetButton");
        Assert.True(UI_SetMenu.Instance.gameObject.activeInHierarchy);
        Click("RestartButton");
        Click("OKButton");
        Engine.Run(60);
        Assert.False(Game.IsPause());
        Assert.Equal(1.6f, Unit.GetPlayerUnit().GetXPos(), 2); // the archive of the save point is cleared

        Press(KeyCode.Escape);
        Click("ReturnButton");
        Engine.Run(10);
        Assert.True(Scene.IsMainMenuScene);
    }

    [Fact]
    public void TheHudShowsTimeResourcesInfoLinesAndFloatingTexts()
    {
        Play("AG_PlayOver");
        Press(KeyCode.D, 30, 5);
        Assert.Equal("剩余时间 0:05", GameObject.Find("TimeText").GetComponent<Text>().text);
        string[] values = Object.FindObjectsOfType<UI_GameResourceFrame>().Select(f => f.text.text).ToArray();
        Assert.Contains("1 / <color=red>2</color>", values); // deaths / the most
        Assert.Contains("1 / <color=red>6</color>", values); // seconds / the limit
        Assert.Contains("x", Object.FindObjectsOfType<UI_FloatingText>().Select(f => f.GetText()));
        Assert.Contains(Object.FindObjectsOfType<UI_InfoPanel.UI_TextInfo>(), t => t.GetComponent<Text>().text.Contains("按下 [R] 键重生"));
    }

    [Fact]
    public void ReachingTheLimitOfDeathsOrTimeShowsTheOverPanel()
    {
        Play("AG_PlayOver");
        Engine.Run(320); // 6 s
        Assert.True(UI_Over.isOver);
        Assert.True(Game.IsPause());

        Object.FindObjectOfType<UI_Over>().Restart();
        Engine.Run(30);
        Assert.False(UI_Over.isOver);
        Press(KeyCode.D, 30);
        Press(KeyCode.R);
        Press(KeyCode.D, 30);
        Assert.True(UI_Over.isOver);
        Object.FindObjectOfType<UI_Over>().Return();
        Engine.Run(10);
        Assert.True(Scene.IsMainMenuScene);
    }

    [Fact]
    public void WinningAWorldLevelShowsTheGradeGoesOnToTheNextAndRecordsTheClearance()
    {
        Setup("官方", "AG_PlayWorld", "AG_PlayWinA", "AG_PlayWinB");
        GameWorld.ToGameWorld(Path.Combine(files, "官方"), "AG_PlayWorld", GameLoadInfo.GameLoadMode.Game);
        Engine.Run(60);
        Press(KeyCode.D, 52, 10);
        Press(KeyCode.O, 1, 60); // gate A
        Press(KeyCode.D, 60, 10);
        string[] lines = Object.FindObjectsOfType<UI_WinInfoFrame>().Select(f => f.GetComponent<Text>().text).ToArray();
        Assert.Equal(new[] { "死亡次数：0 / 1", "时间：1 / 10", "一命通关", "最终评分：S" }, lines);

        Click("NextButton"); // gate B's level: die once on the spikes, then win
        Engine.Run(60);
        Assert.Equal("PlayWinB", GameData.GetInstance().gid.name);
        Press(KeyCode.A, 40);
        Press(KeyCode.R, 1, 10);
        Press(KeyCode.D, 60, 10);
        Click("ReturnButton");
        Engine.Run(60);

        Assert.True(GameWorld.IsWorldMode);
        GameArchiveData world = GameArchive.Load(GameData.GetInstance());
        Assert.Equal(6, world.GetClearanceData("agp-win-a").star);
        Assert.Equal(5, world.GetClearanceData("2f1f9b16-99f0-4078-89ee-8ca846615834").star);
        // The official level's achievements: the first death, and the final challenge ("End").
        Assert.True(GlobalArchive.AchievementData.GetInstance().GetAchievementInfo("Death").isUnlock);
        Assert.True(GlobalArchive.AchievementData.GetInstance().GetAchievementInfo("End").isUnlock);
    }

    [Fact]
    public void AWinWithinTheLevelsSaveAllowanceEarnsItsStar()
    {
        Setup("我的游戏", "AG_PlaySave");
        File.WriteAllText(Path.Combine(files, "我的游戏", "AG_PlaySave", "GameAttributeData.json"), "{\"noEncryption\":true,\"sad\":{\"baseSave\":1}}");
        Start("AG_PlaySave");
        Game.Win();
        Engine.Step();
        string[] lines = Object.FindObjectsOfType<UI_WinInfoFrame>().Select(f => f.GetComponent<Text>().text).ToArray();
        Assert.Equal(new[] { "一命通关", "最终评分：S" }, lines);
        Click("ReturnButton"); // no win panel left to pause the tests after
        Engine.Run(10);
    }

    [Fact]
    public void ALevelReachedByNextKeepsItsArchiveAndItsGateResumesAtTheSavePoint()
    {
        Setup("官方", "AG_NextWorld", "AG_PlayWinA", "AG_PlaySave");
        GameWorld.ToGameWorld(Path.Combine(files, "官方"), "AG_NextWorld", GameLoadInfo.GameLoadMode.Game);
        Engine.Run(60);
        Press(KeyCode.D, 52, 10);
        Press(KeyCode.O, 1, 60); // gate A
        Press(KeyCode.D, 60, 10);
        Click("NextButton"); // PlaySave: save at its save point, back to the world
        Engine.Run(60);
        Press(KeyCode.D, 78, 20);
        Press(KeyCode.O);
        Press(KeyCode.Escape);
        Click("ReturnButton");
        Engine.Run(60);

        Press(KeyCode.O, 1, 60); // gate B, where the world put the player
        Assert.Equal("PlaySave", GameData.GetInstance().gid.name);
        Assert.Equal(5.44f, Unit.GetPlayerUnit().GetXPos(), 2);
    }

    [Fact]
    public void ClearingTheBundledGateLevelThroughTheWorldUnlocksItsClearAchievement()
    {
        Harness.Fresh();
        GlobalArchive.AchievementData.GetInstance().aiDic.Clear();
        typeof(UI_MainMenu).GetField("loadGameFileEnd", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
        Scene.LoadScene("MainMenu", 0);
        Engine.Step();
        Click("WorldButton"); // 官方关卡: unpacks the bundled levels; the world is the first
        Engine.Run(60);
        Object.FindObjectsOfType<UI_GameInfoBox>()[0].GetComponent<Button>().onClick.Invoke();
        Engine.Run(60);
        Press(KeyCode.D, 52, 10);
        Press(KeyCode.O, 1, 60); // the gate into AG_W1: jump its spike, reach its exit
        Input.SetKey(KeyCode.D, true);
        Engine.Run(20);
        Input.SetKey(KeyCode.J, true);
        Engine.Run(30);
        Input.SetKey(KeyCode.J, false);
        Press(KeyCode.D, 60);

        Assert.True(GlobalArchive.AchievementData.GetInstance().GetAchievementInfo("End").isUnlock);
        Click("ReturnButton"); // back in the world, which keeps the clearance under that id
        Engine.Run(60);
        Assert.Equal(6, GameArchive.Load(GameData.GetInstance()).GetClearanceData("2f1f9b16-99f0-4078-89ee-8ca846615834").star);
    }

    [Fact]
    public void AWorldKeepsTheFastestTimeOfALevel()
    {
        Harness.Fresh();
        GameWorld.gameWorldData = GameEditor.GameFileToGameData(Harness.Data("AG_PlayWorld"));
        GameData level = GameEditor.GameFileToGameData(Harness.Data("AG_PlayWinA"));
        foreach (float t in new[] { 5f, 2f, 9f })
        {
            level.Cd = new GameArchiveData.ClearanceData { gameID = "agp-win-a", useTime = t, star = 6 };
            GameWorld.SaveClearanceData(level, null);
        }
        GameArchiveData.ClearanceData cd = GameWorld.gameWorldData.Gad.GetClearanceData("agp-win-a");
        Assert.Equal(9f, cd.useTime);
        Assert.Equal(2f, cd.fastestTime);
        GameWorld.gameWorldData = null;
    }
}
