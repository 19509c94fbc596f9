/*
 * Interactive portal that sends a player unit to a level and position, taken from a target unit
 * when one is set. SetTarget stores this portal on the target under "SK_PortalConnection". In
 * OnStart, a portal with no level, a zero position and no target adopts that back-link as its
 * destination, which lets two portals send players to each other. On interaction, the unit moves
 * across levels either directly, in networked competitive play, or through
 * Game.MovePlayerUnitToLevel; within the same level it is repositioned in place.
 */
using static Data;
using UnityEngine;

/// <summary>
/// 传送点
/// </summary>
[Info(Name = "关卡传送门")]
[SkillInfo(TargetType = SkillData.TargetType.PlayerUnit)]
public class SK_LevelPortal : InteractiveSkill, IPointing
{
    [Info(Name = "传送的关卡")]
    public Level level;
    [Info(Name = "传送的位置")]
    public Vector2 pos;
    [Info(Name = "传送的目标")]
    public Unit target;
    [Info(Name = "传送门连接",Explain = "若目标也拥有关卡传送门技能，则可实现互相传送")]
    public bool portalConnection = true;
    [Info(Name = "关卡过渡时间")]
    public float time = 1;
    [Info(Name = "传送后保存")]
    public bool save = true;

    bool isConnection;
    bool addScoreEnd;

    /// <summary>
    /// 发现指向
    /// </summary>
    /// <param name="unit"></param>
    public void OnPointing(Unit unit)
    {
        SetTarget(unit);
    }

    /// <summary>
    /// 设置目标
    /// </summary>
    /// <param name="unit"></param>
    void SetTarget(Unit unit)
    {
        target = unit;
        // isConnection stops a portal that adopted a back-link from writing a link onto its source
        // in turn.
        if(portalConnection&&target && isConnection == false)
        {
            target.AddValue("SK_PortalConnection",this.unit);
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        // The link exists only if the other portal's SetTarget has already run, through its
        // OnStart or OnPointing.
        Unit pt = unit.GetValue<Unit>("SK_PortalConnection");
        if (level == null)
        {
            // A zero position is treated as unset, so a portal aimed at exactly (0, 0) with no
            // level or target cannot be configured.
            if (pos == new Vector2(0, 0) && target == null && pt)
            {
                target = pt;
                level = pt.Level;
                pos = pt.Pos2D;

                isConnection = true;
            }
        }
        SetTarget(target);
    }

    public override string GetPromptText()
    {
        return "@<InteractionTransmit>";
    }

    public override void OnInteraction(Unit target)
    {
        base.OnInteraction(target);
        // A target's current level and position replace the configured ones on each interaction,
        // so the destination follows the target if it moves.
        if (this.target)
        {
            level = this.target.Level;
            pos = this.target.Pos2D;
        }
        // Interaction does nothing only when level and target are both unset and the position is
        // zero.
        if(level == null && this.target == null)
        {
            if(pos == new Vector2(0, 0))
            {
                return;
            }
        }
        if (TargetDetection(dv))
        {
            // addScoreEnd limits the 200-point bonus in offline competitive play to once per
            // portal.
            if(!addScoreEnd && Game.gli.gameMode == GameMode.Competitive && !NetManager.GetInstance().IsConnect())
            {
                target.GetPlayer().AddScore(200);
                addScoreEnd = true;
            }
            if (level && level != LevelManager.CurrentLevel)
            {
                // In networked competitive play the unit and its spawn point are moved directly,
                // and only the local player's view switches to the new level.
                if (NetManager.GetInstance().IsConnect() && Game.gli.gameMode == GameMode.Competitive)
                {
                    target.SetLevel(level);
                    target.SetPosAndClearForce(pos);
                    if (target.GetPlayer().IsLocalPlayer)
                    {
                        LevelManager.SelectLevel(level);
                        GameCamera.GetInstance().clt.Set(false);
                    }
                    target.GetPlayer().SetSpawnLevel(level);
                    target.GetPlayer().SetSpawnPoint(pos);
                }
                else
                {
                    Game.MovePlayerUnitToLevel(level, pos, time, save);
                }
            }
            else
            {
                // When the destination level is null or is already the current level, dv is
                // repositioned without a level change.
                dv.SetPosAndClearForce(pos);
            }
        }
    }

}
