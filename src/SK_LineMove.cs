using UnityEngine;

[Data.SkillInfo(Name = "直线移动")]
public class SK_LineMove : Skill
{
    [Data.Info(Name = "移动角度")]
    public float angle;
    [Data.Info(Name = "移动速度")]
    public float speed;

    protected override void OnInit()
    {
        unit.transform.eulerAngles = new Vector3(0, 0, angle);
    }

    public override void OnFixedUpdate_IC()
    {
        if(r2d)
        {
            // Only the velocity along the rotated Y axis is replaced, so motion across it from other
            // sources is kept.
            r2d.velocity += (Vector2)unit.transform.up * (speed - Vector2.Dot(r2d.velocity, unit.transform.up));
        }
        else
        {
            // Translate works in local space, so the unit moves along the rotated Y axis set from
            // the angle in OnInit.
            unit.transform.Translate(new Vector3(0, speed, 0) *Time.fixedDeltaTime);
        }
    }
}
