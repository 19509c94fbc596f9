/*
 * An empty Skill subclass that adds no fields or behaviour.
 */
using UnityEngine;

public class SK_GravityInversion : Skill
{
}
