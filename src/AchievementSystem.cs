/*
 * Tracks achievement progress in two stores. One is a locally built table of 19 achievements whose
 * value and unlock flag are restored from the global achievement archive. The other is a list of
 * achievement arrays fetched from the server for the current user. Gameplay events (star recount,
 * clearing specific levels, resource totals) feed SetValue or AddValue, which update the local
 * entry, write it back to the archive and call Unlock. Unlock shows a notice and saves once the
 * value reaches maxValue. Server loads go through LoadAchievement, whose reply handler stores the
 * level, appends the array and fires the pending callbacks; the singleton lives on its own
 * GameObject that survives scene loads.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 成就系统
/// </summary>
public class AchievementSystem : MonoBehaviour
{
    /// <summary>
    /// Created lazily by GetInstance; every public entry point is normally reached through it.
    /// </summary>
    private static AchievementSystem instance = null;

    /// <summary>
    /// Local achievement table, built once by GetLocalAchievement and then returned as a cache;
    /// AddValue and SetValue read and change only these entries.
    /// </summary>
    AchievementInfoArray aia;

    /// <summary>
    /// Server-loaded arrays, emptied at the start of each LoadAchievement and appended to by each
    /// reply that carries data, so GetAchievementInfo_Server searches them in arrival order and the
    /// first match wins.
    /// </summary>
    List<AchievementInfoArray> aiaList=new List<AchievementInfoArray>();

    /// <summary>
    /// Static, so it is not tied to one instance; set after the first reply that carries data and
    /// reset by ClearInitLoadAchievement, and while set InitLoadAchievement calls back at once
    /// without a request.
    /// </summary>
    static bool isInitLoadAchievementEnd=false;

    /// <summary>
    /// Pending callback for LoadAchievement; only a non-null argument replaces it, and
    /// OnLoadAchievementEnd clears it after invoking.
    /// </summary>
    Data.D_Void callback;
    /// <summary>
    /// Pending callback from InitLoadAchievement, invoked before the plain callback and then
    /// cleared, so it runs once per reply.
    /// </summary>
    Data.D_Void initCallback;

    /// <summary>
    /// Level copied from the most recent server reply that carried an array; stays 0 until then.
    /// </summary>
    int level;

    /// <summary>
    /// Counts the replies that carried an array, so it rises once per successful load, not per
    /// request.
    /// </summary>
    public int loadAchievementCount = 0;
    public static AchievementSystem GetInstance()
    {
        if(instance==null)
        { 
            instance=new GameObject("AchievementSystem").AddComponent<AchievementSystem>();
            DontDestroyOnLoad(instance);
        }
        return instance;
    }

    /// <summary>
    /// 给指定成就添加值
    /// </summary>
    public void AddValue(string id, int value)
    {
        // Ids that are not among the local entries are ignored silently. The value accumulates
        // without a cap, so it may pass maxValue, but Unlock's isUnlock check keeps the notice to
        // one showing.
        AchievementInfo ai = GetAchievementInfo(id);
        if (ai != null)
        {
            ai.value += value;
            // The entry goes to the archive before Unlock, so the archive receives the new value
            // even when no unlock happens; the archive is saved only on the call that unlocks.
            GlobalArchive.AchievementData.GetInstance().SetAchievementInfo(ai);
            Unlock(ai);
        }
    }

    /// <summary>
    /// 给指定成就设置值
    /// </summary>
    public void SetValue(string id, int value)
    {
        AchievementInfo ai = GetAchievementInfo(id);
        if (ai != null)
        {
            // Keeps the maximum: a lower value never replaces a higher one. With Strong stored at
            // 12, SetValue("Strong", 10) leaves 12, while SetValue("Strong", 18) raises it to 18
            // and, since maxValue is 18, unlocks it.
            if (ai.value < value)
            {
                ai.value = value;
            }
            GlobalArchive.AchievementData.GetInstance().SetAchievementInfo(ai);
            Unlock(ai);
        }
    }

    /// <summary>
    /// Entries that never set maxValue keep the int default 0, so for them the first SetValue with
    /// 1 gives 1 &gt;= 0 and unlocks at once, as with "End" from SetClearanceData.
    /// </summary>
    void Unlock(AchievementInfo ai)
    {
        if (ai.value >= ai.maxValue && !ai.isUnlock)
        {
            ai.isUnlock = true;
            UI_UnlockPanel_New.Add("[解锁成就]",ai.name);
            GlobalArchive.AchievementData.GetInstance().Save();
        }
    }

    /// <summary>
    /// 添加陈列馆
    /// </summary>
    public void AddExhibit(AchievementInfo ai)
    {
        // Records the achievement in the archive's exhibit set and creates its on-screen widget;
        // RemoveExhibit undoes both, finding the widget by ai.id.
        GlobalArchive.AchievementData.AddExhibit(ai);
        UI_Widget widget=UI_WidgetManager.CreatorAchievementWidget(ai);
    }
    /// <summary>
    /// 移除陈列馆
    /// </summary>
    public void RemoveExhibit(AchievementInfo ai)
    {
        GlobalArchive.AchievementData.RemoveExhibit(ai);
        UI_WidgetManager.RemoveWidget(ai.id);
    }
    /// <summary>
    /// 设置世界等级
    /// </summary>
    public void SetWorldLevel(GameArchiveData gad)
    {
        if (gad == null)
        {
            return;
        }
        // A star of 6 counts only here, a star of 7 counts in both sums; stars {5, 6, 7, 7} give
        // s_sum 3 and z_sum 2.
        int s_sum = 0;//含S+的关卡数
        int z_sum = 0;//含Z的关卡数量
        Dictionary<string, GameArchiveData.ClearanceData> cdd = gad.ClearanceDataDic;
        if (cdd != null)
        {
            foreach (GameArchiveData.ClearanceData v in cdd.Values)
            {
                if (v.star >= 6)
                {
                    s_sum++;
                }
                if (v.star >= 7)
                {
                    z_sum++;
                }
            }
        }

        // Both counts go through SetValue, so a smaller recount never lowers stored progress;
        // Strong unlocks at 18 and Z at 1.
        SetValue("Strong", s_sum);
        SetValue("Z", z_sum);
    }
    /// <summary>
    /// 设置普通关卡数据
    /// </summary>
    public void SetClearanceData(GameArchiveData.ClearanceData cd)
    {
        // Maps a fixed set of game ids to achievement ids, each set to 1; a game id not listed, or
        // an achievement id absent from the local table, changes nothing.
        if (cd == null || cd.gameID == null)
        {
            return;
        }
        if (cd.gameID.Equals("deb1af88-1f9e-47d0-815e-f188f0ddf61d"))//官方1
        {
            SetValue("Primary", 1);
        }
        else if (cd.gameID.Equals("10e76f1444bd4b04a97444d2d3843a42"))//新世界
        {
            SetValue("NewWorld", 1);
        }
        else if (cd.gameID.Equals("571a91418e054439afc6f42247d601b8"))//IW入门
        {
            SetValue("IWPrimary", 1);
        }
        else if (cd.gameID.Equals("96e7ab1a30fb4ec09dcff27a967cb18e"))//咕咕咕
        {
            SetValue("GuGuGu", 1);
        }
        else if (cd.gameID.Equals("e3fc355c520e4b28a0c8b58213fca275"))//反转大师
        {
            SetValue("Reversal", 1);
        }
        else if (cd.gameID.Equals("2f1f9b16-99f0-4078-89ee-8ca846615834"))//End
        {
            SetValue("End", 1);
        }
        else if (cd.gameID.Equals("fa5a825e562d44e48a064a78973ad70f"))//sd
        {
            SetValue("IHateThisIWanna", 1);
        }
        else if (cd.gameID.Equals("54de57527794424d8ed85a1d5c28e667"))//IWX
        {
            SetValue("Persecution", 1);
        }
        else if (cd.gameID.Equals("b8c613f831bc4ede90f9a8e94ff9953d"))//房间
        {
            SetValue("CrossingRoom", 1);
        }
        else if (cd.gameID.Equals("c460e5b0893d461f85b531e4818a64c6"))//I picked up a devil fruit
        {
            SetValue("IPickedUp", 1);
        }
        else if (cd.gameID.Equals("0819c8d54e8145cfb8216e4e47ca411a"))//懵逼旅途
        {
            SetValue("MengBi", 1);
        }
        else if (cd.gameID.Equals("4c3e373dfb2e465a85614ded2b719947"))//自闭之路Zero
        {
            SetValue("ZiBiZhiLu", 1);
        }
        else if (cd.gameID.Equals("71a796de210e4bc290faeb0097055fd0"))//ALG
        {
            SetValue("ALG", 1);
        }
        else if (cd.gameID.Equals("de3ef954a44f4b5fa30086b4640d8cc8"))//摘星人
        {
            SetValue("ZXR", 1);
        }
    }
    /// <summary>
    /// 设置资源数据
    /// </summary>
    public void SetGameResourceData(GameResourceData grd)
    {
        // The game id comes from the current GameData, not from grd, so grd must be non-null and
        // only its name and value are read.
        string id = GameData.GetInstance().gid.id;
        if (id == null)
        {
            return;
        }
        if (grd.name != null && grd.name.Equals("Gold") && id.Equals("deb1af88-1f9e-47d0-815e-f188f0ddf61d"))//官方1的金币
        {
            // The cast truncates: a gold value of 9999.7 becomes 9999, one short of Money's 10000.
            SetValue("Money", (int)grd.value);
        }
        else if (grd.name != null && grd.name.Equals("Star") && id.Equals("10e76f1444bd4b04a97444d2d3843a42"))//新世界的星星
        {
            SetValue("AllCollected", (int)grd.value);
        }
    }
    /// <summary>
    /// 获取成就信息
    /// </summary>
    AchievementInfo GetAchievementInfo(string id)
    {
        // Builds the local table on first use, so calling order with LoadAchievement does not
        // matter for local lookups.
        AchievementInfoArray aia= GetLocalAchievement();
        return aia.GetAchievementInfo(id);
    }
    /// <summary>
    /// 获取本地成就
    /// </summary>
    public AchievementInfoArray GetLocalAchievement()
    {
        if (aia != null)
        {
            return aia;
        }

        aia = new AchievementInfoArray();
        // The size must equal the entries filled below (indexes 0 to 18):
        // AchievementInfoArray.GetAchievementInfo reads each element's id, so an unfilled slot
        // would throw there.
        aia.ais = new AchievementInfo[19];

        // Only Z (1), Money (10000), Strong (18) and AllCollected (15) set maxValue; the rest keep
        // 0 and unlock on their first SetValue or AddValue that leaves a value of 0 or more.
        AchievementInfo ai = aia.ais[0] = new AchievementInfo();
        ai.id = "Hide";
        ai.name = "看我发现了什么";       
        ai.cText = "在 [官方关卡] 中发现一个隐藏物体";


        ai = aia.ais[1] = new AchievementInfo();
        ai.id = "Death";
        ai.name = "初见杀";     
        ai.cText = "在 [官方关卡] 中第一次死亡";


        ai = aia.ais[2] = new AchievementInfo();
        ai.id = "Z";
        ai.name = "隐藏评分";      
        ai.maxValue = 1;
        ai.cText = "在 [世界关卡] 中获得一个 [Z] 评分";


        ai = aia.ais[3] = new AchievementInfo();
        ai.id = "Money";
        ai.name = "有钱人";
        ai.maxValue = 10000;    
        ai.cText = "在 [世界关卡] 中获得10000个 [金币]";


        ai = aia.ais[4] = new AchievementInfo();
        ai.id = "Strong";
        ai.name = "我好强哇";
        ai.maxValue = 18;     
        ai.cText = "在 [世界关卡] 中获得18个 [S] 评价";


        ai = aia.ais[5] = new AchievementInfo();
        ai.id = "End";
        ai.name = "End";      
        ai.cText = "在 [世界关卡] 中通关 [最终挑战]";


        ai = aia.ais[6] = new AchievementInfo();
        ai.id = "AllCollected";
        ai.name = "一个不差";
        ai.maxValue = 15;       
        ai.cText = "在 [新世界] 中获得15颗 [星星]";


        ai = aia.ais[7] = new AchievementInfo();
        ai.id = "DaLao";
        ai.name = "大佬";     
        ai.cText = "在 [新世界] 获得 [大佬证明]";


        ai = aia.ais[8] = new AchievementInfo();
        ai.id = "IHateThisIWanna";
        ai.name = "沙雕";
        ai.cText = "通关 [I hate this i wanna]";

        ai = aia.ais[9] = new AchievementInfo();
        ai.id = "Persecution";
        ai.name = "惨遭迫害";
        ai.cText = "通关 [I Wanna 迫害X]";


        ai = aia.ais[10] = new AchievementInfo();
        ai.id = "IWPrimary";
        ai.name = "IW入门";
        ai.cText = "通关 [简单的跳刺图]";


        ai = aia.ais[11] = new AchievementInfo();
        ai.id = "GuGuGu";
        ai.name = "咕咕咕";
        ai.cText = "通关 [I Wanna Be The Dove Needle]";


        ai = aia.ais[12] = new AchievementInfo();
        ai.id = "Reversal";
        ai.name = "反转大师";        
        ai.cText = "通关 [相位空间]";


        ai = aia.ais[13] = new AchievementInfo();
        ai.id = "CrossingRoom";
        ai.name = "一路到底";     
        ai.cText = "通关 [Crossing Room]";

        ai = aia.ais[14] = new AchievementInfo();
        ai.id = "MengBi";
        ai.name = "全程懵逼";
        ai.cText = "通关 [懵逼旅途]";


        ai = aia.ais[15] = new AchievementInfo();
        ai.id = "ZiBiZhiLu";
        ai.name = "我自闭了";
        ai.cText = "通关 [自闭之路Zero]";


        ai = aia.ais[16] = new AchievementInfo();
        ai.id = "ALG";
        ai.name = "战胜恐惧";       
        ai.cText = "通关 [ALG]";

        ai = aia.ais[17] = new AchievementInfo();
        ai.id = "ZXR";
        ai.name = "摘星人";
        ai.cText = "通关 [摘星人]";

        ai = aia.ais[18] = new AchievementInfo();
        ai.id = "Shameless";
        ai.name = "臭不要脸";        
        ai.cText = "试图关注自己";

        // Overwrites the defaults above with persisted value and isUnlock; runs once because the
        // table is cached afterwards.
        LoadAchievementInfoArchive();
        return aia;
    }
    /// <summary>
    /// 加载成就信息存档
    /// </summary>
    void LoadAchievementInfoArchive()
    {
        // Matches by id, so entries missing from the archive keep value 0 and stay locked.
        for (int i=0;i<aia.ais.Length;i++)
        {
            AchievementInfo ai=GlobalArchive.AchievementData.GetInstance().GetAchievementInfo(aia.ais[i].id);
            if (ai != null)
            {
                aia.ais[i].value = ai.value;
                aia.ais[i].isUnlock=ai.isUnlock;
            }
        }
    }

    /// <summary>
    /// 清理初始化加载成就
    /// </summary>
    public void ClearInitLoadAchievement()
    {
        isInitLoadAchievementEnd = false;
    }
    /// <summary>
    /// 初始化加载成就
    /// </summary>
    public void InitLoadAchievement(Data.D_Void callback)
    {
        if (isInitLoadAchievementEnd)
        {
            if (callback != null)
                callback();
            return;
        }
        
        // LoadAchievement is then called with null, which leaves any earlier pending plain
        // callback in place.
        this.initCallback = callback;
        LoadAchievement(null);
    }

    /// <summary>
    /// 加载成就
    /// </summary>
    public void LoadAchievement(Data.D_Void callback)
    {
        // The list is emptied before the request, so until the reply arrives IsUnlock returns
        // false for every id. With no user info nothing is sent and neither callback fires; both
        // stay pending for a later reply.
        aiaList.Clear();
        if (callback != null)
        {
            this.callback = callback;
        }
        if (User.GetUserInfo() == null)
        {
            return;
        }

        // The request is tagged "[AIA]" with the user info; OnLoadAchievementEnd receives the
        // reply.
        ClientControl.Send(new JsonTI
        {
            type = "[AIA]",
            userInfo = User.GetUserInfo()
        }, OnLoadAchievementEnd);
    }
    /// <summary>
    /// 获取等级
    /// </summary>
    public int GetLevel()
    {
        return level;
    }
    /// <summary>
    /// 获取成就信息
    /// </summary>
    public AchievementInfo GetAchievementInfo_Server(string id)
    {
        if (aiaList != null)
        {
            for(int i=0;i<aiaList.Count;i++)
            {
                // Arrays are searched in the order replies arrived; null is returned when no array
                // has the id.
                AchievementInfo ai = aiaList[i].GetAchievementInfo(id);
                if (ai != null)
                {
                    return ai;
                }
            }
        }
        return null;
    }
    /// <summary>
    /// 是否解锁
    /// </summary>
    public bool IsUnlock(string id)
    {
        AchievementInfo ai = GetAchievementInfo_Server(id);       
        if (ai == null)
        {
            return false;
        }
        // True when the server entry is marked unlocked or its value has reached maxValue; an id
        // missing from every loaded array counts as not unlocked.
        return ai.IsAchieve();
    }

    void OnLoadAchievementEnd(JsonTI jti)
    {
        // Only a reply carrying an array updates level, the list, the init flag and the counter;
        // the callbacks below still fire for an empty reply.
        if (jti.aia != null)
        {
            level = jti.aia.level;
            Add(jti.aia);

            isInitLoadAchievementEnd = true;

            loadAchievementCount++;
        }

        if (initCallback != null)
        {
            initCallback();
        }
        initCallback = null;

        if (callback != null)
        {
            callback();
        }
        callback = null;
    }

    /// <summary>
    /// 添加
    /// </summary>
    void Add(AchievementInfoArray aia)
    {
        aiaList.Add(aia);
    }
    /// <summary>
    /// 获取成就信息数组列表
    /// </summary>
    public List<AchievementInfoArray> GetAchievementInfoArrayList()
    {
        return aiaList;
    }

    /// <summary>
    /// One set of achievements with level and score fields, used both for the local table and for
    /// each server reply.
    /// </summary>
    public class AchievementInfoArray
    {
        public int level;
        public float score;
        public float scoreMax;
        public string type;     //玩家类型
        public AchievementInfo[] ais;
        /// <summary>
        /// 获取成就信息
        /// </summary>
        public AchievementInfo GetAchievementInfo(string id)
        {
            if (ais == null)
            {
                return null;
            }
            // Linear search that skips entries with a null id and returns the first match; id
            // itself must be non-null because Equals is called on it.
            for (int i = 0; i < ais.Length; i++)
            {
                if (ais[i].id == null)
                {
                    continue;
                }
                else if (id.Equals(ais[i].id))
                {
                    return ais[i];
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Plain field holder for one achievement; the JsonIgnore on IsExhibit indicates it is
    /// serialized with Newtonsoft.Json.
    /// </summary>
    public class AchievementInfo
    {
        public string iconPath;
        public string id;       //具有唯一性的标签
        public string name;

        public string text;     //预设文本不可用
        public string cText;    //自定义文本

        //评分
        public int score;
        public int getScore;

        public bool isUnlock;

        //阶段
        public int stage;
        public int maxStage;

        //数值阶段
        public int value;
        public int maxValue;

        //关联关卡列表
        public string[] lids;

        //代号
        public string code;
        public string codeValue;

        public bool IsAchieve()
        {
            // With value 18 and maxValue 18 this is true even while isUnlock is false.
            return isUnlock || value >= maxValue;
        }

        /// <summary>
        /// Kept out of serialized data; each read checks the archive's exhibited id list.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public bool IsExhibit
        {
            get
            {
                return GlobalArchive.AchievementData.GetInstance().eaiList.Contains(id);
            }
        }

        public Sprite GetSprite()
        {
            return null;
        }
    }
}
