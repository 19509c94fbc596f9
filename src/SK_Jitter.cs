/*
 * Shakes the unit around the position and rotation captured in OnInit. For each enabled axis, a
 * timer fires once per interval, adds a signed offset and rotation, and then flips its direction
 * sign.
 */
using UnityEngine;

[SkillInfo(Name = "抖动")]
public class SK_Jitter : Skill
{
    [Info(Name = "X轴抖动频率", Explain = "每秒钟抖动次数")]
    public float xJitterFrequency = 10;
    private float xJitterTime;

    [Info(Name = "Y轴抖动频率", Explain = "每秒钟抖动次数")]
    public float yJitterFrequency = 10;
    private float yJitterTime;

    [Info(Name = "X轴抖动幅度")]
    public float xJitterAmplitude = 0.1f;

    [Info(Name = "Y轴抖动幅度")]
    public float yJitterAmplitude = 0.1f;

    [Info(Name = "X轴抖动")]
    public bool xJitter = true;

    [Info(Name = "X轴抖动旋转")]
    public float xJitterRotate;

    [Info(Name = "Y轴抖动旋转")]
    public float yJitterRotate;

    [Info(Name = "Y轴抖动")]
    public bool yJitter = false;

    private float xJitterTime_;
    private float yJitterTime_;

    private float xDir = 1, yDir = 1;

    protected override void OnInit()
    {
        base.OnInit();

        if (xJitterFrequency != 0)
        {
            // The interval in seconds is 1 / frequency, so 10 gives (60 / 10) / 60 = 0.1. A zero
            // frequency leaves the interval at 0, so the timer fires on every frame that has time.
            xJitterTime = (60 / xJitterFrequency) / 60;
        }

        if (yJitterFrequency != 0)
        {
            yJitterTime = (60 / yJitterFrequency) / 60;
        }

        initPos = unit.GetPos(0);
        initRotate = unit.GetRotate();
    }

    private Vector2 initPos;
    private Vector2 jitterPos;
    private float initRotate;

    public void Update()
    {
        // Each frame starts from initPos, so an offset applies only on frames where a timer fires.
        jitterPos = initPos;

        if (xJitter)
        {
            xJitterTime_ += Time.deltaTime;
            if (xJitterTime_ > xJitterTime)
            {
                xJitterTime_ = 0;
                jitterPos += new Vector2(xDir * xJitterAmplitude, 0);
                unit.SetRotate(initRotate + xJitterRotate * xDir);
                xDir *= -1;
            }
        }

        if (yJitter)
        {
            yJitterTime_ += Time.deltaTime;
            if (yJitterTime_ > yJitterTime)
            {
                yJitterTime_ = 0;
                jitterPos += new Vector2(0, yDir * yJitterAmplitude);
                // When both timers fire on the same frame, the Y rotation replaces the X rotation.
                unit.SetRotate(initRotate + yJitterRotate * yDir);
                yDir *= -1;
            }
        }

        // The position is set only when an offset was added, so on quiet frames the unit is not
        // moved back to initPos.
        if (jitterPos != initPos)
        {
            unit.SetPos(jitterPos);
        }
    }
}
