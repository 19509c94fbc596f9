/*
 * Exposes unit actions to the trigger function system: creating, scaling, placing, rotating,
 * killing, deleting, tweened moving and pushing with force. Most methods return at once when the
 * unit is missing. Movement goes through Unit_Move, which puts an XTween on the unit and hooks
 * EventManager's move-end handler, plus an optional delete handler, to the tween's end event;
 * CreateAndMove and Unit_Move_Translation both route into it.
 */
using UnityEngine;

[Info(Name = "单位")]
public class UnitFunction : FunctionRoot_Action
{
    #region 创建单位
    // Unit
    [FunctionInfoAttribute(Name = "创建单位", Text = "创建一个·在·", Explain = "在场景中创建出一个物体")]
    static public Unit Create(UnitData unitData, Vector2 pos)
    {
        // A null UnitData yields null; CreateAndMove passes that on and Unit_Move then does
        // nothing.
        if (unitData == null) { return null; }
        Unit unit = Unit.Create(unitData, pos);
        return unit;
    }
    [FunctionInfoAttribute(Name = "创建单位并且移动", Text = "创建一个·在·，并且移动到·，完成所需·秒，开始时面向目标点·结束后删除·", Explain = "你可以用这个函数来创建弹幕玩_(:3」∠)_")]
    [VarDataDefaultValue(Index = 3, Value = 0)]
    [VarDataDefaultValue(Index = 4, Value = true)]
    static public void CreateAndMove(UnitData unitData, Vector2 pos, Vector2 moveToPos, float time, bool autoRotate, bool moveEndDelete = true)
    {
        // Create runs first so the tween attaches to the new unit; unlike Unit_Move, deleting at
        // the end defaults to true here.
        Unit_Move(Create(unitData, pos), moveToPos, time, autoRotate, moveEndDelete);
    }
    #endregion
    #region 编辑
    [FunctionInfoAttribute(Name = "设置单位缩放", Text = "设置·的缩放为·")]
    static public void SetScale(Unit unit, float scale)
    {
        if (!unit) { return; }
        // localScale is a struct copy, so the edited copy must be assigned back; z stays as it
        // was.
        var s = unit.transform.localScale;
        s.x = scale;
        s.y = scale;
        unit.transform.localScale = s;
    }
    [FunctionInfoAttribute(Name = "设置单位缩放_X轴", Text = "设置·的X轴缩放为·")]
    static public void SetScale_X(Unit unit, float scale)
    {
        if (!unit) { return; }
        var s = unit.transform.localScale;
        s.x = scale;
        unit.transform.localScale = s;
    }
    [FunctionInfoAttribute(Name = "设置单位缩放_Y轴", Text = "设置·的Y轴缩放为·")]
    static public void SetScale_Y(Unit unit, float scale)
    {
        if (!unit) { return; }
        var s = unit.transform.localScale;
        s.y = scale;
        unit.transform.localScale = s;
    }
    [FunctionInfoAttribute(Name = "设置单位坐标", Text = "设置·的坐标为·")]
    static public void SetPos(Unit unit, Vector2 pos)
    {
        if (!unit) { return; }
        unit.transform.position = pos;
    }
    [FunctionInfoAttribute(Name = "设置单位深度", Text = "设置·的深度为·")]
    static public void SetDepth(Unit unit, float depth)
    {
        if (!unit) { return; }
        // Only z changes, so the 2D position holds and z serves as the depth GetUnitPos_V3 reads
        // back.
        var v3 = unit.transform.position;
        v3.z = depth;
        unit.transform.position = v3;
    }
    [FunctionInfoAttribute(Name = "设置单位旋转_固定值", Text = "设置·的旋转角度为·")]
    static public void SetRotate_Z(Unit unit, float angle)
    {
        if (!unit) { return; }
        // x and y of the Euler angles are kept; only z, the 2D rotation, is replaced.
        Vector3 v3 = unit.transform.eulerAngles;
        v3.z = angle;
        unit.transform.eulerAngles = v3;
    }
    [FunctionInfoAttribute(Name = "设置单位旋转_增加", Text = "为·增加·旋转角度")]
    static public void SetRotate_Z_Add(Unit unit, float angle)
    {
        if (!unit) { return; }
        // Adds to the current z angle: 350 plus 20 gives 370, which Unity reads back as 10.
        SetRotate_Z(unit, unit.transform.eulerAngles.z + angle);
    }
    #endregion
    #region 生命
    [FunctionInfoAttribute(Name = "杀死单位", Text = "杀死·")]
    static public void Unit_Kill(Unit unit)
    {
        if (!unit) { return; }
        unit.Kill();
    }
    [FunctionInfoAttribute(Name = "删除单位", Text = "删除·", Explain = "注意：请确保只删除之后不会用到的单位")]
    static public void Unit_Delete(Unit unit)
    {
        if (!unit) { return; }
        unit.Delete();
    }
    #endregion
    #region 移动
    /// <summary>
    /// 单位移动
    /// </summary>
    /// <param name="unit"></param>
    /// <param name="pos">目标</param>
    /// <param name="time">需要时间(秒)</param>
    /// <param name="autoRotate">是否开始时自动旋转到该方向</param>
    /// <param name="moveEndDelete">是否在移动结束后删除该单位</param>
    [FunctionInfoAttribute(Name = "移动单位", Text = "移动·到·，完成所需·秒，开始时面向目标点·结束后删除·")]
    [VarDataDefaultValue(Index = 2, Value = 0)]
    [VarDataDefaultValue(Index = 3, Value = false)]
    static public void Unit_Move(Unit unit, Vector2 pos, float time, bool autoRotate, bool moveEndDelete = false)
    {
        if (!unit) { return; }
        if (autoRotate)
        {
            // Turns toward the target before moving, using the angle Tool.VectorToAngle gives from
            // the unit's current position to pos.
            SetRotate_Z(unit, Tool.VectorToAngle(unit.Pos2D, pos));
        }
        XTween xt = XTween.Create(unit.gameObject);
        xt.MoveTo(pos, time);
        xt.isFixed = true;
        // Handlers run in subscription order, so EventManager.OnUnitMoveEnd runs before the
        // optional deletion.
        xt.E_OnRunEnd += EventManager.GetInstance().OnUnitMoveEnd;
        if (moveEndDelete)
        {
            xt.E_OnRunEnd += Unit_MoveEndDelete;
        }
    }
    static private void Unit_MoveEndDelete(XTween xt)
    {
        // Finds the Unit on the tweened GameObject; Unit_Delete skips when there is none.
        Unit_Delete(xt.GetComponent<Unit>());
    }
    /// <summary>
    /// 单位平移
    /// </summary>
    /// <param name="unit"></param>
    /// <param name="pos"></param>
    /// <param name="time"></param>
    [FunctionInfoAttribute(Name = "平移单位", Text = "使·平移·坐标，完成所需·秒。", Explain = "让单位在一定时间内平移指定坐标")]
    static public void Unit_Move_Translation(Unit unit, Vector2 pos, float time)
    {
        if (unit != null)
        {
            // pos is an offset: a unit at (2,3) with pos (1,-1) goes to (3,2), without turning and
            // without being deleted at the end.
            Unit_Move(unit, unit.Pos2D + pos, time, false);
        }
    }
    #endregion
    #region 物理
    // Force
    [FunctionInfoAttribute(Name = "为单位添加力", Text = "为·添加一个角度为·大小为·的力", Explain = "如果单位身上没有刚体则无效")]
    static public void Unit_AddForce(Unit unit, float angle, float force)
    {
        // Only PhysicsUnit has r2d; other units are left untouched.
        if (unit && (unit as PhysicsUnit))
            ((PhysicsUnit)unit).r2d.AddForce(Tool.AngleToVector(angle) * force);
    }
    #endregion
}
