/*
 * Declares an empty class with no base type or members.
 */
using UnityEngine;
public class SK_PlayerMove
{
}
