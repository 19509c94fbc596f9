/*
 * Animates one property of a Unit through a queue of steps. Each step moves a single value
 * (position X/Y, scale X/Y, rotation, alpha) or a vector (position, scale) toward a target over a
 * given time, after an optional delay. The component attaches to the unit's GameObject and
 * advances on the unit's E_FixedUpdate event, not on Unity's own update calls. The first queued
 * step starts at once. Reaching a target calls Next, which drops the finished step and starts the
 * following one. When the queue is empty, Delete unsubscribes and destroys the component.
 */
using System.Collections.Generic;
using UnityEngine;

[FunctionClassInfo(Name = "单位控制")]
public class UnitControl : MonoBehaviour
{
    [FunctionInfo(Name = "最后创建的单位控制", Type = "R")]
    public static UnitControl lastCreatedUnitControl;

    /// <summary>
    /// When both modes are set, OnUnitUpdate runs the single-value mode and ignores the vector
    /// mode.
    /// </summary>
    private ControlMode cm = ControlMode.None;
    private ControlMode_Vec cm_vec = ControlMode_Vec.None;

    private float speed;
    private float delay;
    private float time;
    private float time_;

    private TargerMode tm;
    private float value;
    private float initValue;

    private Vector2 initVec;
    private Vector2 vec;

    private Unit unit;

    private float v;

    [Info(Name = "控制模式")]
    public enum ControlMode
    {
        [Info(Name = "坐标(X)")]
        PosX,
        [Info(Name = "坐标(Y)")]
        PosY,
        [Info(Name = "缩放(X)")]
        ScaleX,
        [Info(Name = "缩放(Y)")]
        ScaleY,
        [Info(Name = "旋转")]
        Rotate,
        [Info(Name = "透明度")]
        Alpha,
        [Info(Name = "无")]
        None
    }

    [Info(Name = "控制模式")]
    public enum ControlMode_Vec
    {
        [Info(Name = "坐标")]
        Pos,
        [Info(Name = "缩放")]
        Scale,
        [Info(Name = "无")]
        None
    }

    [Info(Name = "目标模式")]
    public enum TargerMode
    {
        [Info(Name = "固定")]
        Fixed,
        [Info(Name = "偏移")]
        Offset
    }

    private UnitControlData ucd;


    /// <summary>
    /// list[0] is the running step and stays in the list until Next removes it; ucd mirrors it.
    /// </summary>
    private List<UnitControlData> list = new List<UnitControlData>();

    public class UnitControlData
    {
        public float time;
        public float speed;
        public float delay;

        public ControlMode cm = ControlMode.None;
        public float value;

        public ControlMode_Vec cmv = ControlMode_Vec.None;
        public Vector2 vec;

        public TargerMode tm;
    }


    [FunctionInfo(Name = "创建单位控制_时间_向量", Text = "使·的·在·秒内到达·，变化模式·")]
    public static UnitControl Create_Vec(Unit unit, ControlMode_Vec cm, float time = 1f, Vector2 value = new Vector2(), TargerMode tm = TargerMode.Fixed)
    {
        UnitControl uc = Create(unit);
        uc.Add_Vec(cm, time, value, tm);
        return uc;
    }

    [FunctionInfo(Name = "创建单位控制_时间_值", Text = "使·的·在·秒内到达·，变化模式·")]
    public static UnitControl Create_Value(Unit unit, ControlMode cm, float time = 1f, float value = 1f, TargerMode tm = TargerMode.Fixed)
    {
        UnitControl uc = Create(unit);
        uc.Add_Value(cm, time, value, tm);
        return uc;
    }

    /// <summary>
    /// Unsubscribes from any previous unit first, so the component advances with only one unit's
    /// updates.
    /// </summary>
    public void SetUnit(Unit unit)
    {
        if (this.unit != null)
        {
            this.unit.E_FixedUpdate -= OnUnitUpdate;
        }
        this.unit = unit;
        this.unit.E_FixedUpdate += OnUnitUpdate;
    }

    /// <summary>
    /// Captures the unit's current value as the start, which Offset targets and the speed use. With
    /// no unit, initValue keeps its previous value.
    /// </summary>
    public void SetControlMode(ControlMode cm)
    {
        this.cm = cm;
        if (unit == null) return;
        switch (cm)
        {
            case ControlMode.PosX:
                initValue = unit.GetXPos();
                break;
            case ControlMode.PosY:
                initValue = unit.GetYPos();
                break;
            case ControlMode.ScaleX:
                initValue = unit.GetXScale();
                break;
            case ControlMode.ScaleY:
                initValue = unit.GetYScale();
                break;
            case ControlMode.Rotate:
                initValue = unit.GetRotate();
                break;
            case ControlMode.Alpha:
                initValue = unit.GetAlpha();
                break;
        }
    }

    public void SetControlMode(ControlMode_Vec cm)
    {
        this.cm_vec = cm;
        if (unit == null) return;
        switch (cm)
        {
            case ControlMode_Vec.Pos:
                initVec = unit.GetPos();
                break;
            case ControlMode_Vec.Scale:
                initVec = unit.GetScale();
                break;
        }
    }

    public void SetTargetMode(TargerMode tm)
    {
        this.tm = tm;
    }

    public void SetInitValue(float value)
    {
        this.initValue = value;
    }

    public float GetInitValue()
    {
        return initValue;
    }

    public void SetInitVec(Vector2 vec)
    {
        this.initVec = vec;
    }

    public Vector2 GetInitVec()
    {
        return initVec;
    }

    public void SetSpeed(float speed)
    {
        this.speed = speed;
    }

    public float GetSpeed()
    {
        return speed;
    }

    /// <summary>
    /// Zero becomes 0.01 and a negative time becomes its absolute value, so the speed division in
    /// Set never divides by zero.
    /// </summary>
    public void SetTime(float time)
    {
        if(time == 0f)
        {
            time = 0.01f;
        }
        else if(time < 0f)
        {
            time = Mathf.Abs(time);
        }
        this.time = time;
    }

    public float GetTime()
    {
        return time;
    }

    /// <summary>
    /// In Offset mode the target is relative to initValue, so SetControlMode must already have run;
    /// Set keeps that order.
    /// </summary>
    [FunctionInfo(Name ="设置值",Text = "设置·的值为·")]
    public void SetValue(float v)
    {
        if(tm == TargerMode.Fixed)
            this.value = v;
        else
            this.value = initValue+v;
    }

    [FunctionInfo(Name = "设置值(向量)", Text = "设置·的值(向量)为·")]
    public void SetValue(Vector2 v)
    {
        if (tm == TargerMode.Fixed)
            this.vec = v;
        else
            this.vec = initVec + v;
    }

    public float GetVlaue()
    {
        return value;
    }

    /// <summary>
    /// A single-value step takes precedence over a vector step. Only the vector branch clears cm,
    /// so a vector step can take over from a single-value step.
    /// </summary>
    public void Set(UnitControlData ucd)
    {
        this.delay = ucd.delay;
        if(ucd.cm != ControlMode.None)
        {
            SetTargetMode(ucd.tm);
            Set(ucd.cm, ucd.time, ucd.value);
        }else if(ucd.cmv != ControlMode_Vec.None)
        {
            this.cm = ControlMode.None;
            SetTargetMode(ucd.tm);
            Set(ucd.cmv, ucd.time, ucd.vec);
        }
    }

    public void Set(ControlMode cm,float time,float value)
    {
        SetControlMode(cm);
        SetTime(time);
        SetValue(value);
        // The sign of the speed does not matter because MoveTo and RotateTo use its absolute
        // value. Example: PosX from 2 to 5 in 1.5 s gives (2-5)/1.5 = -2, so 2 units per second.
        // With a 0.02 s fixed step, that is 0.04 per step. Rotation uses the shortest angle
        // difference instead of plain subtraction.
        SetSpeed((cm == ControlMode.Rotate ? Mathf.DeltaAngle(this.value, initValue) : initValue-this.value) / this.time);
    }

    public void Set(ControlMode_Vec cm, float time, Vector2 value)
    {
        SetControlMode(cm);
        SetTime(time);
        SetValue(value);
        // The speed is straight-line distance over time: (0,0) to (3,4) in 2 s moves 2.5 units per
        // second.
        SetSpeed(Vector2.Distance(initVec, vec) / this.time);
    }

    private void OnUnitUpdate()
    {
        // The delay counts down in fixed steps, and the step in which it runs out still returns
        // without moving the unit.
        if (!enabled) return;
        if (delay > 0f) {
            delay -= Time.fixedDeltaTime;
            return;
        }
        if(cm != ControlMode.None)
        {
            float v = speed * Time.fixedDeltaTime;
            switch (cm)
            {
                case ControlMode.PosX:
                    this.v = MoveTo(unit.GetXPos(), value, v);
                    unit.SetXPos(this.v);
                    break;
                case ControlMode.PosY:
                    this.v = MoveTo(unit.GetYPos(), value, v);
                    unit.SetYPos(this.v);
                    break;
                case ControlMode.ScaleX:
                    this.v = MoveTo(unit.GetXScale(), value, v);
                    unit.SetXScale(this.v);
                    break;
                case ControlMode.ScaleY:
                    this.v = MoveTo(unit.GetYScale(), value, v);
                    unit.SetYScale(this.v);
                    break;
                case ControlMode.Rotate:
                    this.v = RotateTo(unit.GetRotate(), value, v);
                    unit.SetRotate(this.v);
                    break;
                case ControlMode.Alpha:
                    this.v = MoveTo(unit.GetAlpha(), value, v);
                    unit.SetAlpha(this.v, false);
                    break;
            }
            // The exact comparison works because MoveTowards returns the target itself once the
            // remaining distance is within one step.
            if(this.v == value)
            {
                Next();
            }
        } else if(cm_vec != ControlMode_Vec.None)
        {
            Vector2 v = Vector2.zero;
            float speed = this.speed * Time.fixedDeltaTime;
            switch (cm_vec)
            {
                case ControlMode_Vec.Pos:
                    v = Vector2.MoveTowards(unit.GetPos(), vec, speed);
                    unit.SetPos(v);
                    break;
                case ControlMode_Vec.Scale:
                    v = Vector2.MoveTowards(unit.GetScale(), vec, speed);
                    unit.SetScale(v);
                    break;
            }
            if(v == vec)
            {
                Next();
            }
        }
    }

    /// <summary>
    /// Mathf.MoveTowards would move away from the target with a negative step, hence the absolute
    /// value.
    /// </summary>
    private float MoveTo(float value, float target, float speed)
    {
        if (speed < 0f)
            speed *= -1f;
        return Mathf.MoveTowards(value, target, speed);
    }

    private float RotateTo(float value, float target, float speed)
    {
        if (speed < 0f)
            speed *= -1f;
        // A target a whole turn away (0 and 360) gives speed 0; it counts as reached.
        if (Mathf.DeltaAngle(value, target) == 0f) return target;
        return Mathf.MoveTowardsAngle(value, target, speed );
    }

    [FunctionInfo(Name = "设置激活状态",Text = "设置·的激活状态为·")]
    public void SetEnable(bool be)
    {
        this.enabled = be;
    }

    /// <summary>
    /// Called by hand, this skips the running step. Before any step has started (ucd null) it
    /// removes nothing and only starts list[0].
    /// </summary>
    [FunctionInfo(Name = "进入下一阶段",Text = "使·进入下一阶段")]
    public void Next()
    {
        if(ucd!=null && list.Count > 0)
        {
            list.RemoveAt(0);
        }
        ucd = NextUnitControlData();
        if (ucd == null) Delete();
        else
        {
            Set(ucd);
        }
    }

    /// <summary>
    /// Destroys only this component; the unit and its GameObject remain.
    /// </summary>
    [FunctionInfo(Name = "删除", Text = "删除·")]
    public void Delete()
    {
        if (unit != null)
        {
            unit.E_FixedUpdate -= OnUnitUpdate;
        }
        GameObject.Destroy(this);
    }

    private UnitControlData NextUnitControlData()
    {
        if (list.Count > 0) return list[0];
        return null;
    }

    private UnitControlData AddUnitControlData(float time,TargerMode tm = TargerMode.Fixed,float delay = 0f)
    {
        UnitControlData ucd = new UnitControlData();
        ucd.time = time;
        ucd.tm = tm;
        ucd.delay = delay;
        list.Add(ucd);
        return ucd;
    }

    private void AddUnitControlData(ControlMode_Vec cm,float time,Vector2 vec,TargerMode tm = TargerMode.Fixed,float delay = 0f)
    {
        UnitControlData ucd = AddUnitControlData(time,tm,delay);
        ucd.cmv = cm;
        ucd.vec = vec;
        // Only the first step added to an idle component starts it; later steps wait in the queue.
        if (this.ucd == null) Next();
    }

    private void AddUnitControlData(ControlMode cm,float time,float value,TargerMode tm = TargerMode.Fixed,float delay = 0f)
    {
        UnitControlData ucd = AddUnitControlData(time,tm,delay);
        ucd.cm = cm;
        ucd.value = value;
        if (this.ucd == null) Next();
    }

    /// <summary>
    /// Each call adds a separate component, so several controls can run on one unit at the same
    /// time.
    /// </summary>
    public static UnitControl Create(Unit unit)
    {
        UnitControl uc = unit.gameObject.AddComponent<UnitControl>();
        uc.SetUnit(unit);
        lastCreatedUnitControl = uc;
        return uc;
    }

    [FunctionInfo(Name = "追加控制_时间_向量", Text = "为·追加一个·在·秒内到达·，变化模式·，延迟·秒")]
    public void Add_Vec(ControlMode_Vec cm = ControlMode_Vec.Pos, float time = 1f, Vector2 value = new Vector2(), TargerMode tm = TargerMode.Fixed,float delay = 0f)
    {
        AddUnitControlData(cm, time, value, tm,delay);
    }

    [FunctionInfo(Name = "追加控制_时间_值", Text = "为·追加一个·在·秒内到达·，变化模式·，延迟·秒")]
    public void Add_Value(ControlMode cm = ControlMode.PosX, float time = 1f, float value = 1f, TargerMode tm = TargerMode.Fixed, float delay = 0f)
    {
        AddUnitControlData(cm, time, value, tm, delay);
    }
}
