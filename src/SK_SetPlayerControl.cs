/*
 * A zone skill that changes an entering unit's SK_PlayerControl. On enter it records the jump
 * count, adds a PlayerControlData built from its fields, and applies it; it also plays a sound,
 * shows an effect, and may scale the velocity and set the jump count. On exit it either removes
 * that data again or clears its isStay flag, with an optional save. Units without SK_PlayerControl
 * get no changes on enter.
 */
using UnityEngine;

/// <summary>
/// 设置玩家控制
/// </summary>
[SkillInfo(Name = "设置玩家控制")]
public class SK_SetPlayerControl : Skill
{
    //移动速度
    [Info(Name = "移动速度")]
    public float moveSpeed = -1000;
    //一段跳跃速度
    [Info(Name = "一段跳跃速度")]
    public float jumpSpeed = -1000;
    //二段跳跃速度
    [Info(Name = "二段跳跃速度")]
    public float jumpSpeed2 = -1000;

    //当前跳跃次数
    [Info(Name = "当前跳跃次数")]
    public int currentJumpCount = -1000;
    //最大跳跃次数
    [Info(Name = "最大跳跃次数")]
    public int maxJumpCount = -1000;

    //最大跳跃次数 空中
    [Info(Name = "最大跳跃次数(空中)")]
    public int maxJumpCount_Sky = -1000;
    //最大下落速度
    [Info(Name = "最大下落速度")]
    public float maxFallSpeed = -1000f;//正值

    //重力缩放
    [Info(Name = "重力缩放")]
    public float gravityScale = -1000;

    //速率缩放
    [Info(Name = "进入速率缩放")]
    public float velocityScale = -1;

    //进入设置跳跃次数
    [Info(Name = "进入设置跳跃次数")]
    public int jumpCount = -1;

    //自动设置空中最大跳跃次数
    [Info(Name = "自动设置空中最大跳跃次数")]
    public bool autoSetSkyMaxJumpCount = true;

    //离开时使用进入的跳跃次数
    [Info(Name = "离开时使用进入的跳跃次数")]
    public bool exitUseEnterJumpCount = false;

    [Info(Name = "触发音效", SetType = typeof(AudioClip))]
    public string triggerAC = "Save2";
    /// <summary>
    /// Looked up once in OnInit from the name in triggerAC; a null result means no sound is played.
    /// </summary>
    private AudioClip triggerAC_ = null;

    //保存状态
    [Info(Name = "保存状态")]
    public bool saveState = false;

    //离开后恢复
    [Info(Name = "离开后恢复")]
    public bool exitRecover = false;

    //叠加设置
    [Info(Name = "叠加设置")]
    public bool overlaySet = true;

    //关闭特效
    [Info(Name = "关闭特效")]
    public bool closeEffect = false;

    /// <summary>
    /// One object is reused: GetPlayerControlData refills this same instance on every call, so the
    /// object added on enter is the one removed or marked on exit.
    /// </summary>
    private SK_PlayerControl.PlayerControlData pcd = null;

    //进入时跳跃次数
    private int enterJumpCount = 0;

    protected override void OnInit()
    {
        base.OnInit();
        triggerAC_ = GameData.GetInstance().auda.GetAudioClip(triggerAC);
    }

    private SK_PlayerControl.PlayerControlData GetPlayerControlData(SK_PlayerControl pc)
    {
        if(pcd == null)
        {
            pcd = new SK_PlayerControl.PlayerControlData();
        }

        pcd.moveSpeed = moveSpeed;
        pcd.jumpSpeed = jumpSpeed;
        pcd.jumpSpeed2 = jumpSpeed2;
        pcd.currentJumpCount = currentJumpCount;
        pcd.maxJumpCount = maxJumpCount;

        // For example, with maxJumpCount 3 and maxJumpCount_Sky left at -1000, a player whose own
        // sky count is 0 or more gets 2. Otherwise the -1000 is passed on unchanged.
        if (autoSetSkyMaxJumpCount&& maxJumpCount_Sky == -1000)
        {
            if (pc!=null)
            {
                if(pc.maxJumpCount_Sky >= 0)
                {
                    pcd.maxJumpCount_Sky = maxJumpCount - 1;
                }
                else
                {
                    pcd.maxJumpCount_Sky = maxJumpCount_Sky;
                }
            }
            else
            {
                pcd.maxJumpCount_Sky = maxJumpCount_Sky;
            }
        }
        else
        {
            pcd.maxJumpCount_Sky = maxJumpCount_Sky;
        }
        
        pcd.maxFallSpeed = maxFallSpeed;
        pcd.gravityScale = gravityScale;

        return pcd;
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);
        SK_PlayerControl skpc = (SK_PlayerControl)targetUnit.GetSkill(typeof(SK_PlayerControl));
        if(skpc!=null)
        {
            // Taken before any change so that exitUseEnterJumpCount can restore it on exit.
            enterJumpCount = skpc.GetCurrentJumpCount();

            skpc.AddPlayerControlData(GetPlayerControlData(skpc));
            // The data is added in both cases; overlaySet only chooses which SetPlayerControlData
            // overload follows.
            if(!overlaySet)
                skpc.SetPlayerControlData(GetPlayerControlData(skpc));
            else 
            skpc.SetPlayerControlData(true);
            
            if (triggerAC_ != null)
            {
                MusicManager.CreateSound(triggerAC_, false);
            }

            if(!closeEffect)
            for (int i = 0; i < 1; i++)
            {
                // A single effect on this skill's unit, fading to alpha 0 while growing toward
                // scale 1.6.
                UnitEffect ue = UnitEffect.Create(unit, 0.5f);
                ue.SetTargetAlpha(0);
                ue.SetTargetScale(1.6f);
            }

            // Only values of 0 or more act. For example, 0 stops the player and 0.5 halves its
            // speed.
            if (velocityScale>=0)
            {
                if (skpc.r2d)
                {
                    skpc.r2d.velocity *= velocityScale;
                }
            }

            // A negative jumpCount leaves the player's jump count as it is.
            if(jumpCount>=0)
            {
                skpc.SetCurrentJumpCount(jumpCount);
            }
        }
    }

    public override void OnExit_Unit(Unit targetUnit)
    {
        base.OnExit_Unit(targetUnit);
        SK_PlayerControl skpc = (SK_PlayerControl)targetUnit.GetSkill(typeof(SK_PlayerControl));

        if (exitRecover)
        {
            if (skpc != null)
            {
                // Removes the same shared pcd instance that was added on enter.
                skpc.RemovePlayerControlData(GetPlayerControlData(skpc));
                skpc.SetPlayerControlData(true);
            }
        }
        else
        {
            // Runs even when skpc is null, because GetPlayerControlData accepts a null control.
            GetPlayerControlData(skpc).isStay = false;
            
            if(skpc != null && saveState)
            {
                skpc.SavePlayerControlData(false);
            }
        }


        if(exitUseEnterJumpCount&&skpc!=null)
        {
            // Puts back the jump count recorded in OnEnter_Unit.
            skpc.SetCurrentJumpCount(enterJumpCount);
        }
    }

}
