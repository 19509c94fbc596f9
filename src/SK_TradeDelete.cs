/*
 * Trade skill that permanently deletes its unit after the base success handling has charged the
 * resource.
 */
using UnityEngine;

public class SK_TradeDelete : TradeSkill
{
    public override void OnSuccessTrade(GameResourceData grd)
    {
        base.OnSuccessTrade(grd);
        unit.PermanentlyDelete();
    }
}
