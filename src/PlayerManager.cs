/*
 * Keeps the single list of Player objects behind static helpers. The helpers create players from
 * PlayerInfo, find them by info, list position, player ID or socket, and remove them. The first
 * player added gets joystick input enabled. gamePlayerInfoArray is a separate static array of
 * PlayerInfo, filled from the list only when SetGamePlayerInfoArray is called.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using UnityEngine;

public class PlayerManager
{
    private static PlayerInfo[] gamePlayerInfoArray_;
    public static PlayerInfo[] gamePlayerInfoArray
    {
        get
        {
            // When never set, or set to null, it falls back to a one-element array holding
            // PlayerInfoManager's entry 0.
            if (gamePlayerInfoArray_ == null) gamePlayerInfoArray_ = new PlayerInfo[1] { PlayerInfoManager.GetInstance().Get(0) };
            return gamePlayerInfoArray_;
        }
        set
        {
            gamePlayerInfoArray_ = value;
        }
    }

    /// <summary>
    /// Takes a snapshot of the current players' infos. Players added or removed later are not
    /// reflected until it is called again.
    /// </summary>
    public static void SetGamePlayerInfoArray()
    {
        gamePlayerInfoArray = new PlayerInfo[GetInstance().list.Count];
        for(int i = 0; i < GetInstance().list.Count; i++)
        {
            gamePlayerInfoArray[i] = GetInstance().list[i].GetPlayerInfo();
        }
    }

    public List<Player> list = new List<Player>();

    private static PlayerManager instance;
    public static PlayerManager GetInstance()
    {
        if (instance == null)
        {
            instance = new PlayerManager();
        }
        return instance;
    }

    public static void Clear()
    {
        GetInstance().list.Clear();
    }

    public static void Create(PlayerInfo[] piArray)
    {
        Clear();
        if (piArray == null) piArray = new PlayerInfo[] { PlayerInfoManager.GetInstance().Get(0) };
        for (int i = 0; i < piArray.Length; i++)
        {
            Add(piArray[i]);
        }
    }

    public static Player Add(PlayerInfo pi)
    {
        Player player = Player.Create(pi);
        Add(player);
        return player;
    }

    public static Player Get(PlayerInfo pi)
    {
        Player player = null;
        for (int i = 0; i < GetInstance().list.Count; i++)
        {
            if (GetInstance().list[i].GetPlayerInfo() == pi)
            {
                player = GetInstance().list[i];
                break;
            }
        }
        return player;
    }

    public static Player Remove(PlayerInfo pi)
    {
        Player player = null;
        player = Get(pi);
        if (player)
        {
            Remove(player);
        }
        return player;
    }

    /// <summary>
    /// The count test runs after adding, so only a player added to an empty list gets useHandleK.
    /// </summary>
    public static void Add(Player player)
    {
        GetInstance().list.Add(player);
        if (GetInstance().list.Count <= 1)
        {
            player.GetPlayerInput().useHandleK = true;
        }
    }

    public static void Remove(Player player)
    {
        GetInstance().list.Remove(player);
    }

    public static int GetPlayerCount()
    {
        return GetInstance().list.Count;
    }

    public static Player[] GetAllPlayer()
    {
        return GetInstance().list.ToArray();
    }

    /// <summary>
    /// Returns the live list, so changes made through it affect the manager; GetAllPlayer returns a
    /// copied array instead.
    /// </summary>
    public static List<Player> GetAllPlayerList()
    {
        return GetInstance().list;
    }

    /// <summary>
    /// Clamps the index: with two players, index 5 gives the second and -1 the first. It returns
    /// null only when there are no players.
    /// </summary>
    public static Player GetPlayer(int index)
    {
        if (GetInstance().list.Count <= 0) return null;
        if (index >= GetInstance().list.Count) index = GetInstance().list.Count - 1;
        if (index < 0) index = 0;
        return GetInstance().list[index];
    }

    public static Player GetPlayer_ID(int id)
    {
        for (int i = 0; i < GetInstance().list.Count; i++)
        {
            if (GetInstance().list[i].GetPlayerInfo().playerID == id)
            {
                return GetInstance().list[i];
            }
        }
        return null;
    }

    public static Player GetPlayer_Net(Socket sk)
    {
        for (int i = 0; i < GetInstance().list.Count; i++)
        {
            if (GetInstance().list[i].GetPlayerInfo().soketID == NetManager.GetInstance().GetSocketID(sk))
            {
                return GetInstance().list[i];
            }
        }
        return null;
    }
}
