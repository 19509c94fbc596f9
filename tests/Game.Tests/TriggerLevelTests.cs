using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Levels whose triggers run in the game started from the main menu. The triggers show what they did by
/// creating marker units (walls) at places that stand for an event or a value.
/// </summary>
public class TriggerLevelTests
{
    /// <summary>From the main menu, as the custom challenge (自定义挑战) that the menu's button starts.</summary>
    static void Play(string level)
    {
        string files = Path.Combine(Harness.Fresh(), "GameFile");
        string dest = Path.Combine(files, "自定义挑战", "AG_CP");
        Directory.CreateDirectory(dest);
        foreach (string f in Directory.GetFiles(Harness.Data(level))) File.Copy(f, Path.Combine(dest, Path.GetFileName(f)));
        Directory.CreateDirectory(Path.Combine(files, "官方", "世界关卡", "AG_World"));
        Directory.CreateDirectory(Path.Combine(files, "官方", "新世界", "AG_NewWorld"));
        Scene.LoadScene("MainMenu", 0);
        Engine.Run(5);
        Click("CPButton");
        Engine.Run(60);
    }

    static void Click(string name)
    {
        GameObject.Find(name).GetComponent<Button>().onClick.Invoke();
        Engine.Step();
    }

    static void Press(KeyCode key, int frames = 1)
    {
        Input.SetKey(key, true);
        Engine.Run(frames);
        Input.SetKey(key, false);
        Engine.Run(5);
    }

    /// <summary>"x,y" of every unit of that name, sorted.</summary>
    static string[] At(string name) => Object.FindObjectsOfType<Unit>().Where(u => u.name == name)
        .Select(u => $"{u.transform.position.x:0.##},{u.transform.position.y:0.##}").OrderBy(s => s).ToArray();

    [Fact]
    public void EventsRunTheirTriggers()
    {
        Play("AG_TrigEvents");
        Input.SetMousePosition(new Vector3(300, 300));
        Press(KeyCode.Mouse0);
        Press(KeyCode.Mouse0);
        Press(KeyCode.D, 40);
        Press(KeyCode.A, 40);
        Engine.Run(60);
        foreach (KeyCode k in new[] { KeyCode.T, KeyCode.G, KeyCode.K, KeyCode.J, KeyCode.P, KeyCode.L, KeyCode.X }) Press(k);
        Engine.Run(60);
        Press(KeyCode.R);
        Engine.Run(60);

        // start, start (delay), level enter; pause, recovery; jump, item added, item used; deaths, revives
        Assert.Equal(new[] { "1,8", "2,8", "3,8" }, At("Wall2"));
        Assert.Equal(new[] { "3.2,0.96", "4,8", "5,8" }, At("Wall3"));
        Assert.Equal(new[] { "14,8", "15,8", "6,8" }, At("Wall4"));
        Assert.Equal(new[] { "10,8", "7,8", "8,8", "9,8" }, At("Wall5"));
        // task done and its event, then the player's death as a unit death (above where the player died)
        string[] w6 = At("Wall6");
        Assert.Equal(3, w6.Length);
        Assert.Subset(w6.ToHashSet(), new[] { "1,10", "2,10" }.ToHashSet());
        // move end; contact start, stay, end, two touches where the mouse is, a touch on a unit
        Assert.Equal(new[] { "6,10", "6,11" }, At("Wall7"));
        string[] w8 = At("Wall8");
        Assert.Equal(6, w8.Length);
        Assert.Subset(w8.ToHashSet(), new[] { "11,8", "12,8", "13,8", "16,8" }.ToHashSet());
        // CustomSkill_Timer: three runs, one step right each
        Assert.Equal(new[] { "15,6" }, At("Ticker"));
    }

    [Fact]
    public void ConditionsCompareAndJoinByAndOr()
    {
        Play("AG_TrigConditions");
        Press(KeyCode.M);

        Assert.Equal(new[] { "0,8", "11,8", "12,8", "14,8", "15,8", "2,8", "4,8", "6,8", "7,8", "8,8", "9,8" }, At("Wall2"));
        Assert.Empty(At("Wall3"));
        Assert.Equal(new[] { "0,10" }, At("Wall4"));
        Assert.Empty(At("Wall5"));
    }

    [Fact]
    public void ActionsTakeNestedValuesAndSelectedUnits()
    {
        Play("AG_TrigActions");
        foreach (KeyCode k in new[] { KeyCode.B, KeyCode.B, KeyCode.C, KeyCode.C, KeyCode.H, KeyCode.Z, KeyCode.V }) Press(k);

        Assert.Equal(new[] { "10,8", "2,10", "3,9" }, At("Wall2"));
        Assert.Equal(new[] { "2,12", "3,13", "5,14", "6,15" }, At("Wall3"));
        Assert.Equal(new[] { "12,18", "2,16", "2.5,17" }, At("Wall4"));
        Assert.Equal(new[] { "6,20", "7,21" }, At("Wall5"));
        Assert.Equal(new[] { "10,6", "11,6", "9,6" }, At("Wall6"));
        Assert.Equal(new[] { "1,3", "3,4", "5,3", "6,3", "7,3" }, At("Wall7"));
        Assert.Equal(new[] { "1,23", "10,24", "10,24", "11,24", "12,24", "13,24", "2,23", "3,23", "4,24" }, At("Wall8"));
        Assert.NotNull(GameObject.Find("UI_WinPanel"));
    }

    [Fact]
    public void VariablesOfEveryKindAndTheSavedOneComesBack()
    {
        Play("AG_TrigVars");
        Assert.Equal(new[] { "3,8", "3,9" }, At("Wall2"));
        Assert.Equal(new[] { "2,10", "4,10", "6,10" }, At("Wall3"));
        Assert.Equal(new[] { "5,11", "7,11", "8,12", "9,11" }, At("Wall4"));
        Assert.Equal(new[] { "4,14", "8,14", "9,13" }, At("Wall5"));
        Assert.Equal(new[] { "10,15", "3,16", "3,17", "5,17" }, At("Wall6"));
        Assert.Equal(new[] { "0,18" }, At("Wall7"));

        Press(KeyCode.Q);
        Press(KeyCode.Escape);
        Click("ReturnButton");
        Engine.Run(10);
        Click("CPButton");
        Engine.Run(60);
        Assert.Equal(new[] { "5,18" }, At("Wall7"));
    }

    [Fact]
    public void ClosedTriggerWaitsOneShotRunsOnceFailedConditionStopsActions()
    {
        Play("AG_TrigRules");
        foreach (KeyCode k in new[] { KeyCode.A, KeyCode.G, KeyCode.O, KeyCode.A, KeyCode.C, KeyCode.A }) Press(k);

        Assert.Equal(3, At("Wall2").Length);
        Assert.Single(At("Wall3"));
        Assert.Equal(5, At("Wall4").Length);
        Assert.Empty(At("Wall5"));
        Assert.Equal(6, At("Wall6").Length);
    }

    [Fact]
    public void ASavedClosedTriggerOpenedLaterRunsOnUnitEvents()
    {
        Play("AG_TrigLate");
        Press(KeyCode.J, 10);
        Engine.Run(60);
        Assert.Empty(At("Wall8"));

        Press(KeyCode.K); // TriggerData.Open: the landing after the jump runs it
        Press(KeyCode.J, 10);
        Engine.Run(60);
        Assert.Equal(new[] { "11,8" }, At("Wall8"));
    }

    [Fact]
    public void ATriggersTitledTimerCountsDownInItsWindowAndTheWindowGoesWhenItEnds()
    {
        Play("AG_TrigTimer");
        UI_TimerWindow tw = Object.FindObjectOfType<UI_TimerWindow>();
        Assert.Equal(("逃离倒计时", "9"), (tw.label.text, tw.time.text));
        Engine.Run(600);
        Assert.Null(Object.FindObjectOfType<UI_TimerWindow>());
    }
}
