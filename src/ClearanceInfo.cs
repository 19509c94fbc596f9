/// <summary>
/// One clear of a level: what the game uploads with "&lt;SGI_C&gt;" (v, time, grds, cc, ct) and one entry of a
/// ranking list (n, u, t, r), which the server also returns as the player's own best clear ([SGI]).
/// </summary>
public class ClearanceInfo
{
    /// <summary>
    /// The player's name.
    /// </summary>
    public string n;
    /// <summary>
    /// The player's user id.
    /// </summary>
    public string u;
    /// <summary>
    /// The ranked value: the clear time in seconds (in a team room, the number of saves).
    /// </summary>
    public float t;
    /// <summary>
    /// The rank, from 1.
    /// </summary>
    public int r;
    /// <summary>
    /// Deaths on the way.
    /// </summary>
    public int d;

    /// <summary>
    /// The level version that was cleared.
    /// </summary>
    public int v;
    /// <summary>
    /// The clear time as played, in seconds.
    /// </summary>
    public float time;
    /// <summary>
    /// The game resources at the end (deaths, saves, collected items).
    /// </summary>
    public GameResourceData[] grds;
    /// <summary>
    /// How often and for how long the level was changed while playing (Game.changeCount, changeTime_T).
    /// </summary>
    public int cc;
    public float ct;
}
