using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheOfficialListHoldsTheBundledLevelsAndTheWorldStartsWithAPlayerUnit()
    {
        Harness.Fresh();
        // As a new program on a new data folder: no earlier test's menu has unpacked (or found) the levels.
        typeof(UI_MainMenu).GetField("loadGameFileEnd", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Scene.LoadScene("MainMenu", 0);
        Engine.Step();

        // 官方关卡: the bundled GameFile.zip is unpacked, then the list fills one box every 0.1 s.
        GameObject.Find("WorldButton").GetComponent<Button>().onClick.Invoke();
        Engine.Run(60);
        UI_GameInfoBox[] boxes = Object.FindObjectsOfType<UI_GameInfoBox>();
        Assert.Equal(new[] { "World", "NewWorld" }, boxes.Select(b => b.gi.gid.id));

        boxes[0].GetComponent<Button>().onClick.Invoke();
        Engine.Run(5);
        Assert.True(Scene.IsGameScene);
        Assert.True(GameWorld.IsWorldMode);
        Assert.Equal("World", GameData.GetInstance().gid.id);
        Assert.NotNull(Unit.GetPlayerUnit());
        Assert.Same(LevelManager.CurrentLevel, Unit.GetPlayerUnit().Level);
    }
}
