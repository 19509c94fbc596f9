/*
 * On init, deactivates the unit's GameObject without calling the base OnInit.
 */
using UnityEngine;

[SkillInfo(Name = "初始隐藏")]
public class SK_InitialHiding : Skill
{
    protected override void OnInit()
    {
        unit.gameObject.SetActive(false);
    }
}
