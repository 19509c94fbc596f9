/*
 * A serializable description of one player: team, name, network id, host flag and input layout
 * index. IsLocalPlayer is left out of JSON and is computed instead. A non-networked player is
 * always local, and a networked one is local only when soketID equals NetManager's id. GetName
 * fills an empty name from the user info when it is read.
 */
using System.Net.Sockets;
using UnityEngine;
using Newtonsoft.Json;

public class PlayerInfo
{
	//1 2 3 4
	public int team = 1;

    //玩家的名字
    public string name = string.Empty;
    /// <summary>
    /// 网络ID
    /// </summary>
    public string soketID;
    /// <summary>
    /// 是房主
    /// </summary>
    public bool isHost;
	/// <summary>
	/// 是否是连接玩家
	/// </summary>
	public bool isNet;
    /// <summary>
    /// 错误
    /// </summary>
    public string error;
    
    //输入
    public int keyIndex;
    public int playerID;

    [JsonIgnore]
    public bool IsLocalPlayer {
        get {
            if (isNet) {
                if (soketID == NetManager.GetInstance().GetNetID())
                {
                    return true;
                }
                return false;
            }
            else {
                return true;
            }
        }
		
	}

    public string GetName() {
        if (name == null || name.Length <= 0) {
            // The name stays empty when there is no user info.
            if (User.GetUserInfo() != null) { 
                name = User.GetUserInfo().name;
		    }
        }
        return name;
    }


}
