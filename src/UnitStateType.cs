/// <summary>
/// Two values numbered by position: Death is 0 and Pause is 1.
/// </summary>
public enum UnitStateType
{
    Death,
    Pause
}
