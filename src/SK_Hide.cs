/*
 * On init, sets the alpha of us's colour to zero, keeping its RGB, when us is set.
 */
using UnityEngine;

[Info(Name = "隐藏")]
public class SK_Hide : Skill
{
    protected override void OnInit()
    {
        base.OnInit();
        if (us)
        {
            Color cr = us.GetColor();
            cr.a = 0;
            us.SetColor(cr);
        }
    }
}
