/*
 * Reads the AG_Demo game folder into GameData through GameEditor.GameFileToGameData and checks its
 * names, levels, a placed unit's position, rotation and scale, and a trigger. The second test
 * turns the trigger array into encrypted JSON with XJson and the level array into plain JSON. It
 * reads both back with JsonToData and checks that the entries keep their own classes.
 */
using Xunit;

public class GameFileTests
{
    [Fact]
    public void GameFolderLoadsWithItsLevelsPlacedUnitsAndTriggers()
    {
        Harness.Fresh();
        GameData gd = GameEditor.GameFileToGameData(Harness.Data("AG_Demo"));
        GameData.SetInstance(gd);
        gd.LoadData(false);

        Assert.Equal("Demo", gd.gid.name);
        Assert.Equal("demo-1", gd.egid.id);
        Assert.Equal(new[] { "L1", "L2" }, System.Array.ConvertAll(gd.lda.ldArray, l => l.id));
        PlaceUnitData spikes = gd.lda.ldArray[0].puda.pudArray[1];
        Assert.Equal("Spikes", gd.uda.GetUnitData(spikes.udID).id);
        Assert.Equal((3f, 1f, 2f, 90f, 2f), (spikes.pos.x, spikes.pos.y, spikes.pos.z, spikes.rotate, spikes.scale.x));
        TriggerData td = gd.tda.GetData<TriggerData>("jumpCounter");
        Assert.Equal("Game.E_PlayerJump", td.eventData.fdArray[0].function);
        Assert.IsType<ConditionDataArray>(td.conditionData);
    }

    [Fact]
    public void DataArrayEntriesComeBackAsTheirOwnClassAfterARoundTrip()
    {
        Harness.Fresh();
        GameData gd = GameEditor.GameFileToGameData(Harness.Data("AG_Demo"));

        // JsonToData is given the XEncrypt output here and plain JSON on the level array below,
        // and the test expects it to read both.
        TriggerDataArray tda = GameEditor.JsonToData<TriggerDataArray>(XJson.XEncrypt(XJson.ToJson(gd.tda)));

        TriggerData td = Assert.IsType<TriggerData>(tda.da[0]);
        Assert.IsType<EventDataArray>(td.eventData);
        Assert.Equal("VarManager.ContainsVariable", td.conditionData.fdArray[0].function);
        Assert.IsType<LevelData>(GameEditor.JsonToData<LevelDataArray>(XJson.ToJson(gd.lda)).da[1]);
    }
}
