using UnityEngine;
using Xunit;

public class GameArchiveTests
{
    [Fact]
    public void ArchiveSavedForAGameLoadsBackForItAndNotForAnother()
    {
        Harness.Fresh();
        GameData gd = GameEditor.GameFileToGameData(Harness.Data("AG_Demo"));
        gd.gameArchiveIndex = 0;
        gd.Gad.initLevelID = "L2";
        gd.Gad.time = 120;
        GameArchive.Save(gd);
        PlayerPrefs.Reload();

        GameData again = GameEditor.GameFileToGameData(Harness.Data("AG_Demo"));
        again.gameArchiveIndex = 0;
        GameData other = GameEditor.GameFileToGameData(Harness.Data("AG_Demo"));
        other.gameArchiveIndex = 0;
        other.egid.id = "another-game";

        Assert.Equal("L2", again.Gad.initLevelID);
        Assert.Null(other.Gad.initLevelID);
    }
}
