/*
 * Holds one game's full data set and its per-game rules, and tracks which GameData is the active
 * one. GameData groups the data arrays (units, levels, sprites, audio and others) together with a
 * GameAttributeData of rule flags. Static fields hold the active instance, plus an editor instance
 * that takes priority on the main menu scene. Requests for unit recordings and server game info go
 * out through ClientControl.Send and finish in private callbacks, which store the reply and then
 * fire the caller's callback once. LoadData starts every array loading but counts completion only
 * for the sprite and audio arrays before raising E_OnLoadAllDataEnd.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
///  属性数据
/// </summary>
public class GameAttributeData
{
    /// <summary>
    /// Access that other players get to this game's editor: not open, view, edit or copy. The pep
    /// field stores it, with None (0) as the default.
    /// </summary>
    public enum PlayerEditorPermission
    {
        [Info(Name = "不开放")]
        None = 0,
        [Info(Name = "允许查看")]
        View = 1,
        [Info(Name = "允许编辑")]
        Edit = 2,
        [Info(Name = "允许复刻")]
        Copy = 3,
    }

    /// <summary>
    /// Each Info attribute gives the field a Chinese label, and SetType, where present, names the
    /// type tied to the field's value.
    /// </summary>
    [Info(Name = "使用游戏存档")]
    public bool useGameArchive = false;
    // 世界关卡模式
    public bool isWorldMode = false;
    [Info(Name = "开启自动更新")]
    public bool openAutoUpdate = false;
    public bool autoUpdate = false;
    /// <summary>
    /// A UnitData id, per SetType, which defaults to "Player".
    /// </summary>
    [Info(Name = "玩家角色",SetType = typeof(UnitData))]
    public String playerRole = "Player";
    [Info(Name = "使用严格碰撞(跳刺难度更大)")]
    public bool useStrictCollision = false;
    [Info(Name = "还原IW跳跃参数")]
    public bool useIWP = false;
    [Info(Name = "空中跳跃使用二段速度")]
    public bool skyUseJumpSpeed2 = false;
    [Info(Name = "使用IW死亡效果")]
    public bool useIWDeath = false;

    /// <summary>
    /// These top-level IW death fields are not read by GetIWSpriteID, GetIWAudioID or
    /// GetIWSpriteSize, which read the same-named fields inside iwDeathAttribute instead.
    /// </summary>
    public string iwDeathSprite;
    public VectorData iwDeathSpriteSzie;
    public string iwDeathAudio;

    [Info(Name = "暂停游戏同时暂停音乐")]
    public bool pgapm = false;
    [Info(Name = "碰撞指定边界方向死亡")]
    public UnitCollider.CollisionInfo.CollisionDirection wallDamageDir = 0;
    [Info(Name = "使用十字按键(支持上下键)")]
    public bool useDK = false;
    [Info(Name = "局部加载物体(测试)")]
    public bool useSLG = false;
    [Info(Name = "死亡重置物体(测试)")]
    public bool deathReUnit = false;
    [Info(Name = "死亡重新载入")]
    public bool deathReload = false;
    [Info(Name = "游戏开始时清除缓存游戏存档")]
    public bool startClearCGAD = false;
    public bool unMJump = false;
    [Info(Name = "允许使用极限小跳")]
    public bool canUseMJump = false;
    [Info(Name = "禁止使用道具")]
    public bool unUseItem = false;
    [Info(Name = "禁止获得道具")]
    public bool unGetItem = false;
    [Info(Name = "禁止回档")]
    public bool unHD = false;
    [Info(Name = "禁止玩家留言")]
    public bool unPM = false;
    [Info(Name = "禁止多人模式")]
    public bool unOL = false;
    [Info(Name = "禁止录像功能")]
    public bool unUnitREC = false;
    [Info(Name = "禁止回放录像")]
    public bool unUnitPlayback = false;
    [Info(Name = "禁止自定义皮肤")]
    public bool unSkin = false;
    [Info(Name = "默认背景", SetType = typeof(GameBackgroundData))]
    public String defBG = "BG1";
    [Info(Name = "默认音乐", SetType = typeof(AudioClip))]
    public String defBGM = "GameWorld";
    public bool canAddPlayersInTheGame = false;
    public bool noEncryption = false;
    [Info(Name = "时间限制")]
    public float timeLimit = 0;
    [Info(Name = "最大死亡次数")]
    public float maxDeath = 0;
    [Info(Name = "最大保存次数")]
    public float maxSave = 0;
    [Info(Name = "关闭报错文本")]
    public bool closeErrorLog = false;
    [Info(Name = "另存为(单次有效)")]
    public bool saveAs = false;
    [Info(Name = "排行榜倒序")]
    public bool rr = false;

    [Info(Name = "玩家编辑器权限", OAE = true)]
    public PlayerEditorPermission pep = 0;
    [Info(Name = "编辑器密码", OAE = true)]
    public string ep = null;

    /// <summary>
    /// 积分相关属性数据
    /// </summary>
    [Info(Name = "分数属性数据")]
    public ScoreAttributeData sad = new ScoreAttributeData();
    /// <summary>
    /// IsEditorLevel reads isEditorLevel from this object.
    /// </summary>
    public EditorAttributeData ead = new EditorAttributeData();

    /// <summary>
    /// IW死亡
    /// </summary>
    [Info(Name = "IW死亡效果属性")]
    public IWDeathAttribute iwDeathAttribute = new IWDeathAttribute();

    /// <summary>
    /// Excluded from JSON, so a loaded game always starts from this -20 default, and the gravity
    /// getter overwrites it on first read.
    /// </summary>
    [JsonIgnore]
    public float gravity_ = -20f;

    [JsonIgnore]
    public float gravity
    {
        // Every read stores -14.5 into gravity_ before returning it, so reads yield -14.5 whatever
        // the setter last stored.
        get
        {
            gravity_ = -14.5f;
            return gravity_;
        }
        set { gravity_ = value; }
    }

    /// <summary>
    /// These three properties forward to the ScoreAttributeData in sad, so writes are saved with
    /// sad. They assume sad is non-null.
    /// </summary>
    public float baseTime { get { return sad.baseTime; } set { sad.baseTime = value; } }
    public float baseDeath { get { return sad.baseDeath; } set { sad.baseDeath = value; } }
    public float baseSave { get { return sad.baseSave; } set { sad.baseSave = value; } }

    /// <summary>
    /// Returns Vector2.zero when the nested attribute or its size is missing.
    /// </summary>
    public Vector2 GetIWSpriteSize()
    {
        if (iwDeathAttribute != null && iwDeathAttribute.iwDeathSpriteSzie != null)
        {
            return iwDeathAttribute.iwDeathSpriteSzie.ToVector2();
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Falls back to white when no colour is set.
    /// </summary>
    public Color GetIWSpriteColor()
    {
        if (iwDeathAttribute != null && iwDeathAttribute.iwDeathSpriteColor != null)
        {
            return iwDeathAttribute.iwDeathSpriteColor.ToColor();
        }
        return Color.white;
    }
    /// <summary>
    /// Treats null and empty alike and returns null for both, so callers need only a null check.
    /// GetIWAudioID below follows the same rule.
    /// </summary>
    public string GetIWSpriteID()
    {
        if (iwDeathAttribute != null && iwDeathAttribute.iwDeathSprite != null 
            && iwDeathAttribute.iwDeathSprite.Length > 0)
        {
            return iwDeathAttribute.iwDeathSprite;
        }
        return null;
    }
    public string GetIWAudioID()
    {
        if (iwDeathAttribute != null && iwDeathAttribute.iwDeathAudio != null 
            && iwDeathAttribute.iwDeathAudio.Length>0)
        {
            return iwDeathAttribute.iwDeathAudio;
        }
        return null;
    }

    public GameAttributeData() { }


    /// <summary>
    /// True only while a game world level is active and ead marks it as an editor level.
    /// </summary>
    public bool IsEditorLevel()
    {
        return GameWorld.IsGameWorldLevel && ead.isEditorLevel;
    }
}

/// <summary>
/// Settings for the IW death effect, read through GameAttributeData's GetIW helpers. Any field may
/// be null.
/// </summary>
public class IWDeathAttribute
{
    [Info(Name = "IW死亡效果图片", SetType = typeof(Sprite))]
    public string iwDeathSprite;
    [Info(Name = "IW死亡效果图片大小")]
    public VectorData iwDeathSpriteSzie;
    [Info(Name = "IW死亡效果图片颜色", SetType = typeof(Color))]
    public ColorData iwDeathSpriteColor;
    [Info(Name = "IW死亡效果音效", SetType = typeof(AudioClip))]
    public string iwDeathAudio;
}

/// <summary>
/// Base values that GameAttributeData's baseTime, baseDeath and baseSave properties read and write.
/// </summary>
public class ScoreAttributeData
{
    [Info(Name = "基础通关时间")]
    public float baseTime = 0;
    [Info(Name = "基础死亡次数")]
    public float baseDeath = 0;
    [Info(Name = "基础保存次数")]
    public float baseSave = 0;
    [Info(Name = "使用默认系统")]
    public bool useDefault = true;
}

/// <summary>
///  游戏背景数据
/// </summary>
public class GameBackgroundData : ObjectData
{
    [Info(Name = "只使用纯色背景")]
    public bool useSolidColorBG = false;
    [Info(Name = "背景锁定摄像机")]
    public bool lockCamera = false;
    [Info(Name = "使用浮动精灵(存色背景下)")]
    public bool solidColorBGOpenFO = false;
    [Info(Name = "背景颜色(使用纯色时)")]
    public ColorData cameraBGColor = new ColorData(49, 77, 121, 5);

    [Info(Name = "背景图片", SetType = typeof(Sprite))]
    public String bgSprite;
    [Info(Name = "使用背景图片")]
    public bool useBG = true;
    [Info(Name = "背景图片颜色")]
    public ColorData bgColor;
    [Info(Name = "背景模式")]
    public GameBackground.BGMode bgMode;

    [Info(Name = "底部图片", SetType = typeof(Sprite))]
    public String bottomSprite;
    [Info(Name = "使用底部图片")]
    public bool useBottom = true;
    [Info(Name = "底部图片颜色")]
    public ColorData bottomColor;

    [Info(Name = "底部装饰", SetType = typeof(Sprite[]))]
    public String[] oSprtie;
    [Info(Name = "使用底部装饰")]
    public bool useOrnament = true;
    [Info(Name = "底部装饰颜色")]
    public ColorData oColor;
    [Info(Name = "底部装饰数量")]
    public int ornamentCreateCount = 3;

    [Info(Name = "浮动精灵", SetType = typeof(Sprite[]))]
    public String[] foSprite;
    [Info(Name = "使用浮动精灵")]
    public bool useFo = true;
    [Info(Name = "浮动精灵颜色")]
    public ColorData foColor;
    [Info(Name = "浮动模式")]
    public GameBackground.FOMode foMode;
    [Info(Name = "浮动精灵数量")]
    public int foCreateCount = 8;
    [Info(Name = "浮动精灵最大移动速度")]
    public float foMaxMoveSpeed = 0.5f;
    [Info(Name = "浮动精灵最小移动速度")]
    public float foMinMoveSpeed = 0.25f;
    [Info(Name = "浮动精灵最小大小")]
    public float foMinSize = 1f;
    [Info(Name = "浮动精灵最大大小")]
    public float foMaxSize = 1f;
    [Info(Name = "浮动精灵最小高度")]
    public float foMinHeight = 7f;

    [Info(Name = "数量基数")]
    public VectorData countBaseSize = new VectorData(20f, 12f);

    /// <summary>
    /// Resolves the stored sprite ids through SpriteManager. The plural getters below pass the
    /// whole id array in one call.
    /// </summary>
    public Sprite GetBGSprite()
    {
        return SpriteManager.GetSprite(bgSprite, false);
    }

    public Sprite GetBottomSprite()
    {
        return SpriteManager.GetSprite(bottomSprite, false);
    }

    public Sprite[] GetFOSprite()
    {
        return SpriteManager.GetSprites(foSprite, false);
    }

    public Sprite[] GetOSprite()
    {
        return SpriteManager.GetSprites(oSprtie, false);
    }
}

public class GameBackgroundDataArray : DataArray
{
    /// <summary>
    /// Registers GameBackgroundData as the element type and starts with an empty array, so da is
    /// non-null before any load.
    /// </summary>
    public GameBackgroundDataArray() : base()
    {
        this.SetType<GameBackgroundData>();
        da = new GameBackgroundData[0];
    }

    /// <summary>
    /// Runs the base load first, then registers six built-in backgrounds, BG1 through BG6. Each
    /// gets a fresh object, so settings do not carry over between entries. Any field left unset
    /// keeps its class default: for example, BG5 sets foCreateCount to 7 but leaves
    /// ornamentCreateCount at 3 and bgMode at the enum's default.
    /// </summary>
    public override void LoadInternalData()
    {
        base.LoadInternalData();
        GameBackgroundData gbd = new GameBackgroundData();
        gbd.id = "BG1";
        gbd.name = "背景1";
        gbd.bgSprite = "BG";
        gbd.bottomSprite = "Bottom";
        gbd.foSprite = new string[] { "FO" };
        gbd.oSprtie = new string[] { "Ornament1", "Ornament2", "Ornament3", "Ornament4" };
        AddInternalData(gbd, true, false);

        gbd = new GameBackgroundData();
        gbd.id = "BG2";
        gbd.name = "背景2";
        gbd.bgSprite = "BG2";
        gbd.bgMode = GameBackground.BGMode.Tiled;
        gbd.bottomSprite = "Bottom2";
        gbd.bottomColor = new ColorData(215, 175, 175);
        gbd.foSprite = new string[] { "FO2" };
        gbd.foMinSize = 0.5f;
        gbd.foMaxSize = 0.5f;
        gbd.foCreateCount = 3;
        gbd.oColor = new ColorData(200, 200, 200);
        gbd.oSprtie = new string[] { "O2-1", "O2-2", "O2-3", "O2-4" };
        AddInternalData(gbd, true, false);

        gbd = new GameBackgroundData();
        gbd.id = "BG3";
        gbd.name = "背景3";
        gbd.bgSprite = "BG3";
        gbd.bgMode = GameBackground.BGMode.Tiled;
        gbd.bottomSprite = "Bottom3";
        gbd.bottomColor = new ColorData(150, 200, 0);
        gbd.foSprite = new string[] { "FO3" };
        gbd.foMode = GameBackground.FOMode.Translation;
        gbd.foCreateCount = 3;
        gbd.foMinSize = 0.25f;
        gbd.foMaxSize = 0.5f;
        gbd.oColor = new ColorData(150, 100, 100);
        gbd.oSprtie = new string[] { "O3-1", "O3-2", "O3-3", "O3-4" };
        AddInternalData(gbd, true, false);

        gbd = new GameBackgroundData();
        gbd.id = "BG4";
        gbd.name = "背景4";
        gbd.bgSprite = "BG4";
        gbd.bottomSprite = "Bottom4";
        gbd.foSprite = new string[] { "FO4" };
        gbd.foMinSize = 0.5f;
        gbd.foMaxSize = 0.75f;
        gbd.foCreateCount = 10;
        AddInternalData(gbd, true, false);

        gbd = new GameBackgroundData();
        gbd.id = "BG5";
        gbd.name = "背景5";
        gbd.bgSprite = "BG5";
        gbd.foSprite = new string[] { "FO5" };
        gbd.foCreateCount = 7;
        AddInternalData(gbd, true, false);

        // BG6 sets only the tiled mode and its background sprite. Its bottom, ornament and
        // floating sprite ids stay null while their use flags stay true.
        gbd = new GameBackgroundData();
        gbd.id = "BG6";
        gbd.bgMode = GameBackground.BGMode.Tiled;
        gbd.name = "背景6";
        gbd.bgSprite = "BG6";
        AddInternalData(gbd, true, false);
    }

    /// <summary>
    /// Looks up a background by id through the base class's GetData.
    /// </summary>
    public GameBackgroundData GetGameBackgroundData(string id)
    {
        return GetData<GameBackgroundData>(id);
    }
}

/// <summary>
///  游戏数据
/// </summary>
public class GameData
{
    /// <summary>
    /// The recording list and the server game info are runtime replies from the server and are kept
    /// out of JSON.
    /// </summary>
    [JsonIgnore]
    private UnitRECInfo[] uris;
    private Data.D_Void De_UnitRECCallback = null;
    [JsonIgnore]
    private ServerGameInfo sgi;
    /// <summary>
    /// Holds the sgi that the latest successful reply replaced. LoadUnitRECInfo treats sgi and
    /// lastSGI both being set, along with uris, as meaning no new request is needed.
    /// </summary>
    private ServerGameInfo lastSGI = null;
    private Data.D_Void De_ServerGameInfoCallback = null;

    /// <summary>
    /// 游戏信息数据
    /// </summary>
    public GameInfoData gid;
    /// <summary>
    /// 游戏信息数据_拓展
    /// </summary>
    public ExtendedGameInfoData egid;
    /// <summary>
    ///  ID数据
    /// </summary>
    public IDData idd;
    /// <summary>
    /// 游戏信息
    /// </summary>
    public OriginData od;
    /// <summary>
    /// 属性数据
    /// </summary>
    public GameAttributeData gatd;
    /// <summary>
    /// 单位属性关联数据
    /// </summary>
    public AttributeAssociationDataArray aada;
    /// <summary>
    /// 单位数据
    /// </summary>
    public UnitDataArray uda;
    /// <summary>
    /// 动画数据
    /// </summary>
    public AnimationDataArray ada;
    /// <summary>
    /// 关卡数据
    /// </summary>
    public LevelDataArray lda;
    /// <summary>
    /// 精灵数据
    /// </summary>
    public SpriteDataArray spda;
    /// <summary>
    /// 技能数据
    /// </summary>
    public SkillDataArray sda;
    /// <summary>
    /// 道具数据
    /// </summary>
    public ItemDataArray ida;
    /// <summary>
    /// 背景数据
    /// </summary>
    public GameBackgroundDataArray gbda;
    /// <summary>
    /// 触发器数据
    /// </summary>
    public TriggerDataArray tda;
    /// <summary>
    /// 音频数据
    /// </summary>
    public AudioDataArray auda;

    /// <summary>
    /// 是否从关卡逃出(是否获得逃出文本)
    /// </summary>
    [JsonIgnore]
    public bool isClearance;
    /// <summary>
    /// 逃出状态
    /// </summary>
    private GameArchiveData.ClearanceData cd;
    /// <summary>
    /// 游戏加载信息
    /// </summary>
    private GameLoadInfo gli;
    /// <summary>
    /// 游戏存档数据
    /// </summary>
    private GameArchiveData gad;
    /// <summary>
    ///  游戏存档数据数组
    /// </summary>
    [JsonIgnore]
    public GameArchiveArrayData gameArchiveDataArray;
    /// <summary>
    /// 是否可以加载游戏存档数据
    /// </summary>
    [JsonIgnore]
    public bool canLoadGameArchiveData = true;
    /// <summary>
    /// 游戏存档索引
    /// </summary>
    [JsonIgnore]
    public int gameArchiveIndex = -1;
    /// <summary>
    /// 游戏内部数据
    /// </summary>
    private GameInternalData gameInternalData = new GameInternalData();

    public GameData() { }

    public UnitRECInfo[] GetUnitRECInfoArray()
    {
        return uris;
    }
    /// <summary>
    /// Fetches this game's unit recordings for the given user ids, or runs the callback at once
    /// when no request is made. The callback may run synchronously or later from
    /// LoadUnitRECInfoEnd.
    /// </summary>
    public void LoadUnitRECInfo(Data.D_Void callback, string[] userID)
    {
        Debug.Log("LoadUnitRECInfo");
        if (uris != null && lastSGI != null && sgi != null)
        {
            Debug.Log("无需重新载入单位录像");
            if (callback != null)
            {
                callback();
            }
            return;
        }

        // A request goes out only when no recordings are held yet and gid has an id. Any other
        // case calls back immediately.
        if (!(uris == null && gid.id != null))
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }
        // Only one pending callback is kept. A second call before the reply arrives replaces the
        // first, so only the later callback fires.
        De_UnitRECCallback = callback;
        ClientControl.Send(new JsonTI()
        {
            type = "[GFREC]",
            content = gid.id,
            contents = userID,
        }, LoadUnitRECInfoEnd);
    }

    /// <summary>
    /// Accepts a reply that carries either a list or a single recording.
    /// </summary>
    private void LoadUnitRECInfoEnd(JsonTI jti)
    {
        // A reply with neither field leaves uris unchanged and does not invoke the stored
        // callback.
        if (jti.uris == null && jti.uri == null)
        {
            return;
        }
        if (jti.uris == null && jti.uri != null)
        {
            // A single record is wrapped into a one-element array, so uris is always an array.
            jti.uris = new UnitRECInfo[1] { jti.uri };
        }
        uris = jti.uris;
        Debug.Log("加载单位录像结束！" + uris);
        if (De_UnitRECCallback != null)
        {
            De_UnitRECCallback.Invoke();
            // The callback is cleared after it runs, so each request fires it at most once.
            De_UnitRECCallback = null;
        }
    }

    public ServerGameInfo GetServerGameInfo()
    {
        return sgi;
    }
    /// <summary>
    /// Requests server info for this game, and adds the user id when a user is logged in. The
    /// callback fires only on a successful reply.
    /// </summary>
    public void LoadServerGameInfo(Data.D_Void callback)
    {
        De_ServerGameInfoCallback = callback;
        JsonTI jti = new JsonTI();
        jti.type = "[SGI]";
        jti.content = gid.id;
        if (User.GetUserInfo() != null)
        {
            jti.userID = User.GetUserInfo().id;
        }
        ClientControl.Send(jti, LoadServerGameInfoEnd);
    }

    private void LoadServerGameInfoEnd(JsonTI jti)
    {
        //如果获取游戏服务器信息成功了则会将其存到sgi(服务器游戏信息)
        if (jti.sgi != null)
        {
            //更新游戏服务器信息
            lastSGI = sgi;
            sgi = jti.sgi;
            // The si and ci sent beside sgi in the reply are attached onto it, overriding whatever
            // the sgi object itself carried.
            if (jti.si != null)
            {
                sgi.si = jti.si;
            }
            if (jti.ci != null)
            {
                sgi.ci = jti.ci;
            }
            if (De_ServerGameInfoCallback != null)
            {
                De_ServerGameInfoCallback();
                De_ServerGameInfoCallback = null;
            }
        }
    }

    // 检测是否为空
    public bool IsNullData()
    {
        // Only gid, egid and lda are checked. Other arrays may still be null when this returns
        // false.
        if (gid == null ||
                 egid == null ||
                 lda == null)
        {
            return true;
        }
        return false;
    }

    [JsonIgnore]
    public GameAttributeData Gatd
    {
        get
        {
            // Created on demand, so callers never see a null attribute object.
            if (gatd == null)
            {
                gatd = new GameAttributeData();
            }
            return gatd;
        }
    }

    [JsonIgnore]
    public GameArchiveData.ClearanceData Cd { get { return cd; } set { cd = value; } }

    public void Init()
    {
        // Re-enables archive loading, then calls Init on every unit entry in each level's puda,
        // skipping levels whose puda or its array is missing.
        canLoadGameArchiveData = true;
        if (lda != null && lda.ldArray != null)
        {
            for (int i = 0; i < lda.ldArray.Length; i++)
            {
                if (lda.ldArray[i] == null ||
                    lda.ldArray[i].puda == null ||
                    lda.ldArray[i].puda.pudArray == null)
                {
                    continue;
                }
                for (int j = 0; j < lda.ldArray[i].puda.pudArray.Length; j++)
                {
                    lda.ldArray[i].puda.pudArray[j].Init();
                }
            }
        }
    }

    /// <summary>
    /// The setter copies only loadMode and gameMode into the existing (or newly created) object, so
    /// its other fields persist. It reads from value, so value must be non-null.
    /// </summary>
    [JsonIgnore]
    public GameLoadInfo Gli { get { if (gli == null) { gli = new GameLoadInfo(); } return gli; } set { Gli.loadMode = value.loadMode; Gli.gameMode = value.gameMode; } }
    /// <summary>
    /// A negative index means no archive slot. For example, -1 gives null and 3 gives "3".
    /// </summary>
    [JsonIgnore]
    public string GameArchiveKey { get { if (gameArchiveIndex < 0) { return null; } return gameArchiveIndex.ToString(); } }
    [JsonIgnore]
    public GameArchiveData Gad
    {
        get
        {
            // The archive is resolved once and cached. Later reads return the same object until
            // the setter replaces it.
            if (gad == null)
            {
                if (canLoadGameArchiveData)
                {
                    // Loading from disk happens only while canLoadGameArchiveData is true.
                    // Otherwise a fresh archive is built below.
                    gad = GameArchive.Load(this);
                }
                if (gad == null)
                {
                    gad = new GameArchiveData();
                    // A fresh archive outside the game world is flagged autoClear.
                    if (!GameWorld.IsGameWorld)
                    {
                        gad.autoClear = true;
                    }
                }
                else
                {
                    gad.isNewArchiveData = false;
                    // Outside the game world with useGameArchive off, a loaded archive is
                    // discarded when it is flagged autoClear and its time is under 60. For
                    // example, time 45 is replaced by a new autoClear archive, while time 90 is
                    // kept.
                    if (!GameWorld.IsGameWorld && !Gatd.useGameArchive)
                    {
                        //无法使用玩家的存档数据
                        //则再次清除存档
                        if (gad.autoClear && gad.time < 60)
                        {
                            gad = new GameArchiveData();
                            gad.autoClear = true;
                        }
                    }
                }
            }
            return gad;
        }
        set { gad = value; }
    }

    /// <summary>
    /// 游戏内部数据
    /// </summary>
    [JsonIgnore]
    public GameInternalData GameInternalData { get { if (gameInternalData == null) { gameInternalData = new GameInternalData(); } return gameInternalData; } set { gameInternalData = value; } }

    /// <summary>
    /// instance is the active game. instance_ED is returned instead on the main menu scene when it
    /// is set. lastGameData is only read through GetLastGameData here.
    /// </summary>
    private static GameData instance;
    private static GameData instance_ED;
    private static GameData lastGameData = null;

    public static GameData GetInstance()
    {
        if (Scene.IsMainMenuScene && instance_ED != null)
        {
            return instance_ED;
        }
        return instance;
    }
    /// <summary>
    /// 获取最后的游戏数据(主要用来获取游戏列表界面的背景音乐)
    /// </summary>
    /// <returns></returns>
    public static GameData GetLastGameData()
    {
        return lastGameData;
    }
    public static void SetInstance(GameData gd)
    {
        instance = gd;
    }
    public static void SetInstance_ED(GameData gd)
    {
        instance_ED = gd;
    }
    /// <summary>
    /// Hands the current instance's next-game list, the same list object, to gd and then makes gd
    /// active. It needs a non-null current instance.
    /// </summary>
    public static void SetInstance_NextGame(GameData gd)
    {
        Debug.Log(instance);
        Debug.Log(instance.nextGameInfoList);
        Debug.Log(gd.nextGameInfoList);
        gd.SetNextGameInfo(instance.nextGameInfoList);
        instance = gd;
    }

    public static GameData Create()
    {
        return new GameData();
    }

    /// <summary>
    /// Unlike the parameterless Create, both path overloads also replace the static instance with
    /// the game loaded from the file.
    /// </summary>
    public static GameData Create(String fileFullPath)
    {
        instance = GameEditor.GameFileToGameData(fileFullPath, null);
        return instance;
    }
    public static GameData Create(String filePath, String fileName)
    {
        instance = GameEditor.GameFileToGameData(filePath, fileName);
        return instance;
    }

    /// <summary>
    ///  下一个游戏信息
    /// </summary>
    public class NextGameInfo
    {
        /// <summary>
        ///  下个游戏路径
        /// </summary>
        public String gamePath;
        /// <summary>
        ///  下个游戏ID
        /// </summary>
        public String gameID;
        /// <summary>
        /// 返回位置
        /// </summary>
        public Vector2 returnPos;
        /// <summary>
        /// 返回关卡ID
        /// </summary>
        public String returnLevelID;
        public NextGameInfo() { }
    }
    /// <summary>
    /// A queue of games to return through, front first. It is consumed by GetNextGameInfo.
    /// </summary>
    private List<NextGameInfo> nextGameInfoList;
    public void SetNextGameInfo(SK_LoadGame lg)
    {
        if (nextGameInfoList == null)
        {
            nextGameInfoList = new List<NextGameInfo>();
        }
        nextGameInfoList.Clear();
        // Walks the nextLevelSK chain until a null or destroyed link ends the loop. Each node
        // records its game path, server id if any, return level id and the unit's 2D position.
        while (lg)
        {
            NextGameInfo ngi = new NextGameInfo();
            ngi.gamePath = lg.GamePath;
            if (lg.sgid != null)
            {
                ngi.gameID = lg.sgid.id;
            }
            ngi.returnLevelID = lg.level.ld.id;
            ngi.returnPos = lg.unit.Pos2D;
            nextGameInfoList.Add(ngi);
            lg = lg.nextLevelSK;
        }
    }
    public void SetNextGameInfo(List<NextGameInfo> list)
    {
        nextGameInfoList = list;
    }
    public void ClearNextGameInfo()
    {
        nextGameInfoList = null;
    }
    /// <summary>
    /// Returns the front entry and, by default, removes it. Passing false peeks. Null and empty
    /// lists both return null.
    /// </summary>
    public NextGameInfo GetNextGameInfo(bool removeNode = true)
    {
        if (nextGameInfoList == null || nextGameInfoList.Count <= 0)
        {
            return null;
        }
        NextGameInfo ngi = nextGameInfoList[0];
        if (removeNode)
        {
            nextGameInfoList.RemoveAt(0);
        }
        return ngi;
    }

    /// <summary>
    /// loadDataCount is how many arrays were registered, and loadDataEndCount is how many have
    /// reported completion.
    /// </summary>
    private int loadDataEndCount = 0;
    private int loadDataCount = 0;
    bool isLoadDataEnd;
    public event Data.D_Void E_OnLoadAllDataEnd;

    [JsonIgnore]
    public bool IsLoadDataEnd
    {
        get { return isLoadDataEnd; }
    }

    public void LoadData(bool reLoad = true)
    {
        // With reLoad false after a completed load, the event fires immediately and nothing
        // reloads.
        if (!reLoad && isLoadDataEnd)
        {
            if (E_OnLoadAllDataEnd != null)
            {
                E_OnLoadAllDataEnd();
            }
            return;
        }
        loadDataEndCount = 0;
        loadDataCount = 0;
        // Both arrays are registered before any load starts, so a load that completes
        // synchronously is still counted. Only spda and auda gate E_OnLoadAllDataEnd.
        RegisterLoadDataEvent(spda);
        RegisterLoadDataEvent(auda);
        spda.LoadData();
        sda.LoadData();
        ida.LoadData();
        uda.LoadData();
        tda.LoadData();
        lda.LoadData();
        gbda.LoadData();
        ada.LoadData();
        auda.LoadData();
        // Set once every load has been started, which can be before E_OnLoadAllDataEnd has fired.
        isLoadDataEnd = true;
    }

    void RegisterLoadDataEvent(DataArray da)
    {
        da.E_OnLoadDataEnd += LoadDataEnd;
        loadDataCount++;
    }
    /// <summary>
    /// Each array unsubscribes itself, so a later LoadData does not count it twice. For example,
    /// with two registered arrays, the first completion gives 1 of 2 and the second gives 2 of 2,
    /// which raises E_OnLoadAllDataEnd.
    /// </summary>
    void LoadDataEnd(DataArray da)
    {
        da.E_OnLoadDataEnd -= LoadDataEnd;
        loadDataEndCount++;
        if (loadDataEndCount >= loadDataCount)
        {
            if (E_OnLoadAllDataEnd != null)
            {
                E_OnLoadAllDataEnd();
            }
        }
    }

    public bool IsDeathReLoad()
    {
        // With no current level or level data, the deathReload attribute decides alone.
        Level level = Level.GetCurrentLevel();
        if (level == null || level.ld == null)
        {
            return Gatd.deathReload;
        }
        // && binds tighter than ||. The result is true when the level's load mode is None and
        // deathReload is set, or when the level's mode is DeathReload regardless of the attribute.
        return level.ld.lm == LevelData.LoadMode.None && Gatd.deathReload || Level.GetCurrentLevel().ld.lm == LevelData.LoadMode.DeathReload;
    }
}
