/*
 * Holds the PlayerInfo list, which gets an entry for index 0 on the first GetInstance. Looking up
 * an unknown id creates a new entry, so Get and Get_ID never return null. Both Add paths run
 * through Add(PlayerInfo), which renames clashing names. SavePlayerInfo writes the list as JSON to
 * PlayerPrefs under SAVE_NAME.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using System.Net.Sockets;

public class PlayerInfoManager {

    public const string SAVE_NAME = "[PlayerInfo]";
    private List<PlayerInfo> list = new List<PlayerInfo>();
    public static PlayerInfoManager instance;

    public static PlayerInfoManager GetInstance() {
        if (instance == null) {
            instance = new PlayerInfoManager();
            instance.LoadPlayerInfo();
        } return instance;
    }
    private void LoadPlayerInfo()
    {
        Add(0);
    }
    public void SavePlayerInfo()
    {
        PlayerPrefs.SetString(SAVE_NAME , PlayerInfoArrayToJson());
    }

    string PlayerInfoArrayToJson()
    {
        return XJson.ToJson(list.ToArray(), false);
    }
    PlayerInfo[] JsonToPlayerInfoArray(string json)
    {
        return XJson.ToObject<PlayerInfo[]>(json);
    }
	public PlayerInfo Add(int index)
	{
		PlayerInfo pi = new PlayerInfo();
		// playerID and keyIndex are both set to the index. Index 0 or below takes the user's name,
		// and higher indices get the fixed prefix plus index + 1, so index 1 is numbered 2.
		pi.playerID = index;
		pi.keyIndex = index;

		//设置速记玩家名字
		if (index <= 0)
		{
			if (User.GetUserInfo() != null)
			{
				pi.name = User.GetUserInfo().name;
			}
			else {
				pi.name = string.Empty;
			}
		}
		else {
			pi.name = "玩家" + (index + 1);
		}

		Add(pi);



		return pi;
	}
	public void Add(PlayerInfo pi)
    {
        // Underscores are appended until the name matches no listed entry; for example, "A"
        // becomes "A_" when "A" is already listed.
        for (int i = 0; i < list.Count; i++) {
            if (pi.name == list[i].name) {
                pi.name += "_";
                i = 0;
            }
        }
        list.Add(pi);
	}


    public PlayerInfo Get_Net()
    {
        for (int i = 0; i < list.Count; i++)
        {
            if(list[i].soketID == NetManager.GetInstance().GetNetID())
            {
                return list[i];
            }
        }
        return null;
    }
    public void Replace(PlayerInfo pi)
    {
        // Matches by soketID and replaces only the first match; an info with no match is not
        // added.
        for (int i = 0; i < list.Count; i++)
        {
            if (pi.soketID == list[i].soketID)
            {
                list[i] = pi;
                return;
            }
        }
    }
	public PlayerInfo Get(int index)
	{
		return Get_ID(index);
	}
	public PlayerInfo Get_ID(int id)
	{
		// A negative id is treated as 0, and an unknown id creates and adds a new entry with that
		// id.
		if(id < 0)
		{
			id = 0;
		}
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].playerID == id)
			{
				return list[i];
			}
		}
        PlayerInfo pi = Add(id); //没有就创建ID相同的
        return pi;
	}
    public PlayerInfo[] GetPlayerInfoArray()
    {
		return list.ToArray();
    }

	public void SetPlayerInfoArray(PlayerInfo[] pis)
	{
		// A null argument leaves the list unchanged; otherwise the list becomes exactly the given
		// entries, with no renaming.
		if (pis == null)
		{
			return;
		}
		list.Clear();
		for (int i = 0; i < pis.Length; i++)
		{
			list.Add(pis[i]);
		}
	}

	public void Remove(Socket sk)
    {
        for (int i = 0; i < list.Count; i++) {
            // Removes only the first entry whose soketID equals the id NetManager gives for this
            // socket.
            if (list[i].soketID == NetManager.GetInstance().GetSocketID(sk)) {
				list.RemoveAt(i);
                return;
            }
        }
    }
	public void Clear() {

        list.Clear();
    }
	
}
