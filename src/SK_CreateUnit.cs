/*
 * Spawns units of unitType at this unit's position every createTime seconds, up to maxCreateNumber
 * in total.
 */
using UnityEngine;

/// <summary>
/// 创建单位
/// </summary>
public class SK_CreateUnit : Skill
{
	[Info(Name = "单位类型", SetType = typeof(UnitData))]
	public string unitType;
	[Info(Name = "创建时间")]
	public float createTime;
	private float createTime_;
	[Info(Name = "最大创建数量")]
	public int maxCreateNumber;
	private int createNumber = 0;
	[Info(Name = "初始创建")]
	public bool initCreate = true;
	private UnitData ud;

	protected override void OnInit()
	{
		if (!initCreate)
			createTime_ = createTime;
		ud = GameData.GetInstance().uda.GetUnitData(unitType);
	}
	public override void OnUpdate()
	{
		base.OnUpdate();
		if ((maxCreateNumber > 0 && createNumber < maxCreateNumber) || maxCreateNumber <= 0)
		{
			// Example: createTime 2 and maxCreateNumber 3 spawn at about 0, 2 and 4 s, then stop.
			createTime_ -= Time.deltaTime;
			if (createTime_ <= 0)
			{
				Unit.Create(ud, transform.position, null);
				createTime_ = createTime;
				createNumber++;
			}
		}
	}
}
