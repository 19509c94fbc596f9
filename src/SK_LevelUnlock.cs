/*
 * Trade skill that unlocks a level. At start it uses an SK_LoadGame on its own unit, making it
 * non-interactive until unlocked, or else one on unlockLevel. It unlocks when a trade succeeds or
 * when archived trade info already exists at start, so a past purchase stays unlocked. Unlocking
 * removes this skill from the unit.
 */
using UnityEngine;

[SkillInfo(Name = "关卡解锁")]
public class SK_LevelUnlock : TradeSkill
{
    [Info(Name = "解锁的关卡")]
    public Unit unlockLevel;

    SK_LoadGame sk;

    public override string GetPromptText()
    {
        return "解锁关卡\n" + base.GetPromptText();
    }
    protected override void OnStart()
    {
        base.OnStart();

        sk = (SK_LoadGame)unit.GetSkill(typeof(SK_LoadGame));
        if (sk)
        {
            sk.CanInteractive = false;
        }
        else if (unlockLevel != null)
        {
            sk = (SK_LoadGame)unlockLevel.GetSkill(typeof(SK_LoadGame));
        }

        if (ti != null)
        {
            Unlock();
        }
    }
    public override void OnSuccessTrade(GameResourceData grd)
    {
        base.OnSuccessTrade(grd);
        Unlock();
    }
    void Unlock()
    {
        if (sk != null)
        {
            sk.initLock = false;
            sk.CanInteractive = true;
            sk.SetLockStatus(false);
            unit.RemoveSkill(this);
            unit.SetCollisionEnabled(false);
            unit.SetCollisionEnabled(true);
        }
    }
}
