/// <summary>
/// How the next game scene is to be loaded and played.
/// </summary>
public class GameLoadInfo
{
    public enum GameLoadMode
    {
        None,
        Game,
        Custom,
        Custom_Net,
        Test,
        MP,
        World
    }

    public GameLoadMode loadMode;
    public GameMode gameMode;
    public bool isRestart;
    public bool clearGameArchiveData;
    /// <summary>The users whose recordings are played beside the player.</summary>
    public string[] uRecArray;
    public bool unUseWroldItem;
}
