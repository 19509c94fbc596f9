/// <summary>
/// Request types of JsonTI named in code.
/// </summary>
public static class JT
{
    /// <summary>
    /// The level categories of the game display panel; the reply's data is a GameSearchInfo[].
    /// </summary>
    public const string GDPLT = "[GDPLT]";
}
