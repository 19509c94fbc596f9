/*
 * Tests that drive the game's menus and levels through the test engine, then check what settings,
 * key layouts, on-screen phone keys, skins, achievements and HUD widgets leave behind in the
 * running game or in PlayerPrefs. The helpers find objects by name or by their shown text, send
 * clicks and key taps one frame at a time, and start a level folder as a custom game. Every test
 * begins with Harness.Fresh. Tests that change shared static state, such as key layouts, extended
 * settings or the platform, put it back in a finally block so the tests after them start from the
 * defaults.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Settings, key layouts, phone keys, skins, achievements and HUD widgets, from the menus the game opens.</summary>
public class SettingsTests
{
    static void Run(int frames) => Engine.Run(frames);

    /// <summary>An active object by its name, else by the text it shows.</summary>
    static GameObject Find(string what) =>
        Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == what)?.gameObject
        ?? Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.text == what)?.gameObject;

    static void Click(string what)
    {
        // ExecuteHierarchy sends the click upward from the found object until some object handles
        // it, so finding a button by its child Text still reaches the button; the frame after lets
        // the handler's effects show.
        ExecuteEvents.ExecuteHierarchy(Find(what), new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        Run(1);
    }

    /// <summary>
    /// A tap: the key is down for one frame and up for the next, so the down edge and the up edge
    /// each fall on their own frame.
    /// </summary>
    static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Run(1);
        Input.SetKey(key, false);
        Run(1);
    }

    /// <summary>
    /// Holds the key for 40 frames and returns how far the unit moved along x: 0 means the key did
    /// nothing, a positive value means it moved right and a negative value means it moved left.
    /// </summary>
    static float HoldAndMove(KeyCode key, Unit unit)
    {
        float x = unit.GetPos().x;
        Input.SetKey(key, true);
        Run(40);
        Input.SetKey(key, false);
        return unit.GetPos().x - x;
    }

    /// <summary>
    /// Loads a level folder in Custom mode with no game mode, outside the game hall; the 40 frames
    /// give the scene time to load and the level time to start before a test reads the player unit.
    /// </summary>
    static void StartLevel(string path)
    {
        GameInfo gi = GameInfo.Create(path);
        gi.gid.LocalPath = path;
        Game.LoadGame(gi, GameLoadInfo.GameLoadMode.Custom, GameMode.None);
        Run(40);
    }

    [Fact]
    public void SettingsSavedInTheMainMenuComeBackOnTheNextStart()
    {
        Harness.Fresh();
        Scene.LoadScene("MainMenu");
        Run(5);
        Click("SetButton");
        UI_SetMenu.Instance.resolutionDropdown.value = 0;
        Click("ExtendedSetButton");
        Find("显示FPS").GetComponent<Toggle>().isOn = true;
        InputField revive = Find("自动复活时间").GetComponent<InputField>();
        revive.text = "2";
        revive.onEndEdit.Invoke("2");
        Click("SaveButton");
        try
        {
            Engine.Quit();
            Engine.Reset();
            PlayerPrefs.Reload();
            // The window is set to another size before the menu loads, so the 1280 by 720 checked
            // below can only come from the saved settings.
            Screen.SetResolution(1920, 1080, false);
            Scene.LoadScene("MainMenu");
            Run(5);

            Assert.Equal((1280, 720), (Screen.width, Screen.height));
            Assert.Equal(2, ExtendedSetInfoData.Load().autoReviveTime);
            Assert.StartsWith("FPS", Object.FindObjectOfType<ShowFPS>().GetComponent<Text>().text);
        }
        finally
        {
            // Resets the shared extended settings to the values of a new object and runs ShowFPS
            // again, so the FPS display and the auto-revive time do not carry over into later
            // tests.
            JsonConvert.PopulateObject(JsonConvert.SerializeObject(new ExtendedSetInfoData()), ExtendedSetInfoData.GetInstance());
            ShowFPS.Run();
        }
    }

    [Fact]
    public void AKeyReboundFromThePauseMenuMovesThePlayerOnTheNextLevel()
    {
        Harness.Fresh();
        StartLevel(Harness.Data("AG_SetKeys"));
        Press(KeyCode.Escape);
        Click("SetButton");
        Click("KeySetButton");
        // Clicking the slot named D makes it wait for a key, and the tap of L below fills it.
        Click("D");
        Press(KeyCode.L);
        Click("SaveButton");
        try
        {
            // The saved layout lists its slots in order, joined by &; slot 3, which held D, now
            // holds L.
            Assert.Equal("W&S&A&L&J&I&O&R&K&N", PlayerPrefs.GetString("[Key]按键1"));
            StartLevel(Harness.Data("AG_SetKeys"));
            Assert.Equal(0, HoldAndMove(KeyCode.D, Unit.GetPlayerUnit()));
            Assert.True(HoldAndMove(KeyCode.L, Unit.GetPlayerUnit()) > 1);
            Assert.Equal("按下 [A] [L] 键进行左右移动", TextData.GetText("@<MoveHelp>"));

            // The unit of player 1 still moves with the right arrow, so the rebind changed only
            // the first layout.
            Press(KeyCode.F2);
            Unit second = Object.FindObjectsOfType<Unit>().Single(u => u.GetPlayer() == PlayerManager.GetPlayer(1));
            Assert.True(HoldAndMove(KeyCode.RightArrow, second) > 1);
        }
        finally
        {
            // Puts D back into slot 3 of the first layout in memory, because the save has changed
            // that shared layout for every later test.
            KeyManager.GetInstance().list[0].kcaArray[3] = new KeyCodeArray(KeyCode.D);
        }
    }

    [Fact]
    public void ALayoutWithAKeyCombinationLoadsBackIntoTheSameSlots()
    {
        Harness.Fresh();
        // The first slot is a combination of two keys; the test checks that loading keeps it as
        // one slot and does not split it or shift the slots after it.
        Key key = KeyManager.CreateKey("组合", new[] { new KeyCodeArray(KeyCode.LeftControl, KeyCode.W), new KeyCodeArray(KeyCode.S) }, false);
        key.Save();
        Key back = Key.Load(key.Name);
        Assert.Equal(new[] { KeyCode.LeftControl, KeyCode.W }, back.kcaArray[0].keyCode);
        Assert.Equal(new[] { KeyCode.S }, back.kcaArray[1].keyCode);
    }

    [Fact]
    public void AnOpenOfInputLeftOverFromBeforeASceneLoadDoesNotUndoTheNextClose()
    {
        Harness.Fresh();
        StartLevel(Harness.Data("AG_SetKeys"));
        XInput.CloseControlInput_();
        StartLevel(Harness.Data("AG_SetKeys"));                            // the load reopens input
        XInput.OpenControlInput_();                                         // the open that matched the close before it
        Run(1);
        // This close must hold despite the open left over from before the load: with input closed,
        // holding D moves the player by exactly 0.
        XInput.CloseControlInput_();
        Assert.Equal(0, HoldAndMove(KeyCode.D, Unit.GetPlayerUnit()));
    }

    [Fact]
    public void AKeySavedFromThePauseMenuIsInForceInTheRunningLevel()
    {
        Harness.Fresh();
        StartLevel(Harness.Data("AG_SetKeys"));
        Press(KeyCode.Escape);
        Click("SetButton");
        Click("KeySetButton");
        // The slot named A is slot 2 of the first layout, which the finally block restores.
        Click("A");
        Press(KeyCode.Q);
        Click("SaveButton");
        try
        {
            // Closes the key panel, leaves the settings and resumes the game; the 40 frames let
            // the pause end before Q is checked to move the player left and A is checked to do
            // nothing.
            Click("关闭");
            Click("返回");
            Click("继续游戏");
            Run(40);
            Assert.Equal(0, HoldAndMove(KeyCode.A, Unit.GetPlayerUnit()));
            Assert.True(HoldAndMove(KeyCode.Q, Unit.GetPlayerUnit()) < -1);
        }
        finally
        {
            KeyManager.GetInstance().list[0].kcaArray[2] = new KeyCodeArray(KeyCode.A);
        }
    }

    [Fact]
    public void OnAPhoneTheLaidOutKeysPlayAndATouchReachesTheUnit()
    {
        Harness.Fresh();
        // The platform is a shared static, so finally sets it back to PC.
        Data.GamePlatform = GamePlatform.Phone;
        try
        {
            Scene.LoadScene("MainMenu");
            Run(5);
            Click("SetButton");
            Click("KeySetButton");
            // Drags the Jump key from (100, 100) to (150, 80). After the save, the stored layout
            // has key J at (830, -430), and the same position comes back when a level starts.
            var drag = new PointerEventData(EventSystem.current) { position = new Vector2(100, 100) };
            ExecuteEvents.Execute(Find("Jump"), drag, ExecuteEvents.pointerDownHandler);
            Run(1);
            drag.position = new Vector2(150, 80);
            Run(2);
            ExecuteEvents.Execute(Find("Jump"), drag, ExecuteEvents.pointerUpHandler);
            Click("SaveButton");
            Assert.Contains("{\"key\":\"J\",\"pos\":{\"x\":830.0,\"y\":-430.0", PlayerPrefs.GetString("[VirtualKeyInfo_New]"));

            StartLevel(Harness.Data("AG_SetKeys"));
            Run(1);
            Assert.Equal(new Vector3(830, -430), Find("Jump").transform.position);
            Unit player = Unit.GetPlayerUnit();
            float x = player.GetPos().x;
            var finger = new PointerEventData(EventSystem.current) { pointerId = 0 };
            ExecuteEvents.Execute(Find("Right"), finger, ExecuteEvents.pointerEnterHandler);
            Run(30);
            ExecuteEvents.Execute(Find("Right"), finger, ExecuteEvents.pointerExitHandler);
            Assert.True(player.GetPos().x - x > 1);

            Unit floor = UnitManager.GetInstance().GetUnit("F8"); // its TouchStart trigger puts a block above it
            // A mouse press and release at the floor's screen point acts as a touch on that unit.
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(floor.GetPos()));
            Input.SetMouseButton(0, true);
            Run(2);
            Input.SetMouseButton(0, false);
            Assert.Equal(floor.GetPos() + new Vector2(0, 2), Object.FindObjectsOfType<Unit>().Single(u => u.name == "Wall2").GetPos());

            Press(KeyCode.Escape);
            // Opening the pause menu hides the on-screen keys.
            Assert.False(UI_VirtualKeyManager.Instance.gameObject.activeSelf);
            Object.Destroy(UI_VirtualKeyManager.Instance.gameObject); // as in a scene without on-screen keys
            Run(1);
            UI_Menu.Instance.Close();
            Press(KeyCode.Escape);                  // opened and closed again within the half second: two sets of keys come
            UI_Menu.Instance.Close();
            Run(40);
            // Both sets of keys have come back by the time the 40 frames end, and their layout
            // panel must still be closed.
            Assert.False(UI_VirtualKeyManager.Instance.setPanel.activeSelf);
        }
        finally
        {
            Data.GamePlatform = GamePlatform.PC;
        }
    }

    [Fact]
    public void OnAPhoneTheMenuUnpacksTheBundledLevelsFromThePackage()
    {
        Harness.Fresh();
        // Clears the menu's private static flag so that this load of the menu unpacks the bundled
        // levels again.
        typeof(UI_MainMenu).GetField("loadGameFileEnd", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Data.GamePlatform = GamePlatform.Phone;
        try
        {
            Scene.LoadScene("MainMenu");
            Run(5);
            Click("CPButton");
            Run(60);
            Assert.Equal("CP", GameData.GetInstance().gid.id);
            Assert.NotNull(Unit.GetPlayerUnit());
        }
        finally
        {
            Data.GamePlatform = GamePlatform.PC;
        }
    }

    [Fact]
    public void ASkinChosenInTheMainMenuDressesThePlayer()
    {
        Harness.Fresh();
        Scene.LoadScene("MainMenu");
        Run(5);
        Click("SkinWidget");
        // In the skin panel a hidden skin has no box at all, and a locked skin has a box whose
        // button cannot be pressed.
        Assert.Null(Find("小机器人"));
        Assert.False(Find("线条Kid").GetComponentInParent<UI_SkinBox>().button.interactable);
        Click("Kid");
        Assert.Equal("{\"name\":\"Kid\"}", PlayerPrefs.GetString("[GSD]"));

        StartLevel(Harness.Data("AG_SetKeys"));
        Assert.Equal("Player_Kid", Unit.GetPlayerUnit().GetUnitAnimation().id);
    }

    [Fact]
    public void ASavedSkinStillLockedLeavesTheLevelsOwnLook()
    {
        foreach (string skin in new[] { "小机器人", "线条Kid" }) // hidden and not activated; locked below Lv 1
        {
            Harness.Fresh();
            // Writes the saved choice straight to PlayerPrefs and skips the panel, which would
            // refuse a locked skin.
            PlayerPrefs.SetString("[GSD]", "{\"name\":\"" + skin + "\"}");
            StartLevel(Harness.Data("AG_SetKeys"));
            Assert.Equal("Player", Unit.GetPlayerUnit().GetUnitAnimation().id);
        }
    }

    [Fact]
    public void AFirstDeathInAnOfficialLevelUnlocksItsAchievementOnce()
    {
        string home = Harness.Fresh();
        GlobalArchive.AchievementData.GetInstance().aiDic.Clear();
        // A copy under the 官方 folder, so that the game runs this level as an official one with its
        // achievements.
        string path = Path.Combine(home, "GameFile", "官方", "AG_SetWorld");
        Directory.CreateDirectory(path);
        foreach (string f in Directory.GetFiles(Harness.Data("AG_SetWorld"))) File.Copy(f, Path.Combine(path, Path.GetFileName(f)));
        StartLevel(path);
        HoldAndMove(KeyCode.D, Unit.GetPlayerUnit());

        Assert.True(Unit.GetPlayerUnit().IsDeath());
        Assert.Equal(new[] { "初见杀" }, Object.FindObjectsOfType<UI_UnlockFrame_New>().Select(f => f.text.text));
        // The unlock is written to PlayerPrefs at once, and the death message still ends with the
        // revive hint.
        Assert.Contains("\"Death\":{\"id\":\"Death\",\"isUnlock\":true", PlayerPrefs.GetString("[AchievementData]"));
        Assert.Contains(Object.FindObjectsOfType<Text>(), t => t.text.EndsWith("</color> 按下 [R] 键重生"));

        // The same level is played again after a reset; the achievement is already unlocked, so
        // this death shows no unlock frame.
        Engine.Reset();
        StartLevel(path);
        HoldAndMove(KeyCode.D, Unit.GetPlayerUnit());
        Assert.True(Unit.GetPlayerUnit().IsDeath());
        Assert.Empty(Object.FindObjectsOfType<UI_UnlockFrame_New>());
    }

    [Fact]
    public void HudWidgetsShowWhereTheGameOpensThem()
    {
        Harness.Fresh();
        // A widget position is saved before the menu loads, and the skin widget must open at that
        // position.
        InternalData.Save("[Widget]Skin", VectorData.Create(new Vector2(10, 20)));
        Scene.LoadScene("MainMenu");
        Run(5);
        Assert.Equal(new Vector2(10, 20), Find("SkinWidget").GetComponent<RectTransform>().anchoredPosition);

        StartLevel(Harness.Data("AG_SetKeys"));
        // A 90-second timer shows 1:29 after 30 frames, and the level's own Time resource frame
        // shows 1.
        UI_TimerWindow tw = UI_TimerWindow.Create(Timer.Create(null, 90));
        Run(30);
        Assert.Equal("1:29", tw.time.text);
        UI_GameResourceFrame time = Find("UI_GameResourcePanel").GetComponentsInChildren<UI_GameResourceFrame>().Single();
        Assert.Equal(("Time", "1"), (time.grd.name, time.text.text));

        UI_TextInputBox.Create_T("名字", "");
        Find("InputField").GetComponent<InputField>().text = "tester";
        // Return confirms the box: its text becomes the last input and the box is removed.
        Press(KeyCode.Return);
        Assert.Equal("tester", UI_TextInputBox.LastInputText());
        Assert.Null(Find("UI_TextInputBox"));
    }
}
