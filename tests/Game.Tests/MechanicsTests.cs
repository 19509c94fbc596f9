using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Level mechanics: the games of Data/AG_Mech*, started as Game.LoadGame starts a custom
/// game. Each unit is found by its placed ID (the level files list them).
/// </summary>
public class MechanicsTests
{
    static Unit Start(string game)
    {
        Harness.Fresh();
        string path = Harness.Data(game);
        GameInfo gi = GameInfo.Create(path);
        gi.gid.LocalPath = path;
        Game.LoadGame(gi, GameLoadInfo.GameLoadMode.Custom, GameMode.None);
        Engine.Run(30);
        return Unit.GetPlayerUnit();
    }

    static Unit U(string id) => UnitManager.GetInstance().GetUnit(id);

    static Unit[] Units(string data) => Object.FindObjectsOfType<Unit>().Where(u => u.UD.id == data).ToArray();

    static void Press(KeyCode key, int frames)
    {
        Input.SetKey(key, true);
        Engine.Run(frames);
        Input.SetKey(key, false);
        Engine.Step();
    }

    [Fact]
    public void MovingUnitsMoveAndGoBackWhenThePlayerRevives()
    {
        Unit player = Start("AG_MechMove");
        float line = U("line").GetXPos(), ride = U("rider").GetXPos() - U("cyc").GetXPos();
        Vector2 body = U("line2").GetPos();
        Engine.Run(60);

        Assert.Equal(line + 1, U("line").GetXPos(), 1);
        Assert.Equal(body.x + 1, U("line2").GetXPos(), 1);               // with a rigidbody too, along its angle
        Assert.Equal(body.y, U("line2").GetYPos(), 2);
        // The path mover was given a wall as its first node: it follows the path from the node it stands on.
        Assert.True(U("gear").GetXPos() > 13);
        Assert.Equal(ride, U("rider").GetXPos() - U("cyc").GetXPos(), 0.15);
        Assert.Equal(7.33f, U("box0").GetXPos(), 2);
        Assert.Equal(new Vector2(21.12f, 4.57f), U("box2").GetPos());
        // The box dropped onto the falling block went down with it to the floor; the block is back.
        Assert.True(U("box1").GetYPos() < 2);
        Assert.Equal(3f, U("fall").GetYPos(), 2);

        // Under the spike: it drops and kills; the revive puts the spike and the movers back.
        player.SetPos(new Vector2(10.24f, 0.79f));
        Engine.Run(40);
        Assert.True(player.IsDeath());
        Press(KeyCode.R, 1);
        Assert.Equal(4f, U("spike").GetYPos(), 2);
        Assert.Equal(1f, U("line").GetXPos(), 1);
        Assert.Equal(12f, U("gear").GetXPos(), 1);
    }

    [Fact]
    public void PlayerMovementModifiersChangeHowThePlayerUnitMoves()
    {
        Unit player = Start("AG_MechPlayer");
        // The spring throws the player up; in the no-jumping zone the jump key does nothing; in the jump region
        // four jumps climb past where a double jump gets; the conveyer belt carries the player to its end.
        player.SetPosAndClearForce(new Vector2(3.2f, 0.79f));
        Engine.Run(20);
        Assert.True(player.GetYPos() > 2.5f);

        player.SetPosAndClearForce(new Vector2(22.4f, 0.79f));
        Engine.Run(10);
        Press(KeyCode.J, 10);
        Assert.Equal(0.79f, player.GetYPos(), 2);

        player.SetPosAndClearForce(new Vector2(9.88f, 0.79f));
        Engine.Run(10);
        for (int i = 0; i < 4; i++) Press(KeyCode.J, 8);
        Assert.True(player.GetYPos() > 3.5f);

        player.SetPosAndClearForce(new Vector2(35.84f, 0.79f));
        Engine.Run(60);
        Assert.True(player.GetXPos() > 36.5f);

        // The sprint skill dashes its whole distance along the floor the unit stands on.
        player.SetPosAndClearForce(new Vector2(30f, 0.79f));
        Engine.Run(10);
        player.AddSkill(typeof(SK_Sprint)).Run();
        Engine.Run(20);
        Assert.Equal(33f, player.GetXPos(), 1);

        // The gravity switch makes the player fall up to the ceiling; the box lying in it (by mistake) stays down.
        player.SetPosAndClearForce(new Vector2(14.08f, 0.79f));
        Engine.Run(90);
        Assert.True(player.GetYPos() > 12);
        Assert.Equal(0.89f, U("box").GetYPos(), 2);
    }

    [Fact]
    public void HazardsHurtAndHideAndSpawnersMakeUnits()
    {
        Unit player = Start("AG_MechHazard");
        Engine.Run(120);
        // Three boxes made and no more; the laser beam reaches the wall; the flashing brick let its box fall, the
        // hidden one holds its box; the initially hidden unit is off; the launcher fires.
        Assert.Equal(3, Units("M_Box").Count(u => u.GetXPos() == 25.6f));
        Assert.Equal(16.04f, Units("Laser_")[0].GetXPos(), 2);
        Assert.True(U("fbox").GetYPos() < 8);
        Assert.Equal(8.57f, U("hbox").GetYPos(), 2);
        Assert.False(U("ghost").gameObject.activeSelf);
        Assert.NotEmpty(Units("Bullet"));

        // The turret aims at the player in its range, and lets go of it out of range even while turned.
        SK_LaunchUnit_RI turret = (SK_LaunchUnit_RI)U("turret").GetSkill(typeof(SK_LaunchUnit_RI));
        player.SetPosAndClearForce(new Vector2(14f, 0.79f));
        Engine.Run(10);
        Assert.Same(player, turret.CurrentTarget);
        player.SetPosAndClearForce(new Vector2(17.6f, 0.79f));
        Engine.Run(2);
        Assert.Null(turret.CurrentTarget);

        // The water's oxygen runs out and kills; the revive clears the bullets; the hot trap kills when it glows.
        player.SetPosAndClearForce(new Vector2(12.8f, 0.79f));
        Engine.Run(60);
        Assert.Equal("氧气：0.5", Object.FindObjectsOfType<UnityEngine.UI.Text>().Single(t => t.text.StartsWith("氧气")).text);
        Engine.Run(40);
        Assert.True(player.IsDeath());
        Press(KeyCode.R, 1);
        Assert.Empty(Units("Bullet"));

        player.SetPosAndClearForce(new Vector2(1.92f, 0.79f));
        Engine.Run(180);
        Assert.True(player.IsDeath());
    }

    [Fact]
    public void AreasRemakeUnitsAndHoldTheCamera()
    {
        Unit player = Start("AG_MechArea");
        // The camera switch and the detector, as their items run them.
        player.AddSkill(typeof(SK_SetCamera)).Run();
        Assert.Equal(GameCamera.CameraMode.LockLevel, GameCamera.TGetCameraMode());
        player.AddSkill(typeof(SK_Detector)).Run();
        Engine.Run(70);
        Assert.True(((SK_FalseUnit)U("fake").GetSkill(typeof(SK_FalseUnit))).permanentDisplay);

        // The display area holds the camera while the player is in it; a coin taken in it comes back after.
        player.SetPosAndClearForce(new Vector2(5.12f, 0.79f));
        Engine.Run(5);
        Assert.Equal(GameCamera.CameraMode.LockRect, GameCamera.TGetCameraMode());
        Assert.Null(U("coin1"));
        player.SetPosAndClearForce(new Vector2(10.8f, 0.79f));
        Engine.Run(10);
        Assert.Equal(GameCamera.CameraMode.LockLevel, GameCamera.TGetCameraMode());
        Assert.NotNull(U("coin1"));

        // The launcher in the active region waits for the player.
        Assert.Empty(Units("Bullet"));
        player.SetPosAndClearForce(new Vector2(13f, 0.79f));
        Engine.Run(100);
        Assert.NotEmpty(Units("Bullet"));

        // The reset area (linked by mistake to a wall) makes the coin taken in it again after a revive.
        player.SetPosAndClearForce(new Vector2(23.36f, 0.79f));
        Engine.Run(5);
        Assert.Null(U("coin3"));
        player.Kill();
        Press(KeyCode.R, 1);
        Assert.NotNull(U("coin3"));

        // An area linked to itself resets once on the revive and returns.
        player.SetPosAndClearForce(new Vector2(36.48f, 0.79f));
        Engine.Run(5);
        Assert.Null(U("coin4"));
        player.Kill();
        Press(KeyCode.R, 1);
        Assert.NotNull(U("coin4"));
    }

    [Fact]
    public void ContactsReachBothBodiesPassOneWayOnlyFromBelowAndTeleportsGiveNoVelocity()
    {
        Unit player = Start("AG_MechContact");
        // The pistol's bullet hits the monster, whose handler kills the bullet first: the bullet still gets the
        // contact, and its damage kills the monster.
        player.AddSkill(typeof(SK_BulletLaunch)).Run();
        Engine.Run(60);
        Assert.Null(U("mon"));

        // Jumped through from below, the player lands on the moving platform; it sinks and stops on the floor.
        player.SetPosAndClearForce(new Vector2(12.74f, 0.79f));
        Engine.Run(5);
        Press(KeyCode.J, 15);
        Engine.Run(60);
        Assert.Equal(0.88f, U("mplat").GetYPos(), 2);
        Assert.Equal(1.29f, player.GetYPos(), 2);

        // The falling block is put back up under the player, who stays on it.
        player.SetPosAndClearForce(new Vector2(17.54f, 2.1f));
        Engine.Run(70);
        Assert.True(U("fall").GetYPos() > 1.1f);
        Assert.Equal(0.47f, player.GetYPos() - U("fall").GetYPos(), 2);

        // It lands again with the player on it: both are pushed out along their contact, not sideways.
        float x = player.GetXPos();
        Engine.Run(30);
        Assert.Equal(17.28f, U("fall").GetXPos(), 3);
        Assert.InRange(U("fall").GetYPos(), 0.95f, 0.96f);
        Assert.Equal(x, player.GetXPos(), 3);
        Assert.Equal(0.47f, player.GetYPos() - U("fall").GetYPos(), 2);

        // Under the dropping block the player is pushed out beside it on the floor, not into the floor, and walks on.
        player.SetPosAndClearForce(new Vector2(20.54f, 0.79f));
        Engine.Run(90);
        Assert.Equal(20.85f, player.GetXPos(), 2);
        Assert.Equal(0.79f, player.GetYPos(), 2);
        Press(KeyCode.D, 30);
        Assert.True(player.GetXPos() > 21.5f);
    }

    [Fact]
    public void TargetTypeQueriesMatchAnyTypeAllTermsOrNone()
    {
        Assert.True(TargetTypeManager.Detection("Obstacle,U", "Player,Obstacle"));
        Assert.False(TargetTypeManager.Detection("Obstacle,U", "Player,Monster"));
        Assert.True(TargetTypeManager.Detection("Obstacle,PU", "&PU,Obstacle,!Box"));
        Assert.False(TargetTypeManager.Detection("Box,Obstacle,PU", "&PU,Obstacle,!Box"));
        Assert.True(TargetTypeManager.Detection("Box", null));
    }
}
