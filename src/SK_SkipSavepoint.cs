/*
 * Moves the owner unit to the checkpoint after the triggering player's current spawn point, then
 * replays the interaction exit and enter so the prompt follows. It fails with a message when there
 * is no trigger unit or player, no next checkpoint, or when the player is airborne.
 */
using UnityEngine;

public class SK_SkipSavepoint : Skill
{
    public override void OnRun()
    {
        base.OnRun();

        // Resets the flag at the start, since it may still hold the result of an earlier run.
        isRunSuccess = true;

        if (Unit.triggerUnit == null)
        {
            isRunSuccess = false;
            return;
        }

        Player player = Unit.triggerUnit.GetPlayer();

        if (player != null)
        {
            SK_PlayerControl pc = (SK_PlayerControl)Unit.triggerUnit.GetSkill(typeof(SK_PlayerControl));

            //判断存档点是否在地面上
            if (pc != null && pc.IsCollisionGround() == false)
            {
                UI_InfoPanel.ClearAndAddInfo("不能在空中使用！", -1);
                isRunSuccess = false;
                // This branch returns early, so only the airborne message is shown, not the
                // general one below.
                return;
            }

            SK_SaveSpawnPoint sssp = player.GetSpawnPointSkill();

            if (sssp != null && sssp.nextSaveSpawnPointSkill != null)
            {
                // The skill's own unit is moved, not the trigger unit.
                unit.SetPos(sssp.nextSaveSpawnPointSkill.unit.GetPos(0));

                SK_Interaction ski = (SK_Interaction)unit.GetSkill(typeof(SK_Interaction));

                if (ski)
                {
                    //离开上一个存档点
                    ski.OnExit_Unit(sssp.unit);

                    //进入下一个存档点
                    ski.OnEnter_Unit(sssp.nextSaveSpawnPointSkill.unit);

                    ski.KeyInputStart();
                }
            }
            else
            {
                isRunSuccess = false;
            }
        }
        else
        {
            isRunSuccess = false;
        }

        if (!isRunSuccess)
        {
            UI_InfoPanel.ClearAndAddInfo("目前无法跳转到下一个存档点！", -1);
        }
    }
}
