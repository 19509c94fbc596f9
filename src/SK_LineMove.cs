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
            // Only the vertical velocity is replaced, so horizontal motion from other sources is
            // kept.
            r2d.velocity = new Vector2(r2d.velocity.x, speed);
        }
        else
        {
            // Translate works in local space, so the unit moves along the rotated Y axis set from
            // the angle in OnInit.
            unit.transform.Translate(new Vector3(0, speed, 0) *Time.fixedDeltaTime);
        }
    }
}
