/*
 * A Player joins a PlayerInfo, a PlayerInput and a UnitControl, and exposes score, name and
 * respawn data to the attribute-tagged function system. Create builds the GameObject, makes an
 * input from info.keyIndex and subscribes the UnitControl handlers, so input events reach the
 * selected units. Update drives the input each frame. Static lookups use PlayerManager's list,
 * whose order sets player indices, and OnDestroy removes the player from that list. The spawn
 * setters write both the player's fields and GameData's archive, and ReSPD reads them back.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Net.Sockets;
using Newtonsoft;
using Newtonsoft.Json;

[FunctionClassInfo(Name = "玩家")]
public class Player : MonoBehaviour
{
	#region 是否读取关卡完毕
	public bool isLoadEnd = false;
	#endregion

	#region 玩家信息
	private PlayerInfo info;
    private PlayerInput input;
    public UnitControl uc;
    #endregion

    #region 方法
    [FunctionInfoAttribute(Name = "触发玩家", Type = "R")]
    public static Player triggerPlayer;
    private float score;
    private string playerName;
    private Level spawnLevel;
    private Vector2 spawnPoint;
    private GameArchiveData.SpawnPointData spd;
    private SK_SaveSpawnPoint saveSpawnPointSkill;
    private Color color = Color.red;

    [Info(Name = "添加分数", Text = "为·添加·分数")]
    public void AddScore(float score)
    {
        this.score += score;
        // The running total is published under the player name. SetScore does not publish, so the
        // resource keeps its old value until the next AddScore.
        GameResourceManager.TSetResource(GetPlayerName(), this.score); //设置资源分数
    }
    [Info(Name = "设置分数", Text = "设置·的分数为·")]
    public void SetScore(float score)
    {
        this.score = score;
    }
    [Info(Name = "分数", Text = "·的分数")]
    public float GetScore()
    {
        return score;
    }
    [FunctionInfoAttribute(Name = "是主玩家", Text = "·是主玩家", Type = "R")]
    public bool IsMainPlayer()
    {
        if (GetMainPlayer() == this)
        {
            return true;
        }
        return false;
    }
    [FunctionInfoAttribute(Name = "主玩家", Type = "R", Explain = "代表第一位玩家。单人游戏的话用这个就行了！")]
    public static Player GetMainPlayer()
    {
        // The player at index 0 of PlayerManager's list is the main player, whether or not it is
        // local.
        return GetPlayer(0);
    }
    public static Player GetLocalPlayer()
    {
        // Returns the first player whose info reports IsLocalPlayer. Non-networked players always
        // do, so with no networked players this is index 0.
        for (int i = 0; i < PlayerManager.GetInstance().list.Count; i++)
        {
            if(PlayerManager.GetInstance().list[i].GetPlayerInfo().IsLocalPlayer)
            {
                return PlayerManager.GetInstance().list[i];
            }
        }
        return null;
    }
    [FunctionInfoAttribute(Name = "通过下标获取", Text = "玩家·", Type = "R")]
    public static Player GetPlayer(int index)
    {
        // Returns null for an empty list or an index at or past Count.
        if (PlayerManager.GetInstance().list.Count <= 0 || PlayerManager.GetInstance().list.Count <= index)
        {
            return null;
        }
        return PlayerManager.GetInstance().list[index];
    }
    public static Player GetPlayer_ID(int id)
    {
        return PlayerManager.GetPlayer_ID(id);
    }
    [FunctionInfoAttribute(Name = "玩家名字", Text = "·的名字", Type = "R")]
    public string GetPlayerName()
    {
        return playerName;
    }
    [FunctionInfoAttribute(Name = "设置玩家名字", Text = "设置玩家·的名字为·")]
    public void SetPlayerName(string name)
    {
        playerName = name;
    }
    [FunctionInfoAttribute(Name = "设置玩家颜色", Text = "设置·的颜色为·")]
    public void SetPlayerColor(Color c)
    {
    }
    [FunctionInfoAttribute(Name = "玩家颜色", Type = "R")]
    public Color GetPlayerColor()
    {
        return color;
    }
    [FunctionInfoAttribute(Name = "设置重生关卡", Text = "设置·的重生关卡为·")]
    public void SetSpawnLevel(Level level)
    {
        spawnLevel = level;

		GameData gd = GameData.GetInstance();
		// Sets both the current spawn level and the initial level in the archive; ReSPD later
		// restores spawnLevel from SpawnPointLevel.
		gd.Gad.SpawnPointLevel = level;
		gd.Gad.InitLevel = level;
    }
    [FunctionInfoAttribute(Name = "重生关卡", Text = "·的重生关卡")]
    public Level GetSpawnLevel()
    {
        // When no spawn level was set, the level that is currently loaded is used.
        if (spawnLevel == null)
        {
            return LevelManager.CurrentLevel;
        }
        return spawnLevel;
    }
	[FunctionInfoAttribute(Name = "设置重生点", Text = "设置·的重生点为·")]
	public void SetSpawnPoint(Vector2 v)
    {
        spawnPoint = v;

		GameData gd = GameData.GetInstance();
		gd.Gad.SpawnPoint = v;
		gd.Gad.InitPoint = v;
    }
	[FunctionInfoAttribute(Name = "重生点", Text = "·的重生点")]
	public Vector2 GetSpawnPoint()
    {
        return spawnPoint;
    }
    public void ReSPD()
    {
        // Reloads the spawn level and point from the archive fields that the setters write;
        // spawnPointID is not read.
        spawnLevel = GameData.GetInstance().Gad.SpawnPointLevel;
        spawnPoint = GameData.GetInstance().Gad.SpawnPoint;
    }
    public void SetSPD(GameArchiveData.SpawnPointData spd)
    {
        // Data with a missing spd, levelID or pos is ignored rather than resolved.
        if(spd == null)
        {
            return;
        }
        if(spd.levelID == null)
        {
            return;
        }
        if(spd.pos == null)
        {
            return;
        }
        SetSPD(LevelManager.GetLevel(spd.levelID),spd.pos.ToVector2(),spd.id);
    }
    public void SetSPD(Level level, Vector2 pos, string id)
    {
        GameArchiveData gad = GameData.GetInstance().Gad;

        // A different checkpoint id makes the archive record the previous spawn data through
        // SetLastSPD before the setters below overwrite level, point and id.
        if (gad.spawnPointID != id)
        {
            gad.SetLastSPD();
        }

        SetSpawnLevel(level);
        SetSpawnPoint(pos);
        SetSpawnID(id);
        // spd caches the last data sent, so Multiplayer.SetSave runs only when the level id or
        // position changes. A changed id alone at the same level and position does not resend.
        if(spd == null || spd.levelID != level.ld.id || spd.pos.ToVector2() != pos)
        {
            spd = new GameArchiveData.SpawnPointData();
            spd.id = id;
            spd.levelID = level.ld.id;
            spd.pos = VectorData.Create(pos);

            Multiplayer.GetInstance().SetSave(spd);

        }
        
        

    }
    public void SetSpawnID(string id)
    {
        GameData gd = GameData.GetInstance();
        gd.Gad.spawnPointID = id;
    }
    public void SetSpawnPointSkill(SK_SaveSpawnPoint sk)
    {
        saveSpawnPointSkill = sk;
    }
    public SK_SaveSpawnPoint GetSpawnPointSkill()
    {
        return saveSpawnPointSkill;
    }
    #endregion

    #region 初始化
    public static Player Create(PlayerInfo info)
    {
        Player p = new GameObject("Player").AddComponent<Player>();
        // uc must exist before SetPlayerInput, which subscribes its handlers to the input's
        // events.
        p.uc = new UnitControl();


        p.SetPlayerInfo(info);
        PlayerInput pi = PlayerInput.Create(info.keyIndex);

        // Remote players still get a PlayerInput, but it is marked closed.
        if (!info.IsLocalPlayer)
        {
            pi.isClose = true;
        }
        
        pi.SetPlayer(p);
        
        p.SetPlayerInput(pi);


        //设置速记名字
        p.SetPlayerName(info.GetName());

        return p;
    }
    #endregion



    #region 获取玩家的基础信息

    [FunctionInfoAttribute(Name = "玩家下标", Text = "·的下标", Type = "R")]
    public int GetPlayerIndex()
    {
        // Linear search; returns -1 when this player is not in the list, for example after
        // OnDestroy has removed it.
        for (int i = 0; i < PlayerManager.GetInstance().list.Count; i++)
        {
            if(PlayerManager.GetInstance().list[i] == this)
            {
                return i;
            }
        }
        return -1;
    }
    public bool IsLocalPlayer
    {
        get
        {
            return GetPlayerInfo().IsLocalPlayer;
        }
    }
    
    public int GetPlayerID()
    {
        return GetPlayerInfo().playerID;
    }
    public PlayerInfo GetPlayerInfo()
    {
        return info;
    }
    public void SetPlayerInfo(PlayerInfo pi)
    {
        this.info = pi;
    }
    public void SetPlayerInput(PlayerInput pi)
    {
        if (pi == null)
        {
            return;
        }
        // Detaches the old input's E_Input handler so that the old input no longer reaches this
        // UnitControl's OnInput.
        if (input != null)
        {
            input.E_Input -= uc.OnInput;
        }
        input = pi;
        input.E_Input += uc.OnInput;
        input.E_InputAxis += uc.OnInputAxis;
        
    }
    public PlayerInput GetPlayerInput()
    {
        return input;
    }
    #endregion

    private void Update()
    {
        // Input is polled only here, so it advances only while this component's Update runs.
        if (input != null)
        {
            input.Update();
        }
    }

    private void OnDestroy()
    {
        PlayerManager.GetInstance().list.Remove(this);
    }

    #region 玩家控制的列表
    /// <summary>
    /// The units a player drives. canControl gates both handlers, and each handler passes the event
    /// to every unit in list order.
    /// </summary>
    public class UnitControl
    {
        public List<Unit> list = new List<Unit>();
        bool canControl = true;

        public void OpenControl()
        {
            canControl = true;
        }
        public void CloseControl()
        {
            canControl = false;
        }

        public void SelectUnit(Unit unit)
        {
            // Replaces the whole selection with this one unit.
            list.Clear();
            list.Add(unit);
        }
        public void AddUnit(Unit unit)
        {
            list.Add(unit);
        }
        public void RemoveUnit(Unit unit)
        {
            list.Remove(unit);
        }
        public void ClearUnit() {
            list.Clear();
        }
        public Unit GetUnit(int index)
        {
            // Returns null for an index at or past Count.
            if(list.Count > index)
            {
                return list[index];
            }
            return null;
        }

        public void OnInputAxis(Vector2 axis)
        {
            if (!canControl)
            {
                return;
            }
            for (int i = 0; i < list.Count; i++)
            {
                list[i].OnPlayerInputAxis(axis);
            }
        }
        public void OnInput(ControlKey ck, int type)
        {
            if (!canControl)
            {
                return;
            }
            for (int i = 0; i < list.Count; i++)
            {
                list[i].OnPlayerInput(ck, type);
            }
        }
    }
    #endregion
}
