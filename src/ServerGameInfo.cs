/// <summary>
/// What the game's server knows of a level ([SGI], and with each level of a server listing): its statistics, the
/// logged-in player's relation to it, and the online server for it.
/// </summary>
public class ServerGameInfo
{
    /// <summary>
    /// The online server of the level.
    /// </summary>
    public ServerInfo si;
    /// <summary>
    /// The logged-in player's best clear; null when not cleared.
    /// </summary>
    public ClearanceInfo ci;
    public WorldRecordInfo wri;

    /// <summary>
    /// The version of the level on the server.
    /// </summary>
    public int ver;
    /// <summary>
    /// The level updates itself when the server has a newer version.
    /// </summary>
    public bool autoUpdate;
    public long fileSize;

    public int downloadTimes;
    public int clearanceTimes;
    public int like;
    public int fansCount;
    /// <summary>
    /// Average clear time and deaths of the clears.
    /// </summary>
    public float timeAVG;
    public float deathAVG;
    /// <summary>
    /// Tags, separated by ",".
    /// </summary>
    public string tag;
    /// <summary>
    /// The names of the users who recommend the level, separated by "&amp;".
    /// </summary>
    public string ru;

    public bool isLike;
    public bool isDisLike;
    public bool isLikeUser;
    public bool isClearance;
    /// <summary>
    /// The player's favourite folders that hold the level; null when none.
    /// </summary>
    public string[] favorites;

    /// <summary>
    /// Clearance rate: clears per download, 0..1.
    /// </summary>
    public float GetCR()
    {
        if (downloadTimes <= 0)
        {
            return 0f;
        }
        float cr = (float)clearanceTimes / downloadTimes;
        if (cr > 1f)
        {
            cr = 1f;
        }
        return cr;
    }

    /// <summary>
    /// The clearance rate as a whole percentage, e.g. "45%".
    /// </summary>
    public string GetCRText()
    {
        return (int)(GetCR() * 100) + "%";
    }

    public int GetLike()
    {
        return like;
    }
}
