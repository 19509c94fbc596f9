/*
 * Describes a placeable unit type stored as JSON: its look (icon or animation, tint, size),
 * physics and collider data, skills, layer and placement rules. The sprite, the animation data and
 * the associated unit are each loaded lazily and cached. Each cache remembers the string it was
 * loaded from and reloads when that string changes. Placement can be vetoed through
 * De_PlaceDetection. PlaceOrigin keeps a single placement of the unit on the initial level.
 */
using static Data;
using System;
using UnityEngine;
using UnityEngine.UI;

//这是和JSON文件对应的类
/// <summary>
/// 单位数据
/// </summary>
[Serializable]
public class UnitData : ObjectData
{
	[Newtonsoft.Json.JsonIgnore]
	public bool hide=false;
	/// <summary>
	/// 放置深度
	/// </summary>

	[Newtonsoft.Json.JsonIgnore]
	public int placeDepth=0;
	/// <summary>
	/// 图层
	/// </summary>
	
	[Newtonsoft.Json.JsonIgnore]
	public string layer;
	/// <summary>
	/// 单位类型
	/// </summary>
	public enum UnitLayer
	{
		[Info(Name="单位")]
		Unit=0,
		[Info(Name="玩家")]
		Player=1,
		[Info(Name="怪物")]
		Monster=2,

	}

	/// <summary>
	/// 图层(未设置时使用层级)
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	public string Layer
	{
		// An explicit layer wins. Otherwise the enum name of ul is used, e.g. "Player".
		get
		{
			if (layer == null)
			{
				return ul.ToString();
			}
			return layer;
		}
	}

	[Info(Name="目标类型")]
	public string targetType;

	/// <summary>
	/// 添加目标类型
	/// </summary>
	public void AddTargetType(string type)
	{
		// targetType is a comma-separated list. Contains is a substring test, so adding "Play" is
		// skipped when "Player" is already there. Adding "A" to null gives "A", and adding "B"
		// next gives "A,B".
		if (targetType != null && targetType.Contains(type))
		{
			return;
		}
		if (targetType == null)
		{
			targetType = type;
		}
		else
		{
			targetType = targetType + "," + type;
		}
	}

	/// <summary>
	/// 单位类型ID
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	public string type
	{
		get
		{
			// type is just another name for id.
			return id;
		}
		set
		{
			id = value;
		}
	}

	/// <summary>
	/// 放置模式
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	public UI_PlaceObjectPanel.PlaceMode placeMode = UI_PlaceObjectPanel.PlaceMode.All;

	[Newtonsoft.Json.JsonProperty("dda")]
	[Info(Name = "默认方向角度")]
	public float defDirectionAngle;


	[Info(Name = "动画路径", SetType = typeof(AnimationData))]
	public string animationPath;

	[Info(Name = "深度")]
	public int sortingOrder;

	[Info(Name = "关联单位数据", SetType = typeof(UnitData))]
	/// <summary>
	/// 关联单位数据
	/// </summary>
	public string associatedUnitData;

	/// <summary>
	/// 关联单位数据缓存
	/// </summary>
	UnitData associatedUnitData_;

	/// <summary>
	/// 关联单位数据
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]

	public UnitData AssociatedUnitData
	{
		get
		{
			// The cache reloads when it is empty but an id is set, or when the cached unit's id no
			// longer matches. A lookup that returns null is repeated on every access.
			if (associatedUnitData_ == null && associatedUnitData != null || associatedUnitData_ != null && associatedUnitData_.id != associatedUnitData)
			{
				associatedUnitData_ = GameData.GetInstance().uda.GetUnitData(associatedUnitData);
			}
			else if(associatedUnitData==null)
            {
				associatedUnitData_ = null;
			}
			return associatedUnitData_;
		}
	}


	[Info(Name = "中心点", SetType = typeof(Vector2))]
	public VectorData pivot;

	[Info(Name = "层级")]
	public UnitLayer ul;

	
	/// <summary>
	/// 禁止放置是自动碰撞单位
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]

	public bool usePlaceCollision=true;

	[Info(Name = "禁止单位重置")]
	public bool disUnitRe = false;

	[Info(Name = "使用单位重置")]
	public bool useUnitRe = false;

	[Info(Name = "游戏中显示")]
	public bool active = true;

	public ObjectAttributesDataArray oada;

	[Newtonsoft.Json.JsonIgnore]
	public bool canSetSize=true;

	public UnitData()
	{
		name = "自定义单位";
	}

	/// <summary>
	/// 获取单位尺寸
	/// </summary>
	public Vector2 GetSize()
	{
		Vector2 v= new Vector2(width, height);

		Sprite sp = GetSprite();
		if (sp)
        {
			// A width or height of 0 or less falls back to the sprite's rect. For example, width
			// 0, height 64 and a 128×32 sprite give (128, 64).
			if (width <= 0)
            {
				v.x = sp.rect.size.x;
			}
			if (height <= 0)
			{
				v.y = sp.rect.size.y;
			}
		}
		return v;
	}
	/// <summary>
	/// 获取世界尺寸
	/// </summary>
	public Vector2 GetWorldSize()
    {
		// Scaling by 0.01 turns pixels into world units: 64×64 becomes 0.64×0.64.
		return GetSize() * 0.01f;
	}

	[Info(Name = "图标", SetType = typeof(Sprite))]
	public string iconPath = string.Empty;

	public string path = string.Empty;

	[Info(Name = "帮助信息")]
	public string helpText = string.Empty;

	[Info(Name = "单位介绍")]
	public string describe = string.Empty;

	[Info(Name = "初始宽度")]
	public int width = 64;

	[Info(Name="初始高度")]
	public int height = 64;
	/// <summary>
	/// 技能ID
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	[Info(Serialized = false)]
	public string[] skill = new string[0];

	/// <summary>
	/// 判断单位是否含有某个技能
	/// </summary>
	/// <param name="skillType"></param>
	/// <returns></returns>
	public bool ContainsSkill(Type skillType)
    {
		if (skillType == null)
        {
			return false;
        }
		// Only the sads entries are checked, by matching their id to the type's simple name. The
		// skill ID array is not consulted.
		if (sads == null)
        {
			return false;
        }
		for (int a=0;a< sads.Length; a++)
        {
			if (sads[a].id == skillType.Name)
            {
				return true;
            }
        }

		return false;
    }

	[Info(Name = "技能")]
	public SkillAssociationData[] sads = new SkillAssociationData[] { };

    public delegate bool D_PlaceDetection();
    public D_PlaceDetection De_PlaceDetection;
	/// <summary>
	/// 放置检测
	/// </summary>
	/// <returns></returns>
    public bool PlaceDetection()
	{
        // With no veto delegate set, placement is allowed.
        if (De_PlaceDetection != null)
        {
			return De_PlaceDetection();
        }
        return true;
	}

	/// <summary>
	/// 放置起始地
	/// </summary>
    public bool PlaceOrigin()
    {
		//如果当前关卡不是初始关卡
		if (!LevelManager.CurrentLevel.ld.isInit)
        {
			UI_Aikesi.Instance.AddTextContent("起始点只能放置在初始关卡！", 6);
			return false;
        }
		//删除该单位的原始放置
		PlaceUnit pu = PlaceUnitManager.GetPlaceUnit(this);
		if (pu != null)
        {
			PlaceUnitManager.DeletePlaceUnit(pu);
        }
		
		return true;
    }

	/// <summary>
	/// 放置起始地(游戏内测试)
	/// </summary>
	public bool PlaceOrigin_Test()
	{
		//删除该单位的原始放置
		PlaceUnit pu = LevelManager.CurrentLevel.GetPlaceUnit(this);
		if (pu != null)
		{
			PlaceUnitManager.DeletePlaceUnit(pu);
		}

		return true;
	}

	/// <summary>
	/// 死亡后自动删除
	/// </summary>
	[Info(Name = "死亡后自动删除")]
	public bool autoDelete=true;

	/// <summary>
	/// 技能关联参数
	/// </summary>
    public SkillAssociationData GetSkill(Type type)
	{
		for (int a=0;a< sads.Length; a++)
        {
			// Returns the first entry whose id or skill data type equals the type's simple name.
			if (sads[a].id == type.Name || sads[a].SD.type == type.Name)
            {
				return sads[a];
            }
        }
		return null;
	}


	public SkillData[] GetSkillArray()
	{
		// The result keeps the order and length of skill, with each ID resolved through the game's
		// skill data.
		SkillData[] sdArray = new SkillData[skill.Length];
		for (int a = 0; a < skill.Length; a++)
		{
			sdArray[a] = GameData.GetInstance().sda.GetSkillData(skill[a]);
		}
		return sdArray;
	}

	/// <summary>
	/// 刚体数据
	/// </summary>
	[Info(Name="刚体数据")]

	public RigidbodyData rigidbodyData=new RigidbodyData();

	/// <summary>
	/// 碰撞数据
	/// </summary>
	[Info(Name = "碰撞数据")]
	public ColliderData colliderData = new ColliderData();

	/// <summary>
	/// 颜色数据
	/// </summary>
	[Info(Name="颜色数据")]
	public ColorData colorData=new ColorData(255,255,255,255);

	/// <summary>
	/// 显示图片
	/// </summary>
	/// <param name="image"></param>
	public void SetImage(Image image)
    {
        if (image != null)
        {
			// The sprite and the colorData tint are applied together. A null target is ignored.
			image.sprite = GetSprite();
			image.color = colorData.ToColor();
		}
    }

	public void SetSpriteRenderer(SpriteRenderer sr)
    {
        if (sr != null)
        {
			sr.sprite = GetSprite();
			sr.color = colorData.ToColor();
		}
	}


	enum UnitType  //单位类型
	{
		[Info(Name = "普通单位")]
		U,  //普通单位
		[Info(Name = "运动单位")]
		PU,  //物体
		[Info(Name = "角色单位")]
		CU  //游戏角色
	}
	/// <summary>
	/// 单位类型
	/// </summary>
	[Info(Name = "单位类型", SetType = typeof(UnitType), Explain = "RU =\n角色单位(如玩家使用的人物，游戏中的怪物)\nMU =\n运动单位(如一块会移动的平台)\n空 =\n普通单位(如墙壁)")]
	public string unitType = "U";

	/// <summary>
	/// 最大放置数量
	/// </summary>
	int maxPlaceNumber = -1;

	[Info(Name = "编辑器默认放置模式")]
	public UI_PlaceObjectPanel.PlaceMode initPlaceMode = UI_PlaceObjectPanel.PlaceMode.Common;


	/// <summary>
	/// 设置最大放置数量
	/// </summary>
	public void SetMaxPlaceNumber(int value)
    {
		maxPlaceNumber = value;
    }

	/// <summary>
	/// 获取最大放置量
	/// </summary>
	public int GetMaxPlaceNumber()
    {
		return maxPlaceNumber;
	}

	/// <summary>
	/// 图标图片
	/// </summary>
	Sprite sprite;
	string spritePath;

	/// <summary>
	/// 获取精灵
	/// </summary>
	/// <returns></returns>
	public Sprite GetSprite()
	{
        // Animation data takes priority. When it resolves, its sprite is returned and the icon
        // path is not used.
        if (GetAnimationData() != null)
        {
			return GetAnimationData().GetSprite();
        }

		// Unity's bool test on the sprite also treats a destroyed sprite as missing, so it
		// reloads. A change of iconPath reloads it too.
		if (!sprite || spritePath != iconPath)
		{
			sprite = SpriteManager.GetSprite(iconPath, false);
			spritePath = iconPath;
		}
		return sprite;
	}

	/// <summary>
	/// 重置精灵
	/// </summary>
	public void ReSprtie()
	{
		// Clearing both fields forces the next GetSprite to load again from iconPath.
		sprite = null;
		spritePath = null;
	}



	/// <summary>
	/// 动画数据
	/// </summary>
	AnimationData ad;
	string adID;

	/// <summary>
	/// 获取动画数据
	/// </summary>
	/// <returns></returns>
	public AnimationData GetAnimationData()
    {
        // The animation data is reloaded when animationPath changes. A null result is looked up
        // again on each call.
        if (ad == null || adID != animationPath)
        {
			ad = GameData.GetInstance().ada.GetAnimationData(animationPath);
			adID = animationPath;
		}
		return ad;
    }

	public enum Test
	{
		haha,
		wawa
	}
}
