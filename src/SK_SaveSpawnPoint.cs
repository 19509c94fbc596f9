/*
 * A checkpoint built on InteractiveSkill, saved either through interaction or by contact with a
 * unit matching CSTT, optionally requiring the same facing. OnRun refuses while the item user is
 * airborne or the Save resource is at its maximum. Otherwise it counts the save once per
 * checkpoint and sets the spawn point for all players, or in competitive mode only for the
 * interacting unit's player. It then shows a message, saves the game when the position changed,
 * swaps the sprite, plays a sound and can store player control data. OnStart resolves the next
 * checkpoint, which SK_SkipSavepoint jumps to.
 */
using UnityEngine;

/// <summary>
/// 保存复活点
/// </summary>
[SkillInfo(Name = "保存复活点")]
public class SK_SaveSpawnPoint : InteractiveSkill, IPointing
{
    /// <summary>
    /// A null value disables saving on contact.
    /// </summary>
    [Info(Name = "碰撞保存目标类型")]
    public string CSTT;

    [Info(Name = "保存结束图标", SetType = typeof(Sprite))]
    public string saveEndIcon = "Savepoint";

    [Info(Name = "下一个存档点")]
    public Unit nextSaveSpawnPoint;

    [Info(Name = "保存玩家控制数据")]
    public bool savePCD = true;

    [Info(Name = "使用玩家位置")]
    public bool usePlayerPos = false;

    [Info(Name = "保存游戏存档")]
    public bool saveArchive = true;

    /// <summary>
    /// Resolved from nextSaveSpawnPoint in OnStart; null when that unit has no checkpoint skill.
    /// </summary>
    public SK_SaveSpawnPoint nextSaveSpawnPointSkill = null;

    private bool isSaveEnd = false;

    /// <summary>
    /// interactionTarget is set only around OnRun inside OnInteraction. In competitive mode, a
    /// contact save therefore updates no player's spawn point.
    /// </summary>
    private Unit interactionTarget=null;
    private Unit saveUnit=null;

    private Vector2 lastSavePos;
    /// <summary>
    /// A one-shot override: when set, the next save uses it as the spawn data and then clears it.
    /// </summary>
    public GameArchiveData.SpawnPointData spd;
    public bool closeSound=false;

    public void OnPointing(Unit target)
    {
        nextSaveSpawnPoint = target;
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);

        if (CSTT != null && TargetDetection(targetUnit, CSTT))
        {
            // The facing requirement nsd is inherited from InteractiveSkill.
            if (!nsd||CheckSameDir(targetUnit))
            {
                SetSaveUnit(targetUnit);
                OnRun();
            }
        }
    }

    protected override void OnStart()
    {
        base.OnStart();

        if (nextSaveSpawnPoint != null)
        {
            nextSaveSpawnPointSkill = (SK_SaveSpawnPoint)nextSaveSpawnPoint.GetSkill(typeof(SK_SaveSpawnPoint));
        }
    }

    protected override void OnInit()
    {
        base.OnInit();

        if (c2d)
        {
            c2d.isTrigger = true;
        }
    }

    public override void OnInteraction(Unit target)
    {
        base.OnInteraction(target);

        interactionTarget = target;
        SetSaveUnit(target);
        OnRun();
        interactionTarget = null;
    }

    private void SetSaveUnit(Unit target)
    {
        // With usePlayerPos, the save position comes from the target's associated unit when it has
        // one, otherwise from the target itself. A null saveUnit makes OnRun fall back to the
        // checkpoint's own unit.
        if (usePlayerPos)
        {
            if (target.GetAssUnit() != null)
            {
                saveUnit = target.GetAssUnit();
            }
            else
            {
                saveUnit = target;
            }
        }
        else
        {
            saveUnit = null;
        }
    }

    public override void OnRun()
    {
        if (saveUnit == null)
        {
            saveUnit = unit;
        }

        // The airborne check uses the current item user, not the unit being saved.
        if (SK_ItemControl.useItemUnit != null)
        {
            SK_PlayerControl skpc = (SK_PlayerControl)SK_ItemControl.useItemUnit.GetSkill(typeof(SK_PlayerControl));
            if (skpc != null)
            {
                if (!skpc.IsCollisionGround())
                {
                    UI_FloatingText ui_um2 = UI_FloatingTextManager.CreateFloatingText("不能在空中使用！", saveUnit.GetPos_Pivot(new Vector2(0, 1)));
                    ui_um2.SetColor(Color.red);
                    ui_um2.SetMove(0, 0.125f);
                    ui_um2.Delete_I(2);

                    DeletePromptText();

                    isRunSuccess = false;

                    return;
                }
            }
        }

        GameResourceData rd = GameResourceManager.GetResourceData("Save");
        if (rd != null)
        {
            // A negative maximum means no limit. Example: maxValue 3 with value 3 refuses the
            // save.
            if (rd.maxValue >= 0)
            {
                if (rd.value >= rd.maxValue)
                {
                    UI_FloatingText ui_um2 = UI_FloatingTextManager.CreateFloatingText("超过最大保存上限！", saveUnit.GetPos_Pivot(new Vector2(0, 1)));
                    ui_um2.SetColor(Color.red);
                    ui_um2.SetMove(0, 0.125f);
                    ui_um2.Delete_I(2);

                    DeletePromptText();

                    isRunSuccess = false;

                    return;
                }
            }

            // Each checkpoint counts toward the Save resource only on its first successful save.
            // Repeat saves here are not counted, but are still refused once the limit is reached.
            if (!isSaveEnd)
            {
                GameResourceManager.SetResource(rd, rd.value + 1);
            }
        }

        //非竞速
        if (Game.GetInstance().gameMode != GameMode.Competitive)
        {
            // Outside competitive mode, every player shares the new spawn point.
            PlayerGroup pg = PlayerGroup.GetAllPlayer();
            for (int j = 0; j < pg.list.Count; j++)
            {
                if (spd != null)
                {
                    pg.list[j].SetSPD(spd);
                }
                else
                {
                    pg.list[j].SetSPD(unit.GetLevel(), saveUnit.GetPos(), unit.ID);
                }

                pg.list[j].SetSpawnPointSkill(this);
            }
        }
        else
        {
            if (interactionTarget != null)
            {
                Player p = interactionTarget.GetPlayer();
                if (p != null)
                {
                    if (spd != null)
                    {
                        p.SetSPD(spd);
                    }
                    else
                    {
                        p.SetSPD(unit.GetLevel(), saveUnit.GetPos(), unit.ID);
                    }

                    p.SetSpawnPointSkill(this);
                }
            }
        }

        DeletePromptText();

        // The confirmation appears only when the checkpoint is in the level currently shown.
        if (LevelManager.CurrentLevel == unit.GetLevel())
        {
            UI_FloatingText ui_um = UI_FloatingTextManager.CreateFloatingText("已记录重生点！", saveUnit.GetPos_Pivot(new Vector2(0, 1)));
            ui_um.SetColor(Color.yellow);
            ui_um.SetMove(0, 0.125f);
            ui_um.Delete_I(2);
        }
        
        // The archive is written only when the save position differs from the last one saved here,
        // so repeat saves at the same spot do not rewrite it.
        if (lastSavePos != saveUnit.GetPos() && saveArchive)
        {
            GameData.GetInstance().Gad.autoClear = false;

            Game.GetInstance().SaveGame();
            lastSavePos = saveUnit.GetPos();
        }

        // Marks the checkpoint as used, which stops further counting, and switches to the saved
        // icon.
        isSaveEnd = true;
        unit.SetSprite(SpriteManager.GetSprite(saveEndIcon), true);
        if (!closeSound)
        {
            MusicManager.CreateSound(MusicManager.Get("Save"), false);
        }

        spd = null;

        // dv is the unit currently in the prompt range. A contact save with nobody tracked skips
        // storing control data.
        if (savePCD && dv!=null)
        {
            SK_PlayerControl skpc = (SK_PlayerControl)dv.GetSkill(typeof(SK_PlayerControl));
            if (skpc != null)
            {
                skpc.SavePlayerControlData(false);
            }
        }
    }

    public override string GetPromptText()
    {
        // Used only when promptText is null (see GetPromptTextStart), and returned as is without a
        // text lookup.
        return "@按下 [<O>] 键记录重生点";
    }
}
