using UnityEngine;
using Xunit;

/// <summary>
/// Units, skills and levels, in the game of Data/AG_UnitTest started as Game.LoadGame starts one: a floor of
/// Wall1 (top at y 1.32) under the origin (1.6, 3), a physics unit with SK_CollisionDeath (target "Player") resting
/// on its right end, and two level portals, PortalA placed first and pointing at PortalB.
/// </summary>
public class UnitTests
{
    static Unit StartGame()
    {
        Harness.Fresh();
        string path = Harness.Data("AG_UnitTest");
        GameInfo gi = GameInfo.Create(path);
        gi.gid.LocalPath = path;
        Game.LoadGame(gi, GameLoadInfo.GameLoadMode.Custom, GameMode.None);
        Engine.Step();
        return Unit.GetPlayerUnit();
    }

    [Fact]
    public void UnitWithCollisionDeathDiesWhenThePlayerUnitWalksIntoIt()
    {
        Unit player = StartGame();
        Unit trap = UnitManager.GetInstance().GetUnit("Trap");
        bool died = false;
        trap.AddUnitEventCallback(UnitEvent.Death, () => died = true);
        Engine.Run(60);
        Assert.False(died);

        Input.SetKey(KeyCode.D, true);
        Engine.Run(60);
        Assert.True(died);
        Assert.False(player.IsDeath());
    }

    [Fact]
    public void ATimerWhoseFirstWaitIsLongerThanItsIntervalRunsAfterIt()
    {
        Unit player = StartGame();
        var timer = player.gameObject.AddComponent<CustomSkill_Timer>();
        timer.initRunCD = 1.5f;
        timer.runCD = 1f;
        timer.runMaxCount = 1;
        timer.ada = GameEditor.JsonToData<ActionDataArray>("{\"fd\":[{\"f\":\"VarManager.SetVariable\",\"p\":[null,\"ticks\",1]}]}");
        player.AddSkill(timer);
        Engine.Run(60);
        Assert.Null(VarManager.GetVariableValue("ticks"));
        Engine.Run(60);
        Assert.NotNull(VarManager.GetVariableValue("ticks"));
    }

    [Fact]
    public void AUnitControlRunsItsQueuedStagesInTurn()
    {
        StartGame();
        Unit b = UnitManager.GetInstance().GetUnit("PortalB");
        UnitControl uc = UnitControl.Create_Value(b, UnitControl.ControlMode.Rotate, 0.2f, 360f); // a whole turn
        uc.Add_Value(UnitControl.ControlMode.ScaleX, 0.2f, 2f);
        uc.Add_Vec(UnitControl.ControlMode_Vec.Scale, 0.2f, new Vector2(3, 3));
        Engine.Run(60);
        Assert.Equal(new Vector2(3, 3), b.GetScale());
    }

    [Fact]
    public void SkillOnStartRunsAfterEveryUnitOfTheLevelExists()
    {
        StartGame();
        Engine.Run(2);
        // PortalA's OnStart marks PortalB; PortalB's OnStart takes the portal that marked it as its own target.
        Unit b = UnitManager.GetInstance().GetUnit("PortalB");
        Assert.Equal("PortalA", ((SK_LevelPortal)b.GetSkill(typeof(SK_LevelPortal))).target.ID);
    }
}
