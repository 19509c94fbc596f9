/// <summary>
/// How a level is played: MP_O, MP_T and MP_R are the online, team and racing rooms.
/// </summary>
public enum GameMode
{
    None,
    World,
    Playback,
    Competitive,
    MP_O,
    MP_T,
    MP_R
}
