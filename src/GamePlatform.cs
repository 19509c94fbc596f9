/// <summary>
/// Names three platforms, PC, Phone and MainStandalone, valued 0, 1 and 2.
/// </summary>
public enum GamePlatform
{
    PC,
    Phone,
    MainStandalone
}
