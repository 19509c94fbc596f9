/// <summary>
/// Fourteen values numbered by position from zero, Death as 0 through UseItem as 13.
/// </summary>
public enum UnitEvent
{
    Death,
    Delete,
    CollisionStart,
    CollisionStay,
    CollisionEnd,
    TouchStart,
    Interaction,
    MoveStart,
    MoveEnd,
    SelectItem,
    AddItem,
    AccItem,
    AddOrAccItem,
    UseItem
}
