/// <summary>
/// A key's state, as XInput.IsPressKey takes it.
/// </summary>
public enum ButtonStatus
{
    OnDown,
    On,
    OnUp
}
