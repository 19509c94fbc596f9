/*
 * Handles the local player's death and revive. OnDeath plays effects, posts a death message and
 * may schedule an automatic revive through a timer that calls KeyInputStart_IgnoreCondition. The
 * revive key path either reloads the whole game, when the load mode says so, or recreates units
 * and calls unit.Revive. OnRevive then moves the unit to its spawn point and level. The isRevive
 * flag is true only while unit.Revive runs, so a death reported during that call starts no timer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 玩家重生
/// </summary>
[SkillInfo(Name = "玩家重生")]
public class SK_PlayerRevive : Skill
{
    AudioClip deathAC_;
    [Info(Name = "死亡音效", SetType = typeof(AudioClip))]
    public string deathAC = "IW_Death";
    [Info(Name = "重生按键")] public ControlKey reviveCK = ControlKey.Revive;
    [Info(Name = "使用死亡标记")] public bool useDeathSign = true;
    [Info(Name = "使用死亡特效")] public bool useDeathEffect = true;

    bool isRevive = false;//是否重生

    Timer autoReviveTimer;//自动重生计时器

    UI_InfoPanel.UI_TextInfo ti = null;

    UI_FloatingText deathFT = null;

    protected override void SetControlKey()
    {
        base.SetControlKey();
        AddControlKey(reviveCK);
    }
    public override void KeyInputStart_IgnoreCondition()
    {
        // A paused living unit ignores the key, but a dead paused unit can still revive.
        if (unit.IsPause() && !unit.IsDeath())
        {
            return;
        }

        base.KeyInputStart_IgnoreCondition();

        if (GameData.GetInstance().Gatd.deathReload)
        {
            // Blocks the restart unless this is the last living player; for example, with 3
            // players and 1 dead, 1+1 < 3 blocks it, while with 2 dead, 3 < 3 lets it pass.
            if (PlayerManager.GetPlayerCount() > 1 && Game.deathPlayerCount + 1 < PlayerManager.GetPlayerCount())
            {
                UI_InfoPanel.AddInfo("只有所有玩家死亡才能重新开始", -1);
                return;
            }

            PlayerGroup pg = PlayerGroup.GetAllPlayer();
            for (int i = 0; i < pg.list.Count; i++)
            {
                List<Unit> l = pg.list[i].uc.list;
                for (int j = 0; j < l.Count; j++)
                {
                    // A second check: any living unit of any player other than this one also
                    // blocks the restart.
                    if (l[j].GetState(UnitStateType.Death) == null && this.unit != l[j])
                    {
                        UI_InfoPanel.AddInfo("只有最后存活的玩家才能重新开始", -1);
                        return;
                    }
                }
            }
        }


        // When the level's lm is 0, the global deathReload flag decides; otherwise only
        // LoadMode.DeathReload triggers a full reload.
        if ((Level.GetCurrentLevel().ld.lm == 0 && GameData.GetInstance().Gatd.deathReload) || Level.GetCurrentLevel().ld.lm == LevelData.LoadMode.DeathReload)
        {
            if (player.IsLocalPlayer)
            {
                // Restarting while still alive is still counted as a death.
                if (unit != null && !unit.IsDeath())//还活着的情况下进行重新开始游戏
                {
                    GameResourceManager.AddResource("Death", 1);
                }

                // Returns so the full reload replaces the per-unit revive below.
                Game.ReGame();
                return;
            }
        }


        DeathReUnit();


        isRevive = true;
        unit.Revive();
        isRevive = false;


        // A manual revive cancels the pending automatic one so it cannot fire a second time.
        if (autoReviveTimer != null)
        {
            autoReviveTimer.Delete();
            autoReviveTimer = null;
        }
    }
    void DeathReUnit()
    {
        if ((Level.GetCurrentLevel().ld.lm == 0 && GameData.GetInstance().Gatd.deathReUnit) || Level.GetCurrentLevel().ld.lm == LevelData.LoadMode.DeathReUnit)
        {
            Rect rect;
            // Under the LockRect camera mode, the camera's rect is passed to ReCreateUnit;
            // otherwise a default rect is passed.
            if (GameCamera.TGetCameraMode() == GameCamera.CameraMode.LockRect) rect = GameCamera.GetInstance().clr.GetRect();
            else rect = default;
            LevelManager.CurrentLevel.ReCreateUnit(null, false, rect);
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
        unit.dm = Unit.DeathMode.None;
        canSetEnabled = false;
        // Resolves the clip name once; if it resolves to null, no death sound plays.
        deathAC_ = GameData.GetInstance().auda.GetAudioClip(deathAC);
    }


    public override void OnDeath()//玩家死亡 不是单位死亡
    {
        if (player.IsLocalPlayer)
        {
            if (NetManager.GetInstance().IsConnect()) NetGame.GetInstance().OnPlayerDeath();
            //自动重生
            if (!isRevive && ExtendedSetInfoData.GetInstance().autoReviveTime > 0)
            {
                // Reuses one timer: the first death creates it, and a later death resets its
                // remaining time to the configured delay.
                if (autoReviveTimer == null)
                {
                    autoReviveTimer = Timer.Create(KeyInputStart_IgnoreCondition, ExtendedSetInfoData.GetInstance().autoReviveTime);
                    autoReviveTimer.isLateUpdate = true;
                }
                else autoReviveTimer.SetRemainingTime(ExtendedSetInfoData.GetInstance().autoReviveTime);

            }
        }
        // Player.triggerPlayer is set only while the effect, resource and sound calls run, and is
        // cleared before the message text is built.
        Player.triggerPlayer = unit.GetPlayer();
        if (useDeathEffect) PrefabManager.CreatePrefab("SE_Death", this.transform.position, 3);
        GameResourceManager.AddResource("Death", 1);
        if (Game.IsOfficialLevel()) AchievementSystem.GetInstance().AddValue("Death", 1);

        if (deathAC_ != null)
        {
            MusicManager.CreateSound(deathAC_, false);
        }

        if (GameData.GetInstance().Gatd.useIWDeath)
        {
            SystemFunction.OpenIWGameOver();
        }

        if (useDeathSign)
        {
            // Only one death mark exists; later deaths move it to the newest death position and
            // level.
            if (deathFT == null)
            {
                deathFT = UI_FloatingTextManager.CreateFloatingText("x", (Vector2)this.transform.position);
                deathFT.SetFontSize(20);
                deathFT.SetPivot(new Vector2(0.5f, 0.5f));
                deathFT.SetColor(Color.red);
            }
            else
            {
                deathFT.SetPos(this.transform.position);
                deathFT.SetLevel(LevelManager.CurrentLevel);
            }
        }
        Player.triggerPlayer = null;

        TextData.player = unit.GetPlayer();
        string str = "@<color=blue>[" + TextData.player.GetPlayerName() + "]</color> <Death>";
        // Each death restarts a 0.5 second window, and OnUpdate zeroes the count when a window
        // runs out. Five deaths, each within 0.5 seconds of the previous one, add the hint line.
        shortDeathCount++;
        if (shortDeathCount >= 5) str += "\n - 若死档请输入 [hd]";

        clearShortDeathTime = 0.5f;
        // One info line is reused for every death message and is removed again in OnRevive.
        if (!ti) ti = UI_InfoPanel.AddInfo(str, 60);
        else ti.Set(str, 60);
    }
    int shortDeathCount = 0;
    float clearShortDeathTime;
    public override void OnUpdate()
    {
        base.OnUpdate();
        if (clearShortDeathTime > 0)
        {
            clearShortDeathTime -= Time.deltaTime;
            if (clearShortDeathTime <= 0) shortDeathCount = 0;
        }
    }
    public override void OnRevive()
    {
        // Returns early, doing no move or event, while UI_Over.isOver is true.
        if (UI_Over.isOver) return;//当结算面板开启的时候禁止复活

        if (GameData.GetInstance().Gatd.useIWDeath)
        {
            SystemFunction.CloseIWGameOver();
        }

        Player.triggerPlayer = player;
        Unit.triggerUnit = unit;
        if (player.IsLocalPlayer && NetManager.GetInstance().IsConnect()) NetGame.GetInstance().OnPlayerRevive();
        //人物移动
        Level level = unit.GetPlayer().GetSpawnLevel();
        // A spawn in another level goes through MovePlayerUnitToLevel; in the same level the
        // transform is placed directly.
        if (level != LevelManager.CurrentLevel)
        {
            Game.MovePlayerUnitToLevel(level, unit.GetPlayer().GetSpawnPoint(), 0.25f, true);
        }
        else
        {
            transform.position = unit.GetPlayer().GetSpawnPoint();
        }
        if (level != unit.Level)
        {
            unit.SetLevel(level);
            GameCamera.GetInstance().clt.Set(false);
        }

        if (ti)
        {
            ti.Remove(false);
            ti = null;
        }

        // Collisions stay off while the revive event is sent, then are switched back on.
        unit.SetCollisionEnabled(false);
        Game.SendPlayerReEvent();
        unit.SetCollisionEnabled(true);
    }
}
