/*
 * A set of distinct units that scripts build up, query and iterate, plus static members that every
 * group shares. Units enter through Add, either directly or from collision checks, the current
 * level or arrays, and Add skips any unit already present. Conditional adds and group actions
 * place each candidate in the static SelectUnit before they test the condition or run the action.
 * A group action can be cut short through a static stop flag, which is also shared by all groups.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[FunctionClassInfo(Name = "单位组")]
public class UnitGroup
{
    /// <summary>
    /// Static, so every group shares it: it holds the unit being tested or acted on, and the
    /// conditional adds reset it to null after each test.
    /// </summary>
    [FunctionInfo(Name = "选取单位", Type = "R")]public static Unit SelectUnit;
    
    [FunctionInfo(Name = "创建单位组", Text = "创建一个单位组")]
    public static UnitGroup Create()
    {
        // Every Create call replaces lastCreatedUnitGroup, so it refers only to the most recent
        // group.
        lastCreatedUnitGroup = new UnitGroup();
        return lastCreatedUnitGroup;
    }
    [FunctionInfo(Name = "最后创建的单位组", Type = "R")]public static UnitGroup lastCreatedUnitGroup=null;

    List<Unit> list = new List<Unit>();

    [FunctionInfo(Name = "添加单位", Text = "为·添加·")]
    public void Add(Unit unit)
    {
        // The Contains check keeps the list free of duplicates, so adding the same unit twice
        // leaves the count unchanged.
        if (!list.Contains(unit))
        {
            list.Add(unit);
        }
    }
    [FunctionInfo(Name = "添加与单位碰撞到的所有单位", Text = "为·添加与·碰撞到的所有单位")]
    public void Add_Collision(Unit unit)
    {
        // The unit's collision component supplies the touching units, and each one goes through
        // Add, so units already in the group are skipped.
        Unit[] units = unit.uc.CheckAllCollisionUnit();
        for (int i = 0; i < units.Length; i++)
        {
            Add(units[i]);
        }
    }
    [FunctionInfo(Name = "添加与单位碰撞到的所有单位(指定条件)", Text = "为·添加与·碰撞到的所有符合条件的单位", Explain = "用选取单位来获取当前检测条件的目标")]
    public void Add_Collision_C(Unit unit, ConditionDataArray cda)
    {
        Unit[] units = unit.uc.CheckAllCollisionUnit();
        for (int i = 0; i < units.Length; i++)
        {
            // The condition is evaluated while SelectUnit points at this candidate, and SelectUnit
            // is cleared right after, whether or not the unit was added.
            SelectUnit = units[i];
            if (cda.CheckingCondition())
            {
                Add(units[i]);
            }
            SelectUnit = null;
        }
    }
    [FunctionInfo(Name = "添加关卡内所有单位", Text = "为·添加当前关卡内所有单位")]
    public void AddLevelAllUnit()
    {
        Level level = Level.GetCurrentLevel();
        // With no current level, nothing is added.
        if (level != null)
        {
            Unit[] units = level.GetAllUnit();
            for (int i = 0; i < units.Length; i++)
            {
                Add(units[i]);
            }
        }
    }
    [FunctionInfo(Name = "添加关卡内所有单位(指定条件)", Text = "为·添加当前关卡内所有符合条件的单位", Explain = "用选取单位来获取当前检测条件的目标")]
    public void AddLevelAllUnit_C(ConditionDataArray cda)
    {
        Level level = Level.GetCurrentLevel();
        if (level != null)
        {
            Unit[] units = level.GetAllUnit();
            for (int i = 0; i < units.Length; i++)
            {
                SelectUnit = units[i];
                if (cda.CheckingCondition())
                {
                    Add(units[i]);
                }
                SelectUnit = null;
            }
        }
    }
    public void Add_Array(Unit[] units)
    {
        // A null array is ignored.
        if (units == null) return;
        for (int i = 0; i < units.Length; i++)
        {
            Add(units[i]);
        }
    }

    [FunctionInfo(Name = "删除单位", Text = "从·中删除·")]
    public void Remove(Unit unit)
    {
        if (list.Contains(unit))
        {
            list.Remove(unit);
        }
    }
    public void Remove_Array(Unit[] units)
    {
        if (units == null) return;
        for (int i = 0; i < units.Length; i++)
        {
            Remove(units[i]);
        }
    }

    [FunctionInfo(Name = "清空单位组", Text = "清空·")]
    public void Clear()
    {
        list.Clear();
    }

    [FunctionInfo(Name ="单位在单位组中",Text="·在·中",Type = "R")]
    public bool Contains(Unit unit)
    {
        return list.Contains(unit);
    }
    [FunctionInfo(Name = "单位组中单位数量", Text = "·中单位数量")]
    public int GetUnitCount()
    {
        return list.Count;
    }

    [FunctionInfo(Name = "获取单位(指定下标)", Text = "从·中获取下标为·的单位")]
    public Unit GetUnit(int index)
    {
        // Out-of-range indexes are clamped rather than rejected: with three units, index -1
        // returns the first and index 5 returns the last, and an empty group returns null.
        if (list.Count <= 0) return null;
        if (index < 0) index = 0;
        else if (index > list.Count - 1) index = list.Count-1;
        return list[index];
    }
    [FunctionInfo(Name = "获取单位(随机)", Text = "从·中随机获取一个单位")]
    public Unit GetRandomUnit()
    {
        if (list.Count <= 0) return null;
        // The int overload of Random.Range excludes its upper bound, so the index is one of 0 to
        // Count-1.
        return list[UnityEngine.Random.Range(0,list.Count)];
    }
    [FunctionInfo(Name = "获取单位(第一个)", Text = "从·中获取第一个单位")]
    public Unit GetUnit_First()
    {
        if (list.Count <= 0) return null;
        return list[0];
    }
    [FunctionInfo(Name = "获取单位(最后一个)", Text = "从·中获取最后一个单位")]
    public Unit GetUnit_Last()
    {
        if (list.Count <= 0) return null;
        return list[list.Count - 1];
    }


    [FunctionInfo(Name = "选取单位组内所有单位做动作", Text = "选取·内所有单位做动作")]
    public void RunGroupAction(ActionDataArray ada)
    {
        // The flag is cleared on entry so an earlier stop does not end this run. It is checked
        // before each unit, so StopGroupAction called from inside an action ends the loop before
        // the next unit and is cleared again.
        stopGroupAction = false;
        for (int i = 0; i < list.Count; i++)
        {
            if (stopGroupAction)
            {
                stopGroupAction = false;
                break;
            }
            // Null or destroyed entries are removed in place, and stepping i back makes the loop
            // revisit the index that the next unit slid into.
            if (list[i] == null)
            {
                list.RemoveAt(i);
                i--;
                continue;
            }
            SelectUnit = list[i];
            ada.Run(null);
        }
    }
    [FunctionInfo(Name = "选取单位组内所有单位做动作(逆向)", Text = "选取·内所有单位做动作(逆向)")]
    public void RunGroupAction_R(ActionDataArray ada)
    {
        stopGroupAction = false;
        for (int i = list.Count - 1; i >= 0; i--)
        {
            if (stopGroupAction)
            {
                stopGroupAction = false;
                break;
            }
            if (list[i] == null)
            {
                // When walking backwards, removing index i shifts nothing that is still to be
                // visited, so no index correction is needed.
                list.RemoveAt(i);
                continue;
            }
            SelectUnit = list[i];
            ada.Run(null);
        }
    }
    /// <summary>
    /// Static and shared by all groups: a stop request is consumed by whichever running loop reads
    /// it next, and entering any group action resets it.
    /// </summary>
    static bool stopGroupAction;
    [FunctionInfo(Name = "终止选取单位组内所有单位做动作")]
    public static void StopGroupAction()
    {
        stopGroupAction = true;
    }
}
