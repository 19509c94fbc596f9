/*
 * One recorded sample of a unit, storing only what changed since the previous sample taken by the
 * same instance. Set compares the unit's current values with the last ones, fills pos, rotate,
 * scale, nScale, levelID and ani only where they differ, and leaves the rest null, which
 * UnitPlayback reads as unchanged.
 */
using UnityEngine;
using Newtonsoft.Json;

public class UnitRECAction
{
    //位置
    public VectorData pos;
    //旋转
    public VectorData rotate;
    //自身缩放
    public VectorData scale;
    //世界缩放
    public VectorData nScale;
    //关卡ID
    public string levelID;
    //是否隐藏
    public bool isHide;
    //执行此动作的等待时间
    public float waitTime;
    //单前等待时间
    [JsonIgnore]
    public float waitTime_;
    //动画名称
    public string ani;
    public bool isDeath;

    Vector2 cPos;
    Vector2 cRotate;
    Vector2 cScale, n_CScale;
    string cLevelID;
    string cAni;
    bool cIsHide;

    Vector2 lastPos;
    Vector2 lastRotate;
    Vector2 lastScale, n_LastScale;
    string lastLevelID;
    string lastAni;
    bool lastIsHide;

    /// <summary>
    /// Each changed vector is written into one of these reused objects, so every call hands out the
    /// same four instances.
    /// </summary>
    VectorData pos_ = new VectorData(), rotate_ = new VectorData(), scale_ = new VectorData(), nScale_ = new VectorData();
    
    //添加数据
    public void Set(Unit unit)
    {
        if (unit == null)
        {
            return;
        }
        cPos = unit.GetPos(0);
        cRotate = unit.GetRotate_EulerAngles();
        cScale = unit.GetScale();
        n_CScale = unit.GetUSLossyScale();
        if (unit.GetLevel() != null && unit.GetLevel().ld != null)
        {
            cLevelID = unit.GetLevel().ld.id;
        }
        if (unit.ua != null)
        {
            cAni = unit.ua.GetCurrentAnimationName();
        }

        pos = null;
        rotate = null;
        scale = null;
        nScale = null;
        ani = null;
        levelID = null;

        // The last values start at their defaults, so on the first call a unit at (0,0) records no
        // pos.
        if (cPos != lastPos)
        {
            pos_.Set(cPos);
            pos = pos_;
        }
        if (cRotate != lastRotate)
        {
            rotate_.Set(cRotate);
            rotate = rotate_;
        }
        if (n_CScale != n_LastScale)
        {
            nScale_.Set(n_CScale);
            nScale = nScale_;
        }
        if (cScale != lastScale)
        {
            scale_.Set(cScale);
            scale = scale_;
        }
        if (cLevelID != lastLevelID)
        {
            levelID = cLevelID;
        }
        // The animation is compared only when the unit has an animation component; otherwise cAni
        // keeps its earlier value.
        if (unit.ua != null)
        {
            if (cAni != lastAni)
            {
                ani = unit.ua.GetCurrentAnimationName();
            }
        }
        lastPos = cPos;
        lastRotate = cRotate;
        lastScale = cScale;
        n_LastScale = n_CScale;
        lastLevelID = cLevelID;
        lastAni = cAni;
        lastIsHide = cIsHide;
        // The hidden state is written on every call rather than only when it changes.
        isHide = !unit.GetActive();
    }
}
