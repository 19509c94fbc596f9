using UnityEngine;

/// <summary>
/// 计时器
/// Runs a callback after a time in seconds (game time, so it stops while Time.timeScale is 0) or
/// after a number of frames. A timer is a component on the scene's timer host, so it goes away
/// with the scene; a one-shot timer is destroyed as soon as it has run, so `if (timer)` and
/// `timer == null` tell whether it is still waiting.
/// </summary>
[FunctionClassInfo(Name = "计时器")]
public class Timer : MonoBehaviour
{
    [FunctionInfo(Name = "最后创建的计时器")]
    public static Timer lastCreatedTimer;

    /// <summary>
    /// 计时结束时运行
    /// </summary>
    public event Data.D_Void Callback;

    /// <summary>
    /// 是否循环（循环的计时器每次结束后重新计时，直到被删除）
    /// </summary>
    public bool isLoop = false;

    /// <summary>
    /// 是否在LateUpdate中计时（在同一帧的其他Update之后运行）
    /// </summary>
    public bool isLateUpdate = false;

    /// <summary>
    /// 剩余时间(秒)
    /// </summary>
    public float time_;

    /// <summary>
    /// 每次计时的总时间(秒)
    /// </summary>
    float time;
    /// <summary>
    /// 按帧计时时的帧数（小于0表示按秒计时）
    /// </summary>
    int delayFrame = -1;
    /// <summary>
    /// 按帧计时开始的帧
    /// </summary>
    int startFrame;
    bool isPause = false;
    /// <summary>
    /// 回调中重新设置了时间
    /// </summary>
    bool reArmed = false;
    string label = string.Empty;

    static GameObject host;

    static Timer Add()
    {
        // One host object per scene holds every timer; a scene change destroys it together with
        // the timers still waiting.
        if (!host)
        {
            host = new GameObject("[Timer]");
        }
        return host.AddComponent<Timer>();
    }

    /// <summary>
    /// 创建计时器：time秒后运行callback
    /// </summary>
    public static Timer Create(Data.D_Void callback, float time)
    {
        Timer timer = Add();
        timer.time = time;
        timer.time_ = time;
        timer.Callback += callback;
        return timer;
    }

    /// <summary>
    /// 创建计时器（触发器）：time秒的计时器，标题为label
    /// </summary>
    [FunctionInfo(Name = "创建计时器", Text = "创建一个·秒的计时器(循环:·)，标题为·")]
    public static Timer Create(float time, bool isLoop, string label)
    {
        Timer timer = Create(null, time);
        timer.isLoop = isLoop;
        timer.label = label;
        lastCreatedTimer = timer;
        return timer;
    }

    /// <summary>
    /// 创建计时器：frame帧之后运行callback（0为当前帧结束时，1为下一帧）；不受游戏暂停影响
    /// </summary>
    public static Timer Create_DelayFrame(Data.D_Void callback, int frame = 1)
    {
        Timer timer = Add();
        timer.delayFrame = frame < 0 ? 0 : frame;
        timer.startFrame = Time.frameCount;
        timer.Callback += callback;
        return timer;
    }

    /// <summary>
    /// 计时器标题
    /// </summary>
    public string GetLabel()
    {
        return label;
    }

    /// <summary>
    /// 暂停计时
    /// </summary>
    public void Pause()
    {
        isPause = true;
    }

    /// <summary>
    /// 恢复计时
    /// </summary>
    public void UnPause()
    {
        isPause = false;
    }

    /// <summary>
    /// 重新计时（剩余时间恢复为总时间，按帧计时的从当前帧重新数起）
    /// </summary>
    public void ReRemainingTime()
    {
        time_ = time;
        startFrame = Time.frameCount;
        reArmed = true;
    }

    /// <summary>
    /// 设置剩余时间(秒)
    /// </summary>
    public void SetRemainingTime(float time)
    {
        time_ = time;
        startFrame = Time.frameCount;
        reArmed = true;
    }

    /// <summary>
    /// 删除计时器，之后不再运行
    /// </summary>
    public void Delete()
    {
        if (this)
        {
            DestroyImmediate(this);
        }
    }

    void Update()
    {
        if (!isLateUpdate && delayFrame < 0)
        {
            Tick();
        }
    }

    void LateUpdate()
    {
        // Frame timers are checked at the end of the frame, so a 0-frame timer made during Update
        // runs in the same frame, after everything else's Update.
        if (isLateUpdate || delayFrame >= 0)
        {
            Tick();
        }
    }

    void Tick()
    {
        if (isPause)
        {
            return;
        }
        if (delayFrame >= 0)
        {
            if (Time.frameCount - startFrame < delayFrame)
            {
                return;
            }
        }
        else
        {
            // Time.deltaTime is game time: it is scaled by Time.timeScale.
            time_ -= Time.deltaTime;
            if (time_ > 0)
            {
                return;
            }
        }
        Run();
    }

    /// <summary>
    /// 运行回调；一次性的计时器运行后被删除，除非回调中重新设置了它的时间
    /// </summary>
    void Run()
    {
        reArmed = false;
        if (Callback != null)
        {
            try
            {
                Callback();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }
        if (!this || reArmed)
        {
            return;
        }
        if (isLoop)
        {
            if (delayFrame >= 0)
            {
                startFrame = Time.frameCount;
            }
            else
            {
                time_ = time > 0 ? time_ + time : 0;
            }
        }
        else
        {
            DestroyImmediate(this);
        }
    }
}
