/// <summary>
/// The slots of a key layout, in the order of KeyManager's layouts.
/// </summary>
public enum ControlKey
{
    Up,
    Down,
    Left,
    Right,
    Jump,
    Item,
    Interaction,
    Revive,
    UseItem,
    MJump
}
