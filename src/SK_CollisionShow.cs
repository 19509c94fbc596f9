/*
 * Keeps this unit invisible until a detected unit enters it, then shows it at full alpha. When the
 * last such unit leaves, it can fade out again over fadeTime seconds.
 */
using UnityEngine;

/// <summary>
/// 碰撞显示
/// </summary>
[SkillInfo(Name = "碰撞显示", AffectTargetType = "Player")]
public class SK_CollisionShow : Skill
{
    [Info(Name = "重新隐藏所需时间")]
    public float fadeTime = -1;
    private float fadeTime_;
    private SpriteRenderer sr;
    /// <summary>
    /// Number of detected units inside; the fade starts only when it drops to 0.
    /// </summary>
    private int collisionCount = 0;

    protected override void OnInit()
    {
        sr = unit.us.sr;
        if (sr)
        {
            // 隐藏初始图形
            Color c = sr.color;
            c.a = 0;
            sr.color = c;
        }
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);
        if (TargetDetection(targetUnit))
        {
            collisionCount++;
            if (sr)
            {
                // 显示图形
                Color c = sr.color;
                // The appear sound only plays when the unit was not already fully visible, so
                // overlapping entries stay silent.
                if (c.a != 1)
                    MusicManager.PlaySound(MusicManager.Get("IW_Appear"), false);
                c.a = 1;
                sr.color = c;

                // Resetting the fade stops any fade-out that was under way.
                fadeTime_ = 0;
                IsReLoadSkill = true;// 切换技能可以重置形状,如果不允许切换技能则不可行
            }
        }
    }
    public override void OnExit_Unit(Unit targetUnit)
    {
        base.OnExit_Unit(targetUnit);
        if(TargetDetection(targetUnit))
        {
            collisionCount--;
            if (uc != null)
                if (collisionCount <= 0)
                    fadeTime_ = 1;
        }
    }
    public override void OnUpdate()
    {
        if (fadeTime_ > 0)
            if (fadeTime > 0)
            {
                // With fadeTime 2 the alpha falls from 1 to 0 over 2 s; Lerp clamps, so the last
                // step leaves it at exactly 0.
                fadeTime_ -= Time.deltaTime / fadeTime;
                if (sr)
                {
                    Color c = sr.color;
                    c.a = Mathf.Lerp(0, 1, fadeTime_);
                    sr.color = c;
                }
            }
    }
}
