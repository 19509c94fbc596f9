/*
 * A process-wide list of UnitREC recordings, created on first use, that keeps each recording once
 * and finds one by game ID.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitRECManager
{
    static UnitRECManager instance;
    List<UnitREC> urList = new List<UnitREC>();
    public static UnitRECManager GetInstance()
    {
        if (instance == null)
        {
            instance = new UnitRECManager();
        }
        return instance;
    }

    public static void Add(UnitREC ur)
    {
        if (!GetInstance().urList.Contains(ur))
        {
            GetInstance().urList.Add(ur);
        }
    }
    public static void Remove(UnitREC ur)
    {
        if (GetInstance().urList.Contains(ur))
        {
            GetInstance().urList.Remove(ur);
        }
    }
    public static UnitREC Get(string gameID)
    {
        for (int i = 0; i < GetInstance().urList.Count; i++)
        {
            // Uses string equality on id, returning the first match, or null when none matches.
            if (GetInstance().urList[i].id == gameID)
            {
                return GetInstance().urList[i];
            }
        }
        return null;
    }
}
