/*
 * Groups of players for the attribute-tagged function system. Create records each new group as the
 * last one created. GetAllPlayer reuses one shared group and refills it from PlayerManager on
 * every call, so a reference kept from an earlier call changes too. SelectPlayerGroupRunAction
 * exposes each member through the static SelectPlayer while an action array runs.
 */
using System.Collections.Generic;
using UnityEngine;

[FunctionClassInfo(Name = "玩家组")]
public class PlayerGroup
{
    private static PlayerGroup lastCreatedPlayerGroup;
    //一个应用全局玩家组
    private static PlayerGroup apg;
    [FunctionInfoAttribute(Name = "创建玩家组", Type = "A")]
    public static PlayerGroup Create()
    {
        lastCreatedPlayerGroup = new PlayerGroup();
        return lastCreatedPlayerGroup;
    }

    [FunctionInfoAttribute(Name = "所有玩家", Type = "R")]
    public static PlayerGroup GetAllPlayer()
    {
        if(apg == null)
        {
            apg = PlayerGroup.Create();
        }

        // The group is refilled on every call, so changes made to the returned group are lost at
        // the next call.
        apg.Clear();
        for (int i = 0; i < PlayerManager.GetInstance().list.Count; i++)
        {
            apg.list.Add(PlayerManager.GetInstance().list[i]);
        }

        return apg;
    }
    public List<Player> list = new List<Player>();

    [FunctionInfoAttribute(Name = "添加玩家", Text = "为·中添加玩家·")]
    public void AddPlayer(Player player) {
        // The membership check keeps each player in the list at most once.
        if (!list.Contains(player)) {
            list.Add(player);
        }
    }
    [FunctionInfoAttribute(Name = "删除玩家", Text = "从·中删除玩家·")]
    public void RemovePlayer(Player player) {
        if (list.Contains(player)) {
            list.Remove(player);
        }
    }

    [FunctionInfoAttribute(Name = "清空玩家组", Text = "清空·")]
    public void Clear()
    {
        list.Clear();
    }
    [FunctionInfoAttribute(Name = "玩家组中玩家数量", Text = "·中玩家数量",Type = "R")]
    public int GetPlayerCount() {
        return list.Count;
    }
    [FunctionInfoAttribute(Name = "获取玩家(下标)", Text = "从·中获取下标为·的玩家", Type = "R")]
    public Player GetPlayer(int index) {
        // An out-of-range index is clamped to the first or last player, so index 5 in a group of 3
        // gives the third player. Only an empty group returns null.
        if (list.Count <= 0) {
            return null;
        }
        if (index < 0) {
            index = 0;
        }
        else if (index >= list.Count)
        {
            index = list.Count - 1;
        }
        return list[index];
    }
    [FunctionInfoAttribute(Name = "获取玩家(随机)", Text = "从·中随机获取一位玩家", Type = "R")]
    public Player GetRandomPlayer() {
        if(list.Count <= 0)
        {
            return null;
        }
        // Unity's integer Random.Range leaves out the upper bound, so the index runs from 0 to
        // Count - 1.
        int randomIndex = Random.Range(0,list.Count);
        return list[randomIndex];
    }
    [FunctionInfoAttribute(Name = "最后创建的玩家组", Type = "R")]
	public static PlayerGroup LastCreatePlayerGroup()
    {
        return lastCreatedPlayerGroup;
    }
    
    [FunctionInfoAttribute(Name = "选取单位", Type = "R")]
    public static Player SelectPlayer;
	[FunctionInfoAttribute(Name = "选取玩家组中玩家做动作", Text = "选取·中玩家做动作")]
	public void SelectPlayerGroupRunAction(ActionDataArray ada)
    {
        // The action array runs once per member, with SelectPlayer set to that member; afterwards
        // SelectPlayer still holds the last member.
        for (int i = 0; i < this.list.Count; i++) {
            SelectPlayer = list[i];
            ada.Run(null);
        }
    }
}
