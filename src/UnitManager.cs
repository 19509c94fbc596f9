/*
 * Keeps the registry of live units for the scene and drives their fixed-step updates. Units join
 * through AddUnit, which also wires every unit event registered so far, while registrations made
 * later are pushed to the units already present, so the order of the two does not matter. A
 * separate active list receives the per-step update calls in FixedUpdate. All lists are cleared
 * when a scene finishes loading, and GetUnit can ask levels to create a unit that is not yet
 * known.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Newtonsoft.Json;

public class UnitManager : MonoBehaviour {

    private static UnitManager instance;

    List<Unit.RegisteredUnitEventInfo> registeredUnitEventInfoList = new List<Unit.RegisteredUnitEventInfo>();
    List<Unit.RegisteredUnitEventInfo> registeredPlayerUnitEventInfoList = new List<Unit.RegisteredUnitEventInfo>();
    List<Unit> unitList = new List<Unit>();
    public List<Unit> UnitList { get { return unitList; } }
    List<Unit> levelUnitList = new List<Unit>();
    /// <summary>
    /// Refills one shared list on each call, so the returned list changes on the next call and must
    /// be copied if it is kept.
    /// </summary>
    public List<Unit> GetUnitList_Level(Level level)
    {
        levelUnitList.Clear();
        for (int i = 0; i < unitList.Count; i++)
        {
            Unit unit = unitList[i];
            if (unit.Level == level)
            {
                levelUnitList.Add(unit);
            }
        }
        return levelUnitList;
    }
    List<Unit> activeUnitList = new List<Unit>();
    public List<Unit> ActiveUnitList { get { return activeUnitList; } }
    
    private void OnEnable()
    {
        // Subscribing only while enabled ties the scene-load reset to the manager's lifetime.
        Scene.ES_OnLoadSceneEnd += Init;
    }
    private void OnDisable()
    {
        Scene.ES_OnLoadSceneEnd -= Init;
    }
    void Init()
    {
        registeredPlayerUnitEventInfoList.Clear();
        registeredUnitEventInfoList.Clear();
        unitList.Clear();
        activeUnitList.Clear();
        externalLevelUnitIDList.Clear();

    }
    public void AddRegisteredUnitEventInfo(Unit.RegisteredUnitEventInfo ruei)
    {
        // Registering an info applies it to every existing unit and stores it so that AddUnit
        // applies it to units added later; a repeated info is ignored.
        if (!registeredUnitEventInfoList.Contains(ruei))
        {
            for (int i = 0; i < unitList.Count; i++)
            {
                unitList[i].RegisteredUnitEvent(ruei.td, ruei.ue);
            }
            registeredUnitEventInfoList.Add(ruei);
        }
    }
    public void AddRegisteredPlayerUnitEventInfo(Unit.RegisteredUnitEventInfo ruei)
    {
        // The duplicate check reads the player list; each E_PlayerUnit call brings a new info, and
        // Unit.RegisteredUnitEvent drops a repeated trigger on the unit.
        if (!registeredPlayerUnitEventInfoList.Contains(ruei))
        {
            for (int i = 0; i < unitList.Count; i++)
            {
                if (unitList[i].IsPlayerUnit)
                {
                    unitList[i].RegisteredUnitEvent(ruei.td, ruei.ue);
                }
            }
            registeredPlayerUnitEventInfoList.Add(ruei);
        }
    }

    public void AddUnit(Unit unit)
    {
        unitList.Add(unit);

        for (int i = 0; i < registeredUnitEventInfoList.Count; i++)
        {
            unit.RegisteredUnitEvent(registeredUnitEventInfoList[i].td, registeredUnitEventInfoList[i].ue);
        }
        // Player-only registrations are applied only if the unit reports itself as a player unit
        // at the moment it is added.
        if (unit.IsPlayerUnit)
        {
            for (int i = 0; i < registeredPlayerUnitEventInfoList.Count; i++)
            {

                unit.RegisteredUnitEvent(registeredPlayerUnitEventInfoList[i].td, registeredPlayerUnitEventInfoList[i].ue);
            }
        }
    }
    public void RemoveUnit(Unit unit)
    {
        unitList.Remove(unit);
    }

    public void AddActiveUnit(Unit unit)
    {
        activeUnitList.Add(unit);
    }
    public void RemoveActiveUnit(Unit unit)
    {
        activeUnitList.Remove(unit);
    }

    public Unit GetUnit(string ID)
    {
        if (ID == null) return null;
        for (int i = 0; i < unitList.Count; i++)
        {
            if (unitList[i].ID == null)continue;
            if (unitList[i].ID.Equals(ID))
            {
                return unitList[i];
            }
        }
        
        // Each unknown ID gets one attempt at level creation. The ID is recorded first, so later
        // misses return null without asking the levels again, until
        // RemoveIDInExternalLevelUnitIDList or a scene load clears it.
        if (!externalLevelUnitIDList.Contains(ID))
        {
            externalLevelUnitIDList.Add(ID);
            Level[] levelArray = LevelManager.GetAllLevel();
            for (int i = 0; i < levelArray.Length; i++)
            {
                // Levels that have finished creating and are not searchable are skipped, and the
                // first level that returns a unit wins.
                if (levelArray[i].IsCreateEnd && !levelArray[i].CanFind)
                {
                    continue;
                }
                Unit unit = levelArray[i].CreateUnit(ID);
                if (unit != null)
                {
                    return unit;
                }
            }
        }
        return null;
    }
    List<string> externalLevelUnitIDList = new List<string>();
    public void RemoveIDInExternalLevelUnitIDList(string id)
    {
        if (externalLevelUnitIDList.Contains(id))
        {
            externalLevelUnitIDList.Remove(id);
        }
    }


    public static UnitManager GetInstance()
    {
        // The implicit bool check is also false for a destroyed object, so a lost manager is
        // rebuilt; DontDestroyOnLoad keeps it across scene loads.
        if (!instance)
        {
            instance = new GameObject("UnitManager").AddComponent<UnitManager>();
            DontDestroyOnLoad(instance.gameObject);
        }
        return instance;
    }

    public static event Data.D_Void E_UMLateFixedUpdate;
    private void FixedUpdate()
    {
        // Null entries, including destroyed units, are dropped in place with i stepped back. The
        // late pass starts only after every active unit has had its first update, and the static
        // event fires last.
        for (int i = 0; i < ActiveUnitList.Count; i++)
        {
            if (ActiveUnitList[i] == null)
            {
                ActiveUnitList.RemoveAt(i);
                i--;
                continue;
            }
            ActiveUnitList[i].UMFixedUpdate();
        }
        for (int i = 0; i < ActiveUnitList.Count; i++)
        {
            ActiveUnitList[i].UMLateFixedUpdate();
        }

        if (E_UMLateFixedUpdate != null)
        {
            E_UMLateFixedUpdate();
        }
    }
}
