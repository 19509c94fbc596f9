/*
 * Header and action list of one recorded unit, built from a user's id and name with the per-step
 * wait frame set to zero.
 */
using UnityEngine;
using Newtonsoft.Json;
public class UnitRECInfo
{
    public int id;
    public int index;

    //动画名称
    public string ani;
    public ColorData color;

    //每一帧执行的序数
    public int waitFrame;

    //玩家名字
    public string playerName;
    //玩家ID
    public string playerID;

    //区域ID
    public string levelID;

    public int ver;
    public string gVer;

    //单位录制动作数组
    public UnitRECAction[] uras;

    public void SetAni(Unit unit)
    {
        // Leaves ani unchanged when the unit has no animation data.
        AnimationData ad = unit.GetUnitAnimation();
        if (ad != null)
        {

            ani = ad.id;
        }
    }

    public static UnitRECInfo Create(UserInfo user, UnitRECAction[] uras)
    {
        return new UnitRECInfo
        {
            playerID = user.id,
            playerName = user.name,
            waitFrame = 0,
            uras = uras,
        };
    }
}
