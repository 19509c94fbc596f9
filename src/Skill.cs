using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 技能
/// A behaviour of a unit, a component on the unit's GameObject. The unit drives it: OnInit when it is
/// attached (a unit made by Unit.Create attaches its skills when it starts, after its maker has set it
/// up), OnStart on the unit's next tick once every unit made with it exists, OnStart_ at the first frame
/// after that, OnUpdate every frame, OnFixedUpdate and OnLateFixedUpdate every physics step (from UnitManager), the
/// collision hooks from the unit's UnitCollider, the key hooks for the keys set in SetControlKey, and
/// death and revive. OnReGame and OnAllPlayerDeath come from Game. A switched-off skill (enabled false)
/// gets no hooks except the *_IgnoreCondition ones.
/// </summary>
public class Skill : MonoBehaviour
{
    /// <summary>
    /// Whether the last Run succeeded; Run sets it to true and OnRun may set it to false.
    /// </summary>
    public static bool isRunSuccess = true;

    /// <summary>
    /// The item whose use runs the skill, while SK_ItemControl runs it.
    /// </summary>
    public static ItemData relatedItemData;

    /// <summary>
    /// 影响目标类型 (affected target types), the query of TargetDetection(Unit); defaults to the
    /// SkillInfo's AffectTargetType.
    /// </summary>
    public string ATT;

    /// <summary>
    /// When set, only units of these types reach the collision hooks.
    /// </summary>
    public string collisionUnitTargetType;

    /// <summary>
    /// False: triggers cannot switch this skill on or off.
    /// </summary>
    public bool canSetEnabled { get; set; }

    /// <summary>
    /// Set when the skill has changed its unit or the level in a way that a reset of the unit must undo.
    /// </summary>
    public bool IsReLoadSkill { get; set; }

    Unit unit_;
    /// <summary>
    /// 所属单位
    /// </summary>
    public Unit unit
    {
        get { return unit_; }
    }

    /// <summary>
    /// The unit's UnitCollider.
    /// </summary>
    protected UnitCollider uc
    {
        get { return unit_ != null ? unit_.uc : null; }
    }

    /// <summary>
    /// The unit's main collider.
    /// </summary>
    protected Collider2D c2d
    {
        get { return uc != null ? uc.c2d : null; }
    }

    /// <summary>
    /// The unit's body; null when the unit is not a PhysicsUnit.
    /// </summary>
    public Rigidbody2D r2d
    {
        get { return pu != null ? pu.r2d : null; }
    }

    /// <summary>
    /// The unit's sprite.
    /// </summary>
    protected UnitSprite us
    {
        get { return unit_ != null ? unit_.us : null; }
    }

    protected PhysicsUnit pu
    {
        get { return unit_ != null ? unit_.pu : null; }
    }

    /// <summary>
    /// The player of the unit; null for units no player controls.
    /// </summary>
    protected Player player
    {
        get { return unit_ != null ? unit_.GetPlayer() : null; }
    }

    /// <summary>
    /// The level of the unit.
    /// </summary>
    public Level level
    {
        get { return unit_ != null ? unit_.Level : null; }
    }

    List<ControlKey> controlKeyList = new List<ControlKey>();

    /// <summary>
    /// 0 bound, 1 initialised (OnInit), 2 started (OnStart), 3 OnStart_ done.
    /// </summary>
    internal int phase;
    bool isEventAdded;
    bool isTornDown;

    public Skill()
    {
        canSetEnabled = true;
        object[] infos = GetType().GetCustomAttributes(typeof(SkillInfoAttribute), true);
        if (infos.Length > 0)
        {
            ATT = ((SkillInfoAttribute)infos[0]).AffectTargetType;
        }
    }

    #region 由单位调用

    /// <summary>
    /// Binds the skill to a unit without adding it to the unit's skills: it only runs through Run (an item's
    /// skill that stays off the unit).
    /// </summary>
    public void SetUnit_Base(Unit unit)
    {
        unit_ = unit;
    }

    /// <summary>
    /// OnInit: the keys, the hook, then the events and the game's callbacks.
    /// </summary>
    internal void Init()
    {
        if (phase > 0 || isTornDown)
        {
            return;
        }
        phase = 1;
        SetControlKey();
        OnInit();
        // OnInit may have removed the skill (SK_PlayerControl without a body).
        if (isTornDown || unit_ == null)
        {
            return;
        }
        isEventAdded = true;
        AddEvent();
        Game.AddPlayerReviveSKCallback(this);
        Game.AddAllPlayerDeathSKCallback(this);
    }

    internal void StartSkill()
    {
        if (phase != 1)
        {
            return;
        }
        phase = 2;
        OnStart();
    }

    internal void StartSkill_()
    {
        if (phase != 2)
        {
            return;
        }
        phase = 3;
        OnStart_();
    }

    /// <summary>
    /// Undoes Init: the events, the game's callbacks, then OnSkillDestroy. Runs once.
    /// </summary>
    internal void TearDown()
    {
        if (isTornDown)
        {
            return;
        }
        isTornDown = true;
        if (isEventAdded)
        {
            isEventAdded = false;
            RemoveEvent();
        }
        Game.RemovePlayerReviveSKCallback(this);
        Game.RemoveAllPlayerDeathSKCallback(this);
        if (phase > 0)
        {
            OnSkillDestroy();
        }
    }

    internal bool HasControlKey(ControlKey ck)
    {
        return controlKeyList.Contains(ck);
    }

    private void OnEnable()
    {
        // Only a skill switched on again after it started counts; the first enable comes before its unit.
        if (phase > 0 && !isTornDown)
        {
            OnSKEnable();
        }
    }

    private void OnDestroy()
    {
        if (unit_ != null)
        {
            unit_.OnSkillDestroyed(this);
        }
        TearDown();
    }

    #endregion

    #region 功能

    /// <summary>
    /// 运行技能
    /// </summary>
    public void Run()
    {
        isRunSuccess = true;
        OnRun();
    }

    /// <summary>
    /// Whether the unit is of the skill's affected target types (ATT).
    /// </summary>
    public bool TargetDetection(Unit u)
    {
        return TargetDetection(u, ATT);
    }

    /// <summary>
    /// Whether the unit is of these target types (a TargetTypeManager query such as "Player,Monster").
    /// </summary>
    public bool TargetDetection(Unit u, string targetTypes)
    {
        // A unit being destroyed (a skill saving in OnSkillDestroy) is still tested by its data.
        if (ReferenceEquals(u, null))
        {
            return false;
        }
        return TargetTypeManager.Detection(GetTargetTypes(u), targetTypes);
    }

    /// <summary>
    /// A unit's types: its data's target types, its layer (such as "Player" or "Monster") and its unit
    /// type ("U", "PU" or "CU").
    /// </summary>
    static string GetTargetTypes(Unit u)
    {
        UnitData ud = u.UD;
        if (ud == null)
        {
            return string.Empty;
        }
        return ud.targetType + "," + ud.Layer + "," + ud.unitType;
    }

    /// <summary>
    /// 添加控制按键: the key then reaches this skill's key hooks.
    /// </summary>
    protected void AddControlKey(ControlKey ck)
    {
        if (!controlKeyList.Contains(ck))
        {
            controlKeyList.Add(ck);
        }
    }

    /// <summary>
    /// A key for Unit.AddValue that belongs to this skill alone.
    /// </summary>
    protected string GetSkillKey(string key)
    {
        return GetType().Name + "_" + GetInstanceID() + "_" + key;
    }

    /// <summary>
    /// The skill of that data on the unit; null when it has none.
    /// </summary>
    public static Skill GetSkill(Unit unit, SkillData sd)
    {
        if (unit == null)
        {
            return null;
        }
        return unit.TGetSkill(sd);
    }

    #endregion

    #region 生命周期

    /// <summary>
    /// 初始化: the skill is attached to its unit and its fields hold their data.
    /// </summary>
    protected virtual void OnInit()
    {
    }

    /// <summary>
    /// 开始: every unit made together with this one exists and is initialised.
    /// </summary>
    protected virtual void OnStart()
    {
    }

    /// <summary>
    /// 开始(后): a frame after OnStart, when every unit's OnStart has run.
    /// </summary>
    protected virtual void OnStart_()
    {
    }

    /// <summary>
    /// Subscribes to events, once after OnInit.
    /// </summary>
    protected virtual void AddEvent()
    {
    }

    /// <summary>
    /// Unsubscribes what AddEvent subscribed, when the skill is removed or destroyed.
    /// </summary>
    protected virtual void RemoveEvent()
    {
    }

    /// <summary>
    /// Sets the keys this skill listens to (AddControlKey), once before OnInit.
    /// </summary>
    protected virtual void SetControlKey()
    {
    }

    /// <summary>
    /// The skill is removed from its unit or destroyed.
    /// </summary>
    protected virtual void OnSkillDestroy()
    {
    }

    /// <summary>
    /// The skill is switched on again.
    /// </summary>
    public virtual void OnSKEnable()
    {
    }

    public virtual void OnUpdate()
    {
    }

    public virtual void OnFixedUpdate()
    {
    }

    /// <summary>
    /// Every physics step while the unit is active, even when the skill is off or the unit is paused.
    /// </summary>
    public virtual void OnFixedUpdate_IC()
    {
    }

    /// <summary>
    /// Every physics step, after every unit's OnFixedUpdate.
    /// </summary>
    public virtual void OnLateFixedUpdate()
    {
    }

    #endregion

    #region 碰撞

    public virtual void OnEnter_Unit(Unit targetUnit)
    {
    }

    public virtual void OnStay_Unit(Unit targetUnit)
    {
    }

    public virtual void OnExit_Unit(Unit targetUnit)
    {
    }

    public virtual void OnEnter_CollisionInfo(UnitCollider.CollisionInfo ci)
    {
    }

    public virtual void OnStay_CollisionInfo(UnitCollider.CollisionInfo ci)
    {
    }

    public virtual void OnExit_CollisionInfo(UnitCollider.CollisionInfo ci)
    {
    }

    #endregion

    #region 输入

    /// <summary>
    /// A key of this skill is pressed, while the unit is alive, not paused and not locked by another skill.
    /// </summary>
    public virtual void KeyInputStart()
    {
    }

    /// <summary>
    /// A key of this skill is released, on the same conditions as KeyInputStart.
    /// </summary>
    public virtual void KeyInputEnd()
    {
    }

    /// <summary>
    /// A key of this skill is held, whatever the unit's state.
    /// </summary>
    public virtual void KeyInput_IgnoreCondition()
    {
    }

    /// <summary>
    /// A key of this skill is pressed, whatever the unit's state (dead too).
    /// </summary>
    public virtual void KeyInputStart_IgnoreCondition()
    {
    }

    /// <summary>
    /// A key of this skill is released, whatever the unit's state.
    /// </summary>
    public virtual void KeyInputEnd_IgnoreCondition()
    {
    }

    /// <summary>
    /// The player's move axis changed, while the unit is alive, not paused and its axis control is open.
    /// </summary>
    public virtual void AxisMotion(Vector2 axis)
    {
    }

    /// <summary>
    /// The player's move axis changed, whatever the unit's state.
    /// </summary>
    public virtual void AxisMotion_IgnoreCondition(Vector2 axis)
    {
    }

    #endregion

    #region 事件

    public virtual void OnRun()
    {
    }

    public virtual void OnDeath()
    {
    }

    public virtual void OnRevive()
    {
    }

    /// <summary>
    /// A player revives (Game.SendPlayerReEvent).
    /// </summary>
    public virtual void OnReGame()
    {
    }

    /// <summary>
    /// A player died; see Game.isAllPlayerDeath for whether all are dead.
    /// </summary>
    public virtual void OnAllPlayerDeath()
    {
    }

    /// <summary>
    /// The unit's Interaction event; target is the unit interacting with it.
    /// </summary>
    public virtual void OnUnitInteraction(Unit target)
    {
    }

    #endregion
}
