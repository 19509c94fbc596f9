/*
 * Makes the unit a switch that is pressed once by a detected unit, either on any entry or only
 * from the side given by triggerDir. Pressing swaps the unit data for replaceType, gives the
 * presser's player 100 score and records the pressed state in archive data. It then runs the press
 * actions or, without them, kills the target. When canReActivation is set, OnUpdate restores the
 * original data and runs the release actions once nothing has touched the button for
 * reActivationTime seconds. OnStart replays a saved press silently in world mode or when saveState
 * is on.
 */
using UnityEngine;

/// <summary>
/// 按钮
/// </summary>
[SkillInfo(Name = "按钮", AffectTargetType = "Player", TargetType = SkillData.TargetType.PlayerUnit)]
public class SK_Button : Skill, IPointing
{
	[Info(Name = "目标单位")]
	public Unit target;
	[Info(Name = "踩下时动作")]
	public ActionDataArray ada;
	[Info(Name = "弹起时动作")]
	public ActionDataArray rada;
	[Info(Name = "保存按钮状态")]
	public bool saveState = false;
	[Info(Name = "使用指向时保存状态")]
	public bool saveStateP = true;
	[Info(Name = "可重复激活")]
	public bool canReActivation = false;
	[Info(Name = "弹起最小时间")]
	public float reActivationTime = 0.5F;
	[Info(Name = "触发后替换类型", SetType = typeof(UnitData))]
	public string replaceType = "Button_Destroy_P";
	[Info(Name = "触发方向")]
	public Vector2 triggerDir = Vector2.up;
	/// <summary>
	/// Release countdown in seconds; it is only loaded when canReActivation is set, so otherwise it
	/// stays 0 and the button never pops back.
	/// </summary>
	private float reActivationTime_;
	private bool isActivation = false;
	/// <summary>
	/// Unit data captured at init; OnUpdate compares against it to tell whether the button is
	/// currently pressed.
	/// </summary>
	private UnitData initUD;

	public void OnPointing(Unit target)
	{
		this.target = target;
	}
	protected override void OnStart()
	{
		base.OnStart();
		if (GameWorld.IsWorldMode || saveState)
		{
			if (!unit.isReCreateUnit)// 重新创建单位时无法获取数据(值更新不及时)
				if (unit.GetArchiveData<bool>(GetType().Name))
				{
					// A null trigger unit means a restored press plays no sound and gives no
					// score.
					RunButton(null);
				}
		}
	}
	public override void OnEnter_Unit(Unit targetUnit)
	{
		// A zero triggerDir selects plain entry triggering; any other value leaves triggering to
		// OnEnter_CollisionInfo, so only one of the two paths is ever active.
		if (isActivation || triggerDir != Vector2.zero) return;
		base.OnEnter_Unit(targetUnit);
		if (TargetDetection(targetUnit))
		{
			RunButton(targetUnit);
		}
	}
	public override void OnEnter_CollisionInfo(UnitCollider.CollisionInfo ci)
	{
		if (isActivation || triggerDir == Vector2.zero) return;
		base.OnEnter_CollisionInfo(ci);
		if (TargetDetection(ci.unit))
		{
			// Only a contact from exactly triggerDir presses the button; with the default up,
			// touching from the sides or below does nothing.
			if (ci.tcdv == triggerDir)
				RunButton(ci.unit);
		}
	}
	protected override void OnInit()
	{
		base.OnInit();
		initUD = unit.UD;
	}
	public override void OnUpdate()
	{
		base.OnUpdate();
		// The countdown only runs while pressed and while the collider reports no touching units,
		// so standing on the button pauses it; with 0.5 it pops 0.5 s after the last unit leaves.
		if (unit.GetUnitData() != initUD)
			if (uc && uc.GetCollisionUnitCount() <= 0)
				if (reActivationTime_ > 0)
				{
					reActivationTime_ -= Time.deltaTime;
					if (reActivationTime_ <= 0)
					{
						reActivationTime_ = 0;
						unit.SetUnitData(initUD);
						isActivation = false;
						if (rada != null)
						{
							rada.Run();
						}
					}
				}
	}
	public override void OnRun()
	{
		base.OnRun();
		// 技能修改单位的数据时
		// 技能会将数据的替换到单位基础属性(因为每次写入都需要修改内存,所以暂没修改)
		// 而单位数据还是原始的,导致再次调用该方法时会自动运行单位的初始化
		// 切换技能时会判断单位使用的数据是否发生变化
		// 如果不一样则会重新初始化

		// 注:基础属性中的新数据还保留有,所以暂时不影响
		if (Unit.triggerUnit)
			RunButton(Unit.triggerUnit);
		else
			RunButton(null);
	}
	private void RunButton(Unit triggerUnit)
	{
		IsReLoadSkill = true;
		UnitData ud = GameData.GetInstance().uda.GetUnitData(replaceType);
		if (ud != null)
			unit.SetUnitData(ud);
		if (triggerUnit)
			if (triggerUnit.GetPlayer())
				triggerUnit.GetPlayer().AddScore(100);

		isActivation = true;
		if (triggerUnit != null)
			MusicManager.CreateSound(MusicManager.Get("Button"), false);

		if (canReActivation)// 可重复激活时重置相关
			reActivationTime_ = reActivationTime;
		if (saveState)
			unit.AddArchiveData(GetType().Name, true);
		if (ada != null)
		{
			// The static unit context is filled right before the actions run so they can refer to
			// the target, the presser and this button.
			Unit.targetUnit = target;
			Unit.triggerUnit = triggerUnit;
			Unit.thisUnit = unit;
			ada.Run();
		}
		else
		{
			// Without press actions the state is archived here unless saveState already did it
			// above, when saveStateP is on or in world mode.
			if (!saveState)
				if (saveStateP || GameWorld.IsWorldMode)
					unit.AddArchiveData(GetType().Name, true);
			if (target)
				target.Kill();
		}
	}
}
