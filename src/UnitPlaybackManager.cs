/*
 * Owns the active UnitPlayback ghosts: it creates them from recorded infos, fast-forwards them to
 * a start frame and steps each one on every fixed update. A live player unit can be locked onto
 * one ghost, and the left and right keys move it between ghosts in list order. Pause and UnPause
 * forward to every remaining ghost.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitPlaybackManager : MonoBehaviour {
    static UnitPlaybackManager instance = null;

    public static UnitPlaybackManager GetInstance()
    {
        if (instance == null)
        {
            // Unlike UnitManager, this object is not marked to survive scene loads.
            instance = new GameObject("UnitPlaybackManager").AddComponent<UnitPlaybackManager>();
        }
        return instance;
    }

    public static UnitPlaybackManager Create(UnitRECInfo[] uris, int frame)
    {
        // Null infos are skipped, and every created ghost is advanced to the same frame so they
        // start in step.
        for (int i = 0; i < uris.Length; i++)
        {
            if (uris[i] == null) continue;
            UnitPlayback up=UnitPlayback.Create(uris[i]);
            GetInstance().upList.Add(up);

            up.SetFrame(frame);
        }

        return GetInstance();
    }
    
    Unit playerUnit;
    List<UnitPlayback> upList = new List<UnitPlayback>();
    public void LockUnitPlayback(Unit playerUnit)
    {
        if (playerUnit == null)
        {
            return;
        }
        this.playerUnit = playerUnit;
        // The player unit is made active and invincible before being attached to the current
        // ghost; if no ghost exists yet, it is only stored.
        Game.Recovery();
        playerUnit.SetActive(true);
        SK_UnitAttribute ua=(SK_UnitAttribute)playerUnit.AddSkill(typeof(SK_UnitAttribute));
        ua.SetInvincible(true);
        if (GetCurrentUnitPlayback() != null)
        {
            GetCurrentUnitPlayback().SetAssUnit(playerUnit);
        }
    }
    UnitPlayback cup=null;
    public UnitPlayback GetCurrentUnitPlayback()
    {

        // Defaults to the first ghost when none has been chosen or the chosen one was destroyed,
        // since Unity compares destroyed objects equal to null.
        if (cup == null && upList.Count > 0)
        {
            cup = upList[0];
        }
        return cup;
    }


    private void FixedUpdate()
    {
        for (int i = 0; i < upList.Count; i++)
        {
            // Destroyed ghosts, such as those that deleted themselves at the end of their actions,
            // are pruned in place.
            if (upList[i] == null)
            {
                upList.RemoveAt(i);
                i--;
            }
            else
            {
                upList[i].Run();
            }
        }
    }
    private void Update()
    {
        if (playerUnit != null)
        {
            int key = 0;
            // Left takes precedence when both directions are held.
            if (XInput.IsPressKey(KeyCode.LeftArrow) || XInput.IsPressKey(KeyCode.A))
            {
                key = -1;
            }
            else if (XInput.IsPressKey(KeyCode.RightArrow) || XInput.IsPressKey(KeyCode.D))
            {
                key = 1;
            }
            if (key != 0)
            {
                for (int i = 0; i < upList.Count; i++)
                {
                    if (upList[i] == null)
                    {
                        upList.RemoveAt(i);
                        i--;
                    }
                }
                if (cup != null)
                {
                    cup.SetAssUnit(null);
                }
                // Selection wraps around: with three ghosts, right from the last goes to the
                // first, and left from the first goes to the last.
                for (int i = 0; i < upList.Count; i++)
                {
                    if (upList[i] == cup)
                    {
                        if (key == 1)
                        {
                            if (i < upList.Count - 1)
                            {
                                cup = upList[i + 1];
                                break;
                            }

                            cup = upList[0];
                            break;
                        }
                        else if (key == -1)
                        {
                            if (i > 0)
                            {
                                cup = upList[i - 1];
                                break;
                            }

                            cup = upList[upList.Count - 1];
                            break;
                        }
                    }
                }
                // If the previous ghost was destroyed, no entry matches it, and selection falls
                // back to the first ghost.
                if (cup == null)
                {
                    cup = GetCurrentUnitPlayback();
                }
                if (cup != null)
                {
                    cup.SetAssUnit(playerUnit);
                }
            }
        }
    }
    public void UnPause()
    {
        for (int i = 0; i < upList.Count; i++)
        {
            if (upList[i] != null)
            {
                upList[i].UnPause();
            }
        }
    }
    public void Pause()
    {
        for (int i = 0; i < upList.Count; i++)
        {
            if (upList[i] != null)
            {
                upList[i].Pause();
            }
        }
    }
}
