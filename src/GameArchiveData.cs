/*
 * Holds one game's save state: its public fields are what gets written to JSON, and members marked
 * with Newtonsoft's JsonIgnore stay in memory only. Properties such as InitLevel, InitPoint,
 * SpawnPointLevel, SpawnPoint and CreateUnitAreaSK turn stored ids and VectorData points into live
 * Level, Vector2 and skill objects through LevelManager, UnitManager and GameData. Some of their
 * getters write fallback values back into the fields. Lookups give null or default for a missing
 * table or key. AddClearanceData, AddVar and AddVar_New create their dictionary on first use and
 * overwrite an existing key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class GameArchiveData {
    //
    // 游戏进度存档数据类
    //

    public GameArchiveData() {
    }

    #region ID


    /// <summary>
    /// 游戏ID
    /// </summary>
    [JsonIgnore]
    string gid;

    /// <summary>
    /// 进度时是否使用过编辑器
    /// </summary>
    public bool isUseCoder;

    /// <summary>
    /// 是否使用过道具
    /// </summary>
    public bool isUseItem;

    /// <summary>
    /// 是否开启自动化通关
    /// </summary>
    public bool autoClear;

    /// <summary>
    /// 比较游戏ID
    /// </summary>
    /// <param name="gd"></param>
    /// <returns></returns>
    public bool CompareGameData(GameData gd) {
        // Returns false when this archive has no game id or no GameData is given; otherwise the
        // result is an ordinal string comparison of gd.gid.id with gid.
        if (gid == null || gd == null) {
            return false;
        }
        Debug.LogError(gd.gid.id + "___" + gid);
        return gd.gid.id == gid;
    }

    /// <summary>
    /// 目前游戏是否为新的
    /// </summary>
    [JsonIgnore]
    public bool isNewArchiveData;

    #endregion

    #region ClearanceData (通关有关的数据)

    /// <summary>
    /// 通关数据
    /// </summary>
    public Dictionary<string, ClearanceData> ClearanceDataDic;

    /// <summary>
    /// 游戏通关数据类
    /// </summary>
    public class ClearanceData {
        /// <summary>
        /// 游戏ID
        /// </summary>
        public string gameID;
        /// <summary>
        /// 最快时间
        /// </summary>
        public float fastestTime;

        /// <summary>
        /// 玩家操作内容
        /// </summary>
        public UnitRECAction[] rea;

        public float useTime;

        public bool isUpDataToServerEnd;

        /// <summary>
        /// 通关时排名
        /// </summary>
        public int number;

        /// <summary>
        /// 通关星级
        /// </summary>
        public int star;

        /// <summary>
        /// 通关时的资源数据
        /// </summary>
        public GameResourceData[] grds;

        public ClearanceData() {
        }

        /// <summary>
        /// 得到星星数的最大值
        /// </summary>
        /// <returns></returns>
        public int GetStarMax() {
            // Always returns 6, which GetGrade maps to grade S; GetGrade still handles star counts
            // above it.
            return 6;
        }

        /// <summary>
        /// 通过星星数量获取评分
        /// </summary>
        /// <returns></returns>
        public GradeData GetGrade() {
            // Thresholds are checked from the top down, so the first lower bound reached wins: 7
            // or more gives Z in red, 6 gives S in yellow, 5 down to 1 give A to E, and 0 or
            // negative gives X; grades below S keep GradeData's default white.
            GradeData gd = new GradeData();

            if (star >= 7) {
                gd.grade = "Z";
                gd.color = Color.red;
            } else if (star >= 6) {
                gd.grade = "S";
                gd.color = Color.yellow;
            } else if (star >= 5) {
                gd.grade = "A";
            } else if (star >= 4) {
                gd.grade = "B";
            } else if (star >= 3) {
                gd.grade = "C";
            } else if (star >= 2) {
                gd.grade = "D";
            } else if (star >= 1) {
                gd.grade = "E";
            } else {
                gd.grade = "X";
            }

            return gd;
        }

        /// <summary>
        /// Linear search returning the first element whose name matches; null when grds is null or
        /// nothing matches.
        /// </summary>
        public GameResourceData GetGameResourceData(string name) {
            if (grds == null) {
                return null;
            }
            for (int i = 0; i < grds.Length; i++) {
                if (grds[i].name == name) {
                    return grds[i];
                }
            }
            return null;
        }

        public class GradeData {
            public string grade;
            public Color color = Color.white;
        }
    }

    /// <summary>
    /// 获得通关数据
    /// </summary>
    /// <param name="id">关卡id</param>
    /// <returns></returns>
    public ClearanceData GetClearanceData(string id) {
        // A missing dictionary, a null id and an unknown id all give null.
        if (ClearanceDataDic == null || id == null) {
            return null;
        }
        if (this.ClearanceDataDic.ContainsKey(id)) {
            return this.ClearanceDataDic[id];
        } else {
            return null;
        }
    }

    /* 设置通关数据 */
    public void AddClearanceData(ClearanceData cd) {
        // Keyed by cd.gameID, so a newer record for the same game replaces the older one instead
        // of sitting beside it; cd and its gameID must be non-null, because Dictionary rejects
        // null keys.
        Debug.Log("Add: " + cd.gameID);
        string key = cd.gameID;
        if (ClearanceDataDic == null) {
            ClearanceDataDic = new Dictionary<string, ClearanceData>();
        }

        if (ClearanceDataDic.ContainsKey(key)) {
            ClearanceDataDic[key] = cd;
        } else {
            ClearanceDataDic.Add(key, cd);
        }
    }

    /// <summary>
    /// 通关数据(游戏进度)
    /// </summary>
    public ClearanceData cd;
    
    /// <summary>
    /// While cd is null, each read returns a new empty ClearanceData that is not stored in cd; only
    /// the setter fills the field.
    /// </summary>
    [JsonIgnore]
    public ClearanceData CD {
        get {
            if (cd == null) {
                return new ClearanceData();
            }
            return cd;
        }
        set {
            cd = value;
        }
    }


    #endregion

    #region InitLevel

    /// <summary>
    /// 初始关卡ID（进度所在的关卡）
    /// </summary>
    public string initLevelID;

    /// <summary>
    /// 初始坐标（进度所在的坐标）
    /// </summary>
    public VectorData initPoint;

    /// <summary>
    /// Resolves initLevelID through LevelManager and falls back to LevelManager.GetInitLevel when
    /// the id is null or the lookup yields no level; the setter keeps only value.ld.id, not the
    /// Level object.
    /// </summary>
    [JsonIgnore]
    public Level InitLevel {
        get {
            Level tempLevel = null;
            /* 初始关卡存在 */
            if (initLevelID != null) {
                tempLevel = LevelManager.GetLevel(initLevelID);
            }
            /* 无法找到初始关卡 */
            if (!tempLevel) {
                tempLevel = LevelManager.GetInitLevel();
            }
            return tempLevel;
        }
        set {
            this.initLevelID = value.ld.id;
        }
    }


    [JsonIgnore]
    public Vector2 InitPoint {
        // Fallback chain: a null initPoint is taken from spawnPoint, then from GameData's origin
        // position, and the chosen value is written into initPoint, so it is saved with the
        // archive afterwards; a zero vector is returned only when all three are null.
        get {
            // 因为要兼容MetroidTree2的存档
            if (initPoint == null) {
                initPoint = spawnPoint;
                if (initPoint == null) {
                    initPoint = GameData.GetInstance().od.originPos;
                }
            }

            if (initPoint != null) {
                return initPoint.ToVector2();
            }
            return new Vector2();
        }
        // After storing the point, an active create-unit area is handed to the CreateUnitAreaSK
        // setter of Game.CacheGameArchiveData, which keeps it only if its unit lies in that
        // archive's InitLevel and contains that archive's InitPoint.
        set {
            initPoint = VectorData.Create(value);
            /* 同步创建区域 */
            if (SK_CreateUnitArea.CurrentCreateUnitArea != null) {
                Game.CacheGameArchiveData.CreateUnitAreaSK = SK_CreateUnitArea.CurrentCreateUnitArea;
            }
        }
    }

    #endregion

    #region SpawnPoint

    public SpawnPointData[] aspd;
    /// <summary>
    /// JsonIgnore keeps this snapshot out of the save, so after loading it is a SpawnPointData with
    /// null fields.
    /// </summary>
    [JsonIgnore]
    public SpawnPointData lastSPD = new SpawnPointData();

    /// <summary>
    /// Captures the current spawn level id and point so that ReSPD can put them back.
    /// </summary>
    public void SetLastSPD() {
        lastSPD.levelID = spawnPointLevelID;
        lastSPD.pos = spawnPoint;
    }

    /// <summary>
    /// Restores what SetLastSPD captured; with no earlier SetLastSPD both fields become null, after
    /// which SpawnPointLevel falls back to initLevelID and SpawnPoint to InitPoint.
    /// </summary>
    public void ReSPD() {
        spawnPointLevelID = lastSPD.levelID;
        spawnPoint = lastSPD.pos;
    }




    /// <summary>
    /// 重生点ID(进度所在复活点ID)
    /// </summary>
    public string spawnPointID;

    /// <summary>
    /// 重生关卡ID
    /// </summary>
    public string spawnPointLevelID;

    /// <summary>
    /// 重生点坐标
    /// </summary>
    public VectorData spawnPoint;

    /// <summary>
    /// 设置存档的所有复活点
    /// </summary>
    public void SetAllSpawnPointData() {
        // Builds the list only when none exists: one entry for the initial level and point, with a
        // null id; an existing array is left as it is.
        if (aspd == null) {
            aspd = new SpawnPointData[1];
            aspd[0] = new SpawnPointData();
            aspd[0].levelID = initLevelID;
            aspd[0].pos = initPoint;
        }
    }

    /// <summary>
    /// 复活点信息
    /// </summary>
    public class SpawnPointData {
        /// <summary>
        /// 复活点ID
        /// </summary>
        public string id;
        /// <summary>
        /// 复活点关卡ID
        /// </summary>
        public string levelID;
        /// <summary>
        /// 复活点坐标
        /// </summary>
        public VectorData pos;
    }

    [JsonIgnore]
    public Level SpawnPointLevel {
        // A null spawnPointLevelID is first replaced by initLevelID and kept, then resolved with
        // the same GetInitLevel fallback as InitLevel.
        get {
            if (spawnPointLevelID == null) {
                spawnPointLevelID = initLevelID;
            }

            Level tempLevel = null;
            /* 初始关卡存在 */
            if (spawnPointLevelID != null) {
                tempLevel = LevelManager.GetLevel(spawnPointLevelID);
            }
            /* 无法找到初始关卡 */
            if (!tempLevel) {
                tempLevel = LevelManager.GetInitLevel();
            }
            return tempLevel;
        }
        set {
            this.spawnPointLevelID = value.ld.id;
        }
    }

    /// <summary>
    /// Uses the stored spawn point when present; otherwise InitPoint, which may itself fill
    /// initPoint from the origin position.
    /// </summary>
    [JsonIgnore]
    public Vector2 SpawnPoint {
        get {
            if (spawnPoint != null) {
                return spawnPoint.ToVector2();
            }
            return InitPoint;
        }
        set {
            spawnPoint = VectorData.Create(value);
        }
    }

    #endregion

    #region UnitArchiveData

    /// <summary>
    /// 单位存档数据类
    /// </summary>
    public class UnitArchiveData {

        public bool isDelete;

        /// <summary>
        /// Values are kept as JSON strings rather than as the objects, so each entry reflects the
        /// object at the time of Add.
        /// </summary>
        public Dictionary<string, string> dic = new Dictionary<string, string>();

        public UnitArchiveData() {
        }

        /// <summary>
        /// Serializes obj through XJson right away and overwrites any earlier value for the key;
        /// later changes to obj reach the archive only through another Add.
        /// </summary>
        public void Add(string key, object obj) {
            string json = XJson.ToJson(obj, false);
            if (dic.ContainsKey(key)) {
                dic[key] = json;
            } else {
                dic.Add(key, json);
            }
        }

        /// <summary>
        /// Deserializes the stored JSON on each call; a missing key yields default(T), such as null
        /// or 0, which looks the same as a stored default, so use Contains to tell them apart.
        /// </summary>
        public T Get<T>(string key) {
            if (dic.ContainsKey(key)) {
                return XJson.ToObject<T>(dic[key]);
            }
            return default(T);
        }

        public bool Contains(string key) {
            return this.dic.ContainsKey(key);
        }
    }

    public Dictionary<string, UnitArchiveData> unitArchiveDataDic = new Dictionary<string, UnitArchiveData>();

    /// <summary>
    /// With autoCreate, the new empty entry is registered under id before it is returned, so later
    /// calls get the same entry; without it, an unknown id gives null. id must be non-null, as
    /// Dictionary rejects null keys.
    /// </summary>
    public UnitArchiveData GetUnitArchiveData(string id, bool autoCreate = false) {
        if (!this.unitArchiveDataDic.ContainsKey(id)) {
            /* 自动创建一个新的存档数据 */
            if (autoCreate) {
                UnitArchiveData data = new UnitArchiveData();
                unitArchiveDataDic.Add(id, data);
                return data;
            } else {
                return null;
            }

        }
        return this.unitArchiveDataDic[id];
    }

    #endregion

    #region GameResourcesArchiveData

    /// <summary>
    /// 游戏资源存档
    /// </summary>
    public class GameResourcesArchiveData {
        public float number;
    }

    /// <summary>
    /// 游戏资源存档数据字典
    /// </summary>
    public Dictionary<string, GameResourcesArchiveData> gameResourcesArchiveDataDic = new Dictionary<string, GameResourcesArchiveData>();

    /// <summary>
    /// 游戏资源数据集合
    /// </summary>
    public GameResourceData[] grds;

    [JsonIgnore]
    public List<GameResourceData> grdList;

    /// <summary>
    /// Searches grds by name only and does not look at gameResourcesArchiveDataDic; with autoCreate
    /// a miss returns a new GameResourceData that is not added to grds.
    /// </summary>
    public GameResourceData GetGameResourcesArchiveData(string id, bool autoCreate = false) {
        if (grds != null) {
            for (int i = 0; i < grds.Length; i++) {
                if (grds[i].name == id) {
                    return grds[i];
                }
            }
        }
        if (autoCreate) {
            GameResourceData grd = new GameResourceData();
            return grd;
        }
        return null;
    }

    #endregion

    #region ItemData

    /// <summary>
    /// 当前自由分支下选择道具的ID
    /// </summary>
    public string currentItemID;

    /// <summary>
    /// 物品数据
    /// </summary>
    public ItemData[] ids;

    /// <summary>
    /// 物品存档
    /// </summary>
    public class ItemArchiveData {
        public string id;
        public int count;
    }

    /// <summary>
    /// 物品存档
    /// </summary>
    public ItemArchiveData[] iads;

    /// <summary>
    /// 物品数据转成存档数据
    /// </summary>
    /// <param name="idList"></param>
    public void SetItemArchiveData(List<ItemData> idList) {
        // Reduces each item to its id and current GetCanUseCount; a null list clears iads, after
        // which GetItemData falls back to ids.
        if (idList == null) {
            this.iads = null;
            return;
        }
        this.iads = new ItemArchiveData[idList.Count];
        for (int i = 0; i < this.iads.Length; i++) {
            this.iads[i] = new ItemArchiveData();
            iads[i].id = idList[i].id;
            iads[i].count = idList[i].GetCanUseCount();
        }
    }

    /// <summary>
    /// 存档数据转成物品数据
    /// </summary>
    /// <returns></returns>
    public ItemData[] GetItemData() {
        // Without iads the stored ids array is returned as is; otherwise each entry is rebuilt
        // from GameData's item table with the archived count.
        if (iads == null) {
            return ids;
        } else {
            ItemData[] tempIds = new ItemData[iads.Length];

            GameData.GetInstance().ida.closeNullError = true;
            for (int i = 0; i < iads.Length; i++) {

                var id = GameData.GetInstance().ida.GetItemData(iads[i].id);
                // An id no longer found in the table keeps its slot and count as a placeholder
                // item marked unusable.
                if (id == null) {
                    // 没找到该ID，可能该物品被删除了
                    id = new ItemData();
                    id.id = iads[i].id;
                    id.name = "未知物品";
                    id.iconPath = "Rect";
                    id.canUse = false;
                } else {
                    id = (ItemData)Tool.CopyOjbect(id);
                }
                id.SetCanUseCount(iads[i].count);
                tempIds[i] = id;
            }
            GameData.GetInstance().ida.closeNullError = false;
            return tempIds;
        }
    }

    #endregion

    #region CreateUnitArea

    /// <summary>
    /// 当前单位创建物体区域
    /// </summary>
    public string createUnitAreaID;

    /// <summary>
    /// 当前单位创建物体区域技能
    /// </summary>
    [JsonIgnore]
    SK_CreateUnitArea createUnitAreaSK;

    /// <summary>
    /// 正确的创建点
    /// </summary>
    [JsonIgnore]
    public SK_CreateUnitArea CreateUnitAreaSK {
        // Returns the cached skill; otherwise it tries createUnitAreaID through UnitManager and
        // accepts the unit only if it is in InitLevel, contains InitPoint and has an
        // SK_CreateUnitArea skill. On any failure the setter is called with null, which also
        // clears createUnitAreaID, so a stale id is dropped on the first read.
        get {
            if (createUnitAreaSK != null) {
                return createUnitAreaSK;
            } else {
                if (createUnitAreaSK == null && createUnitAreaID != null) {
                    Unit tempU = UnitManager.GetInstance().GetUnit(createUnitAreaID);
                    if (tempU && tempU.Level == this.InitLevel && tempU.ContainsVector(this.InitPoint)) {
                        SK_CreateUnitArea skcua = (SK_CreateUnitArea)tempU.GetSkill(typeof(SK_CreateUnitArea));
                        if (skcua != null) {
                            createUnitAreaSK = skcua;
                            return skcua;
                        }
                    }
                }
                CreateUnitAreaSK = null;
                return null;
            }
        }
        // null clears both the skill and the id; a non-null value is kept only under the same
        // level and point checks as the getter, and is otherwise ignored, leaving the earlier
        // values in place.
        set {
            if (value == null) {
                createUnitAreaSK = null;
                createUnitAreaID = null;
            } else {
                Unit tempU = value.unit;
                if (tempU && tempU.Level == this.InitLevel && tempU.ContainsVector(this.InitPoint)) {
                    createUnitAreaSK = value;
                    createUnitAreaID = value.unit.ID;

                }
            }
        }
    }

    #endregion

    /// <summary>
    /// 当前游戏使用时间
    /// </summary>
    public float time;

    /// <summary>
    /// 游戏死亡次数
    /// </summary>
    public int cc;

    /// <summary>
    /// 游戏当前速度(Time.timeScale)
    /// </summary>
    public float ct;

    #region 变量系统

    /// <summary>
    /// 触发器变量存储
    /// </summary>
    public Dictionary<string, object> varDic;

    /// <summary>
    /// Values are stored as given, unlike UnitArchiveData, which keeps JSON strings.
    /// </summary>
    public void AddVar(string key, object value) {
        if (varDic == null) {
            varDic = new Dictionary<string, object>();
        }
        if (varDic.ContainsKey(key)) {
            varDic[key] = value;
        } else {
            varDic.Add(key, value);
        }
    }

    /// <summary>
    /// Gives null for a missing table or key, the same as for a stored null value.
    /// </summary>
    public object GetVar(string key) {
        if (varDic == null) {
            return null;
        }
        if (varDic.ContainsKey(key)) {
            return varDic[key];
        }
        return null;
    }

    /// <summary>
    /// 触发器变量存储(新)
    /// </summary>
    public Dictionary<string, VarData> varDic_New;

    public void AddVar_New(string key, VarData value) {
        if (varDic_New == null) {
            varDic_New = new Dictionary<string, VarData>();
        }
        if (varDic_New.ContainsKey(key)) {
            varDic_New[key] = value;
        } else {
            varDic_New.Add(key, value);
        }
    }

    public VarData GetVar_New(string key) {
        if (varDic_New == null) {
            return null;
        }
        if (varDic_New.ContainsKey(key)) {
            return varDic_New[key];
        }
        return null;
    }

    #endregion

    /// <summary>
    /// 自定义关卡存档数据
    /// </summary>
    public CustomPassingArchiveData cpad;

    /// <summary>
    /// 游戏操作记录类
    /// </summary>
    public UnitRECInfo uri;

}
