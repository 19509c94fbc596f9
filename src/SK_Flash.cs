/*
 * Switches the unit between a visible and a hidden state, fading alpha over fadeTime and then
 * setting collision to match, when unit.uc is set. In timed mode the hidden state lasts
 * displayTime seconds and the visible one hideTime seconds; these are counted only after delay
 * runs out and while no fade is running. In jump mode each player jump flips the state, and alpha
 * fades only as low as jumpInductionMinAlpha. Set starts a transition, Update advances it, and
 * KeyInputStart applies its end state. With prr, the first player revive restores the initial
 * delay and state.
 */
using UnityEngine;

[SkillInfo(Name = "闪烁")]
public class SK_Flash : Skill
{
    [Info(Name = "初始隐藏")]
    public bool initHide;

    [Info(Name = "隐藏时间")]
    public float hideTime = 1.5f;

    [Info(Name = "显示时间")]
    public float displayTime = 1.5f;

    [Info(Name = "延迟时间")]
    public float delay;

    [Info(Name = "透明度渐变时间")]
    public float fadeTime = .25f;

    [Info(Name = "使用跳跃感应模式")]
    public bool useJumpInduction;

    [Info(Name = "跳跃感应模式最小透明度")]
    public float jumpInductionMinAlpha = .25f;

    [Info(Name = "玩家复活后初始化")]
    public bool prr = true;

    private float initDelay;

    private float hideTime_;

    private float displayTime_;

    private float fadeTime_;

    private bool isFade;

    private bool isHide;

    protected override void OnInit()
    {
        base.OnInit();
        initDelay = delay;
        Set(initHide);
    }

    /// <summary>
    /// Records the target state and restarts the fade; a fadeTime of 0 or less applies the end
    /// state at once. In jump mode with a fade, KeyInputStart also runs here, so collision changes
    /// before alpha has faded.
    /// </summary>
    private void Set(bool isHide = false)
    {
        this.isHide = isHide;
        fadeTime_ = 0f;
        if (fadeTime > 0)
        {
            isFade = true;
            if (useJumpInduction)
            {
                KeyInputStart();
            }
        }
        else
        {
            KeyInputStart();
        }
    }

    private void SetFade()
    {
    }

    public override void KeyInputStart()
    {
        base.KeyInputStart();
        if (unit.uc)
        {
            unit.SetCollisionEnabled(!isHide);
        }
        if (!useJumpInduction)
        {
            // In jump mode alpha is left where the fade put it, so a hidden unit stays at
            // jumpInductionMinAlpha rather than 0.
            unit.SetAlpha((isHide ? 0 : 1));
        }
    }

    public void Update()
    {
        if (delay > 0)
        {
            delay -= Time.deltaTime;
        }
        if (isFade)
        {
            // fadeTime_ climbs from 0 to 1 by deltaTime/fadeTime; at 60 fps with fadeTime 0.25 it
            // gains about 0.067 per frame, ending after about 15 frames.
            fadeTime_ += Time.deltaTime / fadeTime;
            if (isHide)
            {
                if (useJumpInduction)
                {
                    unit.SetAlpha(Mathf.Lerp(1f, jumpInductionMinAlpha, fadeTime_));
                }
                else
                {
                    unit.SetAlpha(Mathf.Lerp(1f, 0f, fadeTime_));
                }
            }
            else
            {
                if (useJumpInduction)
                {
                    unit.SetAlpha(Mathf.Lerp(jumpInductionMinAlpha, 1f, fadeTime_));
                }
                else
                {
                    unit.SetAlpha(Mathf.Lerp(0f, 1f, fadeTime_));
                }
            }
            if (fadeTime_ >= 1f)
            {
                isFade = false;
                KeyInputStart();
            }
        }
        else
        {
            // Jump mode never advances these timers; its changes come only from OnPlayerJump.
            if (!useJumpInduction && delay <= 0)
            {
                if (isHide)
                {
                    // displayTime_ counts time spent hidden; reaching displayTime starts the fade
                    // in.
                    displayTime_ += Time.deltaTime;
                    if (displayTime_ >= displayTime)
                    {
                        Set(false);
                        displayTime_ = 0f;
                    }
                }
                else
                {
                    hideTime_ += Time.deltaTime;
                    if (hideTime_ >= hideTime)
                    {
                        Set(true);
                        hideTime_ = 0f;
                    }
                }
            }
        }
    }

    private void OnFirstPlayerRevive()
    {
        if (!prr) return;
        // Clears every timer before Set, so the cycle restarts from the same state OnInit set up.
        delay = initDelay;
        hideTime_ = 0f;
        displayTime_ = 0f;
        fadeTime_ = 0f;
        Set(initHide);
    }

    protected override void AddEvent()
    {
        Game.E_PlayerJump += OnPlayerJump;
        Game.E_FirstPlayerRevive += OnFirstPlayerRevive;
    }


    protected override void RemoveEvent()
    {
        Game.E_PlayerJump -= OnPlayerJump;
        Game.E_FirstPlayerRevive -= OnFirstPlayerRevive;
    }

    private void OnPlayerJump()
    {
        if (useJumpInduction)
        {
            Set(!isHide);
        }
    }
}
