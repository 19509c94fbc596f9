using UnityEngine;

/// <summary>
/// 游戏世界
/// A game world is a game (in world mode) whose levels hold gates (SK_LoadGame) into other games, its
/// world levels. ToGameWorld starts the world; a gate starts a world level with the world kept in
/// gameWorldData; when that level is won or left, SaveClearanceData puts its result (and where the player
/// goes on from) into the world's archive, and ToGameWorld() goes back into the world.
/// </summary>
public static class GameWorld
{
    /// <summary>
    /// The game data of the world being played (null outside a world).
    /// </summary>
    public static GameData gameWorldData;

    /// <summary>
    /// The game name (file name without "AG_") of the world level last entered through a gate.
    /// </summary>
    public static string lastGameName;

    /// <summary>
    /// Where a world level returns to instead of going on to the next one (null: it goes on when
    /// there is a next level).
    /// </summary>
    public static GameData.NextGameInfo levelReturnInfo;

    /// <summary>
    /// The load mode the world was started with, used again when going back into it.
    /// </summary>
    static GameLoadInfo.GameLoadMode worldLoadMode = GameLoadInfo.GameLoadMode.Game;
    static string worldFilePath;
    static string worldFileName;

    /// <summary>
    /// A world is being played (the world itself or one of its levels).
    /// </summary>
    public static bool IsGameWorld
    {
        get { return gameWorldData != null; }
    }

    /// <summary>
    /// The game being played is the world itself.
    /// </summary>
    public static bool IsWorldMode
    {
        get { return gameWorldData != null && GameData.GetInstance() == gameWorldData; }
    }

    /// <summary>
    /// The game being played is a level of the world (entered through a gate).
    /// </summary>
    public static bool IsGameWorldLevel
    {
        get { return gameWorldData != null && GameData.GetInstance() != null && GameData.GetInstance() != gameWorldData; }
    }

    /// <summary>
    /// The id of the world being played, or null.
    /// </summary>
    public static string GetGameWorldID()
    {
        if (gameWorldData == null || gameWorldData.gid == null)
        {
            return null;
        }
        return gameWorldData.gid.id;
    }

    /// <summary>
    /// Starts the world game AG_ folder fileName in filePath (or the folder filePath when fileName is
    /// null) with its archive (slot 0).
    /// </summary>
    public static void ToGameWorld(string filePath, string fileName, GameLoadInfo.GameLoadMode lm)
    {
        GameData gd = GameEditor.GameFileToGameData(filePath, fileName);
        if (gd == null || gd.IsNullData())
        {
            UI_InfoBox.Create("无法进入游戏", "游戏文件不存在或不完整！");
            return;
        }
        worldLoadMode = lm;
        worldFilePath = filePath;
        worldFileName = fileName;
        StartWorld(gd, null);
    }

    /// <summary>
    /// Goes back into the world from one of its levels: the world is read again from its folder and keeps
    /// its archive (where the player went in, the clearance data of its levels).
    /// </summary>
    public static void ToGameWorld()
    {
        if (gameWorldData == null || gameWorldData.gid == null)
        {
            Game.Quit();
            return;
        }
        GameData gd = worldFilePath != null ? GameEditor.GameFileToGameData(worldFilePath, worldFileName) : null;
        if (gd == null || gd.IsNullData())
        {
            gd = gameWorldData;
        }
        StartWorld(gd, gameWorldData);
    }

    static void StartWorld(GameData gd, GameData lastWorld)
    {
        if (lastWorld != null && lastWorld != gd)
        {
            gd.gameArchiveDataArray = lastWorld.gameArchiveDataArray;
            gd.gameArchiveIndex = lastWorld.gameArchiveIndex;
            gd.Gad = lastWorld.Gad;
        }
        else
        {
            GameArchiveArrayData gaa = GameArchiveArray.Load(gd);
            if (gaa == null)
            {
                gaa = GameArchiveArrayData.Create();
            }
            gd.gameArchiveDataArray = gaa;
            gd.gameArchiveIndex = 0;
        }
        levelReturnInfo = null;
        gameWorldData = gd;
        Scene.LoadGameScene(gd);
        Game.gli.loadMode = worldLoadMode;
        Game.gli.gameMode = GameMode.World;
    }

    /// <summary>
    /// Puts the result of a world level (gd.Cd, its best by stars kept, with the fastest time of all its
    /// clears) into the world's archive and, when the player goes on to the level of ngi, moves the world's
    /// start to that level's gate; then saves the world's archive.
    /// </summary>
    public static void SaveClearanceData(GameData gd, GameData.NextGameInfo ngi)
    {
        if (gameWorldData == null || gd == null || gd == gameWorldData)
        {
            return;
        }
        GameArchiveData wgad = gameWorldData.Gad;
        GameArchiveData.ClearanceData cd = gd.Cd;
        if (cd != null && cd.gameID != null)
        {
            GameArchiveData.ClearanceData old = wgad.GetClearanceData(cd.gameID);
            // The fastest time of all the clears is kept, whichever result is kept.
            cd.fastestTime = old != null && old.fastestTime > 0 ? Mathf.Min(old.fastestTime, cd.useTime) : cd.useTime;
            if (old == null || cd.star >= old.star)
            {
                wgad.AddClearanceData(cd);
            }
            else
            {
                old.fastestTime = cd.fastestTime;
            }
        }
        if (ngi != null && ngi.returnLevelID != null)
        {
            wgad.initLevelID = ngi.returnLevelID;
            wgad.initPoint = VectorData.Create(ngi.returnPos);
        }
        wgad.autoClear = false;
        GameArchive.Save(gameWorldData);
    }
}
