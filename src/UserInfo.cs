/// <summary>
/// An account of the game's server, as the server gives it at login and as it travels with messages.
/// </summary>
public class UserInfo
{
    public string id;
    public string name;
    public string iconID;
    /// <summary>
    /// The save key of the device whose saves the server keeps for this account (cloud sync, UI_UserPanel).
    /// </summary>
    public string key;
    public bool isSteamUser;
    /// <summary>
    /// How many users this account follows.
    /// </summary>
    public int likeUserCount;
    /// <summary>
    /// The administrator title shown beside the name; null or empty for a player.
    /// </summary>
    public string adm;
    /// <summary>
    /// What the server lets this account do beyond playing: "OLAdm", "SetTag", "EditLevel", "SetLevel",
    /// "RecommendLevel", "DeleteRL".
    /// </summary>
    public string[] rights;

    /// <summary>
    /// The administrator title, or null for a player.
    /// </summary>
    public string AdministratorName()
    {
        if (adm == null || adm.Length <= 0)
        {
            return null;
        }
        return adm;
    }

    bool HasRight(string right)
    {
        if (rights == null)
        {
            return false;
        }
        for (int i = 0; i < rights.Length; i++)
        {
            if (rights[i] == right)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Moderates online play (chat, reports, bans).
    /// </summary>
    public bool IsOLAdm()
    {
        return HasRight("OLAdm");
    }

    /// <summary>
    /// Sets the tags of server levels.
    /// </summary>
    public bool CanSetTag()
    {
        return HasRight("SetTag");
    }

    /// <summary>
    /// Edits any level, not only its own.
    /// </summary>
    public bool CanEditLevel()
    {
        return HasRight("EditLevel");
    }

    /// <summary>
    /// Manages the server's level folders (categories, moving and deleting levels).
    /// </summary>
    public bool CanSetLevel()
    {
        return HasRight("SetLevel");
    }

    public bool CanRecommendLevel()
    {
        return HasRight("RecommendLevel");
    }

    /// <summary>
    /// Deletes entries of any ranking list.
    /// </summary>
    public bool CanDeleteRL()
    {
        return HasRight("DeleteRL");
    }
}
