/*
 * Links this unit's PathNode to the target unit's PathNode in OnStart, adding either component if
 * it is missing. Chains of these links form the path that SK_PathMove follows.
 */
using UnityEngine;
/// <summary>
/// 路径节点
/// </summary>
[SkillInfo(Name = "路径节点")]
public class SK_PathNode : Skill, IPointing
{
    /// <summary>目标</summary>
    [Info(Name = "目标")]
    public Unit target;

    public void OnPointing(Unit unit)
    {
        target = unit;
    }
    protected override void OnStart()
    {
        base.OnStart();

        if (target)
        {
            PathNode pn = gameObject.GetComponent<PathNode>();
            if (!pn) pn = gameObject.AddComponent<PathNode>();

            PathNode pn2 = target.gameObject.GetComponent<PathNode>();
            if (!pn2) pn2 = target.gameObject.AddComponent<PathNode>();
            // Sets both directions so a mover can go forward through Next and backward through
            // Last.
            pn.Next = pn2;
            pn2.Last = pn;
        }
    }
}
