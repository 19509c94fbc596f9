using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The loading scene and the credits' trigger functions.</summary>
public class RemainingTests
{
    [Fact]
    public void ASceneChangeShowsTheLoadingSceneUntilItsDelayHasPassed()
    {
        Harness.Fresh();
        Scene.LoadScene("MainMenu", 0);
        Engine.Step();
        Scene.LoadScene("MainMenu", 0.1f);
        Engine.Run(2);
        // The menu is gone; a change of 0.25 s or less shows a tip and the spike at 0, not the character.
        Assert.True(Scene.IsLoadScene);
        Assert.Null(Object.FindObjectOfType<UI_MainMenu>());
        Assert.Null(Object.FindObjectOfType<LoadAnimation>());
        Assert.Equal(0, GameObject.Find("Spike").transform.position.x);
        Assert.False(string.IsNullOrEmpty(Object.FindObjectOfType<Text>().text));

        Engine.Run(10);
        Assert.False(Scene.IsLoadScene);
        Assert.NotNull(Object.FindObjectOfType<UI_MainMenu>());
        Assert.Null(GameObject.Find("Spike"));
    }

    [Fact]
    public void ALevelsTriggersShowTheCreditsPageByPage()
    {
        Harness.Fresh();
        string path = Harness.Data("AG_Credits");
        GameInfo gi = GameInfo.Create(path);
        gi.gid.LocalPath = path;
        Game.LoadGame(gi, GameLoadInfo.GameLoadMode.Custom, GameMode.None);
        Engine.Run(40);
        Unit board = Object.FindObjectsOfType<Unit>().Single(u => u.name == "Wall2");

        // Key E: ExpressGratitude.EGCreate moves the board on and shows the next page of Tool/EG there.
        for (int i = 0; i < 2; i++)
        {
            Input.SetKey(KeyCode.E, true);
            Engine.Step();
            Input.SetKey(KeyCode.E, false);
            Engine.Step();
        }
        Assert.Equal(3.2f + 12, board.GetPos().x, 2);
        var shown = Object.FindObjectsOfType<UI_FloatingText>().Select(t => t.uiText.text).ToList();
        Assert.Contains("\n\n（鸣谢名单）", shown);
        Assert.Contains("谢谢观看\n鸣谢列表大概每月更新一次", shown);

        // With two units a page takes two entries: the page that meets the list's end still shows the one it took.
        UnitGroup.lastCreatedUnitGroup.Add(Object.FindObjectsOfType<Unit>().First(u => u != board));
        ExpressGratitude.LoadEG(UnitGroup.lastCreatedUnitGroup);
        Input.SetKey(KeyCode.E, true);
        Engine.Step();
        Input.SetKey(KeyCode.E, false);
        Engine.Step();
        Assert.Equal(2, Object.FindObjectsOfType<UI_FloatingText>().Count(t => t.uiText.text == "\n\n（鸣谢名单）"));
    }
}
