/// <summary>
/// 动画数据: the animations made in a game plus the built-in ones: the player characters (Idle, MoveRight,
/// JumpUp, JumpFall, Climb) and the animated objects (Idle). A frame is the sprite "<id>_<animation><n>".
/// </summary>
public class AnimationDataArray : DataArray
{
    /// <summary>
    /// Registers AnimationData as the entry type and starts with an empty array, so lookups work
    /// before any load.
    /// </summary>
    public AnimationDataArray()
    {
        SetType<AnimationData>();
        da = new AnimationData[0];
    }

    public override void LoadInternalData()
    {
        // The base load runs first, and the built-in characters and objects are added after it.
        base.LoadInternalData();
        // 角色
        AddCharacter("Player", "散人");
        AddCharacter("Player2", "散娘");
        AddCharacter("Player3", "猫耳散人");
        AddCharacter("Player4", "冰雪散人");
        AddCharacter("Player5", "剑客散人");
        AddCharacter("Player6", "线条散人");
        AddCharacter("Player7", "纯色散人");
        AddCharacter("Player_Kid", "Kid");
        AddCharacter("Player_LKid", "线条Kid");
        AddCharacter("Player_WKid", "纯色Kid");
        AddCharacter("Player_Robot", "小机器人");
        AddCharacter("Player_Spike", "小刺");
        // 物体
        AddObject("Gold", "金币", 4, 0.6f);
        AddObject("Diamond", "钻石", 4, 0.6f);
        AddObject("Star", "星星", 4, 0.6f);
        AddObject("IW_Cherry", "樱桃", 2, 0.4f);
        AddObject("IW_Cherry_W", "樱桃(白)", 2, 0.4f);
        AddObject("JumpRegion", "跳跃区域", 2, 0.4f);
        AddObject("Silt", "流沙", 2, 0.6f);
        AddObject("Brick_Danger", "危险砖块", 4, 0.75f);
    }

    public AnimationData GetAnimationData(string id)
    {
        // Finds an animation by its id through the base class's GetData.
        return GetData<AnimationData>(id);
    }

    private void AddCharacter(string id, string name)
    {
        AnimationData ad = new AnimationData();
        ad.id = id;
        ad.name = name;
        ad.classify = "角色";
        // Priorities rise from Idle 0 through MoveRight 1 and the jumps 2 to Climb 3, so a higher
        // one replaces a lower one that is playing; the shared tag lets EndPlayTag("Jump") stop
        // both jump animations.
        ad.aidArray = new AnimationInfoData[]
        {
            Info(id, "Idle", 4, 0.8f, 0, null),
            Info(id, "MoveRight", 4, 0.3f, 1, "Move"),
            Info(id, "JumpUp", 2, 0.1f, 2, "Jump"),
            Info(id, "JumpFall", 2, 0.1f, 2, "Jump"),
            Info(id, "Climb", 2, 0.2f, 3, "Climb"),
        };
        AddInternalData(ad, true, false);
    }

    private void AddObject(string id, string name, int frameCount, float playTime)
    {
        AnimationData ad = new AnimationData();
        ad.id = id;
        ad.name = name;
        ad.classify = "物体";
        ad.aidArray = new AnimationInfoData[] { Info(id, "Idle", frameCount, playTime, 0, null) };
        AddInternalData(ad, true, false);
    }

    private static AnimationInfoData Info(string id, string name, int frameCount, float playTime, int priority, string tag)
    {
        AnimationInfoData aid = new AnimationInfoData();
        aid.name = name;
        // The array length is the frame count, so a count of 0 gives no frames.
        aid.iconPath = new string[frameCount];
        for (int i = 0; i < frameCount; i++)
        {
            // Frames are numbered from 1: for Player, JumpUp gives Player_JumpUp1 and
            // Player_JumpUp2.
            aid.iconPath[i] = id + "_" + name + (i + 1);
        }
        aid.playTime = playTime;
        aid.priority = priority;
        aid.tag = tag;
        return aid;
    }
}
