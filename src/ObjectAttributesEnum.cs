/*
 * Subclass of EnumValue adding nothing, used as a parameter type of Create_Skill.
 */
using UnityEngine;

public class ObjectAttributesEnum : EnumValue
{
    public ObjectAttributesEnum() { }
}
