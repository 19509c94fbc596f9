/// <summary>
/// The ranking list of a level, best first.
/// </summary>
public class RankingList
{
    public GameInfoData gid;
    public ClearanceInfo[] cis;
    /// <summary>
    /// The logged-in player's rank in the list; 0 when not in it.
    /// </summary>
    public int playerRanking;

    /// <summary>
    /// Asks the server for the first count entries of the level's ranking ("[RL]", label "R" when the level ranks
    /// in reverse); callback gets the reply, whose rl knows its level.
    /// </summary>
    public static void GetRankingList(GameInfo gi, ClientControl.D_Callback_JTI callback, int count)
    {
        if (gi == null || gi.gid == null)
        {
            return;
        }
        JsonTI jti = new JsonTI();
        jti.type = "[RL]";
        jti.content = gi.gid.id;
        jti.userID = User.GetUserID();
        if (gi.gad != null && gi.gad.rr)
        {
            jti.label = "R";
        }
        jti.ggfo = new JsonTI.GetGameFileOptions();
        jti.ggfo.index = 0;
        jti.ggfo.count = count;
        ClientControl.Send(jti, (reply) =>
        {
            if (reply.rl != null && reply.rl.gid == null)
            {
                reply.rl.gid = gi.gid;
            }
            if (callback != null)
            {
                callback(reply);
            }
        });
    }
}
