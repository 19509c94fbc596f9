/*
 * Provides a base skill for units the player can interact with. It tracks one interacting unit at
 * a time in dv, shows a floating prompt above the owner while that unit is in range, and can
 * require the interacting unit to face the same way as the owner. The collision callbacks refresh
 * the facing check and show or hide the prompt. OnEnter_InteractiveUnit and OnExit_InteractiveUnit
 * create and remove the prompt and the system dialog. The static helpers let scripted actions read
 * and set the interactive flag and prompt text of a unit's skill. Subclasses override
 * OnInteraction, GetPromptText and GetAikesiPromptText.
 */
using UnityEngine;
using static Data;

/// <summary>
/// 玩家交互技能
/// </summary>
[FunctionClassInfo(Name = "技能_交互")]
public class InteractiveSkill : Skill
{
    /// <summary>
    /// Returns without effect when the unit or skill data is null. The write goes through
    /// CanInteractive, so it is ignored while the state is locked, and setting false also removes
    /// the prompt.
    /// </summary>
    [FunctionInfoAttribute(Name = "设置交互技能是否可交互", Text = "设置·的·技能可交互状态为·")]
    public static void SetISCanInteractive(Unit unit, SkillData sk, bool be)
    {
        if (unit == null || sk == null)
        {
            return;
        }

        Skill skill = unit.TGetSkill(sk);

        if (skill != null && skill is InteractiveSkill)
        {
            ((InteractiveSkill)skill).CanInteractive = be;
        }
    }

    [FunctionInfoAttribute(Name = "交互技能可交互", Text = "·的·技能为可交互的", Type = "R")]
    public static bool GetISCanInteractive(Unit unit, SkillData sk)
    {
        // Returns false when no skill is found or the found skill is not an InteractiveSkill.
        Skill skill = Skill.GetSkill(unit, sk);

        if (skill != null && skill is InteractiveSkill)
        {
            return ((InteractiveSkill)skill).CanInteractive;
        }

        return false;
    }

    [FunctionInfoAttribute(Name = "设置交互技能提示文本", Text = "设置·的·技能的提示文本为·")]
    public static void SetISPromptText(Unit unit, SkillData sk, string pt)
    {
        Skill skill = Skill.GetSkill(unit, sk);

        if (skill != null && skill is InteractiveSkill)
        {
            ((InteractiveSkill)skill).promptText = pt;
        }
    }

    [FunctionInfoAttribute(Name = "交互技能提示文本", Text = "·的·技能的提示文本", Type = "R")]
    public static string GetISPromptText(Unit unit, SkillData sk)
    {
        Skill skill = Skill.GetSkill(unit, sk);

        if (skill != null && skill is InteractiveSkill)
        {
            return ((InteractiveSkill)skill).promptText;
        }

        // Returns an empty string, not null, when no InteractiveSkill is found.
        return string.Empty;
    }

    /// <summary>
    /// 需要同方向
    /// </summary>
    [Info(Name = "需要同方向")]
    public bool nsd;

    /// <summary>
    /// 可交互
    /// </summary>
    private bool canInteractive = true;

    /// <summary>
    /// 交互单位目标类型
    /// </summary>
    protected string interactiveUnitTargetType = "Player";

    /// <summary>
    /// 是否同方向
    /// </summary>
    private bool isSameDir = true;

    /// <summary>
    /// 提示文本
    /// </summary>
    [Info(Name = "提示文本")]
    public string promptText;

    /// <summary>
    /// While true, the CanInteractive setter ignores every write, so canInteractive keeps its
    /// current value.
    /// </summary>
    public bool lockCanInteractiveState;

    /// <summary>
    /// 交互单位
    /// </summary>
    protected Unit dv;

    /// <summary>
    /// 浮动文本
    /// </summary>
    protected UI_FloatingText ft;

    /// <summary>
    /// 提示文本偏移
    /// </summary>
    [Info(Name = "提示文本偏移")]
    public Vector2 promptTextOffset = Vector2.zero;

    /// <summary>
    /// 是否可交互
    /// </summary>
    public bool CanInteractive
    {
        // Both the manual flag and the facing check must hold. isSameDir only changes while nsd is
        // set, so with nsd off it stays true.
        get { return canInteractive && isSameDir; }
        set
        {
            if (lockCanInteractiveState)
            {
                return;
            }

            canInteractive = value;

            //当不可交互时 删除提示文本
            if (!value)
            {
                // Only false removes the prompt. Setting true does not recreate it; a new prompt
                // is created only by OnEnter_InteractiveUnit while dv is null.
                DeletePromptText();
            }
        }
    }

    /// <summary>
    /// 交互单位目标类型
    /// </summary>
    public string InteractiveUnitTargetType
    {
        get { return interactiveUnitTargetType; }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();

        //设置碰撞体为触发器
        if (c2d)
        {
            // A trigger collider lets units overlap the owner and report enter/stay events instead
            // of being blocked.
            c2d.isTrigger = true;
        }
    }

    /// <summary>
    /// 交互(空)
    /// </summary>
    public virtual void OnInteraction(Unit target)
    {
    }

    /// <summary>
    /// 交互单位第一次进入范围(空)
    /// </summary>
    public virtual void OnFirstEnter_InteractiveUnit(Unit interactiveUnit)
    {
    }

    /// <summary>
    /// 碰撞进入单位 交互
    /// </summary>
    public override void OnEnter_Unit(Unit targetUnit)
    {
        //运行防止待机触发
        OnStay_Unit(targetUnit);
    }

    /// <summary>
    /// 碰撞在单位上 交互
    /// </summary>
    public override void OnStay_Unit(Unit targetUnit)
    {
        //执行目标识别器
        if (!TargetDetection(targetUnit, interactiveUnitTargetType))
        {
            // Units of other types leave both the facing state and the prompt unchanged.
            return;
        }

        if (nsd)
        {
            // The result of the facing check persists after the unit leaves, until the next
            // matching unit updates it.
            isSameDir = CheckSameDir(targetUnit);
        }

        if (ft != null)
        {
            // The prompt is hidden rather than deleted, so it reappears as soon as the flag and
            // the facing check pass again.
            if (!CanInteractive)
            {
                ft.gameObject.SetActive(false);
            }
            else
            {
                ft.gameObject.SetActive(true);
            }
        }
    }

    protected bool CheckSameDir(Unit targetUnit)
    {
        float targetAngle = targetUnit.GetRotate();
        if (targetUnit.IsInversion())
        {
            // Shifts the angle of an inverted target by 180 times its Y scale before comparing.
            // Example: target rotation 180, inverted, Y scale 1 gives 0; with the owner at 5 the
            // difference is 5, within the 10 tolerance.
            targetAngle -= 180 * targetUnit.GetYScale();
        }

        float thisAngle = unit.GetRotate();

        return Mathf.Abs(targetAngle - thisAngle) <= 10;
    }

    /// <summary>
    /// 交互单位进入技能范围 设置提示文本
    /// </summary>
    public virtual void OnEnter_InteractiveUnit(Unit interactiveUnit)
    {
        // Only matching unit types can become the interacting unit.
        if (!TargetDetection(interactiveUnit, interactiveUnitTargetType))
        {
            return;
        }

        //检测交互单位是否为空值 不为空则返回
        if (dv != null)
        {
            // Only the first matching unit is tracked. Any others entering are ignored until that
            // one exits.
            return;
        }

        // dv is assigned only when some prompt exists. With no texts, dv stays null and every
        // later entry tries again.
        if (GetPromptTextStart() != null || GetAikesiPromptText() != null)
        {
            //赋值交互单位
            dv = interactiveUnit;

            // The player is set before the texts are fetched again below.
            TextData.player = dv.GetPlayer();

            //创建浮动文本
            if (GetPromptTextStart() != null)
            {
                ft = UI_FloatingTextManager.CreateFloatingText(GetPromptTextStart(), transform);
                // Places the prompt half a unit above the owner, plus promptTextOffset, scaled by
                // the owner's size.
                ft.SetOffset(unit.GetSize_Scale(new Vector2(0, 0.5f) + promptTextOffset, false));
            }

            if (GetAikesiPromptText() != null)
            {
                // Shows the secondary text as a system dialog box, in addition to or instead of
                // the floating prompt.
                UI_DialogBox.Create_System(TextData.GetText(GetAikesiPromptText()));
            }
        }
    }

    /// <summary>
    /// 交互单位离开技能范围后，删除提示文本
    /// </summary>
    public virtual void OnExit_InteractiveUnit(Unit interactiveUnit)
    {
        //如果交互单位不为空值 且等于dv 则不产生交互 并删除提示文本
        if (dv == interactiveUnit)
        {
            // Only the exit of the tracked unit clears state; exits of other units change nothing.
            dv = null;

            DeletePromptText();

            DeleteAikesiPromptText();
        }
    }

    /// <summary>
    /// 获取起始提示文本
    /// </summary>
    public string GetPromptTextStart()
    {
        // An explicit promptText is looked up through TextData. When it is null, the result comes
        // from the virtual GetPromptText, which is how subclasses supply a default text.
        if (promptText != null)
        {
            return TextData.GetText(promptText);
        }

        return GetPromptText();
    }

    /// <summary>
    /// 获取提示文本
    /// </summary>
    public virtual string GetPromptText()
    {
        return TextData.GetText(promptText);
    }

    /// <summary>
    /// 获取爱可丝提示文本
    /// </summary>
    public virtual string GetAikesiPromptText()
    {
        // The base returns null, so no dialog is shown unless a subclass overrides this.
        return null;
    }

    public void DeleteAikesiPromptText()
    {
        // Closes whatever dialog box is open, not only one created by this skill.
        UI_DialogBox.Close();
    }

    /// <summary>
    /// 删除提示文本
    /// </summary>
    public virtual void DeletePromptText()
    {
        if (ft)
        {
            // Removes the prompt after 0.1 seconds. Clearing ft lets the next entry create a fresh
            // prompt and stops OnStay_Unit from toggling a deleted object.
            ft.Delete_I(0.1f);

            ft = null;
        }
    }
}
