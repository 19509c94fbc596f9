/*
 * Builds the game's built-in catalogue of placeable unit definitions in code and hands them to the
 * DataArray base for lookup. LoadInternalData runs the base loader and then LoadInternalData_New.
 * That method clears the shared state and calls the category loaders in a fixed order. Each loader
 * clears the scratch list, fills it with new UnitData objects through the shared ud field, then
 * stamps a category label, adjusts a few fields and appends every entry to list_. A final pass
 * turns plain skill-name arrays into SkillAssociationData, registers attribute overrides with
 * GameData's aada, and adds every entry through AddInternalData. GetUnitData then serves lookups
 * by id and falls back to the "Null" entry.
 */
using System.Collections.Generic;

public class UnitDataArray : DataArray
{
    /// <summary>
    /// Scratch reference reused by every loader. Each entry is created with new UnitData() before
    /// it is filled, so pointing ud at the next entry never alters one already added to list.
    /// </summary>
    private UnitData ud;
    /// <summary>
    /// Per-category working list. Each loader clears it at its start, so it only ever holds the
    /// category currently being built.
    /// </summary>
    private List<UnitData> list = new List<UnitData>();
    /// <summary>
    /// Accumulates every category in load order: obstacle, pitfall, tool, special, reward, unit.
    /// Only LoadInternalData_New clears it, so running a loader a second time without that clear
    /// appends its entries again.
    /// </summary>
    private List<UnitData> list_ = new List<UnitData>();
    public UnitDataArray()
    {
        // Registers UnitData as the element type of the base store. The empty array in the next
        // line means nothing is stored until LoadInternalData adds the built entries.
        SetType<UnitData>();
        da = new UnitData[0];
    }
    public UnitData[] GetAllUnitDataArray()
    {
        // Returns the base store's contents typed as UnitData, so the result only holds the
        // catalogue once LoadInternalData has run.
        return GetAllDataArray<UnitData>();
    }

    private void LoadTerrain()
    {
        list.Clear();

        ud = new UnitData();
        ud.name = "地形_草地";
        ud.iconPath = "Grass";
        ud.type = "Terrain_Grass";
        list.Add(ud);

        for(int i = 0; i < list.Count; i++)
        {
            list[i].classify = "地形";
            list_.Add(list[i]);
        }
    }

    /// <summary>
    /// Builds the obstacle category. Variant entries name their base entry through
    /// associatedUnitData, using that entry's type string. The closing loop gives every entry the
    /// obstacle label and a default targetType.
    /// </summary>
    private void LoadObstacle()
    {
        list.Clear();
        // Produces eight plain walls from one template. For example, i = 3 gives type "Wall3" and
        // icon "Brick1_3", and the name is the same prefix with 3 appended.
        for(int i = 1; i <= 8; i++)
        {
            ud = new UnitData();
            ud.name = "墙" + i;
            ud.describe = "一个普通的障碍物";
            ud.iconPath = "Brick1_" + i;
            ud.type = "Wall" + i;
            ud.targetType = "Obstacle";
            ud.initPlaceMode = UI_PlaceObjectPanel.PlaceMode.Tile;
            list.Add(ud);
        }

        ud = new UnitData();
        ud.name = "隐藏砖块";
        ud.describe = "一个隐藏的砖块，只有在触碰的时候才会出现";
        ud.iconPath = "Brick_Hide";
        ud.type = "Brick_Hide";
        // A bare skill-name array. LoadInternalData_New converts it into a SkillAssociationData
        // array later, and only when the entry has no sads of its own.
        ud.skill = new string[] { "SK_CollisionShow" };
        list.Add(ud);

        ud = new UnitData();
        // associatedUnitData must match the type string of an entry in this catalogue, here
        // "Brick_Hide" defined just above. Renaming that type means updating this string too.
        ud.associatedUnitData = "Brick_Hide";
        ud.name = "完全隐藏砖块";
        ud.describe = "一个隐藏的砖块";
        ud.iconPath = "Brick_Hide";
        ud.type = "Brick_Hide_NoDis";
        ud.colorData.a = 128;
        ud.skill = new string[] { "SK_Hide" };
        list.Add(ud);

        ud = new UnitData();
        ud.name = "危险砖块";
        ud.describe = "一个危险的砖块，碰撞后一定时间内会消失";
        ud.iconPath = "Brick_Danger_Idle0";
        ud.type = "Brick_Danger";
        ud.skill = new string[] { "SK_CollisionHide" };
        list.Add(ud);

        ud = new UnitData();
        ud.name = "极度危险砖块";
        ud.associatedUnitData = "Brick_Danger";
        ud.describe = "一个危险的砖块，碰撞后一定时间内会消失";
        ud.iconPath = "Brick_Danger_Idle0";
        ud.type = "Brick_Danger2";
        // sads[0] refers to the single association created in this line. Because oada is assigned
        // directly before the Adds, the oada field is non-null, and that is the condition
        // LoadInternalData_New checks before registering overrides.
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_CollisionHide") };
        ud.sads[0].oada = new ObjectAttributesDataArray();
        ud.sads[0].oada.Add(typeof(SK_CollisionHide), "fadeTime", "0.25");
        ud.sads[0].oada.Add(typeof(SK_CollisionHide), "resetTime", "1");
        // Only green and blue are set to 155, so this variant is tinted differently from
        // Brick_Danger. Brick_Danger_Down2 uses the same values.
        ud.colorData.g = 155;
        ud.colorData.b = 155;

        list.Add(ud);

        ud = new UnitData();
        ud.name = "危险砖块(单方向)";
        ud.describe = "一个危险的砖块，在指定方向碰撞后一定时间内会消失";
        ud.iconPath = "Brick_Danger_Down";
        ud.type = "Brick_Danger_Down";
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_CollisionHide") };
        // Sets three direction flags to false on this entry's SK_CollisionHide association, and
        // sets no override for the fourth direction.
        ud.sads[0].Oada.Add(typeof(SK_CollisionHide), "collisionDownRun", false);
        ud.sads[0].Oada.Add(typeof(SK_CollisionHide), "collisionLeftRun", false);
        ud.sads[0].Oada.Add(typeof(SK_CollisionHide), "collisionRightRun", false);
        list.Add(ud);

        ud = new UnitData();
        ud.name = "极度危险砖块(单方向)";
        ud.associatedUnitData = "Brick_Danger_Down";
        ud.describe = "一个危险的砖块，在指定方向碰撞后一定时间内会消失";
        ud.iconPath = "Brick_Danger_Down";
        ud.type = "Brick_Danger_Down2";
        // Combines the three direction flags of Brick_Danger_Down with the shorter fadeTime and
        // resetTime of Brick_Danger2, and it is associated with Brick_Danger_Down.
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_CollisionHide") };
        ud.sads[0].Oada.Add(typeof(SK_CollisionHide), "collisionDownRun", false);
        ud.sads[0].Oada.Add(typeof(SK_CollisionHide), "collisionLeftRun", false);
        ud.sads[0].Oada.Add(typeof(SK_CollisionHide), "collisionRightRun", false);
        ud.sads[0].Oada.Add(typeof(SK_CollisionHide), "fadeTime", "0.25");
        ud.sads[0].Oada.Add(typeof(SK_CollisionHide), "resetTime", "1");
        ud.colorData.g = 155;
        ud.colorData.b = 155;
        list.Add(ud);

        ud = new UnitData();
        ud.name = "闪烁砖块";
        ud.describe = "每隔一段时间会消失一会";
        ud.iconPath = "Brick_Flash";
        ud.type = "Brick_Flash";
        ud.skill = new string[] { "SK_Flash" };
        list.Add(ud);

        ud = new UnitData();
        ud.associatedUnitData = "Brick_Flash";
        ud.name = "闪烁砖块(快速的)";
        ud.describe = "每隔一段时间会消失一会";
        ud.iconPath = "Brick_Flash";
        ud.type = "Brick_Flash_Fast";
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_Flash") };
        ud.sads[0].oada = new ObjectAttributesDataArray();
        // Both the hidden and the shown phase are set to 0.75f. Brick_Flash carries only the skill
        // name and so keeps whatever SK_Flash uses when no override is given.
        ud.sads[0].oada.Add(typeof(SK_Flash), "hideTime", 0.75f);
        ud.sads[0].oada.Add(typeof(SK_Flash), "displayTime", 0.75f);
        ud.colorData = new ColorData(255, 100, 100, 255);
        list.Add(ud);

        ud = new UnitData();
        ud.name = "带锁砖块";
        ud.iconPath = "hinder";
        ud.type = "Door";
        ud.targetType = "Obstacle";
        ud.initPlaceMode = UI_PlaceObjectPanel.PlaceMode.Tile;
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Brick_Lock";
        ud.type = "Brick_Lock";
        ud.name = "锁";
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_Item") };
        // needResourceName "Key" is the same string that the Key reward in LoadReward sets as its
        // resourceName, so the two must change together.
        ud.sads[0].Oada.Add(typeof(SK_Item), "needBuy",true);
        ud.sads[0].Oada.Add(typeof(SK_Item), "needResourceName", "Key");
        // The obstacle closing loop does not touch placeMode, so this Common|Tile combination is
        // kept as written.
        ud.placeMode = UI_PlaceObjectPanel.PlaceMode.Common | UI_PlaceObjectPanel.PlaceMode.Tile;
        ud.initPlaceMode = UI_PlaceObjectPanel.PlaceMode.Tile;
        list.Add(ud);

        ud = new UnitData();
        ud.name = "淤泥砖块";
        ud.describe = "一个可以攀爬的砖块";
        ud.iconPath = "Brick_Silt_Idle1";
        ud.animationPath = "Silt";
        ud.type = "Brick_CanClimb";
        ud.targetType = "Obstacle";
        ud.initPlaceMode = UI_PlaceObjectPanel.PlaceMode.Tile;
        ud.skill = new string[] { "SK_CanClimb" };
        list.Add(ud);

        ud = new UnitData();
        ud.name = "藤蔓";
        ud.describe = "一个可以攀爬的藤蔓";
        ud.iconPath = "IW_Cirrus";
        ud.type = "IW_Cirrus";
        ud.targetType = "Obstacle";
        ud.initPlaceMode = UI_PlaceObjectPanel.PlaceMode.Tile;
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_CanClimb") };
        ud.sads[0].Oada.Add(typeof(SK_CanClimb), "useIWM", true);
        // offsetX is minus half of sizeX (-0.16 against 0.32). If the offset moves the collider's
        // centre, the box spans -0.32 to 0 on X.
        ud.colliderData.sizeX = 0.32f;
        ud.colliderData.sizeY = 0.64f;
        ud.colliderData.offsetX = -0.16f;
        list.Add(ud);

        ud = new UnitData();
        ud.name = "跳跃感应砖块";
        ud.describe = "跟随玩家跳跃隐藏和显示";
        ud.iconPath = "Brick_JumpInduction";
        ud.type = "Brick_JumpInduction";
        // This entry sets both skill and sads. The final pass takes the sads branch because sads
        // is non-empty, so the skill array is not converted, and the association that carries
        // useJumpInduction is the one used.
        ud.skill = new string[] { "SK_Flash" };
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_Flash") };
        ud.sads[0].Oada.Add(typeof(SK_Flash), "useJumpInduction", true);
        list.Add(ud);

        ud = new UnitData();
        ud.name = "反弹砖块";
        ud.describe = "碰撞后会进行反弹";
        ud.iconPath = "Brick_Rebound";
        ud.type = "Brick_Rebound";
        ud.skill = new string[] { "SK_CollisionBounce" };
        list.Add(ud);

        ud = new UnitData();
        ud.name = "冰砖块";
        ud.iconPath = "Brick_Ice";
        ud.type = "Brick_Ice";
        ud.initPlaceMode = UI_PlaceObjectPanel.PlaceMode.Tile;
        ud.skill = new string[] { "SK_Ice" };
        list.Add(ud);

        ud = new UnitData();
        ud.name = "平台";
        ud.iconPath = "Brick_Platform";
        ud.type = "Brick_Platform";
        // Two associations, so sads[1] is SK_JumpRegion, which is why the Adds below index 1 and
        // pass typeof(SK_JumpRegion). Reordering the Create calls requires changing those indices.
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_Platform"), SkillAssociationData.Create("SK_JumpRegion") };
        ud.sads[1].Oada.Add(typeof(SK_JumpRegion), "useJumpSpeed1", true);
        ud.sads[1].Oada.Add(typeof(SK_JumpRegion), "exitReJumpCount", true);
        ud.sads[1].Oada.Add(typeof(SK_JumpRegion), "fd", UnitCollider.CollisionInfo.CollisionDirection.Up);
        ud.initPlaceMode = UI_PlaceObjectPanel.PlaceMode.Tile;
        list.Add(ud);

        ud = new UnitData();
        ud.name = "移动平台";
        // The moving and falling platforms share a Kinematic body, the "PU" unit type, a 60 by 60
        // size and a 0.55 collider. They differ in that this one uses skill names and FallPlatform
        // uses sads with overrides.
        ud.rigidbodyData.type = UnityEngine.RigidbodyType2D.Kinematic;
        ud.unitType = "PU";
        ud.iconPath = "Brick_MovePlatform";
        ud.type = "MovePlatform";
        ud.width = 60;
        ud.height = 60;
        ud.colliderData.sizeX = 0.55f;
        ud.colliderData.sizeY = 0.55f;
        ud.skill = new string[] { "SK_CollisionMove", "SK_Platform" };
        list.Add(ud);

        ud = new UnitData();
        ud.name = "下落平台";
        ud.rigidbodyData.type = UnityEngine.RigidbodyType2D.Kinematic;
        ud.unitType = "PU";
        ud.iconPath = "Brick_MovePlatform_Run";
        ud.type = "FallPlatform";
        ud.width = 60;
        ud.height = 60;
        ud.colliderData.sizeX = 0.55f;
        ud.colliderData.sizeY = 0.55f;
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_CollisionMove"), SkillAssociationData.Create("SK_Platform") };
        // sads[0] is SK_CollisionMove here. exitReset false and the alternate iconID apply only to
        // FallPlatform.
        ud.sads[0].Oada.Add(typeof(SK_CollisionMove), "exitReset", false);
        ud.sads[0].Oada.Add(typeof(SK_CollisionMove), "iconID", "Brick_MovePlatform_Run");
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "ConveyerBelt";
        ud.type = "ConveyerBelt";
        ud.name = "传送带";
        ud.skill = new string[] { "SK_ConveyerBelt" };
        ud.defDirectionAngle = -90;
        ud.placeMode = UI_PlaceObjectPanel.PlaceMode.Common | UI_PlaceObjectPanel.PlaceMode.Tile;
        ud.initPlaceMode = UI_PlaceObjectPanel.PlaceMode.Tile;
        list.Add(ud);

        // Adds two more walls to the same category. For i = 2 this gives type and icon
        // "IW_Brick2".
        for(int i = 1; i <= 2; i++)
        {
            ud = new UnitData();
            ud.name = "墙" + i + "(IW)";
            ud.describe = "一个普通的障碍物";
            ud.iconPath = "IW_Brick" + i;
            ud.type = "IW_Brick" + i;
            ud.targetType = "Obstacle";
            ud.initPlaceMode = UI_PlaceObjectPanel.PlaceMode.Tile;
            list.Add(ud);
        }

        // Runs after all obstacles are built, so every one gets the same classify. Entries that
        // left targetType null, such as Brick_Hide, Brick_Ice or Brick_Platform, receive
        // "Obstacle". Entries that set it explicitly keep their value.
        for (int i = 0; i < list.Count; i++)
        {
            list[i].classify = "障碍";

            if(list[i].targetType == null)
            {
                list[i].targetType = "Obstacle";
            }

            list_.Add(list[i]);
        }
    }

    /// <summary>
    /// 加载陷阱数据
    /// </summary>
    private void LoadPitfall()
    {
        // Starts the pitfall category from an empty scratch list. The closing loop relabels every
        // entry and replaces the PlaceMode.All value.
        list.Clear();
        ud = new UnitData();
        ud.iconPath = "Spikes";
        ud.type = "Spikes";
        ud.name = "尖刺";
        ud.width = 60;
        ud.colliderData.colliderType = "Polygon";
        // A triangular polygon with its apex at (0, 0.3) and its base from (-0.3, -0.3) to (0.3,
        // -0.3), so it covers 0.6 on each axis. Spikes_Drop, IW_Spikes, IW_Spikes_Drop and both
        // mini spikes use the same points.
        ud.colliderData.p = new VectorData[] { new VectorData(0, 0.3f), new VectorData(-0.3f, -0.3f), new VectorData(0.3f, -0.3f) };
        ud.classify = "陷阱";
        ud.skill = new string[] { "SK_CollisionDamage" };
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Spikes_T";
        ud.type = "Spikes_T";
        ud.name = "斜刺";
        ud.colliderData.colliderType = "Polygon";
        // A right triangle with the right angle at (-0.3, -0.3). Its sloped edge runs from the
        // top-left corner to the bottom-right corner.
        ud.colliderData.p = new VectorData[] { new VectorData(-0.3f, 0.3f), new VectorData(-0.3f, -0.3f), new VectorData(0.3f, -0.3f) };
        ud.classify = "陷阱";
        ud.skill = new string[] { "SK_CollisionDamage" };
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "IW_Spikes";
        ud.type = "IW_Spikes";
        ud.name = "尖刺(IW)";
        ud.width = 60;
        ud.colliderData.colliderType = "Polygon";
        ud.colliderData.p = new VectorData[] { new VectorData(0, 0.3f), new VectorData(-0.3f, -0.3f), new VectorData(0.3f, -0.3f) };
        ud.classify = "陷阱";
        ud.skill = new string[] { "SK_CollisionDamage" };
        list.Add(ud);

        ud = new UnitData();
        ud.associatedUnitData = "Spikes";
        ud.iconPath = "Spikes";
        ud.type = "Spikes_Drop";
        ud.name = "尖刺(危险的)";
        ud.unitType = "PU";
        ud.rigidbodyData.gravity = 0;
        ud.width = 60;
        ud.colorData.g = 128;
        ud.colorData.b = 128;
        // Trigger collision, zero gravity and the "PU" unit type together with SK_InductiveDrop
        // set this dropping variant apart from the static Spikes it is associated with.
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.colliderData.colliderType = "Polygon";
        ud.colliderData.p = new VectorData[] { new VectorData(0, 0.3f), new VectorData(-0.3f, -0.3f), new VectorData(0.3f, -0.3f) };
        ud.skill = new string[] { "SK_CollisionDamage", "SK_InductiveDrop" };
        list.Add(ud);

        ud = new UnitData();
        ud.associatedUnitData = "IW_Spikes";
        ud.iconPath = "IW_Spikes";
        ud.type = "IW_Spikes_Drop";
        ud.name = "尖刺(危险的)";
        ud.unitType = "PU";
        ud.rigidbodyData.gravity = 0;
        ud.width = 60;
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.colliderData.colliderType = "Polygon";
        ud.colliderData.p = new VectorData[] { new VectorData(0, 0.3f), new VectorData(-0.3f, -0.3f), new VectorData(0.3f, -0.3f) };
        // The order is reversed compared with Spikes_Drop, so sads[0] is SK_InductiveDrop and
        // receives the collisionTarget, revive and dropSpeed 12 overrides. sads[1] is
        // SK_CollisionDamage and has no overrides.
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_InductiveDrop"), SkillAssociationData.Create("SK_CollisionDamage") };
        ud.sads[0].Oada.Add(typeof(SK_InductiveDrop), "closeRe", true);
        ud.sads[0].Oada.Add(typeof(SK_InductiveDrop), "collisionTarget", "Wall");
        ud.sads[0].Oada.Add(typeof(SK_InductiveDrop), "playerReviveRe", true);
        ud.sads[0].Oada.Add(typeof(SK_InductiveDrop), "dropSpeed", 12);
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Spikes";
        ud.type = "Spikes_Mini";
        ud.name = "迷你尖刺";
        // Half the width of Spikes (30 against 60) with an explicit height of 32. It reuses the
        // same collider points.
        ud.width = 30;
        ud.height = 32;
        ud.associatedUnitData = "Spikes";
        ud.colliderData.colliderType = "Polygon";
        ud.colliderData.p = new VectorData[] { new VectorData(0, 0.3f), new VectorData(-0.3f, -0.3f), new VectorData(0.3f, -0.3f) };
        ud.classify = "陷阱";
        ud.skill = new string[] { "SK_CollisionDamage" };
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "IW_Spikes";
        ud.type = "IW_Spikes_Mini";
        ud.name = "迷你尖刺(IW)";
        ud.width = 30;
        ud.height = 32;
        ud.associatedUnitData = "IW_Spikes";
        ud.colliderData.colliderType = "Polygon";
        ud.colliderData.p = new VectorData[] { new VectorData(0, 0.3f), new VectorData(-0.3f, -0.3f), new VectorData(0.3f, -0.3f) };
        ud.classify = "陷阱";
        ud.skill = new string[] { "SK_CollisionDamage" };
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Spikes_H";
        ud.type = "Spikes_H";
        ud.name = "空心刺";
        ud.colliderData.colliderType = "Polygon";
        // Seven points trace a hollow outline. They run from the outer apex to the outer
        // bottom-left, across to inner points inset by 0.01 at (-0.29, -0.3), (0, 0.29) and (0.29,
        // -0.3), then to the outer bottom-right and back to the apex. The collider is therefore a
        // 0.01-wide band along the sloped sides.
        ud.colliderData.p = new VectorData[] {new VectorData(0,0.3f),new VectorData(-0.3f,-0.3f),
        new VectorData(-0.29f,-0.3f),new VectorData(0,0.29f),new VectorData(0.29f,-0.3f),new VectorData(0.3f,-0.3f),new VectorData(0,0.3f) };
        ud.colorData = new ColorData(0, 0, 0, 255);
        ud.classify = "陷阱";
        ud.skill = new string[] { "SK_CollisionDamage" };
        list.Add(ud);

        ud = new UnitData();
        ud.targetType = "Obstacle";
        ud.iconPath = "IW_Cherry_W";
        ud.animationPath = "IW_Cherry_W";
        // The type id ends in "_B" while the icon and animation use "IW_Cherry_W". The colour
        // comes from the red ColorData below.
        ud.type = "IW_Cherry_B";
        ud.name = "樱桃";
        ud.colliderData.radius = 0.2f;
        ud.colorData = new ColorData(255, 0, 0, 255);
        ud.colliderData.colliderType = "Circle";
        ud.classify = "陷阱";
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_CollisionDamage") };
        list.Add(ud);

        ud = new UnitData();
        ud.associatedUnitData = "IW_Cherry_B";
        ud.targetType = "Obstacle";
        ud.iconPath = "IW_Cherry_W";
        ud.animationPath = "IW_Cherry_W";
        ud.type = "IW_Cherry_Split";
        ud.name = "樱桃(分裂)";
        ud.colliderData.radius = 0.2f;
        ud.colorData = new ColorData(0, 0, 255, 255);
        ud.colliderData.colliderType = "Circle";
        ud.classify = "陷阱";
        // Four associations indexed 0 to 3: SK_Split, SK_RunSkill, SK_CollisionDeath and
        // SK_CollisionDamage. The next two lines rely on that order, setting rc on index 1 and
        // targetType "PB" on index 2.
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_Split"), SkillAssociationData.Create("SK_RunSkill"), SkillAssociationData.Create("SK_CollisionDeath"), SkillAssociationData.Create("SK_CollisionDamage") };
        ud.sads[1].Oada.Add(typeof(SK_RunSkill), "rc", SK_RunSkill.RunCondition.Death);
        ud.sads[2].Oada.Add(typeof(SK_CollisionDeath), "targetType", "PB");
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "IW_Cherry";
        ud.animationPath = "IW_Cherry";
        ud.type = "IW_Cherry";
        ud.name = "小樱桃";
        ud.colliderData.colliderType = "Circle";
        // This circle is sized through sizeX 0.16, whereas IW_Cherry_B sets radius 0.2.
        ud.colliderData.sizeX = 0.16f;
        ud.classify = "陷阱";
        ud.skill = new string[] { "SK_CollisionDamage" };
        list.Add(ud);

        ud = new UnitData();
        ud.associatedUnitData = "IW_Cherry";
        ud.iconPath = "IW_Cherry";
        ud.animationPath = "IW_Cherry";
        ud.type = "IW_Cherry_Drop";
        ud.name = "小樱桃(危险的)";
        ud.colliderData.colliderType = "Circle";
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.colliderData.sizeX = 0.16f;
        ud.classify = "陷阱";
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_InductiveDrop"), SkillAssociationData.Create("SK_CollisionDamage") };
        ud.sads[0].Oada.Add(typeof(SK_InductiveDrop), "closeRe", true);
        ud.sads[0].Oada.Add(typeof(SK_InductiveDrop), "collisionTarget", "Wall");
        ud.sads[0].Oada.Add(typeof(SK_InductiveDrop), "playerReviveRe", true);
        // Adds angle 180 and range 0 to the same closeRe, collisionTarget and playerReviveRe
        // overrides that IW_Spikes_Drop uses.
        ud.sads[0].Oada.Add(typeof(SK_InductiveDrop), "angle", 180);
        ud.sads[0].Oada.Add(typeof(SK_InductiveDrop), "range", 0);
        ud.unitType = "PU";
        ud.rigidbodyData.gravity = 0;
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Spikeweed";
        ud.type = "Spikeweed";
        ud.name = "尖刺陷阱";
        ud.skill = new string[] { "SK_Spikeweed" };
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Brick_Box_A";
        ud.type = "Spikes_B";
        ud.name = "砖块陷阱";
        ud.colorData = new ColorData(255, 128, 128, 255);
        ud.colliderData.colliderType = "Box";
        ud.classify = "陷阱";
        ud.skill = new string[] { "SK_CollisionDamage" };
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "HotTrap_Idle1";
        ud.type = "HotTrap";
        ud.name = "炙热陷阱";
        ud.skill = new string[] { "SK_HotTrap" };
        ud.placeMode = UI_PlaceObjectPanel.PlaceMode.Common | UI_PlaceObjectPanel.PlaceMode.Tile;
        ud.initPlaceMode = UI_PlaceObjectPanel.PlaceMode.Tile;
        list.Add(ud);

        ud = new UnitData();
        ud.placeMode = UI_PlaceObjectPanel.PlaceMode.Common | UI_PlaceObjectPanel.PlaceMode.Tile;
        ud.initPlaceMode = UI_PlaceObjectPanel.PlaceMode.Tile;
        ud.iconPath = "NoJumping";
        ud.type = "NoJumping";
        ud.name = "禁止跳跃";
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.classify = "陷阱";
        ud.skill = new string[] { "SK_NoJumping" };
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Brick_Spikes";
        ud.type = "Brick_Spikes";
        ud.name = "刺球";
        ud.skill = new string[] { "SK_CollisionDamage" };
        ud.colliderData.colliderType = "Circle";
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Gear";
        ud.type = "Gear";
        ud.name = "齿轮";
        ud.colliderData.colliderType = "Circle";
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.skill = new string[] { "SK_CollisionDamage", "SK_AutoRotate" };
        list.Add(ud);

        ud = new UnitData();
        ud.associatedUnitData = "Gear";
        ud.iconPath = "Gear";
        ud.type = "Gear_PathMove";
        ud.name = "齿轮(路径移动)";
        ud.colliderData.colliderType = "Circle";
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_PathMove"), SkillAssociationData.Create("SK_CollisionDamage"), SkillAssociationData.Create("SK_AutoRotate") };
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "laserRedHorizontal";
        ud.type = "Laser_";
        ud.name = "激光";
        ud.colliderData.sizeY = 0.2f;
        // Starts in Pull mode when placed. The closing loop only replaces placeMode, not
        // initPlaceMode.
        ud.initPlaceMode = UI_PlaceObjectPanel.PlaceMode.Pull;
        ud.skill = new string[] { "SK_CollisionDamage" };
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "laserLeft";
        ud.type = "BulletLauncher";
        ud.name = "子弹发射器";
        ud.skill = new string[] { "SK_LaunchUnit" };
        ud.colliderData.sizeY = 0.5f;
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "bullet";
        ud.type = "Bullet";
        ud.name = "子弹";
        // Placed on the Monster unit layer and associated with BulletLauncher above. It uses a
        // trigger collider and no gravity.
        ud.ul = UnitData.UnitLayer.Monster;
        ud.associatedUnitData = "BulletLauncher";
        ud.colliderData.sizeY = 0.4f;
        ud.colliderData.sizeX = 0.15f;
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.unitType = "PU";
        ud.rigidbodyData.gravity = 0;
        ud.skill = new string[] { "SK_CollisionDamage", "SK_ReDeath", "SK_CollisionDeath" };
        list.Add(ud);

        // Any entry whose placeMode equals PlaceMode.All is narrowed to Common|Pull. Entries with
        // an explicit value, such as HotTrap and NoJumping with Common|Tile, keep it. Every entry
        // is then labelled and appended to list_.
        for(int i = 0; i < list.Count; i++)
        {
            if(list[i].placeMode == UI_PlaceObjectPanel.PlaceMode.All)
            {
                list[i].placeMode = UI_PlaceObjectPanel.PlaceMode.Common | UI_PlaceObjectPanel.PlaceMode.Pull;
            }

            list[i].classify = "陷阱";
            list_.Add(list[i]);
        }
    }

    private void LoadTool()
    {
        // Starts the tool category. Its closing loop applies the same PlaceMode.All replacement as
        // the pitfall loop.
        list.Clear();

        ud = new UnitData();
        ud.iconPath = "Node";
        ud.type = "Node";
        ud.name = "节点";
        ud.describe = "一个空的单位";
        ud.skill = new string[] { "SK_Hide" };
        // No collisions and no placement collision check, so a Node can overlap other units when
        // placed.
        ud.colliderData.collisionMode = ColliderData.CollisionMode.None;
        ud.usePlaceCollision = false;
        list.Add(ud);

        ud = new UnitData();
        ud.associatedUnitData = "Node";
        ud.iconPath = "Node";
        ud.type = "Node_Show";
        ud.name = "节点(显示的)";
        ud.describe = "一个空的单位";
        ud.colliderData.collisionMode = ColliderData.CollisionMode.None;
        ud.usePlaceCollision = false;
        ud.colorData.a = 128;
        list.Add(ud);

        ud = new UnitData();
        ud.associatedUnitData = "Node";
        ud.iconPath = "Node";
        ud.type = "Node_PathMove";
        ud.name = "节点(路径移动)";
        ud.describe = "一个空的单位";
        // Associated with Node but moves along a path. It keeps SK_Hide and uses a trigger
        // collider instead of none.
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_PathMove"), SkillAssociationData.Create("SK_Hide") };
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.usePlaceCollision = false;
        list.Add(ud);

        ud = new UnitData();
        ud.associatedUnitData = "Node";
        ud.iconPath = "Node";
        ud.type = "Node_Rotate";
        ud.name = "节点(旋转)";
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_AutoRotate") };
        // Rotates at a speed of 60, with nodeRotation off.
        ud.sads[0].Oada.Add(typeof(SK_AutoRotate), "nodeRotation",false);
        ud.sads[0].Oada.Add(typeof(SK_AutoRotate), "rotateSpeed", 60);
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "LevelPortal";
        ud.type = "LevelPortal";
        ud.name = "关卡传送门";
        ud.describe = "可以跨越关卡传送单位到达指定位置";
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.skill = new string[] { "SK_LevelPortal", "SK_AutoRotate" };
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "IW_LevelPortal";
        ud.type = "IW_LevelPortal";
        ud.name = "关卡传送门(IW)";
        ud.describe = "可以跨越关卡传送单位到达指定位置";
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.skill = new string[] { "SK_LevelPortal", "SK_CollisionInteraction" };
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Portal";
        ud.type = "Portal";
        ud.name = "传送门";
        ud.describe = "可以传送单位到达指定位置";
        ud.skill = new string[] { "SK_Portal" };
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Savepoint_Close";
        ud.type = "SaveSpawnPoint";
        ud.name = "存档点";
        ud.describe = "激活后将从此处重生！";
        ud.skill = new string[] { "SK_SaveSpawnPoint" };
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "IW_Save";
        ud.type = "IW_Save";
        ud.name = "存档点(IW)";
        ud.describe = "激活后将从此处重生！";
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_SaveSpawnPoint") };
        // IW_Save, IW_Save_PP and SaveSpawnPoint_GI share the CSTT "PB" and end-icon overrides.
        // IW_Save_PP adds usePlayerPos, and SaveSpawnPoint_GI also adds nsd and uses the IW_Save_W
        // icons.
        ud.sads[0].oada = new ObjectAttributesDataArray();
        ud.sads[0].oada.Add(typeof(SK_SaveSpawnPoint), "CSTT", "PB");
        ud.sads[0].oada.Add(typeof(SK_SaveSpawnPoint), "saveEndIcon", "IW_Save2");
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "IW_Save";
        ud.associatedUnitData = "IW_Save";
        ud.type = "IW_Save_PP";
        ud.name = "存档点(玩家位置)";
        ud.describe = "激活后将从玩家位置重生！";
        ud.sads = new SkillAssociationData[] {SkillAssociationData.Create("SK_SaveSpawnPoint") };
        ud.sads[0].oada = new ObjectAttributesDataArray();
        ud.sads[0].oada.Add(typeof(SK_SaveSpawnPoint), "CSTT", "PB");
        ud.sads[0].oada.Add(typeof(SK_SaveSpawnPoint), "saveEndIcon", "IW_Save2");
        ud.sads[0].oada.Add(typeof(SK_SaveSpawnPoint), "usePlayerPos", true);
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "IW_Save_W";
        ud.type = "SaveSpawnPoint_GI";
        ud.name = "重力存档点";
        ud.describe = "激活后将从此处重生！需要同一方向才能激活";
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_SaveSpawnPoint") };
        ud.sads[0].Oada.Add(typeof(SK_SaveSpawnPoint), "CSTT", "PB");
        ud.sads[0].Oada.Add(typeof(SK_SaveSpawnPoint), "saveEndIcon", "IW_Save_W2");
        ud.sads[0].Oada.Add(typeof(SK_SaveSpawnPoint), "usePlayerPos", true);
        ud.sads[0].Oada.Add(typeof(SK_SaveSpawnPoint),"nsd",true);
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Sign";
        ud.type = "Sign";
        ud.name = "指示牌";
        ud.skill = new string[] { "SK_DialogBox" };
        list.Add(ud);

        ud = new UnitData();
        ud.associatedUnitData = "Sign";
        ud.iconPath = "Sign";
        ud.type = "InfoBox";
        ud.name = "信息牌";
        ud.skill = new string[] { "SK_InfoBox" };
        list.Add(ud);

        ud = new UnitData();
        ud.targetType = "Obstacle";
        ud.iconPath = "Button";
        ud.type = "Button_Destroy";
        ud.name = "按钮";
        ud.colliderData.sizeY = 0.5f;
        ud.colliderData.offsetY = -0.1f;
        ud.skill = new string[] { "SK_Button" };
        list.Add(ud);

        ud = new UnitData();
        ud.targetType = "Obstacle";
        ud.associatedUnitData = "Button_Destroy";
        ud.iconPath = "Button_Press";
        ud.type = "Button_Destroy_P";
        ud.name = "按钮(激活的)";
        // The pressed button halves the collider height (0.25 against 0.5). In both entries
        // offsetY minus half of sizeY is -0.35, so if offsets place the centre, the bottom edge
        // stays in the same place.
        ud.colliderData.sizeY = 0.25f;
        ud.colliderData.offsetY = -0.225f;
        // An empty skill array with no sads, so neither branch of the final pass runs and no
        // associations are built for this entry.
        ud.skill = new string[] {  };
        list.Add(ud);

        ud = new UnitData();
        ud.targetType = "Obstacle";
        ud.iconPath = "Button_Shoot";
        ud.type = "Button_Shoot";
        ud.name = "按钮(射击)";
        ud.colorData = new ColorData(255, 0, 0, 255);
        ud.colliderData.sizeX = 0.32f;
        // offsetX equals half of sizeX (0.16 against 0.32). Button_Shoot_P repeats these values so
        // both states have the same collider.
        ud.colliderData.offsetX = 0.16f;
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_Button") };
        ud.sads[0].oada = new ObjectAttributesDataArray();
        ud.sads[0].oada.Add(typeof(SK_Button), "ATT", "PB");
        // replaceType names Button_Shoot_P, defined next, by its type string. Both strings must
        // stay in step.
        ud.sads[0].oada.Add(typeof(SK_Button), "replaceType", "Button_Shoot_P");
        ud.sads[0].oada.Add(typeof(SK_Button), "triggerDir", UnityEngine.Vector2.zero);
        list.Add(ud);

        ud = new UnitData();
        ud.targetType = "Obstacle";
        ud.iconPath = "Button_Shoot";
        ud.type = "Button_Shoot_P";
        ud.name = "按钮(射击)";
        ud.colorData = new ColorData(0, 255, 0, 255);
        ud.colliderData.sizeX = 0.32f;
        ud.colliderData.offsetX = 0.16f;
        ud.associatedUnitData = "Button_Shoot";
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "hinder";
        ud.type = "PassInspection";
        ud.name = "通行检测";
        ud.skill = new string[] { "SK_PassInspection" };
        ud.placeMode = UI_PlaceObjectPanel.PlaceMode.Common | UI_PlaceObjectPanel.PlaceMode.Tile;
        ud.initPlaceMode = UI_PlaceObjectPanel.PlaceMode.Tile;
        list.Add(ud);

        ud = new UnitData();
        ud.targetType = "Obstacle";
        ud.iconPath = "Brick_Water";
        ud.type = "Brick_Water";
        ud.name = "水箱";
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_LaunchUnit"), SkillAssociationData.Create("SK_RunSkill") };
        ud.sads[0].oada = new ObjectAttributesDataArray();
        ud.sads[0].oada.Add(typeof(SK_LaunchUnit), "launchInterval", -1);
        ud.sads[0].oada.Add(typeof(SK_LaunchUnit), "launchAngleOffset", 0);
        // unitData "Water" names the Water entry built in LoadSpecial. Because both are loaded in
        // the same pass, the type string is the only link between them. sads[1], SK_RunSkill, gets
        // cd 3.
        ud.sads[0].oada.Add(typeof(SK_LaunchUnit), "unitData", "Water");
        ud.sads[1].Oada.Add(typeof(SK_RunSkill), "cd", 3);
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "FO4";
        ud.type = "CustomPassing";
        ud.name = "自定义闯关";
        // CustomPassing and GameLoader are the only tools that set hide to true.
        ud.hide = true;
        ud.skill = new string[] { "SK_CustomPassing"};
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "window";
        ud.type = "GameLoader";
        ud.name = "游戏加载器";
        ud.hide = true;
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.skill = new string[] { "SK_LoadGame" };
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "SignExit";
        ud.type = "SignExit";
        ud.name = "出口";
        ud.skill = new string[] { "SK_Win" };
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "IW_Platform";
        ud.type = "IW_Platform";
        ud.name = "平台(IW)";
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_Platform"), SkillAssociationData.Create("SK_JumpRegion") };
        ud.sads[1].Oada.Add(typeof(SK_JumpRegion), "useJumpSpeed1", true);
        ud.sads[1].Oada.Add(typeof(SK_JumpRegion), "exitReJumpCount", true);
        ud.sads[1].Oada.Add(typeof(SK_JumpRegion), "fd", UnitCollider.CollisionInfo.CollisionDirection.Up);
        ud.colliderData.sizeY = 0.32f;
        ud.colliderData.offsetY = 0.16f;
        ud.initPlaceMode = UI_PlaceObjectPanel.PlaceMode.Tile;
        // The placeMode is set explicitly to Common|Pull|Tile, so the closing loop does not treat
        // it as All. The collider's sizeY 0.32 and offsetY 0.16 put it between 0 and 0.32 on Y if
        // the offset is a centre offset.
        ud.placeMode = UI_PlaceObjectPanel.PlaceMode.Common | UI_PlaceObjectPanel.PlaceMode.Pull | UI_PlaceObjectPanel.PlaceMode.Tile;
        ud.colliderData.colliderType = "Box";
        ud.unitType = "PU";
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Entity;
        ud.rigidbodyData.type = UnityEngine.RigidbodyType2D.Kinematic;
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "GrasslandPlatform";
        ud.type = "PathPlatform";
        ud.name = "路径平台";
        // Three associations. Index 0 (SK_PathMove) and index 2 (SK_JumpRegion) get overrides, and
        // index 1 (SK_Platform) has none. Inserting a skill shifts these indices.
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_PathMove"), SkillAssociationData.Create("SK_Platform"), SkillAssociationData.Create("SK_JumpRegion") };
        ud.sads[0].Oada.Add(typeof(SK_PathMove), "isCollisionRun", true);
        ud.sads[0].Oada.Add(typeof(SK_PathMove), "loopEndStop", true);
        ud.sads[2].Oada.Add(typeof(SK_JumpRegion), "useJumpSpeed1", true);
        ud.sads[2].Oada.Add(typeof(SK_JumpRegion), "exitReJumpCount", true);
        ud.sads[2].Oada.Add(typeof(SK_JumpRegion), "fd", UnitCollider.CollisionInfo.CollisionDirection.Up);
        ud.colliderData.sizeY = 0.32f;
        ud.colliderData.offsetY = 0.16f;
        ud.initPlaceMode = UI_PlaceObjectPanel.PlaceMode.Tile;
        ud.placeMode = UI_PlaceObjectPanel.PlaceMode.Common | UI_PlaceObjectPanel.PlaceMode.Pull | UI_PlaceObjectPanel.PlaceMode.Tile;
        ud.colliderData.colliderType = "Box";
        ud.unitType = "PU";
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Entity;
        ud.rigidbodyData.type = UnityEngine.RigidbodyType2D.Kinematic;
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Arrow";
        ud.type = "Spring";
        ud.name = "弹簧";
        ud.skill = new string[] { "SK_Spring" };
        list.Add(ud);

        ud = new UnitData();
        ud.associatedUnitData = "Spring";
        ud.iconPath = "Arrow";
        ud.type = "Spring_Better";
        ud.name = "弹簧(更强的)";
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_Spring") };
        ud.sads[0].Oada.Add(typeof(SK_Spring), "force", 12);
        ud.colorData.g = 128;
        ud.colorData.b = 128;
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Arrow_Up";
        ud.type = "Spring_GI_U";
        ud.name = "重力反转(上)";
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_SetPlayerControl") };
        // Spring_GI_U sets gravityScale -1 and Spring_GI_D sets 1. Both use velocityScale 0.5 and
        // jumpCount 0.
        ud.sads[0].Oada.Add(typeof(SK_SetPlayerControl), "gravityScale", -1);
        ud.sads[0].Oada.Add(typeof(SK_SetPlayerControl), "velocityScale", 0.5f);
        ud.sads[0].Oada.Add(typeof(SK_SetPlayerControl), "jumpCount", 0);
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Arrow_Down";
        ud.type = "Spring_GI_D";
        ud.name = "重力反转(下)";
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_SetPlayerControl") };
        ud.sads[0].Oada.Add(typeof(SK_SetPlayerControl), "gravityScale", 1);
        ud.sads[0].Oada.Add(typeof(SK_SetPlayerControl), "velocityScale", 0.5f);
        ud.sads[0].Oada.Add(typeof(SK_SetPlayerControl), "jumpCount", 0);
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "JumpingPlatform";
        ud.type = "JumpingPlatform";
        ud.name = "跳跃平台";
        ud.skill = new string[] { "SK_ResetJumpTimes" };
        list.Add(ud);

        ud = new UnitData();
        ud.associatedUnitData = "JumpingPlatform";
        ud.iconPath = "JumpingPlatform";
        ud.type = "JumpingPlatform_Hide";
        ud.name = "跳跃平台(单次)";
        ud.colorData = new ColorData(255,200,200,255);
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_ResetJumpTimes") };
        // The JumpingPlatform variants all set number 1. _Hide and _C add jumpEndHide, _C also
        // adds collisionRun and useAddNumber, and _Small sets number alone.
        ud.sads[0].Oada.Add(typeof(SK_ResetJumpTimes), "number", 1);
        ud.sads[0].Oada.Add(typeof(SK_ResetJumpTimes), "jumpEndHide", true);
        list.Add(ud);

        ud = new UnitData();
        ud.associatedUnitData = "JumpingPlatform";
        ud.iconPath = "JumpingPlatform";
        ud.type = "JumpingPlatform_C";
        ud.name = "跳跃平台(消耗)";
        ud.colorData = new ColorData(200, 255, 200, 255);
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_ResetJumpTimes") };
        ud.sads[0].Oada.Add(typeof(SK_ResetJumpTimes), "collisionRun",true);
        ud.sads[0].Oada.Add(typeof(SK_ResetJumpTimes), "useAddNumber", true);
        ud.sads[0].Oada.Add(typeof(SK_ResetJumpTimes), "number", 1);
        ud.sads[0].Oada.Add(typeof(SK_ResetJumpTimes), "jumpEndHide", true);
        list.Add(ud);

        ud = new UnitData();
        ud.associatedUnitData = "JumpingPlatform";
        ud.iconPath = "JumpingPlatform";
        ud.type = "JumpingPlatform_Small";
        ud.name = "跳跃平台(小的)";
        ud.colorData = new ColorData(200, 200, 255, 255);
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_ResetJumpTimes") };
        ud.sads[0].Oada.Add(typeof(SK_ResetJumpTimes), "number", 1);
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Star_B";
        ud.type = "Star_AJ";
        ud.name = "一段跳跃星";
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_SetPlayerControl") };
        // Star_AJ, Star_DJ and Star_TJ differ only in icon and maxJumpCount, which is 1, 2 and 3
        // in turn.
        ud.sads[0].Oada.Add(typeof(SK_SetPlayerControl), "maxJumpCount", 1);
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Star_G";
        ud.type = "Star_DJ";
        ud.name = "二段跳跃星";
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_SetPlayerControl") };
        ud.sads[0].Oada.Add(typeof(SK_SetPlayerControl), "maxJumpCount", 2);
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Star_Y";
        ud.type = "Star_TJ";
        ud.name = "三段跳跃星";
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_SetPlayerControl") };
        ud.sads[0].Oada.Add(typeof(SK_SetPlayerControl), "maxJumpCount", 3);
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        list.Add(ud);

        // Labels every tool, narrows any PlaceMode.All to Common|Pull and appends the entry to
        // list_.
        for (int i = 0; i < list.Count; i++)
        {
            list[i].classify = "工具";

            if (list[i].placeMode == UI_PlaceObjectPanel.PlaceMode.All)
            {
                list[i].placeMode = UI_PlaceObjectPanel.PlaceMode.Common | UI_PlaceObjectPanel.PlaceMode.Pull;
            }

            list_.Add(list[i]);
        }
    }

    private void LoadDecoration()
    {
        list.Clear();
    }

    private void LoadReward()
    {
        // Starts the reward category. Its closing loop overwrites placeMode on every entry.
        list.Clear();
        ud = new UnitData();
        ud.iconPath = "Gold&Idle&1";
        ud.animationPath = "Gold";
        ud.type = "Gold";
        ud.name = "金币";
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.skill = new string[] { "SK_AddResource" };
        list.Add(ud);

        ud = new UnitData();
        ud.associatedUnitData = "Gold";
        ud.iconPath = "Gold&Idle&1";
        ud.animationPath = "Gold";
        ud.type = "Gold_E";
        ud.name = "金币(额外的)";
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_AddResource") };
        // Gold_E differs from Gold by addToBase false. Gold itself sets no resourceName override,
        // unlike Diamond, Star and Key.
        ud.sads[0].Oada.Add(typeof(SK_AddResource), "addToBase", false);
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Diamond&Idle&1";
        ud.animationPath = "Diamond";
        ud.type = "Diamond";
        ud.name = "钻石";
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_AddResource") };
        ud.sads[0].oada = new ObjectAttributesDataArray();
        ud.sads[0].oada.Add(typeof(SK_AddResource), "resourceName", "Diamond");
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Star";
        ud.type = "Star";
        ud.animationPath = "Star";
        ud.name = "星星";
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_AddResource") };
        ud.sads[0].oada = new ObjectAttributesDataArray();
        ud.sads[0].oada.Add(typeof(SK_AddResource), "resourceName", "Star");
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Key";
        ud.type = "Key";
        ud.name = "钥匙";
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_AddResource") };
        ud.sads[0].oada = new ObjectAttributesDataArray();
        ud.sads[0].oada.Add(typeof(SK_AddResource), "resourceName", "Key");
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "TreasureBox";
        ud.type = "TreasureBox";
        // Records the id "treasureBox" against "TreasureBox" in the base's idCompatibleDic.
        // LoadInternalData_New clears that map before the loaders run, so the map is empty again
        // at the start of each load.
        idCompatibleDic.Add("treasureBox", "TreasureBox");
        ud.name = "宝箱";
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_TreasureBox") };
        list.Add(ud);

        for (int i = 0; i < list.Count; i++)
        {
            // Unlike the pitfall and tool loops, this assignment is unconditional, so every reward
            // ends up Common|Pull whatever it set earlier.
            list[i].placeMode = UI_PlaceObjectPanel.PlaceMode.Common | UI_PlaceObjectPanel.PlaceMode.Pull;
            list[i].classify = "奖励";
            list_.Add(list[i]);
        }
    }

    private void LoadSpecial()
    {
        // Starts the special category. It adds the built-in entries, then two entries for each
        // item that qualifies, then tags them all with "Special".
        list.Clear();

        ud = new UnitData();
        ud.iconPath = "Flag";
        ud.type = "Origin";
        ud.name = "游戏起点";
        ud.describe = "游戏将从这里开始！";
        ud.canSetSize = false;
        ud.usePlaceCollision = false;
        ud.placeMode = UI_PlaceObjectPanel.PlaceMode.Common;
        ud.skill = new string[] { "SK_InitialHiding" };
        // ud is evaluated when this line runs, so the handler belongs to this Origin entry even
        // after ud is pointed at later entries. Origin_Test below binds its own entry in the same
        // way.
        ud.De_PlaceDetection = ud.PlaceOrigin;
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Flag";
        ud.type = "Origin_Test";
        ud.name = "测试起点";
        ud.describe = "测试时从这里开始！";
        ud.canSetSize = false;
        ud.usePlaceCollision = false;
        ud.colorData = new ColorData(0,0,0,255);
        ud.placeMode = UI_PlaceObjectPanel.PlaceMode.Common;
        ud.skill = new string[] { "SK_InitialHiding" };
        ud.De_PlaceDetection = ud.PlaceOrigin_Test;
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Rect";
        ud.type = "Rect";
        ud.name = "矩形区域";
        ud.colorData.a = 200;
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.placeMode = UI_PlaceObjectPanel.PlaceMode.Pull;
        ud.usePlaceCollision = false;
        // Rect, DisplayArea, UnitActiveRegion, ResetArea and BlockArea share layer "Rect",
        // sortingOrder 1, Pull placement and no placement collision. The water areas use
        // sortingOrder 3 and JumpRegion uses -1.
        ud.layer = "Rect";
        ud.sortingOrder = 1;
        ud.skill = new string[] { "SK_Hide", "SK_RunAction" };
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Rect";
        ud.type = "DisplayArea";
        ud.name = "显示区域";
        ud.colorData.r = 50;
        ud.colorData.b = 50;
        ud.colorData.g = 50;
        ud.colorData.a = 200;
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.placeMode = UI_PlaceObjectPanel.PlaceMode.Pull;
        ud.usePlaceCollision = false;
        ud.layer = "Rect";
        ud.sortingOrder = 1;
        ud.skill = new string[] { "SK_Hide", "SK_DisplayArea", "SK_CreateUnitArea", };
        // Both collider dimensions get a -0.05 size offset, unlike the other rectangular areas.
        ud.colliderData.sizeOffsetX = -0.05f;
        ud.colliderData.sizeOffsetY = -0.05f;
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Rect";
        ud.type = "UnitActiveRegion";
        ud.name = "单位活跃区域";
        ud.colorData.a = 200;
        ud.colorData.r = 0;
        ud.colorData.g = 0;
        ud.unitType = "PU";
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.placeMode = UI_PlaceObjectPanel.PlaceMode.Pull;
        ud.usePlaceCollision = false;
        ud.layer = "Rect";
        ud.sortingOrder = 1;
        ud.skill = new string[] { "SK_Hide", "SK_UnitActiveRegion" };
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Rect";
        ud.type = "ResetArea";
        ud.name = "重置区域-测试";
        ud.colorData.a = 200;
        ud.colorData.r = 255;
        ud.colorData.g = 0;
        ud.colorData.b = 0;
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.placeMode = UI_PlaceObjectPanel.PlaceMode.Pull;
        ud.usePlaceCollision = false;
        ud.layer = "Rect";
        ud.sortingOrder = 1;
        ud.skill = new string[] { "SK_Hide", "SK_ResetArea" };
        list.Add(ud);

        ud = new UnitData();
        ud.targetType = "Obstacle";
        ud.iconPath = "Rect";
        ud.type = "BlockArea";
        ud.name = "阻断区域";
        // sads[0] is SK_CollisionShow, with ATT "PB" and fadeTime 1. The targetType "Obstacle" set
        // above stays, and the closing loop adds "Special" to it.
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_CollisionShow") };
        ud.sads[0].Oada.Add(typeof(SK_CollisionShow), "ATT", "PB");
        ud.sads[0].Oada.Add(typeof(SK_CollisionShow), "fadeTime", 1);
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.placeMode = UI_PlaceObjectPanel.PlaceMode.Pull;
        ud.usePlaceCollision = false;
        ud.layer = "Rect";
        ud.sortingOrder = 1;
        ud.colorData.r = 0;
        ud.colorData.g = 0;
        ud.colorData.b = 0;
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "White";
        ud.type = "Water";
        ud.name = "水";
        ud.colorData.a = 128;
        ud.colorData.r = 137;
        ud.colorData.g = 207;
        ud.colorData.b = 240;
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.placeMode = UI_PlaceObjectPanel.PlaceMode.Pull;
        ud.usePlaceCollision = false;
        ud.layer = "Rect";
        ud.sortingOrder = 3;
        ud.skill = new string[] { "SK_JumpRegion" };
        // Water sets both skill and sads. The final pass takes the sads branch, so SK_Oxygen is
        // included and the skill array is left unconverted.
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_JumpRegion"),SkillAssociationData.Create("SK_Oxygen") };
        ud.sads[0].Oada.Add(typeof(SK_JumpRegion), "maxFallSpeed", -1.5f);
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "White";
        ud.type = "Water_Two";
        ud.name = "二段水";
        ud.colorData.a = 128;
        ud.colorData.r = 115;
        ud.colorData.g = 180;
        ud.colorData.b = 254;
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.placeMode = UI_PlaceObjectPanel.PlaceMode.Pull;
        ud.usePlaceCollision = false;
        ud.layer = "Rect";
        ud.sortingOrder = 3;
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_JumpRegion"), SkillAssociationData.Create("SK_Oxygen") };
        ud.sads[0].Oada.Add(typeof(SK_JumpRegion), "maxFallSpeed", -1.5f);
        // Water_Two sets exitMinJumpCount 1 and Water_One sets exitMaxJumpCount 1. Both add
        // unReJumpCount and the same maxFallSpeed -1.5f as Water.
        ud.sads[0].Oada.Add(typeof(SK_JumpRegion), "exitMinJumpCount", 1);
        ud.sads[0].Oada.Add(typeof(SK_JumpRegion), "unReJumpCount",true);
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "White";
        ud.type = "Water_One";
        ud.name = "一段水";
        ud.colorData.a = 128;
        ud.colorData.r = 116;
        ud.colorData.g = 116;
        ud.colorData.b = 254;
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.placeMode = UI_PlaceObjectPanel.PlaceMode.Pull;
        ud.usePlaceCollision = false;
        ud.layer = "Rect";
        ud.sortingOrder = 3;
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_JumpRegion"), SkillAssociationData.Create("SK_Oxygen") };
        ud.sads[0].Oada.Add(typeof(SK_JumpRegion), "maxFallSpeed", -1.5f);
        ud.sads[0].Oada.Add(typeof(SK_JumpRegion), "exitMaxJumpCount", 1);
        ud.sads[0].Oada.Add(typeof(SK_JumpRegion), "unReJumpCount", true);
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "JumpRegion1";
        ud.type = "JumpRegion";
        ud.name = "跳跃区域";
        ud.animationPath = "JumpRegion";
        ud.placeMode = UI_PlaceObjectPanel.PlaceMode.Tile;
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.usePlaceCollision = false;
        ud.layer = "Rect";
        ud.sortingOrder = -1;
        ud.skill = new string[] { "SK_JumpRegion" };
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Path";
        ud.type = "PathNode";
        ud.name = "路径节点";
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.usePlaceCollision = false;
        ud.placeMode = UI_PlaceObjectPanel.PlaceMode.Common;
        ud.sortingOrder = -1;
        ud.layer = "Path";
        ud.canSetSize = false;
        ud.skill = new string[] { "SK_PathNode","SK_Hide" };
        ud.disUnitRe = true;
        ud.describe = "当你选中一个路径节点后，按住[Alt]键点击另一个路径节点，可以直接设置指向";
        list.Add(ud);

        ud = new UnitData();
        ud.iconPath = "Item";
        ud.type = "Item";
        ud.name = "物品";
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.placeMode = UI_PlaceObjectPanel.PlaceMode.Common;
        ud.skill = new string[] { "SK_Item" };
        list.Add(ud);

        ud = new UnitData();
        // GetUnitData returns this entry for any id it cannot find. Removing it or changing its
        // type changes that fallback.
        ud.type = "Null";
        ud.iconPath = "NullData";
        ud.name = "空数据";
        ud.colliderData.collisionMode = ColliderData.CollisionMode.None;
        list.Add(ud);
        // The item entries are built from whatever ItemData GameData's ida holds at this moment,
        // so item data has to be loaded before LoadInternalData for them to appear.
        ItemData[] idda = GameData.GetInstance().ida.GetAllDataArray<ItemData>();
        for(int i = 0; i < idda.Length; i++)
        {
            if(idda[i].skillAddToUnit == false)
            {
                continue;
            }

            // Two entries per qualifying item: j = 0 is the plain variant and j = 1 is the red
            // removal variant. An item with id "A" yields types "Item_A" and "DItem_A", so n
            // qualifying items add 2n entries.
            for(int j = 0; j < 2; j++)
            {
                ud = new UnitData();
                ud.iconPath = idda[i].iconPath;
                // A new association is created on each pass of j, so the useRemove flag added in
                // the else branch lands only on the DItem entry.
                ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_Item") };
                ud.sads[0].Oada.Add(typeof(SK_Item), "itemID", idda[i].id);
                ud.sads[0].Oada.Add(typeof(SK_Item), "collisionRun", true);
                ud.sads[0].Oada.Add(typeof(SK_Item), "stock", -1);
                ud.sads[0].Oada.Add(typeof(SK_Item), "unRepeat", true);
                if(j == 0)
                {
                    ud.name = "(" + idda[i].name + ")";
                    ud.type = "Item_" + idda[i].id;
                }
                else
                {
                    ud.name = "(删除_" + idda[i].name + ")";
                    ud.type = "DItem_" + idda[i].id;
                    ud.colorData = ColorData.Create(UnityEngine.Color.red);
                    ud.sads[0].Oada.Add(typeof(SK_Item), "useRemove", true);
                }
                ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
                ud.placeMode = UI_PlaceObjectPanel.PlaceMode.Common;
                list.Add(ud);
            }
        }

        for(int i = 0; i < list.Count; i++)
        {
            // Any entry still at PlaceMode.All is narrowed to Common|Pull. Each entry then gets
            // the special label and "Special" added to its target type, in addition to any value
            // it already had.
            if (list[i].placeMode == UI_PlaceObjectPanel.PlaceMode.All)
            {
                list[i].placeMode = UI_PlaceObjectPanel.PlaceMode.Common| UI_PlaceObjectPanel.PlaceMode.Pull;
            }

            list[i].classify = "特殊";
            list[i].AddTargetType("Special");
            list_.Add(list[i]);
        }
    }

    /// <summary>
    /// 加载单位数据
    /// </summary>
    private void LoadUnit()
    {
        // Starts the unit category: the three player types and the player bullet.
        list.Clear();
        ud = new UnitData();
        ud.type = "Player";
        ud.name = "散人";
        ud.animationPath = "Player";
        // The base player uses skill names only, which the final pass turns into four associations
        // in this order.
        ud.skill = new string[] { "SK_PlayerControl", "SK_ItemControl", "SK_PlayerRevive", "SK_Interaction" };
        ud.colliderData = new ColliderData();
        ud.colliderData.colliderType = "Box";
        // All three player entries share this box collider, size 56, sortingOrder 1, direction
        // -90, Player layer, "CU" unit type and autoDelete false.
        ud.colliderData.sizeX = 0.05f;
        ud.colliderData.sizeY = 0.18f;
        ud.colliderData.offsetY = -0.05f;
        ud.colliderData.radius = 0.03f;
        ud.width = 56;
        ud.height = 56;
        ud.sortingOrder = 1;
        ud.defDirectionAngle = -90;
        ud.ul = UnitData.UnitLayer.Player;
        ud.unitType = "CU";
        ud.autoDelete = false;
        list.Add(ud);

        ud = new UnitData();
        ud.type = "Player_Kid";
        ud.name = "Kid";
        ud.animationPath = "Player_Kid";
        // The Kid variants put SK_ItemControl first, so sads[0] receives initItems and sads[1],
        // SK_PlayerControl, receives the jump settings. This is a different order from the base
        // player's skill list.
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_ItemControl"), SkillAssociationData.Create("SK_PlayerControl"), SkillAssociationData.Create("SK_PlayerRevive"), SkillAssociationData.Create("SK_Interaction") };
        ud.sads[0].Oada.Add(typeof(SK_ItemControl), "initItems", new string[] { "Pistol" });
        ud.sads[1].Oada.Add(typeof(SK_PlayerControl), "jumpAC", "IW_Jump");
        ud.sads[1].Oada.Add(typeof(SK_PlayerControl), "jump2AC", "IW_Jump2");
        ud.colliderData = new ColliderData();
        ud.colliderData.colliderType = "Box";
        ud.colliderData.sizeX = 0.05f;
        ud.colliderData.sizeY = 0.18f;
        ud.colliderData.offsetY = -0.05f;
        ud.colliderData.radius = 0.03f;
        ud.width = 56;
        ud.height = 56;
        ud.sortingOrder = 1;
        ud.defDirectionAngle = -90;
        ud.ul = UnitData.UnitLayer.Player;
        ud.unitType = "CU";
        ud.autoDelete = false;
        list.Add(ud);

        ud = new UnitData();
        ud.type = "Player_Kid_New";
        ud.name = "Kid(IW)";
        ud.animationPath = "Player_Kid";
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_ItemControl"), SkillAssociationData.Create("SK_PlayerControl"), SkillAssociationData.Create("SK_PlayerRevive"), SkillAssociationData.Create("SK_Interaction") };
        ud.sads[0].Oada.Add(typeof(SK_ItemControl), "initItems", new string[] { "Pistol" });
        // This is the only setting that sets Player_Kid_New apart from Player_Kid, apart from its
        // type and name.
        ud.sads[1].Oada.Add(typeof(SK_PlayerControl), "maxJumpCount_Sky", 1);
        ud.sads[1].Oada.Add(typeof(SK_PlayerControl), "jumpAC", "IW_Jump");
        ud.sads[1].Oada.Add(typeof(SK_PlayerControl), "jump2AC", "IW_Jump2");
        ud.colliderData = new ColliderData();
        ud.colliderData.colliderType = "Box";
        ud.colliderData.sizeX = 0.05f;
        ud.colliderData.sizeY = 0.18f;
        ud.colliderData.offsetY = -0.05f;
        ud.colliderData.radius = 0.03f;
        ud.width = 56;
        ud.height = 56;
        ud.sortingOrder = 1;
        ud.defDirectionAngle = -90;
        ud.ul = UnitData.UnitLayer.Player;
        ud.unitType = "CU";
        ud.autoDelete = false;
        list.Add(ud);

        ud = new UnitData();
        ud.associatedUnitData = "Player_Kid";
        ud.iconPath = "FO5";
        ud.type = "PlayerBullet";
        ud.name = "子弹(玩家)";
        ud.ul = UnitData.UnitLayer.Player;
        ud.targetType = "PB";
        // "PB" is the same target string used by the IW save points' CSTT, Button_Shoot's ATT,
        // BlockArea's ATT and IW_Cherry_Split's SK_CollisionDeath.
        ud.defDirectionAngle = -90;
        ud.width = 32;
        ud.height = 32;
        ud.colliderData.sizeY = 0.1f;
        ud.colliderData.sizeX = 0.1f;
        ud.rigidbodyData.type = UnityEngine.RigidbodyType2D.Kinematic;
        ud.colliderData.colliderType = "Circle";
        ud.unitType = "PU";
        ud.rigidbodyData.gravity = 0;
        ud.sads = new SkillAssociationData[] { SkillAssociationData.Create("SK_CollisionDamage"), SkillAssociationData.Create("SK_CollisionDeath"), SkillAssociationData.Create("SK_ReDeath") };
        ud.sads[0].Oada.Add(typeof(SK_CollisionDamage), "ATT", "Monster");
        // Several target types are passed as one comma-separated string, "Obstacle,Monster".
        ud.sads[1].Oada.Add(typeof(SK_CollisionDeath), "targetType", "Obstacle,Monster");
        list.Add(ud);

        for (int i = 0; i < list.Count; i++)
        {
            // Overwrites placeMode on every unit, as LoadReward does.
            list[i].placeMode = UI_PlaceObjectPanel.PlaceMode.Common | UI_PlaceObjectPanel.PlaceMode.Pull;
            list[i].classify = "单位";
            list_.Add(list[i]);
        }
    }

    /// <summary>
    /// Rebuilds the whole catalogue. It resets the shared state, runs the loaders in the order
    /// below and then finishes every collected entry in one pass.
    /// </summary>
    private void LoadInternalData_New()
    {
        // Clearing first means a repeated load replaces the catalogue instead of appending a
        // second copy.
        list_.Clear();

        // Must run before LoadReward, which adds to this map on every load.
        idCompatibleDic.Clear();

        //障碍
        LoadObstacle();
        //陷阱
        LoadPitfall();
        //工具
        LoadTool();
        //装饰
        LoadDecoration();
        //特殊
        LoadSpecial();
        //奖励
        LoadReward();
        //单位
        LoadUnit();

        // Finishes each entry in list_ order. Entries with sads may register attribute overrides,
        // entries with only skill names get sads built from them, and every entry is then added to
        // the base store.
        for (int i = 0; i < list_.Count; i++)
        {
            // Entries that already have associations keep them as written, even if they also list
            // skill names, as Water and Brick_JumpInduction do.
            if (list_[i].sads != null && list_[i].sads.Length > 0)
            {
                bool isAdd = false;
                for(int j = 0; j < list_[i].sads.Length; j++)
                {
                    // The test reads the oada field, so an association counts only once that field
                    // holds an array. One such association is enough to register the whole entry.
                    if(list_[i].sads[j].oada != null)
                    {
                        isAdd = true;
                        break;
                    }
                }

                if(isAdd == true)
                {
                    // Registers an attribute array for this entry with GameData's aada and stores
                    // the entry's whole sads array in it under "sads".
                    var oada_ = GameData.GetInstance().aada.AddInternalObjectAttributeDataArray(list_[i]);
                    oada_.Add(typeof(UnitData), "sads", list_[i].sads);
                }
            }
            else if (list_[i].skill != null && list_[i].skill.Length > 0)
            {
                // Builds one association per skill name, in the same order. For example,
                // MovePlatform's two names give sads of length 2, with SK_CollisionMove first.
                list_[i].sads = new SkillAssociationData[list_[i].skill.Length];
                for (int j = 0; j < list_[i].sads.Length; j++)
                {
                    list_[i].sads[j] = SkillAssociationData.Create(list_[i].skill[j]);
                }
            }
            // Reached by every entry, including those like Button_Destroy_P for which neither
            // branch ran.
            AddInternalData(list_[i], true, false);
        }
    }

    public override void LoadInternalData()
    {
        // The base loader runs before the catalogue is rebuilt, so anything it prepares is in
        // place when AddInternalData is called.
        base.LoadInternalData();
        LoadInternalData_New();
    }

    public UnitData GetUnitData(string id)
    {
        // Needs LoadInternalData to have run. Looking up "Wall3", for instance, returns the third
        // plain wall.
        var ud_ = GetData<UnitData>(id);
        if(ud_ == null)
        {
            // Unknown ids get the "Null" entry from LoadSpecial. If that entry is missing,
            // whatever GetData returns for "Null" is passed back unchanged.
            ud_ = GetData<UnitData>("Null");
        }
        return ud_;
    }
}
