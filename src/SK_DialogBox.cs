/*
 * Shows a message to a detected unit as a floating text, a barrage entry, or both, depending on
 * the message mode setting. A unit dialog is used instead when useUnitDialog is on. Static fields
 * shared by all dialog boxes ensure each player has at most one live floating text. Interaction
 * opens a dialog box with this content or advances one that is already open.
 */
using UnityEngine;

/// <summary>
/// 对话框
/// </summary>
[SkillInfo(Name = "对话框", AffectTargetType = "Player")]
public class SK_DialogBox : Skill
{
	[Info(Name = "内容")]
	public string content = "上面什么也没写！";
	[Info(Name = "文字大小")]
	public int fontSize = 14;
	[Info(Name = "颜色")]
	public ColorData color = new ColorData(255, 255, 255, 255);
	[Info(Name = "坐标偏移")]
	public Vector2 posOffset = new Vector2(0, 0.5F);
	[Info(Name = "使用漂浮文字")]
	public bool useFT = false;
	[Info(Name = "使用单位对话")]
	public bool useUnitDialog = false;
	[Info(Name = "隐藏自身")]
	public bool hideUnit = false;
	public float showSpeed;
	public float showTime;

	private bool useFTMode = true;
	private bool useBarrageMode = false;
	private Unit interactionUnit = null;
	private UI_FloatingText ft;
	/// <summary>
	/// lastUnit and lastFT are static, so entering a second box marks the first box's floating text
	/// for deletion.
	/// </summary>
	private static Unit lastUnit;
	private static UI_FloatingText lastFT;
	/// <summary>
	/// Null means the barrage and player-message features are switched off and only floating text
	/// is used.
	/// </summary>
	public PlayerMessage.PMInfo pmInfo;
	private UI_Barrage b;

	protected override void OnInit()
	{
		if (c2d)
			c2d.isTrigger = true;// 默认只显示漂浮字
		transform.position += new Vector3(0, 0, 0.01F);// 移动到精灵前
		// With useFT the text exists from the start and entry and exit handling are skipped.
		if (useFT)
			CreateFT();
		if (hideUnit)
			unit.SetAlpha(0,false);
	}
	public override void OnEnter_Unit(Unit targetUnit)
	{
		if (useFT) return;
		if (useUnitDialog)
		{
			UI_DialogBox.Create_Unit(unit, content);
			return;
		}
		base.OnEnter_Unit(targetUnit);
		if (ExtendedSetInfoData.GetInstance().pmMode == ExtendedSetInfoData.PMMode.All)
		{
			useBarrageMode = true;
			useFTMode = true;
		}
		else if (ExtendedSetInfoData.GetInstance().pmMode == ExtendedSetInfoData.PMMode.Barrage)
		{
			useBarrageMode = true;
			useFTMode = false;
		}
		else
		{
			useBarrageMode = false;
			useFTMode = true;
		}
		if (pmInfo == null)// 兼容旧关卡数据
		{
			useBarrageMode = false;
			useFTMode = true;
		}
		if (TargetDetection(targetUnit))
			if (interactionUnit == null)
			{
				interactionUnit = targetUnit;

				if (useBarrageMode)
				{
					b = UI_BarragePanel.GetBarrage(this);
					if (b != null)
						if (b.GetSchedule() >= 0.75F)
						{
							b.obj = null;
							b = null;
						}
					if (b == null)
					{
						b = UI_BarragePanel.AddBarrage(pmInfo.content);
						b.obj = this;
					}
					// Yellow marks the barrage while the unit is inside; exit turns it white.
					b.SetColor(Color.yellow);
				}
				if (useFTMode)
				{
					if (lastUnit == targetUnit)
						if (lastFT != ft)
							if (lastFT != null)// 删除上个漂浮文字
								lastFT.isDelete = true;
					if (ft != null)
						ft.isDelete = false;
					else
						// 执行过后文字消失会导致再次触发会无法显示完整文字
						CreateFT();

					lastUnit = targetUnit;
					lastFT = ft;
				}

				if (pmInfo != null)
					PlayerMessage.cPM = this;
			}
	}
	private UI_FloatingText CreateFT()
	{
		ft = UI_FloatingTextManager.CreateFloatingText(content, transform);
		ft.SetFontSize(fontSize);
		ft.SetOffset(posOffset);
		ft.SetColor(color.ToColor());

		return ft;
	}
	public override void OnExit_Unit(Unit targetUnit)
	{
		if (useFT) return;
		if (useUnitDialog)
		{
			UI_DialogBox.Close();
			return;
		}
		base.OnExit_Unit(targetUnit);
		if (targetUnit == interactionUnit)
		{
			interactionUnit = null;
			if (b)
				b.SetColor(Color.white);

			// The static pair is cleared only when it still points at this box's text.
			if (lastUnit == targetUnit)
			{
				if (lastFT == ft)
				{
					lastUnit = null;
					lastFT = null;
				}
			}
			if (ft != null)
				ft.isDelete = true;
			if (PlayerMessage.cPM == this)
				PlayerMessage.cPM = null;
		}
	}
	public override void OnUnitInteraction(Unit target)
	{
		base.OnUnitInteraction(target);
		// The first interaction opens a dialog; later ones while it is open advance it.
		if (!UI_DialogBox.IsOpen())
		{
			interactionUnit = target;
			UI_DialogBox dialog = UI_DialogBox.Create_Unit(unit, content);
			dialog.SetShowTime(showTime);
			dialog.SetShowSpeed(showSpeed);
		}
		else
		{
			UI_DialogBox.Next();
		}
	}
}
