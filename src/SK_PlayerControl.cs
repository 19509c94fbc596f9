/*
 * Drives a locally controlled unit's platformer movement as a skill. AxisMotion stores the stick
 * input, and RunMoveBehavior turns it into either a queued displacement or an ice-slide velocity
 * change. OnLateFixedUpdate later applies that with drag, friction, fall-speed caps, wall slowing
 * and extra gravity. Collision callbacks maintain the ground list, the current ground, the
 * climbable wall and the ice contact, which feed IsCollisionGround, the climb checks and the jump
 * counters. KeyInputStart and JumpStart spend jumps against maxJumpCount and the in-air limit, and
 * KeyInputEnd cuts a rising jump short. Settings are snapshotted as PlayerControlData, layered
 * over a checkpoint copy and archived; static T-methods expose the main values by unit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

/// <summary>
/// Many plain fields below are runtime state shared by the input handlers, the collision callbacks
/// and OnLateFixedUpdate, so the order in which those run decides what each of them sees.
/// </summary>
[SkillInfo(Name = "玩家控制")]
[FunctionClassInfo(Name = "技能_玩家控制")]
public class SK_PlayerControl : BehaviorSkill
{
	/// <summary>
	/// 移动速度
	/// </summary>
	[Info(Name = "移动速度")]
	public float moveSpeed = 3f;

	/// <summary>
	/// 启用移动
	/// </summary>
	public bool moveActive = true;

	/// <summary>
	/// 水平阻力
	/// </summary>
	[Info(Name = "X轴阻力")]
	public float xDrag = 6;

	/// <summary>
	/// 水平摩擦力
	/// </summary>
	[Info(Name = "X轴摩擦力")]
	public float xFriction = 4;

	/// <summary>
	/// 滑铲时的水平阻力
	/// </summary>
	public float xDrag_Slid = 2;

	/// <summary>
	/// 滑铲时的水平摩擦力
	/// </summary>
	public float xFriction_Slid = 3;

	/// <summary>
	/// 脚下冰面时最大速度
	/// </summary>
	public float maxSlidSpeed = 10;

	/// <summary>
	/// 脚下为冰面时，最大加速度
	/// </summary>
	public float slidSpeed = 0.2f;

	/// <summary>
	/// 是否处于冰面滑行状态
	/// </summary>
	public bool isSlid;

	/// <summary>
	/// 最大下落速度
	/// </summary>
	[Info(Name = "最大下落速度")]
	public float maxFallSpeed;

	/// <summary>
	/// 重力加速度
	/// </summary>
	[Info(Name = "重力比例")]
	public float gravityScale = 1;

	/// <summary>
	/// 跳跃按键
	/// </summary>
	[Info(Name = "跳跃按键")]
	public ControlKey jumpCK = ControlKey.Jump;

    /// <summary>
    /// 跳跃按键
    /// </summary>
    [Info(Name = "跳跃按键(小跳)")]
    public ControlKey mJumpCK = ControlKey.MJump;

    /// <summary>
    /// 跳跃速度
    /// </summary>
    [Info(Name = "初始跳跃速度")]
	public float jumpSpeed = 7.2f;

	/// <summary>
	/// 跳跃速度2
	/// </summary>
	[Info(Name = "多段跳跃速度")]
	public float jumpSpeed2 = 6;

	/// <summary>
	/// 最大跳跃次数
	/// </summary>
	[Info(Name = "最大跳跃次数")]
	public int maxJumpCount = 2;
    /// <summary>
    /// 空中最大跳跃次数，<0时不限制
    /// </summary>
    [Info(Name = "空中最大跳跃次数")]
    public int maxJumpCount_Sky = -1;
	/// <summary>
	/// 启用跳跃
	/// </summary>
	private bool jumpActive = true;

    /// <summary>
    /// 跳跃音效
    /// </summary>
    [Info(Name = "跳跃音效", SetType = typeof(AudioClip))]
    public string jumpAC = "Jump";
    /// <summary>
    /// 跳跃音效
    /// </summary>
    private AudioClip jumpAC_;

    /// <summary>
    /// 跳跃音效2
    /// </summary>
    [Info(Name = "二段跳跃音效", SetType = typeof(AudioClip))]
    public string jump2AC = "Jump";
    /// <summary>
    /// 跳跃音效2
    /// </summary>
    private AudioClip jump2AC_;

    /// <summary>
    /// 是否处于攀爬状态
    /// </summary>
    bool isClimb = false;
    /// <summary>
    /// 最小跳跃时间
    /// </summary>
    private float climbJumpMinTime;
    /// <summary>
    /// Countdown copied from climbJumpMinTime when a wall kick fires and reduced each fixed step in
    /// OnLateFixedUpdate. While it is positive and a jump is already counted, KeyInputStart refuses
    /// a jump whose horizontal input equals climbJumpMinDir.x.
    /// </summary>
    private float climbJumpMinTime_;
    /// <summary>
    /// Facing direction captured at the wall kick; compared against the raw horizontal input in
    /// KeyInputStart.
    /// </summary>
    Vector2 climbJumpMinDir;

    UnitCollider.CollisionInfo lci;
    UnitCollider.CollisionInfo rci;
    UnitCollider.CollisionInfo dci;
    /// <summary>
    /// 上一次碰撞到的技能
    /// </summary>
    SK_CanClimb cc = null;
    /// <summary>
    /// 底下碰撞到的技能
    /// </summary>
    SK_Ice ice = null;

    /// <summary>
    /// 碰撞信息
    /// </summary>
    UnitCollider.CollisionInfo ground = null;

    /// <summary>
    /// Every contact currently seen from below. IsCollisionGround treats a non-empty list as
    /// grounded even when ground is null, and UpdateGroundList prunes entries before each check.
    /// </summary>
    List<UnitCollider.CollisionInfo> groundList = new List<UnitCollider.CollisionInfo>();
    /// <summary>
    /// 是否启用AddForce函数
    /// </summary>
    bool isAddForce = false;

    Vector2 lastPos = Vector2.zero;
    /// <summary>
    /// Scratch vectors for TVelocity and GetUnitDir; each call overwrites both components before
    /// returning.
    /// </summary>
    Vector2 tVelocity = Vector2.zero;
    Vector2 unitDir = Vector2.one;

    /// <summary>
    /// Contact with a climbable wall whose SK_CanClimb has useIWM off; it only holds the unit in
    /// OnLateFixedUpdate while input pushes toward that wall, whereas climbInfo_IW holds it
    /// regardless of input.
    /// </summary>
    UnitCollider.CollisionInfo climbInfo;
    /// <summary>
    /// 使用蔚蓝式的左右跳
    /// </summary>
    UnitCollider.CollisionInfo climbInfo_IW;
    /// <summary>
    /// 碰撞到的冰面信息
    /// </summary>
    UnitCollider.CollisionInfo slidInfo;
    /// <summary>
    /// 更新碰撞信息的最小间隔
    /// </summary>
    float updateCollisionInfoMinTime = 0.1f;
    /// <summary>
    /// Throttle timer counted down in OnUpdate; while above zero OnStay_CollisionInfo ignores
    /// contacts. OnEnter_CollisionInfo clears it so a new contact is not held back, and
    /// SetCurrentJumpCount with a positive count re-arms it, so contacts right after a jump are
    /// skipped for one interval (0.1 s by default).
    /// </summary>
    float updateCollisionInfoMinTime_ = 0f;

    /// <summary>
    /// 与平台碰撞的计数
    /// </summary>
    int collisionPlatformCount = 0;

    /// <summary>
    /// 进入蔚蓝之跳左右触墙时的最大跳跃次数
    /// </summary>
    int lastJumpCount = 0;

    /// <summary>
    /// 默认数据
    /// </summary>
    int defMaxJumpCount;
    /// <summary>
    /// Baselines captured in OnStart after the useIWP overrides, so ReToDefData returns to those
    /// tuned values rather than to the field initialisers.
    /// </summary>
    int defMaxJumpCount_Sky;
    int defJumpCount;
    float defMaxFallSpeed;
    float defMoveSpeed;
    float defJumpSpeed;
    float defJumpSpeed2;
    float defGravityScale;
    bool defGravityInversion;

    /// <summary>
    /// 使用IWP的跳跃数据
    /// </summary>
    bool useIWP = false;

    /// <summary>
    /// 空中启用jumpSpeed2
    /// </summary>
    bool skyUseJumpSpeed2 = true;

    /// <summary>
    /// 最近一次存档点保存的数据
    /// </summary>
    PlayerControlData lastSavePCD;

    /// <summary>
    /// 叠加的控制数据
    /// </summary>
    List<PlayerControlData> pcdList = new List<PlayerControlData>();

    /// <summary>
    /// Each static T-method below finds this skill on the unit through GetSkill; when the unit
    /// lacks it, setters do nothing and getters return 0, false or a zero vector.
    /// </summary>
    [FunctionInfo(Name = "设置移动速度", Text = "设置·的移动速度为·")]
    public static void TSetMoveSpeed(Unit unit, float speed)
    {
        SK_PlayerControl pc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (pc != null)
        {
            pc.moveSpeed = speed;
        }
    }

    [FunctionInfo(Name = "移动速度", Text = "·的移动速度", Type = "R")]
    public static float TGetMoveSpeed(Unit unit)
    {
        SK_PlayerControl pc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (pc != null)
        {
            return pc.moveSpeed;
        }
        return 0f;
    }

    [FunctionInfo(Name = "设置跳跃速度", Text = "设置·的跳跃速度为·")]
    public static void TSetJumpSpeed(Unit unit, float speed)
    {
        SK_PlayerControl pc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (pc != null)
        {
            pc.jumpSpeed = speed;
        }
    }

    [FunctionInfo(Name = "跳跃速度", Text = "·的跳跃速度", Type = "R")]
    public static float TGetJumpSpeed(Unit unit)
    {
        SK_PlayerControl pc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (pc != null)
        {
            return pc.jumpSpeed;
        }
        return 0f;
    }

    [FunctionInfo(Name = "设置跳跃速度(多段)", Text = "设置·的多段跳跃速度为·")]
    public static void TSetJumpSpeed2(Unit unit, float speed)
    {
        SK_PlayerControl pc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (pc != null)
        {
            pc.jumpSpeed2 = speed;
        }
    }

    [FunctionInfo(Name = "跳跃速度(多段)", Text = "·的多段跳跃速度", Type = "R")]
    public static float TGetJumpSpeed2(Unit unit)
    {
        SK_PlayerControl pc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (pc != null)
        {
            return pc.jumpSpeed2;
        }
        return 0f;
    }

    [FunctionInfo(Name = "移动值", Text = "·的移动值", Type = "R")]
    public static Vector2 TGetMoveValue(Unit unit)
    {
        SK_PlayerControl pc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (pc != null)
        {
            return pc.GetMoveValue();
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Calls JumpStart directly, skipping KeyInputStart's jump-count and key checks; JumpStart
    /// still honours jumpActive and the in-air limit.
    /// </summary>
    [FunctionInfo(Name = "跳跃", Text = "使·跳跃一次")]
    public static void TJump(Unit unit)
    {
        SK_PlayerControl pc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (pc != null)
        {
            pc.JumpStart();
        }
    }

    [FunctionInfo(Name = "设置最大跳跃次数", Text = "设置·的最大跳跃次数为·")]
    public static void TSetMaxJumpCount(Unit unit, int value)
    {
        SK_PlayerControl pc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (pc != null)
        {
            pc.maxJumpCount = value;
        }
    }

    [FunctionInfo(Name = "最大跳跃次数", Text = "·的最大跳跃次数", Type = "R")]
    public static int TGetMaxJumpCount(Unit unit)
    {
        SK_PlayerControl pc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (pc != null)
        {
            return pc.maxJumpCount;
        }
        return 0;
    }

    /// <summary>
    /// Goes through SetCurrentJumpCount, so a value of 0 also clears the in-air jump count.
    /// </summary>
    [FunctionInfo(Name = "设置当前跳跃次数", Text = "设置·的当前跳跃次数为·")]
    public static void TSetCurrentJumpCount(Unit unit, int value)
    {
        SK_PlayerControl pc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (pc != null)
        {
            pc.SetCurrentJumpCount(value);
        }
    }

    [FunctionInfo(Name = "当前跳跃次数", Text = "·的最大跳跃次数", Type = "R")]
    public static int TGetCurrentJumpCount(Unit unit)
    {
        SK_PlayerControl pc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (pc != null)
        {
            return pc.GetCurrentJumpCount();
        }
        return 0;
    }

    [FunctionInfo(Name = "设置可否跳跃", Text = "设置·的跳跃激活状态为·")]
    public static void TSetJumpActive(Unit unit, bool be)
    {
        SK_PlayerControl pc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (pc != null)
        {
            pc.jumpActive = be;
        }
    }

    [FunctionInfo(Name = "可跳跃", Text = "·为可跳跃的", Type = "R")]
    public static bool TGetJumpActive(Unit unit)
    {
        SK_PlayerControl pc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (pc != null)
        {
            return pc.jumpActive;
        }
        return false;
    }

    [FunctionInfo(Name = "设置可否移动", Text = "设置·的移动激活状态为·")]
    public static void TSetMoveActive(Unit unit, bool be)
    {
        SK_PlayerControl pc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (pc != null)
        {
            pc.moveActive = be;
        }
    }

    [FunctionInfo(Name = "可移动", Text = "·为可移动的", Type = "R")]
    public static bool TGetMoveActive(Unit unit)
    {
        SK_PlayerControl pc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (pc != null)
        {
            return pc.moveActive;
        }
        return false;
    }

    [FunctionInfo(Name = "处于攀爬状态", Text = "·处于攀爬状态", Type = "R")]
    public static bool TIsClimb(Unit unit)
    {
        SK_PlayerControl pc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (pc != null)
        {
            return pc.isClimb;
        }
        return false;
    }

    [FunctionInfo(Name = "处于跳跃状态", Text = "·处于跳跃状态", Type = "R")]
    public static bool TIsJump(Unit unit)
    {
        SK_PlayerControl pc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (pc != null)
        {
            return pc.isJump;
        }
        return false;
    }

    [FunctionInfo(Name = "设置重力缩放", Text = "设置·的重力缩放为·")]
    public static void TSetGravityScale(Unit unit, float scale)
    {
        SK_PlayerControl pc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        // Both gravity accessors also require a rigidbody, because the scale lives on r2d.
        if (pc != null && pc.r2d != null)
        {
            pc.SetGravityScale(scale);
        }
    }

    [FunctionInfo(Name = "重力缩放", Text = "·的重力缩放", Type = "R")]
    public static float TGetGravityScale(Unit unit)
    {
        SK_PlayerControl pc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (pc != null && pc.r2d != null)
        {
            return pc.r2d.gravityScale;
        }
        return 0f;
    }

    /// <summary>
    /// Toggles the free-climb mode held in isClimb2, in which RunMoveBehavior moves the transform
    /// on both axes and OnLateFixedUpdate zeroes velocity every step.
    /// </summary>
    public void SetClimbingState(bool be)
    {
        if (r2d)
        {
            if (be)
            {
                // Climbing turns gravity off. Leaving the climb restores gravityScale, and the
                // jump count is reset either way.
                r2d.gravityScale = 0f;
            }
            else
            {
                SetGravityScale(gravityScale);
            }
        }
        // Runs even without a rigidbody, so entering or leaving this mode refunds all jumps and
        // clears the in-air count.
        this.SetCurrentJumpCount(0);
        isClimb2 = be;
    }
    public bool GetClimbingState()
    {
        return this.isClimb2;
    }
    /// <summary>
    /// 正处于攀爬状态
    /// </summary>
    bool isClimb2 = false;

    /// <summary>
    /// On revive the layered control data is dropped and the checkpoint snapshot reapplied, then
    /// jumps are refunded and the controller's move value is re-synced to the player axis.
    /// </summary>
    public override void OnRevive()
    {
        base.OnRevive();
        if (lastSavePCD != null)
        {
            // Clearing first means only the checkpoint values are applied; layers added since the
            // last save are not reapplied after death.
            ClearPlayerControlData();
            SetPlayerControlData(lastSavePCD);
        }
        SetCurrentJumpCount(0);
        if (cu)
        {
            cu.ReMoveValueToPlayerAxis();
        }
    }
    /// <summary>
    /// moveValue is the raw input, moveValue_ its clamped copy, lastMoveValue the previous input
    /// for the wall check, and move the displacement queued for OnLateFixedUpdate, which zeroes it
    /// after use.
    /// </summary>
    Vector2 moveValue;
    Vector2 moveValue_;
    Vector2 lastMoveValue;
    Vector2 move;
    /// <summary>
    /// 移动
    /// </summary>
    /// <param name="axis"></param>
    [FunctionInfo(Name = "设置移动轴", Text = "设置·的移动轴为·")]
    public override void AxisMotion(Vector2 axis)
    {
        moveValue = axis;
        if (cu)
        {
            cu.SetMoveValue(moveValue);
        }
        // With a useIWM wall contact and the jump key held, pushing away from the wall (right from
        // a wall on the left, left from one on the right) fires the jump at once, so holding jump
        // first buffers the wall jump.
        if (climbInfo_IW != null)
        {
            if (isPressJumpKey)
            {
                if (climbInfo_IW.cd == UnitCollider.CollisionInfo.CollisionDirection.Left && moveValue.x > 0
                    || climbInfo_IW.cd == UnitCollider.CollisionInfo.CollisionDirection.Right && moveValue.x < 0)
                {
                    JumpStart();
                }
            }
        }

        RunMoveBehavior();
    }
    /// <summary>
    /// True while input pushes into a wall the collider reports touching; SetGravity then adds
    /// single rather than tripled gravity when vertical speed is zero. Cleared when input stops or
    /// changes.
    /// </summary>
    bool isCengWall = false;
    protected override void RunMoveBehavior()
    {
        base.RunMoveBehavior();
        // With no input or movement disabled nothing is queued, so only drag and friction act
        // horizontally this step.
        if (moveValue == Vector2.zero || !moveActive)
        {
            isCengWall= false;
            return;
        }
        moveValue_ = moveValue;
        // Any change of input, even a small one, drops the wall-push flag until the side checks
        // below set it again.
        if(lastMoveValue!= moveValue_)
        {
            isCengWall = false;
        }
        lastMoveValue = moveValue_;
        // Input beyond unit range, e.g. (1.5, -2), becomes (1, -1), so per axis the displacement
        // never exceeds moveSpeed per second.
        moveValue_.x = Mathf.Clamp(moveValue_.x, -1, 1);
        moveValue_.y = Mathf.Clamp(moveValue_.y, -1, 1);
        {
            if (isClimb2)
            {
                // Free climb sets the position directly: moveSpeed 3 with full input and a 0.02 s
                // fixed step moves 0.06 units on that axis per call.
                unit.SetPos(unit.GetPos() + moveValue_ * moveSpeed * Time.fixedDeltaTime, 0);
            }
            else
            {
                // Outside free climb vertical input is discarded, so holding up or down never
                // lifts the unit.
                moveValue_.y = 0;
                if (isSlid)
                {
                    // On ice with no vertical speed, speed is eased 10% toward moveSpeed*input
                    // (only while not already faster than moveSpeed), slidSpeed adds a push, and
                    // the result is capped at ±maxSlidSpeed. Example: velocity.x 2, moveSpeed 3,
                    // input 1 gives 2.1, then 2.3. The return skips the queued move, so ice motion
                    // comes only from velocity.
                    if (r2d.velocity.y == 0f)
                    {
                        if (Mathf.Abs(r2d.velocity.x) <= moveSpeed)
                            r2d.velocity = new Vector2(Mathf.Lerp(r2d.velocity.x, moveSpeed * moveValue_.x, 0.1f), r2d.velocity.y);
                        r2d.velocity += moveValue_ * slidSpeed;
                        if (r2d.velocity.x > maxSlidSpeed)
                        {
                            r2d.velocity = new Vector2(maxSlidSpeed, r2d.velocity.y);
                        }
                        else if (r2d.velocity.x < -maxSlidSpeed)
                        {
                            r2d.velocity = new Vector2(-maxSlidSpeed, r2d.velocity.y);
                        }

                        return;
                    }
                }
                if((moveValue_.x > 0 && uc.IsCollisionRight)||(moveValue_.x < 0 && uc.IsCollisionLeft))
                {
                    isCengWall = true;
                }
                // A unit with no horizontal speed queues the full displacement moveSpeed*dt*input,
                // applied later through MovePosition rather than velocity.
                if (r2d.velocity.x == 0)
                {
                    move = moveValue_ * moveSpeed * Time.fixedDeltaTime;
                }
                else
                {
                    // Input opposing current speed brakes it by |input|*moveSpeed*0.1 per call:
                    // velocity -2, input 1, moveSpeed 3 moves to -1.7.
                    if (r2d.velocity.x < 0 && moveValue_.x > 0 || r2d.velocity.x > 0 && moveValue_.x < 0)
                        r2d.velocity = new Vector3(Mathf.MoveTowards(r2d.velocity.x, 0, Mathf.Abs(moveValue_.x * moveSpeed * 0.1f)), r2d.velocity.y);
                    // Only the speed still missing below moveSpeed is queued: velocity 1.7,
                    // moveSpeed 3, input 1 queues 1.3*dt. When already faster than moveSpeed, move
                    // is not updated.
                    if (Mathf.Abs(r2d.velocity.x) <= moveSpeed)
                    {
                        move = new Vector2((moveSpeed - Mathf.Abs(r2d.velocity.x)) * Time.fixedDeltaTime * moveValue_.x, 0);
                    }
                }
            }
        }

    }

    /// <summary>
    /// 空中最大跳跃次数
    /// </summary>
    /// <param name="value"></param>
    [FunctionInfo(Name = "空中最大跳跃次数", Text = "设置·的空中最大跳跃次数为·")]
    public void SetMaxJumpCount_Sky(int value)
    {
        maxJumpCount_Sky = value;
    }
    /// <summary>
    /// 空中最大跳跃次数
    /// </summary>
    /// <param name="value"></param>
    [FunctionInfo(Name = "空中最大跳跃次数", Text = "·的空中最大跳跃次数", Type = "R")]
    public int GetMaxJumpCount_Sky()
    {
        return maxJumpCount_Sky;
    }

    /// <summary>
    /// The jump key is always registered; the small-jump key is registered, with an on-screen
    /// notice, only when the game data allows it.
    /// </summary>
    protected override void SetControlKey()
    {
        base.SetControlKey();
        AddControlKey(jumpCK);
        if (GameData.GetInstance().Gatd.canUseMJump) 
		{
			UI_InfoPanel.AddInfo("=====允许使用极限小跳=====\n按下 [N] 键使用极限小跳\n", -1);
			AddControlKey(mJumpCK);
        }
    }

	/// <summary>
	/// 设置将不能跳跃，但已在空中时不生效
	/// </summary>
	/// <param name="be"></param>
	public void SetJumpActive(bool be)
	{
		jumpActive = be;
	}
	/// <summary>
	/// 设置空中已经跳跃次数
	/// </summary>
	/// <param name="number"></param>
	public void SetJumpCount_Sky(int number)
	{
		JumpCount_Sky = number;
	}
	/// <summary>
	/// 获取空中已经跳跃次数
	/// </summary>
	public int GetJumpCount_Sky()
	{
		return JumpCount_Sky;
	}
	/// <summary>
	/// 空中已经跳跃次数
	/// </summary>
	int JumpCount_Sky = 0;
	/// <summary>
	/// 设置跳跃次数
	/// </summary>
	/// <param name="number">次数</param>
	public void SetCurrentJumpCount(int number)
	{
		// maxJumpCount_ holds the jumps used so far. A positive count re-arms the collision
		// throttle, and zero also resets the in-air count.
		maxJumpCount_ = number;
		if(maxJumpCount_ > 0)
        {
            updateCollisionInfoMinTime_ = updateCollisionInfoMinTime;
        }

		if (number == 0)
		{
			SetJumpCount_Sky(0);
		}
	}
	/// <summary>
	/// 获取跳跃次数
	/// </summary>
	public int GetCurrentJumpCount()
	{
		return maxJumpCount_;
	}
	/// <summary>
	/// 跳跃次数
	/// </summary>
	private int maxJumpCount_ = 0;

    /// <summary>
    /// True when a remembered climbable contact lies on the side the unit faces, found by comparing
    /// the contact's cdv.x with the facing x.
    /// </summary>
    private bool isClimb_
    {
        get
        {
            if ((climbInfo!=null&&climbInfo.cdv.x == unit.GetDirection().x) || (climbInfo_IW != null && climbInfo_IW.cdv.x == unit.GetDirection().x))
            {
                return true;
            }
            return false;
        }
        set { }
    }

    /// <summary>
    /// Downward speed limit while clinging: the wall's own maxFallSpeed negated when it is
    /// non-negative (2 gives -2), else -1.5 for useIWM walls, else -0.5. The first branch wins when
    /// both apply.
    /// </summary>
    private float ClimbFallSpeed
    {
        get
        {
            if (cc != null && cc.maxFallSpeed >= 0)
            {
                return -cc.maxFallSpeed;
            }
            else if (cc != null && cc.useIWM)
            {
                return -1.5f;
            }
            return -.5f;
        }
    }

    /// <summary>
    /// 获取当前碰撞信息
    /// </summary>
    /// <returns></returns>
    public UnitCollider.CollisionInfo GetGround()
    {
        return ground;
    }
    /// <summary>
    /// 更新地面列表
    /// </summary>
    private void UpdateGroundList()
    {
        // Decrementing i after RemoveAt stops the loop from skipping the entry that shifts into
        // slot i; dropping the entry that is the current ground also clears ground.
        for (int i = 0; i < groundList.Count; i++)
        {
            UnitCollider.CollisionInfo o = groundList[i];
            if (o == null || o.unit == null || o.C2d == null || o.C2d.collider == null || o.C2d.collider.isTrigger)
            {
                if (o == ground)
                {
                    ground = null;
                }
                groundList.RemoveAt(i);
                i--;
            }
        }
    }
    /// <summary>
    /// 是否在地面上
    /// </summary>
    /// <returns></returns>
    [FunctionInfo(Name = "在地面上", Text = "·在地面上", Type = "R")]
    public bool IsCollisionGround()
    {
        // Pruning first keeps destroyed or trigger contacts from counting as ground.
        UpdateGroundList();
        return (ground != null && ground.unit != null) || (groundList.Count > 0);
    }

    public override void OnLateFixedUpdate()
    {
        // Order per fixed step: climb detection and wall slowing, animations, drag and friction,
        // free-climb freeze, timers, platform following, fall cap, then the queued move with extra
        // gravity. gy is vertical speed in the unit's own up direction, so rising stays positive
        // even when the unit is flipped.
        isClimb = false;
        float gy = r2d.velocity.y * GetUnitDir().y;
        if (climbInfo != null)
        {
            // A plain climbable wall holds the unit only while input pushes into it; a useIWM wall
            // holds it regardless of input.
            if ((moveValue.x > 0 && climbInfo.cd == UnitCollider.CollisionInfo.CollisionDirection.Right) || (moveValue.x < 0 && climbInfo.cd == UnitCollider.CollisionInfo.CollisionDirection.Left))
            {
                isClimb = true;
            }
        }
        if (climbInfo_IW != null)
        {
            isClimb = true;
        }
        // Facing a wall with zero vertical speed also shows the climb animation, but only isClimb
        // caps the fall speed.
        if (isClimb || (isClimb_ && r2d.velocity.y == 0))
        {
            // Example: with ClimbFallSpeed -0.5, a unit falling at gy -4 is set to -0.5 along its
            // own up direction.
            if (isClimb && gy < ClimbFallSpeed)
            {
                r2d.velocity = new Vector2(r2d.velocity.x, ClimbFallSpeed * GetUnitDir().y);
            }
            unit.ua.AddPlay("Climb");
        }
        else
        {
            if (unit.ua != null && unit.ua.currentAnimation != null && unit.ua.currentAnimation.name == "Climb")
            {
                unit.ua.EndPlay();
            }
            if (ground == null)
            {
                if (gy > 0)
                {
                    unit.ua.AddPlay("JumpUp");
                }
                else if (gy < 0)
                {
                    unit.ua.AddPlay("JumpFall");
                }
            }
        }

        // Drag slows horizontal speed every step; friction only when vertical speed is exactly
        // zero. With xDrag 6, xFriction 4 and a 0.02 s step, a standing unit loses 0.12 + 0.08 =
        // 0.2 units/s per step. Ice uses the _Slid values instead.
        if (isSlid)
        {
            if (xDrag_Slid > 0)
                r2d.velocity = new Vector2(Mathf.MoveTowards(r2d.velocity.x, 0, xDrag_Slid * Time.fixedDeltaTime), r2d.velocity.y);
            if (xFriction_Slid > 0)
            {
                if (r2d.velocity.y == 0)
                {
                    r2d.velocity = new Vector2(Mathf.MoveTowards(r2d.velocity.x, 0, xFriction_Slid * Time.fixedDeltaTime), r2d.velocity.y);
                }
            }

        }
        else
        {
            if (xDrag > 0)
                r2d.velocity = new Vector2(Mathf.MoveTowards(r2d.velocity.x, 0, xDrag * Time.fixedDeltaTime), r2d.velocity.y);
            if (xFriction > 0)
            {
                if (r2d.velocity.y == 0)
                {
                    r2d.velocity = new Vector2(Mathf.MoveTowards(r2d.velocity.x, 0, xFriction * Time.fixedDeltaTime), r2d.velocity.y);
                }
            }
        }
        // Free climb freezes the body after drag so only RunMoveBehavior's direct position changes
        // move it.
        if (isClimb2)
        {
            r2d.velocity = Vector2.zero;
        }
        if (climbJumpMinTime_ > 0)
        {
            climbJumpMinTime_ -= Time.fixedDeltaTime;
        }
        // Platform motion is applied before the fall cap and the queued move, so those act on top
        // of being carried.
        FollowMove();

        if (isPressJumpKey)
        {
            jumpKeyInputTime += Time.fixedDeltaTime;
        }
        // maxFallSpeed is treated as negative: a positive value is flipped in place when first
        // seen, so 9 becomes -9 and later reads of the field return -9. Zero disables the cap.
        if (maxFallSpeed != 0)
        {
            if (maxFallSpeed > 0)
            {
                maxFallSpeed = -maxFallSpeed;
            }
            if (gy <= maxFallSpeed)
            {
                r2d.velocity = new Vector2(r2d.velocity.x, maxFallSpeed* GetUnitDir().y);
            }
        }
        // If a force was added since the last step, the move is a direct position change and
        // velocity is left to the force. Otherwise MovePosition adds the move plus one step of
        // velocity, and with zero vertical speed folds in 1.5 times one step of gravity.
        if (move != Vector2.zero)
        {
            if (isAddForce)
                unit.SetPos(unit.GetPos() + move, 0);
            else
            {
                if (r2d.velocity.y == 0)
                {
                    r2d.MovePosition((Vector2)unit.GetPos() + move + (r2d.velocity + new Vector2(0, GetGravityVelocity().y) * 1.5f) * Time.fixedDeltaTime);
                }
                else
                {
                    r2d.MovePosition((Vector2)unit.GetPos() + move + r2d.velocity * Time.fixedDeltaTime);
                }
                // Gravity is added here only on steps where a move was queued and no force was
                // added.
                SetGravity();
            }
            // Consumed each step, so input must be re-queued by RunMoveBehavior to keep moving.
            move = Vector2.zero;
        }
        // Reset every step so the flag only marks forces added since the previous fixed step.
        isAddForce = false;
    }

    protected override void OnAddForce(Vector2 f, ForceMode2D fm)
    {
        base.OnAddForce(f, fm);
        isAddForce = true;
    }


    /// <summary>
    /// One fixed step of gravity at this body's scale: gravity (0,-20) as set for useIWP, scale 1
    /// and a 0.02 s step give (0,-0.4).
    /// </summary>
    private Vector2 GetGravityVelocity()
    {
        return Physics2D.gravity * r2d.gravityScale * Time.fixedDeltaTime;
    }

    /// <summary>
    /// Velocity in the unit's own axes: each component is negated when the matching scale axis is
    /// negative.
    /// </summary>
    public Vector2 TVelocity
    {
        get
        {
            tVelocity.x = GetUnitDir().x * r2d.velocity.x;
            tVelocity.y = GetUnitDir().y * r2d.velocity.y;
            return tVelocity;
        }
    }

    /// <summary>
    /// Sign of each scale axis as ±1, with zero counting as positive.
    /// </summary>
    private Vector2 GetUnitDir()
    {
        if (unit.GetScale().x < 0)
        {
            unitDir.x= -1;
        }
        else
        {
            unitDir.x = 1;
        }
        if (unit.GetScale().y < 0)
        {
            unitDir.y = -1;
        }
        else
        {
            unitDir.y = 1;
        }
        return unitDir;
    }

    /// <summary>
    /// Skipped when gravity scale is zero, which includes clinging to a wall.
    /// </summary>
    private void SetGravity()
    {
        if(r2d.gravityScale == 0)
        {
            return;
        }
        float gy = GetUnitDir().y * r2d.velocity.y;
        // In the air, or rising during a jump, one step of gravity is added; with exactly zero
        // vertical speed and no wall push, triple is added, so -0.4 becomes -1.2 with the numbers
        // in GetGravityVelocity.
        if (!IsCollisionGround() || (gy > 0 && isJump))
        {
            if (r2d.velocity.y == 0 && !isCengWall)
            {
                r2d.velocity += GetGravityVelocity() * 3;
            }else
            {
                r2d.velocity += GetGravityVelocity();
            }
        }
        else if (GetGround() != null && !GetGround().IsEntity() && GetGround().GetContactsBoundsTopPosOffset() >= Mathf.Abs(groundOffset.y))
        {
            // On a non-entity ground contact, gravity still applies while the contact's top offset
            // is at least the size of the last vertical platform offset.
            r2d.velocity += GetGravityVelocity();
        }
        else if (gy < 0)
        {
            // Otherwise, when moving down in the unit's own frame while grounded, vertical speed
            // is zeroed.
            r2d.velocity = new Vector2(r2d.velocity.x, 0);
        }
    }
    /// <summary>
    /// 死亡
    /// </summary>
    public override void OnDeath()
    {
        // Death refunds all jumps and writes 0 under the unit value key SK_JRC.
        base.OnDeath();
        SetCurrentJumpCount(0);
        unit.AddValue("SK_JRC", 0);
    }
    public override void OnUpdate()
    {
        base.OnUpdate();
        // The collision throttle runs on frame time, not fixed time.
        if (updateCollisionInfoMinTime_ > 0)
            updateCollisionInfoMinTime_ -= Time.deltaTime;
        // The small-jump unlock counter goes back to 10 once 3 s pass without another press, so
        // the presses must come in quick succession.
        if(openMJumpTime > 0)
        {
            openMJumpTime -= Time.deltaTime;
            if (openMJumpTime <= 0)
            {
                openMJumpRC = 10;
            }
        }
        // Landing is also checked every frame, so jumps are refunded even without a fresh
        // collision callback.
        if (IsCollisionGround())
        {
            OnFallToTheGround();
        }
    }
    public override void OnEnter_CollisionInfo(UnitCollider.CollisionInfo ci)
    {
        base.OnEnter_CollisionInfo(ci);
        // Cleared so the new contact is not held back by the throttle.
        updateCollisionInfoMinTime_ = 0;
        OnStay_CollisionInfo(ci);
    }

    public override void OnStay_CollisionInfo(UnitCollider.CollisionInfo ci)
    {
        base.OnStay_CollisionInfo(ci);
        // A contact whose bounds position lies outside [-1, 0] on x and outside [0, 1] on y, e.g.
        // (0.5, 1.5), is ignored while the collider touches at most one entity.
        Vector2 tcb = ci.GetContactsBoundsPos();
        if((tcb.x < -1 || tcb.x > 0) && (tcb.y > 1 || tcb.y < 0))
        {
            if (uc != null && uc.GetCollisionUnitCount_Entity() <= 1)
                return;
        }
        // Throttled: after one processed contact, others are ignored for
        // updateCollisionInfoMinTime.
        if (updateCollisionInfoMinTime_ > 0)
        {
            return;
        }
        updateCollisionInfoMinTime_ = this.updateCollisionInfoMinTime;
        UnitCollider.CollisionInfo.CollisionDirection cd; 
        // For an upside-down unit the contact's tcd direction is used, so Down refers to the
        // unit's own feet.
        if(GetUnitDir().y > 0)
        {
            cd = ci.cd;
        }
        else
        {
            cd = ci.tcd;
        }
        float gy = GetUnitDir().y * r2d.velocity.y;
        // Hitting an entity overhead stops upward motion at once.
        if (cd == UnitCollider.CollisionInfo.CollisionDirection.Up 
            && ci.IsEntity())
        {
            r2d.velocity = new Vector2(r2d.velocity.x, 0);
        }
        // A contact below becomes the current ground and joins the list without duplicates.
        if (cd == UnitCollider.CollisionInfo.CollisionDirection.Down)
        {
            if (ground != ci)
            {
                ground = ci;
                if (!groundList.Contains(ci))
                {
                    groundList.Add(ci);
                }
            }
            // Recording the platform's position here lets FollowMove measure only movement that
            // happens after contact.
            groundLastPos = ground.unit.GetPos();
            OnFallToTheGround();
        }
        else
        {
            // Any other direction removes the contact from ground; a side hit on an entity also
            // kills horizontal speed.
            groundList.Remove(ci);
            if (ground == ci)
            {
                ground = null;
            }
            if(cd != UnitCollider.CollisionInfo.CollisionDirection.Up
                && ci.IsEntity())
            {
                r2d.velocity = new Vector2(0, r2d.velocity.y);
            }
        }

        if (cd == UnitCollider.CollisionInfo.CollisionDirection.Left || cd == UnitCollider.CollisionInfo.CollisionDirection.Right)
        {
            // cc is replaced on every side contact, becoming null for walls without SK_CanClimb.
            cc = (SK_CanClimb)ci.unit.GetSkill(typeof(SK_CanClimb));
            if (cc)
            {
                isClimb_ = true;
                if (cc.useIWM)
                {
                    // Only the first touch of a useIWM wall sets the slide speed and remembers the
                    // jump count to restore on leaving.
                    if (climbInfo_IW != ci)
                    {
                        climbInfo_IW = ci;
                        r2d.velocity = new Vector2(r2d.velocity.x, ClimbFallSpeed);
                        lastJumpCount = this.GetCurrentJumpCount();
                    }
                }
                else
                {
                    climbInfo = ci;
                }
                // Touching a climbable wall refunds jumps and lifts the repeat wall-jump lockout.
                SetCurrentJumpCount(0);
                climbJumpMinTime_ = 0;
            }

        }

        // Ice is checked only for a new floor contact; leaving ice needs a floor contact without
        // SK_Ice.
        if (ci != slidInfo && cd == UnitCollider.CollisionInfo.CollisionDirection.Down)
        {
            ice = (SK_Ice)ci.unit.GetSkill(typeof(SK_Ice));
            if (ice)
            {
                slidInfo = ci;
                isSlid = true;
                // Entering ice keeps momentum but raises it to input speed: input 1, moveSpeed 3,
                // velocity.x 1 becomes 3.
                float x = moveValue.x * moveSpeed;
                if (Mathf.Abs(r2d.velocity.x) < Mathf.Abs(x))
                {
                    r2d.velocity = new Vector2(x, r2d.velocity.y);
                }
            }
            else
            {
                // Landing on non-ice ends sliding, so drag and friction switch back to their
                // normal values.
                if (isSlid)
                {
                    slidInfo = null;
                    isSlid = false;
                }
            }
        }
    }

    public override void OnExit_CollisionInfo(UnitCollider.CollisionInfo ci)
    {
        base.OnExit_CollisionInfo(ci);
        if (climbInfo == ci)
        {

            climbInfo = null;
            isClimb_ = false;
            cc = null;
        }
        // Leaving a useIWM wall gives back the jump count held when it was first touched.
        if (climbInfo_IW == ci)
        {

            climbInfo_IW = null;
            isClimb_ = false;
            SetCurrentJumpCount(lastJumpCount);
        }
        // Any exiting contact leaves the ground list, and clears ground if it was the current one.
        groundList.Remove(ci);
        if (ground == ci)
        {
            ground = null;
        }
    }

    private void OnFallToTheGround()
    {
        float gy = GetUnitDir().y * r2d.velocity.y;
        // Acts only while jumps are enabled and the unit is not rising in its own frame, so a jump
        // just started with positive gy is not refunded.
        if (jumpActive && gy <= 0)
        {
            if (GetCurrentJumpCount() > 0)
            {
                SetCurrentJumpCount(0);
            }
            unit.ua.EndPlayTag("Jump");
            isJump = false;
        }
    }


    protected override void OnInit()
    {
        // The skill removes itself if the unit lacks a rigidbody, collider or animation component,
        // since the other methods use them without checks.
        if (r2d == null || uc == null || unit.ua == null)
        {
            unit.RemoveSkill(this);
            return;
        }
        // Rigidbody drag is zeroed because horizontal slowing is done by xDrag and xFriction in
        // OnLateFixedUpdate.
        r2d.drag = 0;
        r2d.sharedMaterial = PhysicsMaterial2DManager.GetInstance().roleUnit;
        canSetEnabled = false;
    }
    /// <summary>
    /// 设置默认无限跳跃/空中跳跃的值
    /// </summary>
    /// <param name="value"></param>
    public void SetDefJumpCount(int value)
    {
        defJumpCount = value;
    }
    protected override void OnStart()
    {
        base.OnStart();
        // Only the local player keeps this skill; the rest of OnStart still runs afterwards.
        if (!player || !player.IsLocalPlayer)
        {
            unit.RemoveSkill(this);
        }
        useIWP = GameData.GetInstance().Gatd.useIWP;
        skyUseJumpSpeed2 = GameData.GetInstance().Gatd.skyUseJumpSpeed2;
        // Physics2D.gravity is global, so this changes gravity for every 2D body, and these values
        // are set before the defaults are recorded.
        if(useIWP)
        {
            Physics2D.gravity = new Vector2(0, -20);
            jumpSpeed = 8.5f;
            jumpSpeed2 = 7;
            maxFallSpeed = -9;
        }

        // Defaults are captured before saved data loads, so ReToDefData ignores checkpoints.
        defMaxJumpCount = maxJumpCount;
        defMaxFallSpeed = maxFallSpeed;
        defMaxJumpCount_Sky = maxJumpCount_Sky;
        defMoveSpeed = moveSpeed;
        defJumpSpeed = jumpSpeed;
        defJumpSpeed2 = jumpSpeed2;
        defGravityScale = gravityScale;
        // Loading comes after the defaults so a checkpoint overrides them but not the baseline.
        LoadLastSavePlayerControlData();
        jumpAC_ = GameData.GetInstance().auda.GetAudioClip(jumpAC);
        jump2AC_ = GameData.GetInstance().auda.GetAudioClip(jump2AC);
    }

    /// <summary>
    /// Game data older than the compared version skips saving and loading of control data; missing
    /// game data counts as current.
    /// </summary>
    private bool IsOldVer()
    {
        if (GameData.GetInstance() != null && GameData.GetInstance().gid != null)
        {
            if (GameData.GetInstance().gid.gVer < 2.414f)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A null snapshot restores defaults. Any field equal to -1000 is left as is, so a layer can
    /// change only some values.
    /// </summary>
    public void SetPlayerControlData(PlayerControlData pcd)
    {
        if (pcd == null)
        {
            ReToDefData();
            return;
        }
        // Example: a snapshot with moveSpeed 5 and jumpSpeed -1000 changes moveSpeed only.
        // currentJumpCount is never applied here.
        if (pcd.moveSpeed != -1000)
        {
            this.moveSpeed = pcd.moveSpeed;
        }
        if (pcd.jumpSpeed != -1000)
        {
            this.jumpSpeed = pcd.jumpSpeed;
        }
        if (pcd.jumpSpeed2 != -1000)
        {
            this.jumpSpeed2 = pcd.jumpSpeed2;
        }
        if (pcd.maxJumpCount != -1000)
        {
            this.maxJumpCount = pcd.maxJumpCount;
        }
        if (pcd.maxJumpCount_Sky != -1000)
        {
            this.maxJumpCount_Sky = pcd.maxJumpCount_Sky;
        }
        if (pcd.maxFallSpeed != -1000)
        {
            this.maxFallSpeed = pcd.maxFallSpeed;
        }
        if (pcd.gravityScale != -1000)
        {
            // Gravity goes through SetGravityScale so a negative value also flips the unit upside
            // down.
            gravityScale = pcd.gravityScale;
            SetGravityScale(this.gravityScale);
        }
    }
    /// <summary>
    /// 刷新之前存档点的数据到技能上
    /// </summary>
    public void SetPlayerControlData(bool useStay = true)
    {
        // Rebuilds from the checkpoint (defaults if it is null), then applies each layer in
        // insertion order, so later layers win per field; with useStay false, isStay layers are
        // skipped.
        SetPlayerControlData(lastSavePCD);
        if (GetPlayerControlDataCount() > 0)
        {
            for (int i = 0; i < this.pcdList.Count; i++)
            {
                if (!useStay&&this.pcdList[i].isStay)
                {
                    continue;
                }
                SetPlayerControlData(this.pcdList[i]);
            }
        }
    }

    public void LoadLastSavePlayerControlData()
    {
        if (IsOldVer())
        {
            SetGravityScale(this.gravityScale);
            return;
        }
        // Restores the archived snapshot stored under the PlayerControlData key.
        lastSavePCD = unit.GetArchiveData<PlayerControlData>("PlayerControlData");
        if (lastSavePCD == null)
        {
            // With nothing archived, the current values become the checkpoint.
            lastSavePCD = GetPlayerControlData();
        }
        SetPlayerControlData(lastSavePCD);
    }

    /// <summary>
    /// 保存当前数据到本地存档点上，再把永久保存的数据设置到技能上
    /// </summary>
    public void SavePlayerControlData(bool useStay = false)
    {
        if (IsOldVer())
        {
            return;
        }
        // Applies checkpoint plus non-stay layers by default, snapshots that as the new checkpoint
        // and archives it, then reapplies with every layer so stay layers take effect again on
        // top.
        SetPlayerControlData(useStay);
        lastSavePCD = GetPlayerControlData();
        unit.AddArchiveData("PlayerControlData", lastSavePCD);
        SetPlayerControlData();
    }

    /// <summary>
    /// Field snapshot; -1000 in a field means keep the current value when applied.
    /// </summary>
    public class PlayerControlData
    {
        public float moveSpeed;
        public float jumpSpeed;
        public float jumpSpeed2;
        public int maxJumpCount;
        public int currentJumpCount;
        public float maxFallSpeed;
        public int maxJumpCount_Sky;
        public float gravityScale;

        /// <summary>
        /// Not written to the archive, so a loaded checkpoint gets the default true.
        /// </summary>
        [JsonIgnore]
        public bool isStay = true;
    }

    /// <summary>
    /// Re-adding an existing layer moves it to the end, so it is applied last and wins.
    /// </summary>
    public void AddPlayerControlData(PlayerControlData pcd)
    {
        if (pcd == null) return;
        if (pcdList.Contains(pcd))
        {
            pcdList.Remove(pcd);
        }
        pcdList.Add(pcd);
    }
    public void RemovePlayerControlData(PlayerControlData pcd)
    {
        if (pcd == null) return;
        pcdList.Remove(pcd);
    }
    public void ClearPlayerControlData()
    {
        pcdList.Clear();
    }

    public int GetPlayerControlDataCount()
    {
        return pcdList.Count;
    }

    public PlayerControlData GetPlayerControlData()
    {
        return new PlayerControlData
        {
            moveSpeed = this.moveSpeed,
            jumpSpeed = this.jumpSpeed,
            jumpSpeed2 = this.jumpSpeed2,
            maxJumpCount_Sky = this.maxJumpCount_Sky,
            maxJumpCount = this.maxJumpCount,
            currentJumpCount = this.GetCurrentJumpCount(),
            maxFallSpeed = this.maxFallSpeed,
            gravityScale = this.gravityScale
        };
    }

    /// <summary>
    /// With layers present, rebuilds checkpoint plus every layer; otherwise only the checkpoint is
    /// reapplied, and nothing changes when neither exists.
    /// </summary>
    public void RePlayerControlData()
    {
        if (GetPlayerControlDataCount() > 0)
        {
            SetPlayerControlData(true);
        }
        else if (lastSavePCD != null)
        {
            SetPlayerControlData(lastSavePCD);
        }
    }

    /// <summary>
    /// Jump counters and ice state are left untouched.
    /// </summary>
    public void ReToDefData()
    {
        maxJumpCount = defMaxJumpCount;
        maxJumpCount_Sky = defMaxJumpCount_Sky;
        maxFallSpeed = defMaxFallSpeed;
        moveSpeed = defMoveSpeed;
        jumpSpeed = defJumpSpeed;
        jumpSpeed2 = defJumpSpeed2;
        SetGravityScale(defGravityScale);
    }

    /// <summary>
    /// The sign of the scale decides which way is up: a negative scale makes the Y scale negative,
    /// GetUnitDir then reports y -1, and jumps and caps act downward.
    /// </summary>
    public void SetGravityScale(float scale)
    {
        if (r2d)
        {
            if (scale < 0 && unit.GetYScale() > 0)
            {
                unit.SetYScale(-unit.GetYScale());
            }
            else if (scale > 0 && unit.GetYScale() < 0)
            {
                unit.SetYScale(-unit.GetYScale());
            }
            r2d.gravityScale = scale;
        }
    }

    bool isPressJumpKey = false;

    public override void KeyInputStart()
    {
        // The held-key flag lets AxisMotion fire a useIWM wall jump later while the key is still
        // down.
        isPressJumpKey = true;
        jumpKeyInputTime = 0;
        // Touched units with jump-related skills are notified before the limit checks, so they can
        // adjust counts first.
        if (uc)
        {
            Unit[] us = uc.GetAllCollisionUnit();
            for (int i = 0; i < us.Length; i++)
            {
                SK_ResetJumpTimes skr = (SK_ResetJumpTimes)us[i].GetSkill(typeof(SK_ResetJumpTimes));
                if (skr != null)
                {
                    skr.OnJump(this);
                }
                SK_JumpRegion sjr = (SK_JumpRegion)us[i].GetSkill(typeof(SK_JumpRegion));
                if (sjr != null)
                {
                    sjr.OnJump(this);
                }
            }
        }
        // Refuses when all jumps are used unless facing a climbable wall; useIWM walls are left to
        // AxisMotion, which jumps when input points away.
        if ((maxJumpCount_ >= maxJumpCount &&
            !isClimb_) || climbInfo_IW != null)
        {
            return;
        }
        // Blocks repeating a wall kick toward the wall just left until climbJumpMinTime_ runs out.
        if (climbJumpMinTime_ > 0 && maxJumpCount_ >= 1 && moveValue.x == climbJumpMinDir.x)
        {
            return;
        }
        // A small jump is started and released in the same call, so KeyInputEnd cuts upward speed
        // to 45% at once.
        if (Unit.lastInputControlKey == ControlKey.MJump)
        {
            if (Game.isUseCoder || GameData.GetInstance().Gatd.canUseMJump)
            {
                JumpStart();
                KeyInputEnd();
            }
            else
            {
                // Each press while locked counts down from 10 and restarts the 3 s window; at zero
                // the feature unlocks and the game is marked as using it.
                openMJumpTime = 3f;
                openMJumpRC--;
                if (openMJumpRC <= 0)
                {
                    Game.SetUseCode(true);
                    UI_InfoPanel.AddInfo("<color=yellow>已开启极限小跳功能(视为作弊)</color>", -1f);
                }
                else
                {
                    UI_InfoPanel.AddInfo("连续按下" +
                                    "该按键<color=yellow> " + openMJumpRC + " </color>次开启极限小跳功能\n" +
                                    "<color=red> - 注意：开启后将视为作弊者</color>", -1f);
                }
            }
        }
        else
        {
            JumpStart();
        }
    }
    int openMJumpRC = 10;
    float openMJumpTime = 0;

    private void JumpStart()
    {
        // jumpActive is ignored while facing a climbable wall.
        if (!jumpActive && !isClimb_)
        {
            return;
        }
        // Each airborne jump counts against maxJumpCount_Sky (negative means no limit); at the
        // limit all jumps are marked used, e.g. with a limit of 1 a second mid-air jump fails.
        if (!IsCollisionGround())
        {
            if (maxJumpCount_Sky >= 0 && JumpCount_Sky >= maxJumpCount_Sky)
            {
                SetCurrentJumpCount(maxJumpCount);
                return;
            }
            JumpCount_Sky++;
        }

        SetCurrentJumpCount(GetCurrentJumpCount() + 1);
        // Mid-air jumps use jumpSpeed2 unless clinging, turned off by game data, or useJumpSpeed1
        // asks for full speed once; that flag is cleared after each jump.
        float js = jumpSpeed;
        float js2 = jumpSpeed2;
        if (!IsCollisionGround() && !isClimb && skyUseJumpSpeed2 && !useJumpSpeed1)
        {
            js = js2;
        }
        useJumpSpeed1 = false;
        // An upside-down unit jumps toward negative world y.
        if (GetUnitDir().y < 0)
        {
            js *= -1;
            js2 *= -1;
        }

        // The first jump, or one off a faced wall, uses js; later jumps use jumpSpeed2 directly.
        if (maxJumpCount_ <= 1 || isClimb_)
        {
            GameObject fx = null;
            // The jump effect spawns at the feet only when leaving the ground.
            if (IsCollisionGround())
                fx = PrefabManager.CreatePrefab("SE_Jump", unit.GetPos_Pivot(new Vector2(0, -GetUnitDir().y), true), 3f);
            if (climbInfo_IW != null)
            {

                // A useIWM wall jump keeps the count from before the wall and sets the in-air
                // count one below it.
                r2d.velocity = new Vector2(r2d.velocity.x, js);
                SetJumpCount_Sky(lastJumpCount - 1);
                SetCurrentJumpCount(lastJumpCount);
            }
            else if (isClimb || (isClimb_&&(fx == null || gravityScale == 0)))
            {
                SetCurrentJumpCount(1);
                SetJumpCount_Sky(0);
                // Wall kick: an impulse of js along Tool.AngleToVector of ±30, the sign taken from
                // facing and up direction, and it arms the repeat lockout.
                r2d.AddForce(Tool.AngleToVector(30 * -GetUnitDir().x * GetUnitDir().y) * js, ForceMode2D.Impulse);
                climbJumpMinTime_ = climbJumpMinTime;
                climbJumpMinDir = unit.GetDirection();
            }
            else
            {
                r2d.velocity = new Vector2(r2d.velocity.x, js);
            }
        }
        else
        {
            r2d.velocity = new Vector2(r2d.velocity.x, js2);
        }
        // The first sound plays for ground jumps, the second for any jump while airborne.
        if (IsCollisionGround())
        {
            if (jumpAC_ != null)
                MusicManager.CreateSound(jumpAC_);
        }
        else
        {
            if (jump2AC_ != null)
                MusicManager.CreateSound(jump2AC_);
        }
        // Re-enables the early-release cut that OnClearForce may have turned off.
        canDownSpeed = true;
        isJump = true;
        // Trigger globals are set before Game.OnPlayerJump so its handlers can read which player
        // and unit jumped.
        Player.triggerPlayer = player;
        Unit.triggerUnit = unit;
        Game.OnPlayerJump();
        // Jumping ends free climb, restoring gravity and refunding jumps.
        if (isClimb2)
        {
            SetClimbingState(false);
        }
    }

    /// <summary>
    /// 蹦跳结束，可强制清除力
    /// </summary>
    public void OnClearForce()
    {
        // Until the next jump, releasing the key no longer cuts upward speed.
        this.canDownSpeed = false;
    }

    public override void KeyInputEnd()
    {
        // Releasing while rising keeps 45% of upward speed: 7.2 becomes 3.24.
        float gy = GetUnitDir().y * r2d.velocity.y;
        if (gy > 0 && canDownSpeed)
        {
            r2d.velocity = new Vector2(r2d.velocity.x, r2d.velocity.y * .45f);
        }
        isPressJumpKey = false;
        jumpKeyInputTime = 0;
    }

    /// <summary>
    /// 平台追踪
    /// </summary>
    private Vector2 groundLastPos = Vector2.zero;
    /// <summary>
    /// Also read by SetGravity to decide whether gravity still applies on a moving platform.
    /// </summary>
    private Vector2 groundOffset = Vector2.zero;
    /// <summary>
    /// 是否为跳跃状态
    /// </summary>
    private bool isJump;

    /// <summary>
    /// Carries the unit by the ground's movement since the last step: a platform going from (0,0)
    /// to (0.1,0) shifts the unit 0.1 right.
    /// </summary>
    public void FollowMove()
    {
        if (ground != null && ground.unit != null)
        {
            groundOffset = ground.unit.GetPos() - groundLastPos;
            if (groundOffset != Vector2.zero)
            {
                unit.SetPosOffset(groundOffset, 0);
            }
            groundLastPos = ground.unit.GetPos();
        }
    }

    float jumpKeyInputTime = 0;
    /// <summary>
    /// One-shot request for full jumpSpeed on the next mid-air jump; JumpStart clears it.
    /// </summary>
    public bool useJumpSpeed1 = false;

    bool canDownSpeed = true;




}
