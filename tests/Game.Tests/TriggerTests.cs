using Xunit;

public class TriggerTests
{
    static GameData Start()
    {
        Harness.Fresh();
        VarManager.varDataDic.Clear();
        GameData gd = GameEditor.GameFileToGameData(Harness.Data("AG_Demo"));
        GameData.SetInstance(gd);
        return gd;
    }

    [Fact]
    public void TriggerRunsItsActionWhenItsEventIsRaisedOnlyIfItsConditionHolds()
    {
        GameData gd = Start();
        gd.tda.RegisterEvent();

        Game.OnPlayerJump();
        bool ranWithoutOpen = VarManager.varDataDic.ContainsKey("jumps");
        VarManager.varDataDic["open"] = true;
        Game.OnPlayerJump();
        gd.tda.Init();

        Assert.False(ranWithoutOpen);
        Assert.Equal(1, VarManager.varDataDic["jumps"]);
    }

    [Fact]
    public void VariableSetByOneActionIsReadByTheNext()
    {
        GameData gd = Start();

        gd.tda.GetData<TriggerData>("sum").Run();

        Assert.Equal(6, VarManager.varDataDic["b"]);
    }
}
