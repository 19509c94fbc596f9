/// <summary>
/// Players' messages left on the signs of a level.
/// </summary>
public static class PlayerMessage
{
    /// <summary>
    /// The sign whose message the player stands at; null when none.
    /// </summary>
    public static SK_DialogBox cPM;

    /// <summary>
    /// One player's message on a sign.
    /// </summary>
    public class PMInfo
    {
        public string content;
    }
}
