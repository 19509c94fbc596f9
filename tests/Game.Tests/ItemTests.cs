using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Skills of items, trade, dialogs, running things and level travel, in the levels
/// AG_Item* started as the official list (官方关卡) starts a level, driven by the player's keys.
/// </summary>
public class ItemTests
{
    /// <summary>The games copied under 官方; the first one started as its box in the list starts it.</summary>
    static Unit Play(params string[] games)
    {
        string official = Path.Combine(Harness.Fresh(), "GameFile", "官方");
        foreach (string g in games)
        {
            Directory.CreateDirectory(Path.Combine(official, g));
            foreach (string f in Directory.GetFiles(Harness.Data(g))) File.Copy(f, Path.Combine(official, g, Path.GetFileName(f)));
        }
        Scene.LoadScene("MainMenu", 0);
        Engine.Run(2);
        GameWorld.ToGameWorld(official, games[0], GameLoadInfo.GameLoadMode.Game);
        Engine.Run(60);
        return Unit.GetPlayerUnit();
    }

    static void Press(KeyCode key, int frames = 1)
    {
        Input.SetKey(key, true);
        Engine.Run(frames);
        Input.SetKey(key, false);
        Engine.Run(3);
    }

    static string Texts() => string.Join("|", Object.FindObjectsOfType<Text>().Select(t => t.text));

    static int Count(string unitName) => Object.FindObjectsOfType<Unit>().Count(u => u.name == unitName);

    static float Res(string name) => GameResourceManager.GetResourceData(name).value;

    static void Click(string text) => Object.FindObjectsOfType<Text>().First(t => t.text == text).GetComponentInParent<Button>().onClick.Invoke();

    [Fact]
    public void ItemsAreBoughtFoundUsedAndTradedAway()
    {
        Unit p = Play("AG_ItemShop");
        var ic = (SK_ItemControl)p.GetSkill(typeof(SK_ItemControl));
        Assert.NotNull(UnitManager.GetInstance().GetUnit("cp").GetSkill(typeof(SK_CustomPassing)));
        Press(KeyCode.D, 75);                      // two coins, the free MiniSave, at the shop (3 gold)
        Press(KeyCode.O);
        Assert.Contains("你买不起！", Texts());
        Assert.Equal(2, Res("Gold"));
        Press(KeyCode.D, 25);                      // the treasure box: 2 gold and two items
        Press(KeyCode.O);
        Click("确定");
        Press(KeyCode.A, 25);
        Press(KeyCode.O);
        Assert.Equal(1, Res("Gold"));
        Assert.Equal("Gold_Flash LevelPortal PortalGun SetCamera Sprint Pistol MiniSave SaveBanner SkipSavepoint Detector",
            string.Join(" ", ic.list.Select(i => i.id)));
        Press(KeyCode.D, 100);                     // the key, then the door it opens
        Press(KeyCode.O);
        Assert.Null(UnitManager.GetInstance().GetUnit("door"));
        Press(KeyCode.D, 30);                      // the sign locked until 3 gold
        Press(KeyCode.O);
        Assert.Empty(Object.FindObjectsOfType<UI_InfoBox>());
        Press(KeyCode.D, 60);                      // 2 gold, the star that opens the first barrier
        Press(KeyCode.A, 55);
        Press(KeyCode.O);
        Assert.Single(Object.FindObjectsOfType<UI_InfoBox>());
        Click("确定");

        // At the sign, the panel's use key uses the selected item (the Detector, confirmed) and opens no box;
        // with no false unit the use fails and the item stays.
        Press(KeyCode.I);
        Press(KeyCode.O);
        Click("确定");
        Engine.Run(90);
        Assert.Empty(Object.FindObjectsOfType<UI_InfoBox>());
        Assert.Contains("当前关卡并没有虚假单位！", Texts());
        Assert.Equal(1, ic.GetItem_ID("Detector").canUseCount);
        Press(KeyCode.D, 120);                     // through the first barrier, stopped at the second (2 stars)
        Assert.InRange(p.GetPos().x, 15, 15.7f);

        GameCamera.CameraMode mode = GameCamera.TGetCameraMode();
        ic.UseItem(ic.GetItem_ID("SetCamera"));
        Assert.NotEqual(mode, GameCamera.TGetCameraMode());
        ic.Select(ic.GetItem_ID("Pistol"));
        Press(KeyCode.A, 2);
        Press(KeyCode.K);
        Press(KeyCode.K);                          // in the cooldown
        Assert.Equal(1, Count("PlayerBullet"));
        Engine.Run(15);
        Press(KeyCode.K);
        Assert.Equal(2, Count("PlayerBullet"));
        Press(KeyCode.I);                          // an item of unlimited uses shows no count
        Assert.Equal(new[] { "x1", "" }, Object.FindObjectsOfType<UI_ItemFrame>().Where(f => f.id.id == "Detector" || f.id.id == "Pistol")
            .OrderBy(f => f.id.id).Select(f => f.countText.text));
    }

    [Fact]
    public void SignsSpeakAndBoxesOpen()
    {
        Play("AG_ItemDialog");
        Assert.Contains("欢迎来到对话关", Texts());  // shown from the start
        Press(KeyCode.D, 50);
        Assert.Contains("前方有信息牌", Texts());
        Press(KeyCode.D, 20);                      // the info sign: its prompt, one box however often O is pressed
        Assert.Contains("按下 [O] 键查看信息", Texts());
        Press(KeyCode.O);
        Press(KeyCode.O);
        Assert.Equal("这是一块信息牌", Object.FindObjectsOfType<UI_InfoBox>().Single().contentText.text);
        Click("确定");
        Press(KeyCode.D, 30);                      // the stone: its description while inside
        Assert.Equal("石碑|石碑上刻着字", Object.FindObjectsOfType<UI_Describe>().Select(d => d.labelText.text + "|" + d.text.text).Single());
        Press(KeyCode.D, 25);                      // the blank stone shows none
        Assert.Empty(Object.FindObjectsOfType<UI_Describe>());
        Press(KeyCode.D, 25);                      // the villager: a box and its dialog, typed out, shown whole, closed
        Press(KeyCode.O);
        Assert.Equal("村民", Object.FindObjectOfType<UI_DialogBox>().nameText.text);
        Press(KeyCode.O);
        Assert.Equal("你好，旅行者！", Object.FindObjectOfType<UI_DialogBox>().contentText.text);
        Press(KeyCode.O);
        Assert.False(UI_DialogBox.IsOpen());
        Click("确定");
        Press(KeyCode.D, 28);                      // the talking sign speaks while the player is at it
        Assert.Equal("我是会说话的牌子", Object.FindObjectOfType<UI_DialogBox>().contentText.text);
        Press(KeyCode.D, 25);                      // the auto sign opens on touch, once
        Assert.False(UI_DialogBox.IsOpen());
        Assert.Equal("碰到就会打开", Object.FindObjectsOfType<UI_InfoBox>().Single().contentText.text);
        Click("确定");
        Press(KeyCode.D, 40);
        Press(KeyCode.A, 40);
        Assert.Empty(Object.FindObjectsOfType<UI_InfoBox>());
    }

    [Fact]
    public void AreasTimersSensorsAndButtonsRunTheirActions()
    {
        Unit p = Play("AG_ItemRun");
        Press(KeyCode.J, 3);                       // the jump trigger skill runs once
        Engine.Run(40);
        Press(KeyCode.J, 3);
        Engine.Run(40);
        Assert.Equal(1, Count("Diamond"));
        Assert.Equal(2, Count("Key"));             // the timer: every second, at most twice
        Press(KeyCode.D, 30);                      // the action area runs once, the trigger area per entry
        Press(KeyCode.A, 30);
        Press(KeyCode.D, 55);
        Press(KeyCode.D, 25);                      // the function area per entry
        Press(KeyCode.A, 25);
        Press(KeyCode.D, 25);
        Assert.Equal((1, 3, 2), (Count("Gold"), Count("Diamond"), Count("Star")));
        for (int i = 0; i < 3; i++)                // the skill runner: its other skills, twice
        {
            Press(KeyCode.D, 30);
            Engine.Run(60);
            Press(KeyCode.A, 30);
        }
        Assert.Contains("(0)", Texts());
        Assert.Contains("当前关卡并没有虚假单位！", Texts());
        Press(KeyCode.D, 100);                     // under the sensor, to the button's side: it stays up
        Assert.Equal(2, Count("Gold"));
        Assert.NotNull(UnitManager.GetInstance().GetUnit("gate"));
        Input.SetKey(KeyCode.J, true);             // onto it from above: the gate is killed
        Engine.Run(8);
        Input.SetKey(KeyCode.J, false);
        Press(KeyCode.D, 8);
        Engine.Run(40);
        Assert.Equal("Button_Destroy_P", UnitManager.GetInstance().GetUnit("btn").GetUnitData().id);
        Assert.Null(UnitManager.GetInstance().GetUnit("gate"));
        Press(KeyCode.D, 70);                      // past the gate, near the launcher: keys come
        Engine.Run(40);
        Assert.True(p.GetPos().x > 13);
        Assert.True(Count("Key") > 2);
    }

    [Fact]
    public void SavePointsPortalsAndGatesTakeThePlayerOn()
    {
        Unit p = Play("AG_ItemHub", "AG_ItemSub");
        Press(KeyCode.D, 25);                      // save at the first save point
        Press(KeyCode.O);
        Press(KeyCode.D, 38);                      // the locked gate: no gold to unlock it
        Press(KeyCode.O);
        Assert.Contains("你买不起！", Texts());
        Press(KeyCode.A, 38);                      // skip to the next save point, which saves (2 of 2)
        Press(KeyCode.K);
        Click("确定");
        Engine.Run(5);
        Assert.Equal((11.52f, 2f), (p.GetPos().x, Res("Save")));
        Press(KeyCode.D, 50);                      // a third save point: over the maximum
        Press(KeyCode.O);
        Assert.Contains("超过最大保存上限！", Texts());
        Press(KeyCode.R);                          // revived at the last save point
        Assert.Equal(11.52f, p.GetPos().x);
        Press(KeyCode.A, 75);                      // the portal to the level L2, and back through L2's portal
        Press(KeyCode.O);
        Engine.Run(120);
        Assert.Equal(("L2", 3.84f), (p.Level.ld.id, p.GetPos().x));
        Press(KeyCode.A, 25);
        Press(KeyCode.O);
        Engine.Run(120);
        Assert.Equal(("L1", 7.68f), (p.Level.ld.id, p.GetPos().x));
        Press(KeyCode.I);                          // the LevelPortal item: the levels been to
        Press(KeyCode.A);
        Press(KeyCode.O);
        Click("侧厅");
        Engine.Run(120);
        Assert.Same(LevelManager.GetLevel("L2"), LevelManager.CurrentLevel);
        Press(KeyCode.A, 25);
        Press(KeyCode.O);
        Engine.Run(120);
        Press(KeyCode.A, 63);                      // the gold, then the gate: unlocked, it starts AG_ItemSub
        Press(KeyCode.O);
        Press(KeyCode.O);
        Engine.Run(60);
        Assert.Equal("agitem-sub", GameData.GetInstance().gid.id);
        Press(KeyCode.D, 50);                      // its editor door
        Press(KeyCode.O);
        Engine.Run(10);
        Assert.True(Scene.IsEditorScene);
    }
}
