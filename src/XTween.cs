using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 补间动画
/// A component that moves or scales its GameObject over time and removes itself when it ends,
/// raising E_OnRunEnd. Movement and curves run on game time (scaled by Time.timeScale; in
/// FixedUpdate when isFixed); the UI pop animations run on unscaled time, so they also play while
/// the game is paused.
/// </summary>
public class XTween : MonoBehaviour
{
    public delegate void D_XTween(XTween xt);

    /// <summary>
    /// 动画结束时运行
    /// </summary>
    public event D_XTween E_OnRunEnd;

    /// <summary>
    /// 是否在物理帧(FixedUpdate)中运行
    /// </summary>
    public bool isFixed = false;

    /// <summary>
    /// 动画曲线的关键点：t为时间进度(0到1)，v为该时刻的值
    /// </summary>
    public struct TV
    {
        public float t;
        public float v;

        public TV(float t, float v)
        {
            this.t = t;
            this.v = v;
        }
    }

    enum Mode
    {
        None,
        Move,
        Curve,
        UIScale
    }

    Mode mode = Mode.None;
    /// <summary>
    /// 动画总时间(秒)
    /// </summary>
    float time;
    /// <summary>
    /// 已运行的时间(秒)
    /// </summary>
    float runTime;
    bool useUnscaledTime = false;
    bool isEnd = false;

    Vector3 startPos;
    Vector2 targetPos;

    /// <summary>
    /// 曲线改变的属性
    /// </summary>
    string property;
    AnimationCurve curve;
    /// <summary>
    /// 动画开始前的缩放，曲线的值与它相乘
    /// </summary>
    Vector3 baseScale;
    Vector3 startScale;
    Vector3 endScale;

    /// <summary>
    /// 为物体创建一个补间动画
    /// </summary>
    public static XTween Create(GameObject obj)
    {
        return obj.AddComponent<XTween>();
    }

    /// <summary>
    /// UI弹出动画：从0放大到1
    /// </summary>
    public static XTween CreateUIScale(GameObject obj, float time)
    {
        return CreateUIScale(obj, time, Vector3.zero, Vector3.one);
    }

    /// <summary>
    /// UI关闭动画：从当前大小缩小到0
    /// </summary>
    public static XTween CreateUIScale_End(GameObject obj, float time)
    {
        return CreateUIScale(obj, time, obj.transform.localScale, Vector3.zero);
    }

    static XTween CreateUIScale(GameObject obj, float time, Vector3 from, Vector3 to)
    {
        // A new pop replaces one still running on the same object, so two never fight over the
        // scale.
        foreach (XTween other in obj.GetComponents<XTween>())
        {
            if (other && other.mode == Mode.UIScale && !other.isEnd)
            {
                other.Stop();
            }
        }
        XTween xt = Create(obj);
        xt.mode = Mode.UIScale;
        xt.useUnscaledTime = true;
        xt.time = time;
        xt.startScale = from;
        xt.endScale = to;
        obj.transform.localScale = from;
        return xt;
    }

    /// <summary>
    /// 在time秒内移动到pos
    /// </summary>
    public void MoveTo(Vector2 pos, float time)
    {
        mode = Mode.Move;
        this.time = time;
        runTime = 0;
        startPos = transform.position;
        targetPos = pos;
    }

    /// <summary>
    /// 按关键点曲线在time秒内改变属性（"Scale"：缩放为原缩放 × 曲线值）
    /// </summary>
    public void AddAnimationCurve(string property, float time, params TV[] tvs)
    {
        mode = Mode.Curve;
        this.property = property;
        this.time = time;
        runTime = 0;
        curve = new AnimationCurve();
        if (tvs != null)
        {
            for (int i = 0; i < tvs.Length; i++)
            {
                curve.AddKey(tvs[i].t, tvs[i].v);
            }
        }
        baseScale = transform.localScale;
        if (property == "Scale")
        {
            // A pulse still running on this object is stopped and its starting scale is kept, so
            // quick repeats do not leave the object bigger or smaller.
            foreach (XTween other in GetComponents<XTween>())
            {
                if (other && other != this && other.mode == Mode.Curve && other.property == "Scale" && !other.isEnd)
                {
                    baseScale = other.baseScale;
                    other.Stop();
                }
            }
        }
        else
        {
            Debug.LogWarning("XTween: unknown property " + property);
        }
    }

    void Update()
    {
        if (!isFixed)
        {
            Step(useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }
    }

    void FixedUpdate()
    {
        if (isFixed)
        {
            // Inside FixedUpdate this is the fixed step; fixed steps already follow Time.timeScale.
            Step(Time.deltaTime);
        }
    }

    void Step(float dt)
    {
        if (isEnd || mode == Mode.None)
        {
            return;
        }
        runTime += dt;
        float p = time > 0 ? Mathf.Clamp01(runTime / time) : 1;
        Apply(p);
        if (p >= 1)
        {
            End();
        }
    }

    void Apply(float p)
    {
        switch (mode)
        {
            case Mode.Move:
                Vector2 v = Vector2.Lerp(startPos, targetPos, p);
                transform.position = new Vector3(v.x, v.y, transform.position.z);
                break;
            case Mode.Curve:
                if (property == "Scale")
                {
                    transform.localScale = baseScale * curve.Evaluate(p);
                }
                break;
            case Mode.UIScale:
                transform.localScale = Vector3.Lerp(startScale, endScale, p);
                break;
        }
    }

    void End()
    {
        isEnd = true;
        if (E_OnRunEnd != null)
        {
            E_OnRunEnd(this);
        }
        Destroy(this);
    }

    /// <summary>
    /// 停止动画（不运行结束事件），曲线恢复到原来的缩放
    /// </summary>
    void Stop()
    {
        if (mode == Mode.Curve && property == "Scale")
        {
            transform.localScale = baseScale;
        }
        isEnd = true;
        Destroy(this);
    }
}
