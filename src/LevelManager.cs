using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 关卡管理
/// Keeps the levels of the game being played (or edited) and which one is current. Only the current
/// level is active; selecting a level in the game scene makes its placed units the first time, plays its
/// music and, once the game has started, raises its level-enter event.
/// </summary>
public static class LevelManager
{
    static List<Level> levelList = new List<Level>();
    static Level currentLevel;

    /// <summary>
    /// 当前关卡 (null when there is none).
    /// </summary>
    public static Level CurrentLevel
    {
        get { return currentLevel ? currentLevel : null; }
    }

    static List<Level> Levels
    {
        get
        {
            levelList.RemoveAll(l => !l);
            return levelList;
        }
    }

    /// <summary>
    /// Makes the level of ld (not yet shown).
    /// </summary>
    public static Level CreateLevel(LevelData ld)
    {
        if (ld == null)
        {
            return null;
        }
        Level level = Level.Create(ld);
        Levels.Add(level);
        return level;
    }

    /// <summary>
    /// Makes level the current level and returns it (null keeps the current one).
    /// </summary>
    public static Level SelectLevel(Level level)
    {
        if (!level)
        {
            return CurrentLevel;
        }
        Level old = CurrentLevel;
        currentLevel = level;
        if (old && old != level)
        {
            old.gameObject.SetActive(false);
        }
        level.gameObject.SetActive(true);
        if (!Scene.IsGameScene)
        {
            return level;
        }
        if (!level.IsCreateEnd)
        {
            level.CreateAllUnit();
        }
        if (old != level)
        {
            PlayLevelMusic(level);
            if (Game.GetInstance() != null && Game.GetInstance().IsStart)
            {
                level.SendEnterLevelEvent_New();
            }
        }
        return level;
    }

    /// <summary>
    /// The level's own music (LevelData.adID), else the game's default music (defBGM).
    /// </summary>
    static void PlayLevelMusic(Level level)
    {
        GameData gd = GameData.GetInstance();
        if (gd == null)
        {
            return;
        }
        string id = level.ld != null && !string.IsNullOrEmpty(level.ld.adID) ? level.ld.adID : gd.Gatd.defBGM;
        AudioClip clip = gd.auda != null ? gd.auda.GetAudioClip(id) : MusicManager.Get(id);
        if (clip != null)
        {
            MusicManager.AddBGMusic(clip, true);
        }
    }

    /// <summary>
    /// The level of that id, or null.
    /// </summary>
    public static Level GetLevel(string id)
    {
        if (id == null)
        {
            return null;
        }
        List<Level> list = Levels;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].ld != null && list[i].ld.id == id)
            {
                return list[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The initial level (LevelData.isInit), else the first level.
    /// </summary>
    public static Level GetInitLevel()
    {
        List<Level> list = Levels;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].ld != null && list[i].ld.isInit)
            {
                return list[i];
            }
        }
        return list.Count > 0 ? list[0] : null;
    }

    public static Level[] GetAllLevel()
    {
        return Levels.ToArray();
    }

    /// <summary>
    /// Destroys every level (with its units).
    /// </summary>
    public static void Delete()
    {
        Level[] levels = Levels.ToArray();
        for (int i = 0; i < levels.Length; i++)
        {
            Object.Destroy(levels[i].gameObject);
        }
        levelList.Clear();
        currentLevel = null;
    }

    /// <summary>
    /// Opens the wall of the current level on that side (a CollisionDirection value; 0 opens them all).
    /// </summary>
    public static void CloseWall(int dir)
    {
        if (CurrentLevel)
        {
            CurrentLevel.SetWallActive(dir, false);
        }
    }
}
