using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 关卡
/// One level (room) of a game, made from its LevelData by LevelManager.CreateLevel: a GameObject (named as
/// the level) whose children are the level's units. Only the current level is active. The units placed in
/// the level (ld.puda) are made when the level is first selected in the game scene, or one by one when
/// something looks one up by its ID before that (CreateUnit). A placed unit deleted for good (its archive
/// says so) is not made again.
/// The level's area runs from LeftOffset to RightOffset and from DownOffset to UpOffset, in grid cells
/// (GridData.InitGridSize); in the game scene walls close it on its four sides, and the wall on the side
/// GameAttributeData.wallDamageDir names kills the player units that run into it.
/// </summary>
[FunctionClassInfo(Name = "关卡")]
public class Level : MonoBehaviour
{
    public delegate void D_LevelEvent();

    /// <summary>
    /// Raised when a level is entered (the game's first level once the game has started, then each level
    /// moved to); triggerLevel is that level.
    /// </summary>
    [FunctionInfo(Name = "进入关卡", Type = "E", Explain = "进入关卡时运行")]
    public static event D_LevelEvent E_EnterLevel;

    /// <summary>
    /// The level of the level event being handled.
    /// </summary>
    [FunctionInfo(Name = "触发关卡", Type = "R")]
    public static Level triggerLevel;

    /// <summary>
    /// How long CreateAllUnit_Timer waits before making the missing units again.
    /// </summary>
    const float createAllUnitDelay = 0.1f;

    /// <summary>
    /// 关卡数据
    /// </summary>
    public LevelData ld;

    /// <summary>
    /// How many unit-creation areas (SK_CreateUnitArea) of this level a player is in.
    /// </summary>
    public int createUnitRectCount;

    bool isCreateEnd;
    Wall[] walls;
    Timer createAllUnitTimer;

    /// <summary>
    /// The placed units have all been made (the level was selected in the game scene).
    /// </summary>
    public bool IsCreateEnd
    {
        get { return isCreateEnd; }
    }

    /// <summary>
    /// The level still holds placed units not made yet, which a look-up by ID can make.
    /// </summary>
    public bool CanFind
    {
        get
        {
            PlaceUnitData[] puds = GetPlaceUnitData();
            for (int i = 0; i < puds.Length; i++)
            {
                if (puds[i] != null && !puds[i].isCreate)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Makes the level of ld (inactive; LevelManager.SelectLevel shows it).
    /// </summary>
    public static Level Create(LevelData ld)
    {
        GameObject go = new GameObject(ld != null && ld.name != null ? ld.name : "Level");
        go.SetActive(false);
        Level level = go.AddComponent<Level>();
        level.ld = ld;
        if (Scene.IsGameScene)
        {
            level.CreateWalls();
        }
        return level;
    }

    /// <summary>
    /// 当前关卡
    /// </summary>
    [FunctionInfo(Name = "当前关卡", Type = "R")]
    public static Level GetCurrentLevel()
    {
        return LevelManager.CurrentLevel;
    }

    public string GetLevelName()
    {
        if (ld != null && ld.name != null)
        {
            return ld.name;
        }
        return name;
    }

    /// <summary>
    /// The level's area in world coordinates.
    /// </summary>
    public Rect GetRect()
    {
        if (ld == null)
        {
            return new Rect();
        }
        Vector2 g = GridData.InitGridSize;
        float left = ld.LeftOffset * g.x;
        float down = ld.DownOffset * g.y;
        return new Rect(left, down, ld.RightOffset * g.x - left, ld.UpOffset * g.y - down);
    }

    /// <summary>
    /// Raises the level-enter event for this level.
    /// </summary>
    public void SendEnterLevelEvent_New()
    {
        triggerLevel = this;
        if (E_EnterLevel != null)
        {
            E_EnterLevel();
        }
    }

    #region 单位

    PlaceUnitData[] GetPlaceUnitData()
    {
        if (ld == null || ld.puda == null || ld.puda.pudArray == null)
        {
            return new PlaceUnitData[0];
        }
        return ld.puda.pudArray;
    }

    /// <summary>
    /// The placed unit of that ID, made now if it has not been; null when the level has no such unit (or
    /// it is gone).
    /// </summary>
    public Unit CreateUnit(string ID)
    {
        if (ID == null)
        {
            return null;
        }
        PlaceUnitData[] puds = GetPlaceUnitData();
        for (int i = 0; i < puds.Length; i++)
        {
            PlaceUnitData pud = puds[i];
            if (pud == null || pud.id != ID)
            {
                continue;
            }
            if (!pud.isCreate)
            {
                return CreatePlaceUnit(pud);
            }
            return pud.unit ? pud.unit : null;
        }
        return null;
    }

    /// <summary>
    /// Makes every placed unit not made yet.
    /// </summary>
    public void CreateAllUnit()
    {
        PlaceUnitData[] puds = GetPlaceUnitData();
        for (int i = 0; i < puds.Length; i++)
        {
            if (puds[i] != null && !puds[i].isCreate)
            {
                CreatePlaceUnit(puds[i]);
            }
        }
        isCreateEnd = true;
    }

    /// <summary>
    /// Makes again the placed units inside rect that are missing (never made, gone, or dead).
    /// </summary>
    public void CreateUnit_Rect(Rect rect)
    {
        PlaceUnitData[] puds = GetPlaceUnitData();
        for (int i = 0; i < puds.Length; i++)
        {
            PlaceUnitData pud = puds[i];
            if (pud != null && pud.pos != null && rect.Contains(pud.pos.ToVector2()) && IsMissing(pud))
            {
                ReCreate(pud);
            }
        }
    }

    /// <summary>
    /// After a moment, makes again every missing placed unit of the level, unless a player has gone back
    /// into a unit-creation area meanwhile.
    /// </summary>
    public void CreateAllUnit_Timer()
    {
        if (createAllUnitTimer)
        {
            createAllUnitTimer.SetRemainingTime(createAllUnitDelay);
            return;
        }
        createAllUnitTimer = Timer.Create(CreateAllMissingUnit, createAllUnitDelay);
    }

    void CreateAllMissingUnit()
    {
        createAllUnitTimer = null;
        if (this == null || createUnitRectCount > 0)
        {
            return;
        }
        PlaceUnitData[] puds = GetPlaceUnitData();
        for (int i = 0; i < puds.Length; i++)
        {
            if (puds[i] != null && IsMissing(puds[i]))
            {
                ReCreate(puds[i]);
            }
        }
    }

    /// <summary>
    /// 重置单位: makes the level's placed units again. The missing ones (gone or dead) always; those in
    /// units, or all of them with reAll, also when they are there (they start over). With a rect (not
    /// empty) only the placed units inside it, and those of units wherever they are.
    /// </summary>
    public void ReCreateUnit(List<Unit> units, bool reAll, Rect rect)
    {
        bool useRect = rect.width > 0 && rect.height > 0;
        PlaceUnitData[] puds = GetPlaceUnitData();
        for (int i = 0; i < puds.Length; i++)
        {
            PlaceUnitData pud = puds[i];
            if (pud == null)
            {
                continue;
            }
            bool inList = pud.unit && units != null && units.Contains(pud.unit);
            if (useRect && !inList && (pud.pos == null || !rect.Contains(pud.pos.ToVector2())))
            {
                continue;
            }
            if (reAll || inList || IsMissing(pud))
            {
                ReCreate(pud);
            }
        }
    }

    bool IsMissing(PlaceUnitData pud)
    {
        return !pud.isCreate || !pud.unit || pud.unit.IsDeath();
    }

    /// <summary>
    /// Takes the placed unit's old unit away (at once, so its ID is free) and makes it again.
    /// </summary>
    void ReCreate(PlaceUnitData pud)
    {
        if (pud.unit)
        {
            DestroyImmediate(pud.unit.gameObject);
        }
        pud.unit = null;
        pud.isCreate = false;
        CreatePlaceUnit(pud);
    }

    /// <summary>
    /// Makes the unit of a placed unit in this level: its unit data at its place (z the depth), scale and
    /// rotation, with its ID, and its own attribute values applied to its data and skills.
    /// </summary>
    Unit CreatePlaceUnit(PlaceUnitData pud)
    {
        pud.isCreate = true;
        pud.unit = null;
        GameData gd = GameData.GetInstance();
        if (gd == null || gd.uda == null || IsPermanentlyDeleted(pud.id))
        {
            return null;
        }
        UnitData ud = gd.uda.GetUnitData(pud.udID);
        if (ud == null)
        {
            return null;
        }
        Vector2 pos = pud.pos != null ? pud.pos.ToVector2() : Vector2.zero;
        Unit unit = Unit.Create(ud, pos);
        if (!unit)
        {
            return null;
        }
        pud.unit = unit;
        unit.ID = pud.id;
        unit.SetLevel(this);
        if (pud.pos != null && pud.pos.z != 0)
        {
            unit.SetDepth(pud.pos.z);
        }
        if (pud.scale != null)
        {
            unit.SetScale(pud.scale.ToVector2());
        }
        if (pud.rotate != 0)
        {
            unit.SetRotate(pud.rotate);
        }
        if (pud.oada != null)
        {
            if (unit.UD != null)
            {
                pud.oada.SetObjectAttributes(unit.UD);
            }
            Skill[] skills = unit.GetAllSkill();
            for (int i = 0; i < skills.Length; i++)
            {
                if (skills[i] != null)
                {
                    pud.oada.SetObjectAttributes(skills[i]);
                }
            }
        }
        return unit;
    }

    /// <summary>
    /// The game's archive marks the unit of that ID deleted for good (Unit.PermanentlyDelete).
    /// </summary>
    bool IsPermanentlyDeleted(string id)
    {
        if (id == null || !Scene.IsGameScene || GameData.GetInstance() == null)
        {
            return false;
        }
        GameArchiveData gad = Game.CacheGameArchiveData;
        if (gad == null)
        {
            return false;
        }
        GameArchiveData.UnitArchiveData uad = gad.GetUnitArchiveData(id);
        return uad != null && uad.isDelete;
    }

    /// <summary>
    /// Every live unit in this level (placed units, made units, the players' units in it).
    /// </summary>
    public Unit[] GetAllUnit()
    {
        List<Unit> list = new List<Unit>(UnitManager.GetInstance().GetUnitList_Level(this));
        list.RemoveAll(u => !u);
        return list.ToArray();
    }

    /// <summary>
    /// The editor's placement (PlaceUnit) of that unit data in this level, or null.
    /// </summary>
    public PlaceUnit GetPlaceUnit(UnitData ud)
    {
        PlaceUnit[] pus = GetComponentsInChildren<PlaceUnit>(true);
        for (int i = 0; i < pus.Length; i++)
        {
            if (pus[i] && pus[i].UD == ud)
            {
                return pus[i];
            }
        }
        return null;
    }

    #endregion

    #region 边界

    /// <summary>
    /// How thick (world units) the walls round a level are.
    /// </summary>
    const float wallThickness = 1f;

    static readonly UnitCollider.CollisionInfo.CollisionDirection[] wallDirs =
    {
        UnitCollider.CollisionInfo.CollisionDirection.Up,
        UnitCollider.CollisionInfo.CollisionDirection.Down,
        UnitCollider.CollisionInfo.CollisionDirection.Left,
        UnitCollider.CollisionInfo.CollisionDirection.Right,
    };

    /// <summary>
    /// The four walls just outside the level's area (left out of queries: layer "Ignore Raycast").
    /// </summary>
    void CreateWalls()
    {
        Rect r = GetRect();
        if (r.width <= 0 || r.height <= 0)
        {
            walls = new Wall[0];
            return;
        }
        float t = wallThickness;
        walls = new Wall[wallDirs.Length];
        for (int i = 0; i < wallDirs.Length; i++)
        {
            UnitCollider.CollisionInfo.CollisionDirection dir = wallDirs[i];
            Vector2 center;
            Vector2 size;
            switch (dir)
            {
                case UnitCollider.CollisionInfo.CollisionDirection.Up:
                    center = new Vector2(r.center.x, r.yMax + t * 0.5f);
                    size = new Vector2(r.width + t * 2, t);
                    break;
                case UnitCollider.CollisionInfo.CollisionDirection.Down:
                    center = new Vector2(r.center.x, r.yMin - t * 0.5f);
                    size = new Vector2(r.width + t * 2, t);
                    break;
                case UnitCollider.CollisionInfo.CollisionDirection.Left:
                    center = new Vector2(r.xMin - t * 0.5f, r.center.y);
                    size = new Vector2(t, r.height + t * 2);
                    break;
                default:
                    center = new Vector2(r.xMax + t * 0.5f, r.center.y);
                    size = new Vector2(t, r.height + t * 2);
                    break;
            }
            GameObject go = new GameObject("Wall_" + dir);
            go.layer = 2;
            go.transform.SetParent(transform, false);
            go.transform.position = new Vector3(center.x, center.y, 0);
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = size;
            walls[i] = go.AddComponent<Wall>();
            walls[i].dir = dir;
        }
    }

    /// <summary>
    /// Opens (removes) the wall on that side (CollisionDirection value; 0, None, opens every wall) or
    /// closes it again.
    /// </summary>
    public void SetWallActive(int dir, bool be)
    {
        if (walls == null)
        {
            return;
        }
        for (int i = 0; i < walls.Length; i++)
        {
            if (walls[i] && (dir == 0 || (int)walls[i].dir == dir))
            {
                walls[i].gameObject.SetActive(be);
            }
        }
    }

    /// <summary>
    /// A wall round a level.
    /// </summary>
    public class Wall : MonoBehaviour
    {
        public UnitCollider.CollisionInfo.CollisionDirection dir;

        private void OnCollisionEnter2D(Collision2D c2d)
        {
            GameData gd = GameData.GetInstance();
            if (gd == null || dir == UnitCollider.CollisionInfo.CollisionDirection.None || gd.Gatd.wallDamageDir != dir)
            {
                return;
            }
            Unit unit = Unit.Get(c2d.gameObject);
            if (unit && unit.IsPlayerUnit)
            {
                unit.Kill();
            }
        }
    }

    #endregion

    private void OnDestroy()
    {
        if (createAllUnitTimer)
        {
            createAllUnitTimer.Delete();
            createAllUnitTimer = null;
        }
    }
}
