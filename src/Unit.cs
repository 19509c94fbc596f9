using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// 单位
/// Everything placed in a level: walls, traps, platforms, items, the players' characters. A unit is a
/// GameObject that holds this component, its body (PhysicsUnit) and its skills; its child "Sprite" holds
/// the picture (us), the animation (ua) and the collider with its UnitCollider (uc). Unit.Create builds it
/// from a UnitData. The unit passes the physics steps (from UnitManager), the frames, the contacts, the
/// player's input, its events, death and revive on to its skills.
/// </summary>
public class Unit : MonoBehaviour
{
    #region 静态

    /// <summary>
    /// The other unit of the contact or interaction being handled.
    /// </summary>
    [FunctionInfo(Name = "目标单位", Type = "R")]
    public static Unit targetUnit;

    /// <summary>
    /// The unit whose event is being handled.
    /// </summary>
    [FunctionInfo(Name = "触发单位", Type = "R")]
    public static Unit triggerUnit;

    /// <summary>
    /// The unit whose actions are running ("this unit" of the actions).
    /// </summary>
    [FunctionInfo(Name = "此单位", Type = "R")]
    public static Unit thisUnit;

    /// <summary>
    /// The key of the input being handled, set before the skills' key hooks run.
    /// </summary>
    public static ControlKey lastInputControlKey;

    /// <summary>
    /// 创建参数
    /// </summary>
    public class CreateParameter
    {
        /// <summary>
        /// The unit is a player's character (it gets the player unit events).
        /// </summary>
        public bool isPlayerUnit;
    }

    /// <summary>
    /// A trigger that runs on an event of a unit.
    /// </summary>
    public class RegisteredUnitEventInfo
    {
        public TriggerData td;
        public UnitEvent ue;
    }

    /// <summary>
    /// 死亡模式: what becomes of the unit after its death.
    /// </summary>
    public enum DeathMode
    {
        /// <summary>
        /// The unit stays (hidden) to be revived.
        /// </summary>
        None,
        /// <summary>
        /// The unit is deleted when its data says autoDelete; otherwise it stays hidden.
        /// </summary>
        Delete,
    }

    /// <summary>
    /// How long Move takes to reach its target.
    /// </summary>
    const float defaultMoveTime = 0.5f;

    static MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

    /// <summary>
    /// The IDs given to units since the scene was loaded, to tell a re-created unit.
    /// </summary>
    static HashSet<string> createdIDSet = new HashSet<string>();
    static UnitManager createdIDSetOwner;
    static bool isHookScene;

    /// <summary>
    /// The unit on this GameObject or above it; null when there is none.
    /// </summary>
    public static Unit Get(GameObject go)
    {
        if (go == null)
        {
            return null;
        }
        return go.GetComponentInParent<Unit>();
    }

    /// <summary>
    /// 创建单位: builds the unit from its data at pos, in the current level. Its skills are attached when
    /// it starts (the next frame), after its maker has set it up (ID, player, level).
    /// </summary>
    public static Unit Create(UnitData ud, Vector2 pos = default(Vector2), CreateParameter cp = null)
    {
        if (ud == null)
        {
            return null;
        }
        UnitManager um = UnitManager.GetInstance();
        if (!isHookScene)
        {
            isHookScene = true;
            Scene.ES_OnLoadSceneEnd += OnLoadSceneEnd;
        }
        if (createdIDSetOwner != um)
        {
            createdIDSetOwner = um;
            createdIDSet.Clear();
        }

        GameObject go = new GameObject(ud.id != null ? ud.id : "Unit");
        go.transform.position = new Vector3(pos.x, pos.y, 0);
        Unit unit;
        if (ud.unitType == "CU")
        {
            unit = go.AddComponent<CharacterUnit>();
        }
        else if (ud.unitType == "PU")
        {
            unit = go.AddComponent<PhysicsUnit>();
        }
        else
        {
            unit = go.AddComponent<Unit>();
        }
        unit.Build(ud, cp, um);
        ReturnFunctionManager.lastCreatedUnit = unit;
        return unit;
    }

    public static Unit TCreate(UnitData ud, Vector2 pos)
    {
        if (ud == null)
        {
            return null;
        }
        return Create(ud, pos);
    }

    /// <summary>
    /// The unit of the local player (or else of the first player); null before it exists.
    /// </summary>
    public static Unit GetPlayerUnit()
    {
        Player player = Player.GetLocalPlayer();
        if (player == null)
        {
            player = Player.GetMainPlayer();
        }
        if (player == null || player.uc == null)
        {
            return null;
        }
        return player.uc.GetUnit(0);
    }

    public static Unit GetTriggerUnit()
    {
        return triggerUnit;
    }

    static void OnLoadSceneEnd()
    {
        createdIDSet.Clear();
    }

    #endregion

    #region 组成

    /// <summary>
    /// The unit's collider handler, on its sprite child.
    /// </summary>
    public UnitCollider uc;

    /// <summary>
    /// The unit's sprite.
    /// </summary>
    public UnitSprite us;

    /// <summary>
    /// The unit's animation.
    /// </summary>
    public UnitAnimation ua;

    public PhysicsUnit pu
    {
        get { return this as PhysicsUnit; }
    }

    public CharacterUnit cu
    {
        get { return this as CharacterUnit; }
    }

    UnitData ud;
    /// <summary>
    /// The unit's data: its own copy of the data it was made from, or the data SetUnitData gave it.
    /// </summary>
    public UnitData UD
    {
        get { return ud; }
    }

    string id;
    /// <summary>
    /// 单位ID: the unit's id in its level; its saved data (GetArchiveData) is kept under it.
    /// </summary>
    public string ID
    {
        get
        {
            return id;
        }
        set
        {
            id = value;
            if (value != null && !createdIDSet.Add(value))
            {
                isReCreateUnit = true;
            }
        }
    }

    /// <summary>
    /// The unit's level (SetLevel also moves it into the level).
    /// </summary>
    public Level Level { get; set; }

    public Vector2 Pos2D
    {
        get { return GetPos(); }
    }

    /// <summary>
    /// The last offset SetPosOffset moved the unit by.
    /// </summary>
    public Vector2 offsetPos { get; private set; }

    public bool IsPlayerUnit { get; private set; }

    /// <summary>
    /// The unit's ID was given to another unit before in this scene: it is made again by a reset.
    /// </summary>
    public bool isReCreateUnit { get; private set; }

    /// <summary>
    /// 无敌: Kill and Damage do nothing.
    /// </summary>
    public bool isInvincible;

    /// <summary>
    /// 死亡模式
    /// </summary>
    public DeathMode dm = DeathMode.Delete;

    /// <summary>
    /// While set, the keys reach only this skill (the *_IgnoreCondition hooks still reach every skill).
    /// </summary>
    public Skill lockKeySkill;

    Dictionary<string, object> varDataDic;
    /// <summary>
    /// 单位变量 of the triggers.
    /// </summary>
    public Dictionary<string, object> VarDataDic
    {
        get
        {
            if (varDataDic == null)
            {
                varDataDic = new Dictionary<string, object>();
            }
            return varDataDic;
        }
    }

    /// <summary>
    /// Raised every physics step while the unit is active.
    /// </summary>
    public event Data.D_Void E_FixedUpdate;

    UnitManager um;
    List<Skill> skillList = new List<Skill>();
    bool isSkillInit;
    bool isDelete;
    Player player;
    Unit assUnit;
    AnimationData unitAnimationData;
    Dictionary<UnitStateType, object> stateDic = new Dictionary<UnitStateType, object>();
    Dictionary<string, object> valueDic = new Dictionary<string, object>();
    Dictionary<UnitEvent, List<Data.D_Void>> unitEventCallbackDic = new Dictionary<UnitEvent, List<Data.D_Void>>();
    Dictionary<UnitEvent, List<TriggerData>> registeredTriggerDic = new Dictionary<UnitEvent, List<TriggerData>>();

    bool isAxisControl = true;
    Vector2 lastAxis;

    /// <summary>
    /// The colour the unit has of its own (SetColor with isSave); a revive restores it.
    /// </summary>
    Color saveColor = Color.white;
    float deathVanishTime;
    float deathVanishTime_;
    float deathVanishAlpha;
    bool isDeathCollisionOff;
    bool isDeathBodyOff;
    bool isDeathHide;

    bool isMove;
    bool isMoveToTarget;
    Vector2 moveTarget;
    Vector2 moveDir;
    float moveSpeed;
    /// <summary>
    /// The distance left to move; below zero no limit.
    /// </summary>
    float moveDis;

    #endregion

    #region 创建

    /// <summary>
    /// Builds the parts: the sprite child with its picture, animation and collider, the body, the
    /// registration, then the skills of the data (attached when the unit starts).
    /// </summary>
    void Build(UnitData data, CreateParameter cp, UnitManager um)
    {
        ud = CopyUnitData(data);
        this.um = um;
        IsPlayerUnit = cp != null && cp.isPlayerUnit;

        GameObject sgo = new GameObject("Sprite");
        sgo.transform.SetParent(transform, false);
        SpriteRenderer sr = sgo.AddComponent<SpriteRenderer>();
        us = sgo.AddComponent<UnitSprite>();
        us.sr = sr;
        us.Init(ud.GetSprite(), ud.GetWorldSize());
        saveColor = ud.colorData != null ? ud.colorData.ToColor() : Color.white;
        us.SetColor(saveColor);
        sr.sortingOrder = ud.sortingOrder;
        sr.enabled = ud.active;
        ua = sgo.AddComponent<UnitAnimation>();

        ColliderData cd = ud.colliderData;
        AddCollider(sgo, cd != null ? cd.colliderType : null);
        uc = sgo.AddComponent<UnitCollider>();
        uc.unit = this;
        uc.Set(cd);
        AddColliderEvent();

        if (pu != null)
        {
            Rigidbody2D r2d = gameObject.AddComponent<Rigidbody2D>();
            RigidbodyData rd = ud.rigidbodyData != null ? ud.rigidbodyData : new RigidbodyData();
            r2d.bodyType = rd.type;
            r2d.gravityScale = (float)rd.gravity;
            r2d.mass = rd.mass;
            r2d.drag = rd.drag;
            r2d.constraints = RigidbodyConstraints2D.FreezeRotation;
            // A kinematic unit (a bullet, a moving platform) still reports its contacts with walls.
            r2d.useFullKinematicContacts = true;
            pu.r2d = r2d;
        }

        AnimationData ad = ud.GetAnimationData();
        if (ad != null)
        {
            SetUnitAnimation(ad);
        }

        um.AddUnit(this);
        um.AddActiveUnit(this);
        if (LevelManager.CurrentLevel != null)
        {
            SetLevel(LevelManager.CurrentLevel);
        }

        if (ud.sads != null && ud.sads.Length > 0)
        {
            for (int i = 0; i < ud.sads.Length; i++)
            {
                AddDataSkill(SkillManager.CreateSkill(gameObject, ud.sads[i]));
            }
        }
        else if (ud.skill != null)
        {
            for (int i = 0; i < ud.skill.Length; i++)
            {
                AddDataSkill(SkillManager.CreateSkill(gameObject, SkillAssociationData.Create(ud.skill[i])));
            }
        }
    }

    void AddDataSkill(Skill sk)
    {
        if (sk == null)
        {
            return;
        }
        skillList.Add(sk);
        sk.SetUnit_Base(this);
    }

    /// <summary>
    /// A shallow copy, so that changes to this unit's data (its target types) stay with it.
    /// </summary>
    static UnitData CopyUnitData(UnitData data)
    {
        return (UnitData)memberwiseClone.Invoke(data, null);
    }

    /// <summary>
    /// Adds the collider of that type ("Box" by default) sized to the sprite, as Unity sizes a new collider
    /// on a sprite.
    /// </summary>
    void AddCollider(GameObject go, string type)
    {
        Vector2 size = GetColliderDefaultSize();
        if (type != null && type.Equals("Circle", StringComparison.OrdinalIgnoreCase))
        {
            CircleCollider2D c = go.AddComponent<CircleCollider2D>();
            c.radius = Mathf.Max(size.x, size.y) * 0.5f;
        }
        else if (type != null && type.Equals("Polygon", StringComparison.OrdinalIgnoreCase))
        {
            PolygonCollider2D c = go.AddComponent<PolygonCollider2D>();
            Vector2 h = size * 0.5f;
            c.points = new Vector2[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) };
        }
        else if (type != null && type.Equals("Capsule", StringComparison.OrdinalIgnoreCase))
        {
            CapsuleCollider2D c = go.AddComponent<CapsuleCollider2D>();
            c.size = size;
        }
        else
        {
            BoxCollider2D c = go.AddComponent<BoxCollider2D>();
            c.size = size;
        }
    }

    /// <summary>
    /// The collider's size in the sprite child's own units: the sprite's size, or the unit's size when it
    /// has no sprite.
    /// </summary>
    Vector2 GetColliderDefaultSize()
    {
        Vector2 size = us.GetSpriteDefaultWorldSize();
        if (size.x <= 0 || size.y <= 0)
        {
            Vector2 scale = us.GetSpriteScaleSize();
            size = new Vector2(us.lastSpriteSize.x / scale.x, us.lastSpriteSize.y / scale.y);
        }
        return size;
    }

    /// <summary>
    /// Sets the collider back to its default shape, then shapes it by the data.
    /// </summary>
    void ResetCollider(ColliderData cd)
    {
        if (uc == null || uc.c2d == null)
        {
            return;
        }
        Vector2 size = GetColliderDefaultSize();
        uc.c2d.offset = Vector2.zero;
        uc.c2d.isTrigger = false;
        uc.c2d.enabled = true;
        if (uc.Box)
        {
            uc.Box.size = size;
            uc.Box.edgeRadius = 0;
        }
        else if (uc.Circle)
        {
            uc.Circle.radius = Mathf.Max(size.x, size.y) * 0.5f;
        }
        else if (uc.Capsule)
        {
            uc.Capsule.size = size;
        }
        else if (uc.Polygon)
        {
            Vector2 h = size * 0.5f;
            uc.Polygon.points = new Vector2[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) };
        }
        uc.Set(cd);
    }

    void AddColliderEvent()
    {
        uc.E_OnEnter_Unit += OnEnterUnit;
        uc.E_OnStay_Unit += OnStayUnit;
        uc.E_OnExit_Unit += OnExitUnit;
        uc.E_OnEnter_CollisionInfo += OnEnterCollisionInfo;
        uc.E_OnStay_CollisionInfo += OnStayCollisionInfo;
        uc.E_OnExit_CollisionInfo += OnExitCollisionInfo;
    }

    void RemoveColliderEvent()
    {
        if (uc == null)
        {
            return;
        }
        uc.E_OnEnter_Unit -= OnEnterUnit;
        uc.E_OnStay_Unit -= OnStayUnit;
        uc.E_OnExit_Unit -= OnExitUnit;
        uc.E_OnEnter_CollisionInfo -= OnEnterCollisionInfo;
        uc.E_OnStay_CollisionInfo -= OnStayCollisionInfo;
        uc.E_OnExit_CollisionInfo -= OnExitCollisionInfo;
    }

    #endregion

    #region 驱动

    /// <summary>
    /// Attaches the skills of the data (OnInit), in their order.
    /// </summary>
    void InitSkill()
    {
        if (isSkillInit)
        {
            return;
        }
        isSkillInit = true;
        Skill[] skills = skillList.ToArray();
        for (int i = 0; i < skills.Length; i++)
        {
            if (IsAttached(skills[i]))
            {
                skills[i].Init();
            }
        }
    }

    /// <summary>
    /// OnStart of the skills attached since the last tick.
    /// </summary>
    void StartSkill()
    {
        Skill[] skills = skillList.ToArray();
        for (int i = 0; i < skills.Length; i++)
        {
            if (IsAttached(skills[i]) && skills[i].phase == 1)
            {
                skills[i].StartSkill();
            }
        }
    }

    bool IsAttached(Skill sk)
    {
        return sk != null && sk.unit == this && skillList.Contains(sk);
    }

    /// <summary>
    /// The skill runs its normal hooks: it is attached, started, switched on, and the unit is alive and not
    /// paused.
    /// </summary>
    bool CanRun(Skill sk)
    {
        return IsAttached(sk) && sk.phase >= 2 && sk.enabled && !IsPause() && !IsDeath();
    }

    /// <summary>
    /// The skill gets the player's keys and axis: as CanRun, and not locked out by another skill.
    /// </summary>
    bool CanControl(Skill sk)
    {
        return IsAttached(sk) && sk.phase >= 1 && sk.enabled && isActiveAndEnabled && !IsPause() && !IsDeath() &&
            (lockKeySkill == null || lockKeySkill == sk);
    }

    private void Start()
    {
        InitSkill();
    }

    private void Update()
    {
        InitSkill();
        Skill[] skills = skillList.ToArray();
        // OnStart_ of the skills started in an earlier tick, then OnStart of those attached since.
        for (int i = 0; i < skills.Length; i++)
        {
            if (IsAttached(skills[i]) && skills[i].phase == 2)
            {
                skills[i].StartSkill_();
            }
        }
        StartSkill();

        if (deathVanishTime_ > 0)
        {
            UpdateDeathVanish();
        }

        skills = skillList.ToArray();
        for (int i = 0; i < skills.Length; i++)
        {
            if (CanRun(skills[i]))
            {
                skills[i].OnUpdate();
            }
        }
    }

    /// <summary>
    /// A physics step (UnitManager): the unit's own move, E_FixedUpdate, then the skills' OnFixedUpdate_IC
    /// and OnFixedUpdate.
    /// </summary>
    public void UMFixedUpdate()
    {
        if (this == null || isDelete || !isActiveAndEnabled)
        {
            return;
        }
        InitSkill();
        StartSkill();
        UpdateMove(Time.fixedDeltaTime);
        if (E_FixedUpdate != null)
        {
            E_FixedUpdate();
        }
        Skill[] skills = skillList.ToArray();
        for (int i = 0; i < skills.Length; i++)
        {
            if (!IsAttached(skills[i]) || skills[i].phase < 2)
            {
                continue;
            }
            skills[i].OnFixedUpdate_IC();
            if (CanRun(skills[i]))
            {
                skills[i].OnFixedUpdate();
            }
        }
    }

    /// <summary>
    /// After every unit's UMFixedUpdate: the skills' OnLateFixedUpdate.
    /// </summary>
    public void UMLateFixedUpdate()
    {
        if (this == null || isDelete || !isActiveAndEnabled)
        {
            return;
        }
        Skill[] skills = skillList.ToArray();
        for (int i = 0; i < skills.Length; i++)
        {
            if (CanRun(skills[i]))
            {
                skills[i].OnLateFixedUpdate();
            }
        }
    }

    private void OnDestroy()
    {
        if (um != null)
        {
            um.RemoveUnit(this);
            um.RemoveActiveUnit(this);
        }
        RemoveColliderEvent();
    }

    /// <summary>
    /// A skill component of this unit is gone.
    /// </summary>
    internal void OnSkillDestroyed(Skill sk)
    {
        skillList.Remove(sk);
        if (lockKeySkill == sk)
        {
            lockKeySkill = null;
        }
    }

    #endregion

    #region 碰撞

    /// <summary>
    /// The skill gets contacts with that unit: it is attached and switched on, and the unit is of its
    /// collisionUnitTargetType when it has one.
    /// </summary>
    bool CanCollide(Skill sk, Unit other)
    {
        return IsAttached(sk) && sk.phase >= 1 && sk.enabled &&
            (string.IsNullOrEmpty(sk.collisionUnitTargetType) || sk.TargetDetection(other, sk.collisionUnitTargetType));
    }

    void OnEnterUnit(Unit other)
    {
        Skill[] skills = skillList.ToArray();
        for (int i = 0; i < skills.Length; i++)
        {
            if (CanCollide(skills[i], other))
            {
                skills[i].OnEnter_Unit(other);
            }
        }
    }

    void OnStayUnit(Unit other)
    {
        Skill[] skills = skillList.ToArray();
        for (int i = 0; i < skills.Length; i++)
        {
            if (CanCollide(skills[i], other))
            {
                skills[i].OnStay_Unit(other);
            }
        }
    }

    void OnExitUnit(Unit other)
    {
        Skill[] skills = skillList.ToArray();
        for (int i = 0; i < skills.Length; i++)
        {
            if (CanCollide(skills[i], other))
            {
                skills[i].OnExit_Unit(other);
            }
        }
    }

    void OnEnterCollisionInfo(UnitCollider.CollisionInfo ci)
    {
        Skill[] skills = skillList.ToArray();
        for (int i = 0; i < skills.Length; i++)
        {
            if (CanCollide(skills[i], ci.unit))
            {
                skills[i].OnEnter_CollisionInfo(ci);
            }
        }
    }

    void OnStayCollisionInfo(UnitCollider.CollisionInfo ci)
    {
        Skill[] skills = skillList.ToArray();
        for (int i = 0; i < skills.Length; i++)
        {
            if (CanCollide(skills[i], ci.unit))
            {
                skills[i].OnStay_CollisionInfo(ci);
            }
        }
    }

    void OnExitCollisionInfo(UnitCollider.CollisionInfo ci)
    {
        Skill[] skills = skillList.ToArray();
        for (int i = 0; i < skills.Length; i++)
        {
            if (CanCollide(skills[i], ci.unit))
            {
                skills[i].OnExit_CollisionInfo(ci);
            }
        }
    }

    /// <summary>
    /// 设置碰撞开关 of the unit's collider (one the data makes without collision stays off).
    /// </summary>
    public void SetCollisionEnabled(bool be)
    {
        if (uc == null || uc.c2d == null)
        {
            return;
        }
        if (be && ud != null && ud.colliderData != null && ud.colliderData.collisionMode == ColliderData.CollisionMode.None)
        {
            return;
        }
        uc.SetColliderEnabled(be);
    }

    #endregion

    #region 输入

    /// <summary>
    /// 玩家输入: state 0 pressed, 1 held, 2 released (ButtonStatus). Each skill that set the key gets its
    /// *_IgnoreCondition hook, then, while the unit is alive and not paused and the skill is not locked out,
    /// KeyInputStart or KeyInputEnd.
    /// </summary>
    public void OnPlayerInput(ControlKey ck, int state)
    {
        lastInputControlKey = ck;
        // The lock as the key came: a press that unlocks (the item panel's use key closing it) reaches no other skill.
        Skill lockSkill = lockKeySkill;
        Skill[] skills = skillList.ToArray();
        for (int i = 0; i < skills.Length; i++)
        {
            Skill sk = skills[i];
            if (!IsAttached(sk) || sk.phase < 1 || !sk.HasControlKey(ck))
            {
                continue;
            }
            lastInputControlKey = ck;
            if (state == (int)ButtonStatus.OnDown)
            {
                sk.KeyInputStart_IgnoreCondition();
            }
            else if (state == (int)ButtonStatus.On)
            {
                sk.KeyInput_IgnoreCondition();
            }
            else if (state == (int)ButtonStatus.OnUp)
            {
                sk.KeyInputEnd_IgnoreCondition();
            }
            if (!CanControl(sk) || (lockSkill != null && lockSkill != sk))
            {
                continue;
            }
            lastInputControlKey = ck;
            if (state == (int)ButtonStatus.OnDown)
            {
                sk.KeyInputStart();
            }
            else if (state == (int)ButtonStatus.OnUp)
            {
                sk.KeyInputEnd();
            }
        }
    }

    /// <summary>
    /// 玩家轴输入: every skill gets AxisMotion_IgnoreCondition; AxisMotion while the axis control is open
    /// and the skill can be controlled.
    /// </summary>
    public void OnPlayerInputAxis(Vector2 axis)
    {
        lastAxis = axis;
        Skill[] skills = skillList.ToArray();
        for (int i = 0; i < skills.Length; i++)
        {
            Skill sk = skills[i];
            if (!IsAttached(sk) || sk.phase < 1)
            {
                continue;
            }
            sk.AxisMotion_IgnoreCondition(axis);
            if (isAxisControl && CanControl(sk))
            {
                sk.AxisMotion(axis);
            }
        }
    }

    /// <summary>
    /// 开启轴控制: the axis moves the unit again, starting from the axis held now.
    /// </summary>
    public void OpenAxisControl()
    {
        isAxisControl = true;
        SendAxisMotion(lastAxis);
    }

    /// <summary>
    /// 关闭轴控制: the axis stops moving the unit (it stops where it is).
    /// </summary>
    public void CloseAxisControl()
    {
        SendAxisMotion(Vector2.zero);
        isAxisControl = false;
    }

    void SendAxisMotion(Vector2 axis)
    {
        Skill[] skills = skillList.ToArray();
        for (int i = 0; i < skills.Length; i++)
        {
            if (IsAttached(skills[i]) && skills[i].phase >= 1 && skills[i].enabled && !IsDeath())
            {
                skills[i].AxisMotion(axis);
            }
        }
    }

    #endregion

    #region 事件

    /// <summary>
    /// Runs the trigger whenever the unit raises that event.
    /// </summary>
    public void RegisteredUnitEvent(TriggerData td, UnitEvent ue)
    {
        if (td == null)
        {
            return;
        }
        List<TriggerData> list;
        if (!registeredTriggerDic.TryGetValue(ue, out list))
        {
            list = new List<TriggerData>();
            registeredTriggerDic.Add(ue, list);
        }
        if (!list.Contains(td))
        {
            list.Add(td);
        }
    }

    /// <summary>
    /// Unit events in a trigger's events: the trigger being registered runs when any unit, a player's
    /// unit, or this unit (Unit.thisUnit when it is registered) raises ue.
    /// </summary>
    [FunctionInfo(Name = "任意单位事件", Text = "任意单位·", Type = "E")]
    public static void E_AnyUnit(UnitEvent ue)
    {
        UnitManager.GetInstance().AddRegisteredUnitEventInfo(new RegisteredUnitEventInfo { td = TriggerData.GetCurrentTrigger(), ue = ue });
    }

    [FunctionInfo(Name = "玩家单位事件", Text = "玩家单位·", Type = "E")]
    public static void E_PlayerUnit(UnitEvent ue)
    {
        UnitManager.GetInstance().AddRegisteredPlayerUnitEventInfo(new RegisteredUnitEventInfo { td = TriggerData.GetCurrentTrigger(), ue = ue });
    }

    [FunctionInfo(Name = "此单位事件", Text = "此单位·", Type = "E")]
    public static void E_ThisUnit(UnitEvent ue)
    {
        if (thisUnit)
        {
            thisUnit.RegisteredUnitEvent(TriggerData.GetCurrentTrigger(), ue);
        }
    }

    public void AddUnitEventCallback(UnitEvent e, Data.D_Void callback)
    {
        if (callback == null)
        {
            return;
        }
        List<Data.D_Void> list;
        if (!unitEventCallbackDic.TryGetValue(e, out list))
        {
            list = new List<Data.D_Void>();
            unitEventCallbackDic.Add(e, list);
        }
        list.Add(callback);
    }

    public void RemoveUnitEventCallback(UnitEvent e, Data.D_Void callback)
    {
        List<Data.D_Void> list;
        if (unitEventCallbackDic.TryGetValue(e, out list))
        {
            list.Remove(callback);
        }
    }

    /// <summary>
    /// 运行单位事件: the callbacks and registered triggers of the event run with this unit as
    /// Unit.triggerUnit; an Interaction also reaches the skills' OnUnitInteraction (with Unit.targetUnit).
    /// </summary>
    public void RunUnitEvnet(UnitEvent e)
    {
        List<Data.D_Void> list;
        if (unitEventCallbackDic.TryGetValue(e, out list))
        {
            Data.D_Void[] callbacks = list.ToArray();
            for (int i = 0; i < callbacks.Length; i++)
            {
                triggerUnit = this;
                callbacks[i]();
            }
        }
        List<TriggerData> tdList;
        if (registeredTriggerDic.TryGetValue(e, out tdList))
        {
            TriggerData[] tds = tdList.ToArray();
            for (int i = 0; i < tds.Length; i++)
            {
                if (tds[i] != null && tds[i].IsOpen())
                {
                    triggerUnit = this;
                    tds[i].Run();
                }
            }
        }
        triggerUnit = this;
        if (e == UnitEvent.Interaction)
        {
            Unit target = targetUnit;
            Skill[] skills = skillList.ToArray();
            for (int i = 0; i < skills.Length; i++)
            {
                if (IsAttached(skills[i]) && skills[i].phase >= 1 && skills[i].enabled)
                {
                    skills[i].OnUnitInteraction(target);
                }
            }
        }
    }

    #endregion

    #region 状态

    public object GetState(UnitStateType type)
    {
        object state;
        if (stateDic.TryGetValue(type, out state))
        {
            return state;
        }
        return null;
    }

    public void AddState(UnitStateType type)
    {
        stateDic[type] = type;
    }

    public void RemoveState(UnitStateType type)
    {
        stateDic.Remove(type);
    }

    public bool IsDeath()
    {
        return GetState(UnitStateType.Death) != null;
    }

    public bool IsPause()
    {
        return GetState(UnitStateType.Pause) != null;
    }

    /// <summary>
    /// Whether the unit shows: active, and not hidden by its death.
    /// </summary>
    public bool GetActive()
    {
        return gameObject.activeSelf && !isDeathHide;
    }

    /// <summary>
    /// Shows or hides the whole unit; a hidden unit gets no steps, frames or contacts.
    /// </summary>
    public void SetActive(bool be)
    {
        gameObject.SetActive(be);
    }

    public void SetInvincible(bool be)
    {
        isInvincible = be;
    }

    /// <summary>
    /// How long the unit fades out after its death before it goes.
    /// </summary>
    public void SetDeathVanishTime(float time)
    {
        deathVanishTime = time;
    }

    #endregion

    #region 生命

    /// <summary>
    /// 杀死: the unit dies unless it is invincible or dead: the Death state, the skills' OnDeath, the Death
    /// event; it stops colliding and moving, fades out over the vanish time and then is deleted or hidden
    /// (dm, and the data's autoDelete).
    /// </summary>
    public void Kill()
    {
        if (this == null || isDelete || IsDeath() || isInvincible)
        {
            return;
        }
        AddState(UnitStateType.Death);
        StopMove();
        Skill[] skills = skillList.ToArray();
        for (int i = 0; i < skills.Length; i++)
        {
            if (IsAttached(skills[i]) && skills[i].phase >= 1)
            {
                triggerUnit = this;
                skills[i].OnDeath();
            }
        }
        triggerUnit = this;
        RunUnitEvnet(UnitEvent.Death);
        if (!IsDeath())
        {
            // Revived by a death handler.
            return;
        }
        // A dead unit neither collides nor moves; its contacts end now (with their exit events).
        if (uc != null && uc.c2d != null && uc.c2d.enabled)
        {
            uc.SetColliderEnabled(false);
            isDeathCollisionOff = true;
        }
        if (pu != null && pu.r2d != null && pu.r2d.simulated)
        {
            pu.r2d.simulated = false;
            isDeathBodyOff = true;
        }
        if (deathVanishTime > 0 && isActiveAndEnabled)
        {
            deathVanishTime_ = deathVanishTime;
            deathVanishAlpha = GetAlpha();
        }
        else
        {
            OnDeathEnd();
        }
    }

    /// <summary>
    /// Kills the unit after delay seconds.
    /// </summary>
    public void Kill_I(float delay)
    {
        if (delay <= 0)
        {
            Kill();
            return;
        }
        Timer.Create(Kill, delay);
    }

    void UpdateDeathVanish()
    {
        deathVanishTime_ -= Time.deltaTime;
        if (!IsDeath())
        {
            deathVanishTime_ = 0;
            return;
        }
        SetAlpha(deathVanishAlpha * Mathf.Clamp01(deathVanishTime_ / deathVanishTime), false);
        if (deathVanishTime_ <= 0)
        {
            deathVanishTime_ = 0;
            OnDeathEnd();
        }
    }

    void OnDeathEnd()
    {
        if (!IsDeath() || isDelete)
        {
            return;
        }
        if (dm == DeathMode.Delete && ud != null && ud.autoDelete)
        {
            Delete();
        }
        else
        {
            // Hidden but still active, so that its skills still hear the revive key.
            isDeathHide = true;
            if (us != null && us.sr != null)
            {
                us.sr.enabled = false;
            }
        }
    }

    /// <summary>
    /// 伤害: any positive damage kills the unit (unless it is invincible).
    /// </summary>
    public void Damage(float damage)
    {
        if (damage <= 0 || isInvincible)
        {
            return;
        }
        Kill();
    }

    /// <summary>
    /// 复活: the unit lives again where it is (the skills' OnRevive move it, SK_PlayerRevive to the spawn
    /// point): shown, colliding, its colour back, its body going again but stopped. A living unit revives
    /// too (a restart).
    /// </summary>
    public void Revive()
    {
        if (this == null || isDelete)
        {
            return;
        }
        RemoveState(UnitStateType.Death);
        deathVanishTime_ = 0;
        if (isDeathHide)
        {
            isDeathHide = false;
            if (us != null && us.sr != null)
            {
                us.sr.enabled = ud == null || ud.active;
            }
        }
        if (isDeathCollisionOff)
        {
            isDeathCollisionOff = false;
            SetCollisionEnabled(true);
        }
        if (isDeathBodyOff)
        {
            isDeathBodyOff = false;
            pu.r2d.simulated = true;
        }
        if (us != null)
        {
            us.SetColor(saveColor);
        }
        if (pu != null)
        {
            pu.ClearForce();
        }
        Skill[] skills = skillList.ToArray();
        for (int i = 0; i < skills.Length; i++)
        {
            if (IsAttached(skills[i]) && skills[i].phase >= 1)
            {
                triggerUnit = this;
                skills[i].OnRevive();
            }
        }
    }

    /// <summary>
    /// 删除: the Delete event, then the unit is destroyed at the end of the frame.
    /// </summary>
    public void Delete()
    {
        if (this == null || isDelete)
        {
            return;
        }
        isDelete = true;
        StopMove();
        triggerUnit = this;
        RunUnitEvnet(UnitEvent.Delete);
        Destroy(gameObject);
    }

    /// <summary>
    /// Deletes the unit after delay seconds.
    /// </summary>
    public void Delete_I(float delay)
    {
        if (delay <= 0)
        {
            Delete();
            return;
        }
        Timer.Create(Delete, delay);
    }

    /// <summary>
    /// 永久删除: deletes the unit and marks it deleted in the save, so a load does not make it again.
    /// </summary>
    public void PermanentlyDelete()
    {
        GameArchiveData gad = GetGameArchiveData();
        if (gad != null && ID != null)
        {
            gad.GetUnitArchiveData(ID, true).isDelete = true;
        }
        Delete();
    }

    #endregion

    #region 技能

    /// <summary>
    /// The first skill of that type (or a subtype); null when there is none.
    /// </summary>
    public Skill GetSkill(Type type)
    {
        if (type == null)
        {
            return null;
        }
        for (int i = 0; i < skillList.Count; i++)
        {
            if (skillList[i] != null && type.IsInstanceOfType(skillList[i]))
            {
                return skillList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The skill of that skill data (by its class name).
    /// </summary>
    public Skill TGetSkill(SkillData sd)
    {
        if (sd == null)
        {
            return null;
        }
        string name = sd.type != null ? sd.type : sd.id;
        for (int i = 0; i < skillList.Count; i++)
        {
            if (skillList[i] != null && skillList[i].GetType().Name == name)
            {
                return skillList[i];
            }
        }
        return null;
    }

    public Skill[] GetAllSkill()
    {
        List<Skill> list = new List<Skill>();
        for (int i = 0; i < skillList.Count; i++)
        {
            if (skillList[i] != null)
            {
                list.Add(skillList[i]);
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// Attaches a skill component of this unit's GameObject: at once (OnInit) when the unit has started,
    /// else when it starts; OnStart follows on the unit's next tick.
    /// </summary>
    public void AddSkill(Skill sk)
    {
        if (sk == null || skillList.Contains(sk))
        {
            return;
        }
        skillList.Add(sk);
        sk.SetUnit_Base(this);
        if (isSkillInit)
        {
            sk.Init();
        }
    }

    /// <summary>
    /// Adds a skill of that type and attaches it.
    /// </summary>
    public Skill AddSkill(Type type)
    {
        if (type == null || !typeof(Skill).IsAssignableFrom(type))
        {
            return null;
        }
        Skill sk = (Skill)gameObject.AddComponent(type);
        AddSkill(sk);
        return sk;
    }

    /// <summary>
    /// Takes the skill off the unit (RemoveEvent, OnSkillDestroy) and destroys it.
    /// </summary>
    public void RemoveSkill(Skill sk)
    {
        if (sk == null)
        {
            return;
        }
        skillList.Remove(sk);
        if (lockKeySkill == sk)
        {
            lockKeySkill = null;
        }
        sk.TearDown();
        Destroy(sk);
    }

    public void RemoveAllSkill()
    {
        Skill[] skills = skillList.ToArray();
        for (int i = 0; i < skills.Length; i++)
        {
            RemoveSkill(skills[i]);
        }
    }

    /// <summary>
    /// Gives the unit other data: its picture, animation, colour, size and collider follow; its skills
    /// stay.
    /// </summary>
    public void SetUnitData(UnitData data)
    {
        if (data == null)
        {
            return;
        }
        ud = data;
        AnimationData ad = data.GetAnimationData();
        SetUnitAnimation(ad);
        us.SetSprite(data.GetSprite(), false);
        us.SetSize(data.GetWorldSize());
        saveColor = data.colorData != null ? data.colorData.ToColor() : Color.white;
        us.SetColor(saveColor);
        us.sr.sortingOrder = data.sortingOrder;
        us.sr.enabled = data.active;
        ResetCollider(data.colliderData);
    }

    public UnitData GetUnitData()
    {
        return ud;
    }

    #endregion

    #region 数值与存档

    /// <summary>
    /// Keeps a value on the unit for this run (overwrites one of the same key).
    /// </summary>
    public void AddValue(string key, object value)
    {
        valueDic[key] = value;
    }

    /// <summary>
    /// The value of that key; default when there is none or it is of another type.
    /// </summary>
    public T GetValue<T>(string key)
    {
        object value;
        if (key == null || !valueDic.TryGetValue(key, out value) || value == null)
        {
            return default(T);
        }
        if (value is T)
        {
            return (T)value;
        }
        try
        {
            return (T)Convert.ChangeType(value, typeof(T));
        }
        catch (Exception)
        {
            return default(T);
        }
    }

    public void RemoveValue(string key)
    {
        valueDic.Remove(key);
    }

    static GameArchiveData GetGameArchiveData()
    {
        if (GameData.GetInstance() == null)
        {
            return null;
        }
        return Game.CacheGameArchiveData;
    }

    /// <summary>
    /// The saved value of that key, kept in the game's save under the unit's ID; default when there is none.
    /// </summary>
    public T GetArchiveData<T>(string key)
    {
        GameArchiveData gad = GetGameArchiveData();
        if (gad == null || ID == null)
        {
            return default(T);
        }
        GameArchiveData.UnitArchiveData uad = gad.GetUnitArchiveData(ID);
        if (uad == null)
        {
            return default(T);
        }
        return uad.Get<T>(key);
    }

    /// <summary>
    /// Saves a value under the unit's ID in the game's save (written with the game's next save).
    /// </summary>
    public void AddArchiveData(string key, object value)
    {
        GameArchiveData gad = GetGameArchiveData();
        if (gad == null || ID == null)
        {
            return;
        }
        gad.GetUnitArchiveData(ID, true).Add(key, value);
    }

    public bool ContainsArchiveData(string key)
    {
        GameArchiveData gad = GetGameArchiveData();
        if (gad == null || ID == null)
        {
            return false;
        }
        GameArchiveData.UnitArchiveData uad = gad.GetUnitArchiveData(ID);
        return uad != null && uad.Contains(key);
    }

    #endregion

    #region 玩家、关卡与关联

    /// <summary>
    /// The player whose character this is; null for other units.
    /// </summary>
    public Player GetPlayer()
    {
        return player;
    }

    public void SetPlayer(Player player)
    {
        this.player = player;
    }

    public Level GetLevel()
    {
        return Level;
    }

    /// <summary>
    /// Puts the unit in the level: it becomes a child of the level (unless it is a child of another unit).
    /// </summary>
    public void SetLevel(Level level)
    {
        Level = level;
        if (level == null)
        {
            return;
        }
        Transform parent = transform.parent;
        if (parent == null || parent.GetComponent<Level>() != null)
        {
            transform.SetParent(level.transform, true);
        }
    }

    /// <summary>
    /// The associated unit (a bullet's shooter).
    /// </summary>
    public Unit GetAssUnit()
    {
        return assUnit;
    }

    public void SetAssUnit(Unit unit)
    {
        assUnit = unit;
    }

    /// <summary>
    /// Makes the unit a child of another unit, which it then follows; null puts it back in its level.
    /// </summary>
    public void SetParent(Unit parent)
    {
        if (parent == null)
        {
            transform.SetParent(Level != null ? Level.transform : null, true);
            return;
        }
        transform.SetParent(parent.transform, true);
        Level = parent.Level;
    }

    /// <summary>
    /// The tag of the unit and its parts.
    /// </summary>
    public void SetTag(string tag)
    {
        gameObject.tag = tag;
        if (us != null)
        {
            us.gameObject.tag = tag;
        }
    }

    /// <summary>
    /// The physics layer (by name) of the unit and its parts.
    /// </summary>
    public void SetCollisionLayer(string layerName)
    {
        int layer = LayerMask.NameToLayer(layerName);
        if (layer < 0)
        {
            return;
        }
        gameObject.layer = layer;
        if (us != null)
        {
            us.gameObject.layer = layer;
        }
    }

    public Rect GetRect()
    {
        Vector2 size = GetSize(true);
        Vector2 pos = GetPos();
        return new Rect(pos - size * 0.5f, size);
    }

    /// <summary>
    /// Whether the point lies in the unit's rect.
    /// </summary>
    public bool ContainsVector(Vector2 v)
    {
        return GetRect().Contains(v);
    }

    #endregion

    #region 位置

    /// <summary>
    /// The position: space 0 in the world, 1 in the parent.
    /// </summary>
    public Vector2 GetPos(int space = 0)
    {
        if (space == 0)
        {
            return transform.position;
        }
        return transform.localPosition;
    }

    /// <summary>
    /// Sets the position (space 0 in the world, 1 in the parent); the depth stays.
    /// </summary>
    public void SetPos(Vector2 pos, int space = 0)
    {
        if (space == 0)
        {
            transform.position = new Vector3(pos.x, pos.y, transform.position.z);
        }
        else
        {
            transform.localPosition = new Vector3(pos.x, pos.y, transform.localPosition.z);
        }
    }

    public void SetPos(Vector3 pos, int space = 0)
    {
        if (space == 0)
        {
            transform.position = pos;
        }
        else
        {
            transform.localPosition = pos;
        }
    }

    /// <summary>
    /// Moves the unit by the offset.
    /// </summary>
    public void SetPosOffset(Vector2 offset, int space = 0)
    {
        offsetPos = offset;
        SetPos(GetPos(space) + offset, space);
    }

    /// <summary>
    /// Puts the unit there and stops its body and its move.
    /// </summary>
    public void SetPosAndClearForce(Vector2 pos)
    {
        StopMove();
        SetPos(pos);
        if (pu != null)
        {
            pu.ClearForce();
        }
    }

    public float GetXPos()
    {
        return transform.position.x;
    }

    public float GetYPos()
    {
        return transform.position.y;
    }

    public void SetXPos(float x)
    {
        Vector3 p = transform.position;
        p.x = x;
        transform.position = p;
    }

    public void SetYPos(float y)
    {
        Vector3 p = transform.position;
        p.y = y;
        transform.position = p;
    }

    /// <summary>
    /// A point of the unit: pivot (0, 0) is its centre, (1, 0) the middle of its right edge, (0, -1) the
    /// middle of its bottom; turned with the unit. With scaled the unit's scale counts in its size.
    /// </summary>
    public Vector2 GetPos_Pivot(Vector2 pivot, bool scaled = true, int space = 0)
    {
        return GetPos(space) + GetPivotOffset(pivot, scaled);
    }

    /// <summary>
    /// Puts the unit so that its point at pivot lies at pos.
    /// </summary>
    public void SetPos_Pivot(Vector2 pos, Vector2 pivot, int space = 0)
    {
        SetPos(pos - GetPivotOffset(pivot, true), space);
    }

    Vector2 GetPivotOffset(Vector2 pivot, bool scaled)
    {
        Vector2 half = GetSize(scaled) * 0.5f;
        return RotateVector(new Vector2(pivot.x * half.x, pivot.y * half.y), GetRotate());
    }

    static Vector2 RotateVector(Vector2 v, float angle)
    {
        float r = angle * Mathf.Deg2Rad;
        float cos = Mathf.Cos(r);
        float sin = Mathf.Sin(r);
        return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
    }

    /// <summary>
    /// The direction of a rotation angle: 0 up, 90 left (as a unit's rotation turns it).
    /// </summary>
    static Vector2 AngleToDirection(float angle)
    {
        float r = angle * Mathf.Deg2Rad;
        return Snap(new Vector2(-Mathf.Sin(r), Mathf.Cos(r)));
    }

    static float DirectionToAngle(Vector2 dir)
    {
        return Mathf.Atan2(-dir.x, dir.y) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Float noise such as cos(90°) is taken off, so directions compare exactly.
    /// </summary>
    static Vector2 Snap(Vector2 v)
    {
        return new Vector2(SnapValue(v.x), SnapValue(v.y));
    }

    static float SnapValue(float f)
    {
        float r = Mathf.Round(f);
        return Mathf.Abs(f - r) < 1e-5f ? r : f;
    }

    #endregion

    #region 旋转与方向

    /// <summary>
    /// The rotation about z, 0 to 360.
    /// </summary>
    public float GetRotate()
    {
        return Mathf.Repeat(transform.eulerAngles.z, 360);
    }

    public void SetRotate(float angle)
    {
        Vector3 e = transform.eulerAngles;
        e.z = angle;
        transform.eulerAngles = e;
    }

    /// <summary>
    /// Turns the unit by the angle.
    /// </summary>
    public void SetRotateOffset(float angle)
    {
        SetRotate(GetRotate() + angle);
    }

    /// <summary>
    /// Turns the unit to the angle about its point at pivot.
    /// </summary>
    public void SetRotate_Pivot(float angle, Vector2 pivot)
    {
        Vector2 p = GetPos_Pivot(pivot);
        SetRotate(angle);
        SetPos_Pivot(p, pivot);
    }

    public Vector3 GetRotate_EulerAngles()
    {
        return transform.eulerAngles;
    }

    public void SetRotate_EulerAngles(Vector3 euler)
    {
        transform.eulerAngles = euler;
    }

    /// <summary>
    /// The default direction of the data (defDirectionAngle: 0 up, -90 right), before the unit's flip and
    /// rotation.
    /// </summary>
    protected Vector2 GetDefaultDirection()
    {
        return AngleToDirection(ud != null ? ud.defDirectionAngle : 0);
    }

    /// <summary>
    /// The way the unit faces: its default direction, flipped by its scale and turned by its rotation.
    /// </summary>
    public Vector2 GetDirection()
    {
        Vector2 d = GetDefaultDirection();
        Vector3 s = transform.lossyScale;
        if (s.x < 0)
        {
            d.x = -d.x;
        }
        if (s.y < 0)
        {
            d.y = -d.y;
        }
        return Snap(RotateVector(d, transform.eulerAngles.z));
    }

    /// <summary>
    /// The rotation angle of GetDirection (0 up, 90 left).
    /// </summary>
    public float GetRotate_Direction()
    {
        return DirectionToAngle(GetDirection());
    }

    /// <summary>
    /// -1 when the unit is flipped on x, else 1.
    /// </summary>
    public float GetXDir()
    {
        return transform.lossyScale.x < 0 ? -1 : 1;
    }

    /// <summary>
    /// Whether the unit is upside down (a negative y scale: gravity turned over).
    /// </summary>
    public bool IsInversion()
    {
        return GetYScale() < 0;
    }

    public bool IsFlipX()
    {
        return transform.localScale.x < 0;
    }

    /// <summary>
    /// Flips the unit on x (its x scale turns negative).
    /// </summary>
    public void SetFlipX(bool be)
    {
        if (IsFlipX() != be)
        {
            SetXScale(-GetXScale());
        }
    }

    /// <summary>
    /// Turns the unit so that it faces the target unit, plus the offset angle.
    /// </summary>
    public void LookAt(Unit target, float offset = 0)
    {
        if (target == null)
        {
            return;
        }
        Vector2 v = target.GetPos() - GetPos();
        if (v == Vector2.zero)
        {
            return;
        }
        SetRotate(DirectionToAngle(v) - DirectionToAngle(GetDefaultDirection()) + offset);
    }

    #endregion

    #region 缩放与尺寸

    public Vector2 GetScale()
    {
        return transform.localScale;
    }

    public void SetScale(Vector2 scale)
    {
        transform.localScale = new Vector3(scale.x, scale.y, transform.localScale.z);
    }

    public void SetScale(Vector3 scale)
    {
        transform.localScale = scale;
    }

    public float GetXScale()
    {
        return transform.localScale.x;
    }

    public float GetYScale()
    {
        return transform.localScale.y;
    }

    public void SetXScale(float x)
    {
        Vector3 s = transform.localScale;
        s.x = x;
        transform.localScale = s;
    }

    public void SetYScale(float y)
    {
        Vector3 s = transform.localScale;
        s.y = y;
        transform.localScale = s;
    }

    /// <summary>
    /// The world scale of the unit's sprite.
    /// </summary>
    public Vector2 GetUSLossyScale()
    {
        if (us != null)
        {
            return us.transform.lossyScale;
        }
        return transform.lossyScale;
    }

    /// <summary>
    /// The unit's size in the world; with scaled times its scale (always positive).
    /// </summary>
    public Vector2 GetSize(bool scaled = true)
    {
        Vector2 size = us != null ? us.lastSpriteSize : Vector2.zero;
        if (scaled)
        {
            Vector3 s = transform.lossyScale;
            size = new Vector2(size.x * Mathf.Abs(s.x), size.y * Mathf.Abs(s.y));
        }
        return size;
    }

    /// <summary>
    /// v times the unit's size: (0, 0.5) is half its height.
    /// </summary>
    public Vector2 GetSize_Scale(Vector2 v, bool scaled)
    {
        return Vector2.Scale(v, GetSize(scaled));
    }

    /// <summary>
    /// Shows the unit at that size (its collider follows).
    /// </summary>
    public void SetSize(Vector2 size)
    {
        if (us != null)
        {
            us.SetSize(size);
        }
    }

    /// <summary>
    /// Sets the size, keeping the unit's point at pivot where it is.
    /// </summary>
    public void SetSize_Pivot(Vector2 size, Vector2 pivot)
    {
        Vector2 p = GetPos_Pivot(pivot);
        SetSize(size);
        SetPos_Pivot(p, pivot);
    }

    /// <summary>
    /// The depth: the z position (a larger one lies behind).
    /// </summary>
    public float GetDepth()
    {
        return transform.position.z;
    }

    public void SetDepth(float depth)
    {
        Vector3 p = transform.position;
        p.z = depth;
        transform.position = p;
    }

    public void SetSortingOrder(int order)
    {
        if (us != null && us.sr != null)
        {
            us.sr.sortingOrder = order;
        }
    }

    #endregion

    #region 外观

    public Sprite GetSprite()
    {
        return us != null && us.sr != null ? us.sr.sprite : null;
    }

    /// <summary>
    /// Shows the sprite; with fit it is scaled to the unit's size, otherwise it keeps the current scale.
    /// </summary>
    public void SetSprite(Sprite sprite, bool fit = false)
    {
        if (us != null)
        {
            us.SetSprite(sprite, fit);
        }
    }

    /// <summary>
    /// Shows the sprite of that id.
    /// </summary>
    public void SetSprite_ID(string id)
    {
        SetSprite(SpriteManager.GetSprite(id, false));
    }

    public Color GetColor()
    {
        return us != null ? us.GetColor() : Color.white;
    }

    /// <summary>
    /// Colours the unit; with isSave the colour becomes the unit's own, which a revive brings back
    /// (a passing effect uses false).
    /// </summary>
    public void SetColor(Color c, bool isSave = true)
    {
        if (us != null)
        {
            us.SetColor(c);
        }
        if (isSave)
        {
            saveColor = c;
        }
    }

    public float GetAlpha()
    {
        return GetColor().a;
    }

    /// <summary>
    /// Sets the unit's alpha; isSave as in SetColor.
    /// </summary>
    public void SetAlpha(float a, bool isSave = true)
    {
        Color c = GetColor();
        c.a = a;
        SetColor(c, false);
        if (isSave)
        {
            saveColor.a = a;
        }
    }

    public AnimationData GetUnitAnimation()
    {
        return unitAnimationData;
    }

    /// <summary>
    /// Plays that animation data on the unit; null stops animating and leaves the picture as it is.
    /// </summary>
    public void SetUnitAnimation(AnimationData ad)
    {
        unitAnimationData = ad;
        if (ua != null)
        {
            ua.SetAnimationData(ad);
        }
    }

    /// <summary>
    /// Asks the unit's animation to play that animation (UnitAnimation.AddPlay).
    /// </summary>
    public void AddPlay(string name)
    {
        if (ua != null)
        {
            ua.AddPlay(name);
        }
    }

    #endregion

    #region 移动

    /// <summary>
    /// 移动: the unit slides to the target (in half a second), with the MoveStart and MoveEnd events.
    /// </summary>
    public void Move(Vector2 target)
    {
        Move_SpeedPos(Vector2.Distance(GetPos(), target) / defaultMoveTime, target);
    }

    /// <summary>
    /// The unit moves to the target at speed (units per second), with the MoveStart and MoveEnd events.
    /// </summary>
    public void Move_SpeedPos(float speed, Vector2 target)
    {
        isMoveToTarget = true;
        moveTarget = target;
        moveSpeed = speed;
        StartMove();
    }

    /// <summary>
    /// The unit keeps moving at speed toward (and past) the point.
    /// </summary>
    public void LastsMove_SpeedDir(float speed, Vector2 towardPoint, int space = 0)
    {
        Vector2 d = towardPoint - GetPos(space);
        isMoveToTarget = false;
        moveDir = d == Vector2.zero ? Vector2.zero : d.normalized;
        moveSpeed = speed;
        moveDis = -1;
        StartMove();
    }

    /// <summary>
    /// The unit moves at speed in the direction of the angle (0 up, 90 left) for dis (no limit below zero).
    /// </summary>
    public void LastsMove_SpeedAngle(float speed, float angle, float dis = -1)
    {
        isMoveToTarget = false;
        moveDir = AngleToDirection(angle);
        moveSpeed = speed;
        moveDis = dis;
        StartMove();
    }

    /// <summary>
    /// Ends the unit's move (the MoveEnd event).
    /// </summary>
    public void StopMove()
    {
        if (!isMove)
        {
            return;
        }
        isMove = false;
        triggerUnit = this;
        RunUnitEvnet(UnitEvent.MoveEnd);
    }

    /// <summary>
    /// The body's velocity; a unit without a body keeps moving at it instead.
    /// </summary>
    public void SetVelocity(Vector2 velocity)
    {
        if (pu != null && pu.r2d != null)
        {
            pu.r2d.velocity = velocity;
            return;
        }
        isMoveToTarget = false;
        moveDir = velocity == Vector2.zero ? Vector2.zero : velocity.normalized;
        moveSpeed = velocity.magnitude;
        moveDis = -1;
        StartMove();
    }

    void StartMove()
    {
        isMove = true;
        triggerUnit = this;
        RunUnitEvnet(UnitEvent.MoveStart);
    }

    /// <summary>
    /// One physics step of the unit's move (even while it is paused).
    /// </summary>
    void UpdateMove(float dt)
    {
        if (!isMove)
        {
            return;
        }
        Vector2 pos = GetPos();
        if (isMoveToTarget)
        {
            Vector2 next = Vector2.MoveTowards(pos, moveTarget, moveSpeed * dt);
            SetPos(next);
            if (next == moveTarget)
            {
                StopMove();
            }
            return;
        }
        float step = moveSpeed * dt;
        bool isEnd = false;
        if (moveDis >= 0 && step >= moveDis)
        {
            step = moveDis;
            isEnd = true;
        }
        SetPos(pos + moveDir * step);
        if (moveDis >= 0)
        {
            moveDis -= step;
        }
        if (isEnd)
        {
            StopMove();
        }
    }

    #endregion
}
