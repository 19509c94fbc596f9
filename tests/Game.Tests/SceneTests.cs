using UnityEngine;
using Xunit;

public class SceneTests
{
    [Fact]
    public void GameSceneLoadEndsTheOldSceneFirstAndStartsTheGameOnItsGameData()
    {
        Harness.Fresh();
        Scene.LoadScene("MainMenu", 0);
        Engine.Step();
        string path = Harness.Data("AG_UnitTest");

        // As Game.LoadGame: the game data is handed over after the call.
        GameData gd = GameEditor.GameFileToGameData(path);
        Scene.LoadGameScene(null).gameGD = gd;
        Engine.Step();
        Game first = Game.GetInstance();
        Assert.Same(gd, GameData.GetInstance());
        Assert.NotNull(Unit.GetPlayerUnit());

        // The old Game lets go of its instance in OnDisable; the new one takes it in Awake.
        GameData gd2 = GameEditor.GameFileToGameData(path);
        Scene.LoadGameScene(null).gameGD = gd2;
        Engine.Step();
        Assert.False(first);
        Assert.NotNull(Game.GetInstance());
        Assert.Same(gd2.lda.ldArray[0], LevelManager.CurrentLevel.ld);
    }
}
