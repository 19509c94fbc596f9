/*
 * Makes a block fade out and lose its collider after a detected unit touches it from an allowed
 * side, then optionally bring it back. fadeTime_ runs from 1 to 0 over fadeTime seconds and drives
 * the alpha. Hide disables the collider and starts resetTime_, and OnUpdate counts that down to
 * Show, which starts a fade-in. A first-player revive event restores a hidden block at once.
 */
using UnityEngine;

/// <summary>
/// 碰撞隐藏
/// </summary>
[SkillInfo(Name = "碰撞隐藏", AffectTargetType = "Player", TargetType = SkillData.TargetType.PlayerUnit)]
public class SK_CollisionHide : Skill
{
	[Info(Name = "渐变所需时间")]
	public float fadeTime = 0.75F;
	[Info(Name = "可否恢复")]
	public bool canReset = true;
	[Info(Name = "恢复所需时间")]
	public float resetTime = 2F;
	[Info(Name = "玩家死亡立即恢复")]
	public bool playerDeathReset = true;
	[Info(Name = "使用动画", SetType = typeof(AnimationData))]
	public string adID = "Brick_Danger";
	[Info(Name = "碰撞上方运行")]
	public bool collisionUpRun = true;
	[Info(Name = "碰撞下方运行")]
	public bool collisionDownRun = true;
	[Info(Name = "碰撞左方运行")]
	public bool collisionLeftRun = true;
	[Info(Name = "碰撞右方运行")]
	public bool collisionRightRun = true;

	private float fadeTime_;
	private float resetTime_;
	private bool isHide = false;

	/// <summary>
	/// A floating text is only shown when the block cannot come back.
	/// </summary>
	private bool useFT;
	private AnimationData ad;
	private Sprite defSp;
	private SpriteRenderer sr;
	private UI_FloatingText ft;

	protected override void OnInit()
	{
		sr = unit.us.sr;

		ad = GameData.GetInstance().ada.GetAnimationData(adID);
		if (ad != null)
			ad = (AnimationData)Tool.CopyOjbect(ad);

		defSp = sr.sprite;

		useFT = !canReset;
	}
	protected override void AddEvent()
	{
		base.AddEvent();
		Game.E_FirstPlayerRevive += OnFirstPlayerRevive;
	}
	protected override void RemoveEvent()
	{
		base.RemoveEvent();
		Game.E_FirstPlayerRevive -= OnFirstPlayerRevive;
	}

	/// <summary>
	/// Show followed by fadeTime_ = 0 skips the fade-in, so the block is fully opaque immediately.
	/// </summary>
	public void OnFirstPlayerRevive()
	{
		if (playerDeathReset)
			if (isHide)
				if (canReset)
				{
					Show();
					fadeTime_ = 0;
				}
	}

	public override void OnEnter_CollisionInfo(UnitCollider.CollisionInfo ci)
	{
		base.OnEnter_CollisionInfo(ci);
		if (sr)
			if (TargetDetection(ci.unit))
			{
                // The four direction flags filter contacts by side; a disabled side returns before
                // anything changes.
                if (ci.tcd == UnitCollider.CollisionInfo.CollisionDirection.Left && !collisionLeftRun)
                    return;
                if (ci.tcd == UnitCollider.CollisionInfo.CollisionDirection.Right && !collisionRightRun)
                    return;
                if (ci.tcd == UnitCollider.CollisionInfo.CollisionDirection.Up && !collisionUpRun)
                    return;
                if (ci.tcd == UnitCollider.CollisionInfo.CollisionDirection.Down && !collisionDownRun)
                    return;
		
				if (ad != null)
					if (unit.GetUnitAnimation() == null)
					{
						AnimationInfoData aid = ad.GetAnimationInfoData("Idle");
						// The Idle animation's play time is set to the fade length so it lasts as
						// long as the fade.
						if (aid != null)
							aid.playTime = fadeTime;
						unit.SetUnitAnimation(ad);
					}
                isHide = true;
				// A touch during a running fade does not restart it.
				if (fadeTime_ <= 0)
				{
					fadeTime_ = 1;
				}
			}
	}
	public override void OnUpdate()
	{
		if (resetTime_ > 0 && canReset)
		{
			resetTime_ -= Time.deltaTime;
			if (resetTime_ <= 0)
			{
				Show();
			}
		}
		if (fadeTime_ > 0)
		{
			// Divided by fadeTime so the fade takes fadeTime seconds; with 0.75 and a 0.015 s
			// frame fadeTime_ drops by 0.02.
			fadeTime_ -= Time.deltaTime / fadeTime;
			if (isHide)
			{
				// While hiding, alpha follows fadeTime_ down from 1 to 0; while showing, it is the
				// reverse and rises from 0 to 1.
				SetSpriteAlpha(Mathf.Lerp(0, 1, fadeTime_));
			}
			else
			{
				SetSpriteAlpha(Mathf.Lerp(1, 0, fadeTime_));
			}
			if (fadeTime_ <= 0)
			{
				// Only a finished fade-out calls Hide; a finished fade-in just stops.
				if (isHide)
				{
					Hide();
				}
			}
		}
	}
	private void SetSpriteAlpha(float value)
	{
		if (sr)
		{
			Color c = sr.color;
			c.a = value;
			sr.color = c;
		}
	}
	private void Hide()
	{
		if (useFT)
			if (ft == null)
			{
				ft = UI_FloatingTextManager.CreateFloatingText("消失", unit.GetPos());
				ft.SetPivot(new Vector2(0.5F, 0.5F));
				ft.Delete_I(2);
			}

		fadeTime_ = 0;
		// Starting resetTime_ here is what lets OnUpdate bring the block back after resetTime
		// seconds when canReset is on.
		resetTime_ = resetTime;
		c2d.enabled = false;
		SetSpriteAlpha(0);
		if (ad != null)
		{
			unit.SetUnitAnimation(null);
			unit.SetSprite(defSp);
		}
	}
	private void Show()
	{
		resetTime_ = 0;
		c2d.enabled = true;
		SetSpriteAlpha(1);
		fadeTime_ = 1;
		isHide = false;
		if (ad != null)
		{
			unit.SetUnitAnimation(null);
			unit.SetSprite(defSp);
		}
	}
}
