/*
 * Creates a spike unit as a child of this unit on start, then cycles it. It stays hidden for
 * interval seconds, slides out over showTime, stays for stayTime, slides back over hideTime, and
 * hides again. isShow, isStay and isBackspace together mark the phase, and OnFixedUpdate moves it
 * forward one tick at a time. A one-time delay holds back the first count.
 */
using UnityEngine;

/// <summary>
/// 地刺陷阱
/// </summary>
[SkillInfo(Name = "地刺陷阱")]
public class SK_Spikeweed : Skill
{
    //初始显示
    [Info(Name = "初始出现")]
    public bool initShow = false;

    //延时
    [Info(Name = "延时")]
    public float delay = 0;
    
    //出现间隔时间
    [Info(Name = "出现间隔")]
    public float interval = 2;
    //出现时间
    [Info(Name = "出现时间")]
    public float showTime = 0.25f;
    //停留时间
    [Info(Name = "停留时间")]
    public float stayTime = 1f;
    //隐藏时间
    [Info(Name = "隐藏时间")]
    public float hideTime = 0.25f;

    //出现角度
    [Info(Name = "出现角度")]
    public float angle = 0;

    /// <summary>
    /// Stays null when the spike type is not found; OnFixedUpdate then does nothing.
    /// </summary>
    private Unit spikeweed;

    private float interval_ = 0;
    //是否出现
    private bool isShow = false;

    private float stayTime_ = 0;
    //是否停留
    private bool isStay = false;

    //移动时间
    private float moveTime;
    //移动距离
    private float moveDis;
    //是否倒退
    private bool isBackspace;

    //地刺类型
    [Info(Name = "地刺类型", SetType =typeof(UnitData))]
    public string spikeweedType = "Spikes";
    /// <summary>
    /// Looked up again on every access.
    /// </summary>
    private UnitData SpikeweedType
    {
        get
        {
            return GameData.GetInstance().uda.GetUnitData(spikeweedType);
        }
    }


    protected override void OnInit()
    {
        base.OnInit();

        // Pre-filling the counter makes the spike appear on the first counted tick.
        if (initShow)interval_ = interval;
    }

    public override void OnFixedUpdate()
    {
        base.OnFixedUpdate();

        if (spikeweed == null)
        {
            return;
        }

        //移动动画
        if (isShow && !isStay)
        {
            //出现
            if (!isBackspace)
            {
                // moveTime goes from 0 to 1. For example, showTime 0.25 with a fixedDeltaTime of
                // 0.02 adds 0.08 per tick, about 13 ticks. A showTime of 0 jumps straight to the
                // end.
                if (showTime > 0)
                    moveTime += Time.fixedDeltaTime / showTime;
                else moveTime = 1;

                spikeweed.SetPos(new Vector2(0, Mathf.Lerp(0, moveDis, moveTime)), 1);
                if (moveTime >= 1)
                {
                    SpikeweedMoveEnd_Show();
                    // Reset so the later slide back starts from 0.
                    moveTime = 0;
                }
            }
            //隐藏
            else
            {
                if (hideTime > 0)
                    moveTime += Time.fixedDeltaTime / hideTime;
                else moveTime = 1;
                spikeweed.SetPos(new Vector2(0, Mathf.Lerp(moveDis, 0, moveTime)), 1);
                if (moveTime >= 1)
                {
                    SpikeweedMoveEnd_Hide();
                    moveTime = 0;
                }
            }
        }

        //出现倒计时
        if (!isShow)
        {
            if (delay > 0)
            {
                // The field itself is used up, so the delay applies only once.
                delay -= Time.fixedDeltaTime;
                return;
            }

            interval_ += Time.fixedDeltaTime;
            //达到出现时间
            if (interval_ >= interval)
            {
                interval_ = 0;
                isShow = true;
                isBackspace = false;
                spikeweed.SetActive(true);
            }
        }
        else if (isStay)
        {
            stayTime_ += Time.fixedDeltaTime;
            if (stayTime_ >= stayTime)
            {
                stayTime_ = 0;
                isStay = false;
                // Once the stay time is over, the next ticks slide the spike back.
                isBackspace = true;
            }
        }
    }

    protected override void OnStart_()
    {
        base.OnStart_();

        if (SpikeweedType != null)
        {
            spikeweed = Unit.Create(SpikeweedType, unit.GetPos());
            // Half this unit's height plus half the spike's height. For example, heights 1 and 0.5
            // give 0.75.
            moveDis = unit.GetSize(false).y * 0.5f + spikeweed.GetSize(false).y * 0.5f;
            // Drawn at a depth 0.01 past its parent.
            spikeweed.SetDepth(unit.GetDepth() + 0.01f);
            spikeweed.SetRotate(angle + unit.GetRotate_Direction());
            spikeweed.SetParent(unit);
        }
    }


    /// <summary>
    /// 地刺出现移动结束
    /// </summary>
    private void SpikeweedMoveEnd_Show()
    {
        isStay = true;
    }

    /// <summary>
    /// 地刺消失移动结束
    /// </summary>
    private void SpikeweedMoveEnd_Hide()
    {
        isShow = false;
        // Back to the hidden phase, where the interval count starts again.
        spikeweed.SetActive(false);
    }

}
