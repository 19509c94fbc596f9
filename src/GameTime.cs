using UnityEngine;

/// <summary>
/// 游戏时间
/// Sits on the Game object and counts the time played, in game time (Time.deltaTime, so a pause
/// through Time.timeScale stops it too). The "Time" resource (timeGRD) shows the whole seconds.
/// </summary>
public class GameTime : MonoBehaviour
{
    /// <summary>
    /// 是否暂停计时
    /// </summary>
    public bool isPause = false;

    /// <summary>
    /// 显示游戏时间的资源
    /// </summary>
    public GameResourceData timeGRD;

    /// <summary>
    /// 游戏时间(秒)
    /// </summary>
    float time = 0f;
    float lastSeconds = -1f;
    GameResourceData lastGRD;

    /// <summary>
    /// 获取游戏时间(秒)
    /// </summary>
    public float GetTime()
    {
        return time;
    }

    /// <summary>
    /// 设置游戏时间(秒)
    /// </summary>
    public void SetTime(float time)
    {
        this.time = time < 0 ? 0 : time;
        UpdateTimeGRD(true);
    }

    void Update()
    {
        if (isPause)
        {
            return;
        }
        time += Time.deltaTime;
        UpdateTimeGRD(false);
    }

    /// <summary>
    /// The resource changes only when the whole second does, so the HUD and the resource events
    /// are not touched every frame.
    /// </summary>
    void UpdateTimeGRD(bool force)
    {
        if (timeGRD == null)
        {
            return;
        }
        float seconds = Mathf.Floor(time);
        if (force || seconds != lastSeconds || timeGRD != lastGRD)
        {
            lastSeconds = seconds;
            lastGRD = timeGRD;
            GameResourceManager.SetResource(timeGRD, seconds);
        }
    }
}
