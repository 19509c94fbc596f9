/*
 * A skill that runs every other skill on its own unit when its chosen condition is met: on init,
 * when a unit passing TargetDetection enters, on this unit's death, or when all players die. Each
 * trigger goes through RunSkill, which first checks isInteractable. OnRunSkill then uses up one
 * run and starts the cooldown, and either can close the skill. OnFixedUpdate counts the cooldown
 * down and reopens it. A floating text above the unit shows the cooldown left and the runs left,
 * and InitData resets both whenever all players die.
 */
using UnityEngine;

[SkillInfo(Name = "运行技能", AffectTargetType = "Player")]
public class SK_RunSkill : Skill
{
    //运行条件
    public enum RunCondition
    {
        [Info(Name = "无")]
        None,
        [Info(Name = "初始")]
        Init,
        [Info(Name = "碰撞")]
        Collision,
        [Info(Name = "射击")]
        Collision_PB,
        [Info(Name = "玩家死亡")]
        PlayerDeath,
        [Info(Name = "死亡")]
        Death
    }

    //运行条件
    [Info(Name = "运行条件")]
    public RunCondition rc = RunCondition.Collision;
    //运行冷却 秒
    [Info(Name = "运行冷却")]
    public float cd = -1;
    //运行次数
    [Info(Name = "最大运行次数")]
    public int runCount = -1;

    //冷却运行计时器
    private float cd_ = 0;
    //运行次数计时器
    private int runCount_ = 0;

    //是否可以运行
    private bool isInteractable = true;

    private UI_FloatingText ft=null;

    protected override void OnInit()
    {
        // InitData runs before the Init check, so the count is loaded and the floating text exists
        // before the first RunSkill.
        InitData();

        //碰撞_光弹
        if (rc== RunCondition.Collision_PB)
        {
            // Collision_PB sets ATT to "PB" and still fires through OnEnter_Unit, the same as
            // Collision.
            ATT = "PB";
        }

        if (rc == RunCondition.Init)
        {
            RunSkill();
        }
    }

    private void InitData()
    {
        runCount_ = runCount;
        cd_ = 0;
        SetInteractable(true);
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        if (!TargetDetection(targetUnit))
            return;
        if (rc==RunCondition.Collision||rc==RunCondition.Collision_PB)
        {
            RunSkill();
        }
    }

    public override void OnDeath()
    {
        if (rc == RunCondition.Death)
        {
            RunSkill();
        }
    }

    public override void OnAllPlayerDeath()
    {
        if (rc == RunCondition.PlayerDeath)
        {
            RunSkill();
        }

        // The reset also follows the PlayerDeath run. For example, a skill with runCount 3 and 0
        // runs left gets 3 again, with no cooldown.
        InitData();
    }

    private void RunSkill()
    {
        if (!isInteractable)
            return;

        // Unit.thisUnit points at this unit only while the other skills run, and is cleared
        // afterwards.
        Unit.thisUnit = unit;

        Skill[] sks = unit.GetAllSkill();
        if (sks != null)
        {
            for (int i = 0; i < sks.Length; i++)
            {
                // Skipping itself keeps RunSkill from running this skill again.
                if (sks[i] == this)
                    continue;
                sks[i].Run();
            }
        }

        OnRunSkill();

        Unit.thisUnit = null;
    }

    /// <summary>
    /// 每帧执行的 固定的 --> 时间固定 FPS固定
    /// </summary>
    public override void OnFixedUpdate()
    {
        //冷却
        if (cd_ > 0)
        {
            // For example, cd 1.5 with a fixedDeltaTime of 0.02 takes 75 ticks. Each tick before
            // the last refreshes the shown countdown.
            cd_ -= Time.fixedDeltaTime;
            if (cd_ <= 0) SetInteractable(true);
            else SetFT();
        }
    }

    /// <summary>
    /// 设置是否可交互
    /// </summary>
    private void SetInteractable(bool be)
    {
        if (ft == null)
        {
            ft=UI_FloatingTextManager.CreateFloatingText(string.Empty,unit);
        }
        
        //可交互
        if (be)
        {
            isInteractable = true;

            SetFT();
        }
        else//不可交互
        {
            isInteractable = false;

            SetFT();
        }
    }

    /// <summary>
    /// 当运行技能时
    /// </summary>
    private void OnRunSkill()
    {
        // Once the limit is used up, it returns before the cooldown, so nothing in OnFixedUpdate
        // reopens the skill; only InitData does. With runCount 2, the first run leaves 1 and
        // starts the cooldown, and the second leaves 0 and closes the skill.
        if (runCount > 0)
        {
            runCount_--;
            SetFT();
            if (runCount_ <= 0)
            {
                SetInteractable(false);
                return;
            }
        }

        if (cd > 0)
        {
            cd_ = cd;
            SetInteractable(false);
        }
    }

    private void SetFT()
    {
        if (ft != null)
        {
            if (cd_ > 0)
            {
                // The cooldown is shown to two decimals, for example "0.84".
                ft.SetText(cd_.ToString("f2"));
            }
            else
            {
                ft.SetText(string.Empty);
            }

            if(runCount>0)
            {
                
                // When a limit is set, the runs left are added in brackets, giving "0.84(1)" or
                // "(2)".
                ft.SetText(ft.GetText() + "(" + runCount_ + ")");
            }
        }
    }
}
