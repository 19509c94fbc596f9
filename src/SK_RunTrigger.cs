/// <summary>
/// When a unit enters, it runs the base enter handling, then the configured action array, if one is
/// set, with a null argument.
/// </summary>
public class SK_RunTrigger : Skill
{
    [Info(Name = "动作")]
    public ActionDataArray ada;

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);
        
        if(ada != null)
        {
            ada.Run(null);
        }
    }
}
