/*
 * Declares an empty class TriggerFunction with no members.
 */
using UnityEngine;

#region 触发器函数
public class TriggerFunction { }
#endregion
