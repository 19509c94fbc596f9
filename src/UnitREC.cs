using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 单位录像
/// Records a unit every physics step as UnitRECActions (only what changed, with the time waited since the
/// previous action), which UnitPlayback plays back as a ghost. It outlives scene loads: after a reload the
/// game gives it the new player unit (SetUnit) and unpauses it; without a unit it pauses itself.
/// </summary>
public class UnitREC : MonoBehaviour
{
    /// <summary>
    /// The longest recording (seconds of game time), when useMaxRecTime.
    /// </summary>
    const float maxRecTime = 360f;

    /// <summary>
    /// The id of the recording (the game's id), by which UnitRECManager finds it.
    /// </summary>
    public string id;

    /// <summary>
    /// Recording stops at maxRecTime.
    /// </summary>
    public bool useMaxRecTime = true;

    Unit unit;
    List<UnitRECAction> uraList = new List<UnitRECAction>();
    /// <summary>
    /// Reused each step; a changed step is stored as a copy.
    /// </summary>
    UnitRECAction cura = new UnitRECAction();
    float recTime;
    float waitTime;
    bool isPause;
    bool isHide;
    bool hasAction;

    /// <summary>
    /// 创建录像: records the unit under id; with addToManager UnitRECManager.Get(id) finds it.
    /// </summary>
    public static UnitREC Create(Unit unit, string id, bool addToManager)
    {
        GameObject go = new GameObject("UnitREC");
        DontDestroyOnLoad(go);
        UnitREC ur = go.AddComponent<UnitREC>();
        ur.id = id;
        ur.SetUnit(unit);
        if (addToManager)
        {
            UnitRECManager.Add(ur);
        }
        return ur;
    }

    public Unit GetUnit()
    {
        return unit;
    }

    /// <summary>
    /// Records this unit from now on; the next step records it in full.
    /// </summary>
    public void SetUnit(Unit unit)
    {
        this.unit = unit;
        cura = new UnitRECAction();
        hasAction = false;
    }

    void Pause()
    {
        isPause = true;
    }

    public void UnPause()
    {
        isPause = false;
    }

    /// <summary>
    /// Whether the recording reached its time limit.
    /// </summary>
    public bool IsOvertime()
    {
        return useMaxRecTime && recTime >= maxRecTime;
    }

    /// <summary>
    /// The recorded time so far (a recording rebuilt from a save continues from there).
    /// </summary>
    public void SetRECTime(float time)
    {
        recTime = time;
    }

    /// <summary>
    /// Seconds since the last recorded change.
    /// </summary>
    public float GetWaitTime()
    {
        return waitTime;
    }

    public UnitRECAction[] GetURAS()
    {
        return uraList.ToArray();
    }

    /// <summary>
    /// The actions from index start on.
    /// </summary>
    public UnitRECAction[] GetURAS(int start)
    {
        if (start < 0)
        {
            start = 0;
        }
        if (start >= uraList.Count)
        {
            return new UnitRECAction[0];
        }
        return uraList.GetRange(start, uraList.Count - start).ToArray();
    }

    /// <summary>
    /// Replaces the recording (one rebuilt from a save).
    /// </summary>
    public void SetURAS(UnitRECAction[] uras)
    {
        uraList.Clear();
        if (uras != null)
        {
            for (int i = 0; i < uras.Length; i++)
            {
                if (uras[i] != null)
                {
                    uraList.Add(uras[i]);
                }
            }
        }
    }

    public int GetURAListCount()
    {
        return uraList.Count;
    }

    public void ClearURA()
    {
        uraList.Clear();
    }

    /// <summary>
    /// 删除录像
    /// </summary>
    public void Delete()
    {
        UnitRECManager.Remove(this);
        Destroy(gameObject);
    }

    private void FixedUpdate()
    {
        if (isPause)
        {
            return;
        }
        if (unit == null)
        {
            // The unit went with its scene; the game sets the new one.
            Pause();
            return;
        }
        if (IsOvertime())
        {
            return;
        }
        recTime += Time.fixedDeltaTime;
        cura.Set(unit);
        if (!hasAction || cura.pos != null || cura.rotate != null || cura.scale != null || cura.nScale != null ||
            cura.levelID != null || cura.ani != null || cura.isHide != isHide)
        {
            uraList.Add(Copy(cura, waitTime));
            isHide = cura.isHide;
            hasAction = true;
            waitTime = 0;
        }
        else
        {
            waitTime += Time.fixedDeltaTime;
        }
    }

    static UnitRECAction Copy(UnitRECAction ura, float waitTime)
    {
        UnitRECAction a = new UnitRECAction();
        a.pos = Copy(ura.pos);
        a.rotate = Copy(ura.rotate);
        a.scale = Copy(ura.scale);
        a.nScale = Copy(ura.nScale);
        a.levelID = ura.levelID;
        a.ani = ura.ani;
        a.isHide = ura.isHide;
        a.isDeath = ura.isDeath;
        a.waitTime = waitTime;
        return a;
    }

    static VectorData Copy(VectorData vd)
    {
        if (vd == null)
        {
            return null;
        }
        return new VectorData { x = vd.x, y = vd.y, z = vd.z };
    }

    private void OnDestroy()
    {
        UnitRECManager.Remove(this);
    }
}
