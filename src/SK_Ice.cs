/*
 * A Skill subclass with a display-name attribute and no behaviour of its own.
 */
using UnityEngine;

[SkillInfo(Name = "冰")]
public class SK_Ice : Skill
{
}
