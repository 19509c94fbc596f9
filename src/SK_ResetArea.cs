/*
 * A reset zone. A unit passing TargetDetection marks the zone as armed when it enters. Any other
 * entering unit is added to reList. On the first-player-revive event, an armed zone reloads the
 * game, recreates the whole level, or recreates reList within its own rect. It then chains to an
 * associated zone's RunRe_IC.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 重置区域
/// </summary>
[SkillInfo(Name = "重置区域", AffectTargetType = "Player")]
public class SK_ResetArea : Skill, IPointing
{
    /// <summary>重置全部单位</summary>
    [Info(Name = "重置全部单位")]
    public bool reAll;
    /// <summary>重置整个关卡</summary>
    [Info(Name = "重置整个关卡")]
    public bool reLevel;
    /// <summary>重新加载游戏</summary>
    [Info(Name = "重新加载游戏")]
    public bool reGame;
    [Info(Name = "关联重置区域")]
    public Unit assRA;

    SK_ResetArea assRAS;//assRA的SK_ResetArea技能



    bool isExit = false;
    bool isReRunning = false;
    List<Unit> reList = new List<Unit>();
    bool reLoadGame = false;


    public void OnPointing(Unit unit)
    {
        assRA = unit;
    }
    protected override void OnStart_()
    {
        base.OnStart_();
        if (assRA != null)
        {
            // The cast gives null when assRA has no SK_ResetArea, and the chain then stops here.
            assRAS = (SK_ResetArea)assRA.GetSkill(typeof(SK_ResetArea));
        }
    }
    protected override void OnInit()
    {
        base.OnInit();
        // Adds a rigidbody with zero gravity and frozen position and rotation, so trigger contacts
        // are reported while the zone stays fixed.
        if (unit.GetComponent<Rigidbody2D>() == null)
        {
            Rigidbody2D r2d = unit.gameObject.AddComponent<Rigidbody2D>();
            r2d.gravityScale = 0;
            r2d.constraints = RigidbodyConstraints2D.FreezePosition | RigidbodyConstraints2D.FreezeRotation;
        }
    }
    protected override void AddEvent()
    {
        base.AddEvent();
        Game.E_FirstPlayerRevive += OnPlayerRevive;
    }
    protected override void RemoveEvent()
    {
        base.RemoveEvent();
        Game.E_FirstPlayerRevive -= OnPlayerRevive;
    }
    void OnPlayerRevive()
    {
        RunRe();
    }
    public void RunRe_IC()
    {
        // Guards a cycle of linked zones; for example, if A links to B and B links to A, B's call
        // back into A returns at once.
        if (isReRunning) return;
        isReRunning = true;
        if (reGame) Game.ReGame();
        else
        {
            // Drops destroyed entries; the i-- keeps the element that shifts into slot i from
            // being skipped.
            for (int i = 0; i < reList.Count; i++)
            {
                if (reList[i] == null)
                {
                    reList.RemoveAt(i);
                    i--;
                }
            }
            if (reLevel) LevelManager.CurrentLevel.ReCreateUnit(null, reAll, default);
            else LevelManager.CurrentLevel.ReCreateUnit(reList, reAll, unit.GetRect());
        }

        if (assRAS != null) assRAS.RunRe_IC();
        isReRunning = false;
    }

    public void RunRe()
    {
        if (reLoadGame)
        {
            RunRe_IC();
            // After the target has left, the zone fires once more on the next revive and then
            // disarms.
            if (isExit) reLoadGame = false;
        }
    }
    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);
        if (TargetDetection(targetUnit))
        {
            reLoadGame = true;
            // Re-entering clears isExit so the zone stays armed across later revives.
            isExit = false;
        }
        else
        {
            reList.Add(targetUnit);
        }
    }
    public override void OnExit_Unit(Unit targetUnit)
    {
        base.OnExit_Unit(targetUnit);
        if (TargetDetection(targetUnit))
        {
            isExit = true;
        }
    }
}
