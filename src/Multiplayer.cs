/*
 * Runs the client side of multiplayer rooms on a single persistent game object. It asks
 * ClientControl for a server address, connects a NetManager, and routes each incoming message by
 * its type tag through readInfoDic, falling back to MultiplayerControl. Room state lives in gri
 * and playerList. Creating, joining, switching level, starting and ending a round each send a
 * tagged message and register the handler that consumes the reply. Update ticks the start
 * countdown, the finish deadline and the reconnect delay, and static helpers let other systems
 * read the last received message or forward custom data to room members.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Multiplayer : MonoBehaviour
{
	/// <summary>
	/// Message type tags; an incoming message reaches a handler here only if its type equals one of
	/// these strings exactly.
	/// </summary>
	private const string TYPE_SYSTEM_INFO = "[MP_SI]";
	private const string TYPE_INFO = "[MP_I]";
	private const string TYPE_CREATE_ROOM = "[MP_CR]";
	private const string TYPE_SET_ROOM = "[MP_SR]";
	private const string TYPE_ROOM_LIST = "[MP_RL]";
	private const string TYPE_ALL_ROOM_LIST = "[MP_ARL]";
	private const string TYPE_JOIN_ROOM = "[MP_JR]";
	private const string TYPE_ROOM_INFO = "[MP_RI]";
	private const string TYPE_EXIT_ROOM = "[MP_ER]";
	private const string TYPE_FORWARD_INFO = "[MP_FI]";
	private const string TYPE_MOVE = "[MP_MOVE]";
	private const string TYPE_START = "[MP_START]";
	private const string TYPE_WIN = "[MP_WIN]";
	private const string TYPE_OVER = "[MP_OVER]";
	private const string TYPE_SAVE = "[MP_SAVE]";
	private const string TYPE_MAIN_SAVE = "[MP_MAIN_SAVE]";
	private const string TYPE_PEN = "[MP_PEN]";
	private const string TYPE_PEX = "[MP_PEX]";
	private const string TYPE_SET_LEVEL = "[MP_SET_LEVEL]";
	private const string TYPE_KILL_PLAYER = "[MP_KILL_PLAYER]";
	
	/// <summary>
	/// One handler per message type. Registering a type again replaces its handler, and types with
	/// no entry go to MultiplayerControl instead.
	/// </summary>
	private Dictionary<string, NetManager.D_NetCallbackInfo> readInfoDic = new Dictionary<string, NetManager.D_NetCallbackInfo>();
	
	/// <summary>
	/// Run once the server connection succeeds; each Open call overwrites it.
	/// </summary>
	private Data.D_Void De_ConnectionServerEndCallback;
	
	private ServerInfo si;
	/// <summary>
	/// Set by ReConnectServer so that a successful reconnect rejoins lastGameRoomID, then cleared.
	/// </summary>
	private bool reJoinRoom;
	/// <summary>
	/// Seconds left before a reconnect attempt; Update counts it down and acts only while it is
	/// above zero.
	/// </summary>
	private float reConnectServerTime_;
	private float reConnectServerTime = 0.25f;
	/// <summary>
	/// Room and level ids of the last room entered. They survive a disconnect so the room can be
	/// rejoined, and only a completed exit clears them.
	/// </summary>
	private string lastGameRoomID;
	private string lastGameID;
	private Multiplayer.GameRoomInfo gri_;
	/// <summary>
	/// Reading this outside a game scene also drops the stored room, so every caller sees null
	/// there.
	/// </summary>
	public Multiplayer.GameRoomInfo gri { get { if (!Scene.IsGameScene) { gri_ = null; } return gri_; } set { gri_ = value; } }
	private NetManager nm;
	private MultiplayerControl mc;
	private Multiplayer_View mv;
	/// <summary>
	/// Room settings being edited or sent for creation; the object is reused across calls, so
	/// earlier edits persist.
	/// </summary>
	private Multiplayer.GameRoomInfo createGameRoomInfo;
	public const string BUTTON_CREATE_ROOM = "创建房间";
	public const string BUTTON_SET_ROOM = "设置房间";
	public const string BUTTON_SET_LEVEL = "切换关卡";
	public const string BUTTON_KILL_PLAYER = "请出玩家";
	public const string BUTTON_EXIT_ROOM = "退出房间";
	public const string BUTTON_ROOM_HELP = "帮助";
	public const string BUTTON_ROOM_INFO = "房间信息";
	public const string BUTTON_GOTO_POS = "跳转坐标";
	public const string BUTTON_START = "开始游戏";
	public const string BUTTON_START_CURRENT = "开始游戏(当前位置)";
	public const string BUTTON_RL = "查看排行榜";
	public const string BUTTON_ENTER_VIEW = "进入观看模式";
	public const string BUTTON_EXIT_VIEW = "退出观看模式";
	/// <summary>
	/// Valid only after SetGameRoomInfo has created mc.
	/// </summary>
	public List<UnitPlayback> UnitPlaybackList { get { return mc.UpList; } }
	/// <summary>
	/// True only when a NetManager exists and reports its connection finished; used throughout as
	/// the connected check.
	/// </summary>
	private bool IsConnecting { get { return nm != null && nm.IsConnectServerEnd(); } }
	private static Multiplayer instance;
	private UI_InfoBox waitIB;
	private UI_SelectBoxPanel roomListSBP;
	private Multiplayer.GameRoomInfo lastSelectRoomInfo;
	private Data.D_Void passwordDetectionCallback;
	private string joinRoomCode;
	private GameInfo lastSelectLevel;
	/// <summary>
	/// Level data of the loaded game, or null when GameData has no instance.
	/// </summary>
	private GameInfoData gid { get { if (GameData.GetInstance() != null) { return GameData.GetInstance().gid; } return null; } }
	/// <summary>
	/// Target level and room held across a level load; OnStartGame consumes and clears both.
	/// </summary>
	private GameInfoData gotoLevelGID;
	private string gotoRoomID;
	private UI_FloatingText playerInfoFT;
	/// <summary>
	/// Raised by StartGame(NetCallbackInfo) before the restart so OnStartGame can tell a round
	/// start from an ordinary restart; it also blocks duplicate start messages.
	/// </summary>
	private bool isStartGame;
	private UI_InfoPanel.UI_TextInfo logTI;
	/// <summary>
	/// Entries stay when players leave and are flagged isExit instead, so counts must skip them.
	/// </summary>
	private List<MPlayerInfo> playerList = new List<MPlayerInfo>();
	private UI_FloatingText roomInfoFT;
	public bool isGoToSPD;
	private GameArchiveData.SpawnPointData lastGoToSpawnPointData;
	[FunctionInfo(Name = "开始游戏", Type = "E")]
	public static event Data.D_Void E_StartGame;
	[FunctionInfo(Name = "玩家进入房间", Type = "E")]
	public static event Data.D_Void E_OnPlayerEnter;
	[FunctionInfo(Name = "玩家离开房间", Type = "E")]
	public static event Data.D_Void E_OnPlayerExit;
	[FunctionInfo(Name = "最后接收的数据", Type = "R")]
	public static NetCallbackInfo lastNetCallbackInfo;
	[FunctionInfo(Name = "接收数据", Type = "E")]
	public static event Data.D_Void E_OnReadData;
	/// <summary>
	/// Finish results of the current round; in Team mode it is rebuilt from save counts for all
	/// players.
	/// </summary>
	private List<ClearanceInfo> ciList = new List<ClearanceInfo>();
	private bool isWin;
	private bool isOver;
	/// <summary>
	/// readinessTime is the start countdown in seconds. readinessTime_ and completionTime_ are live
	/// countdowns, each lowered by one whenever the shared one-second timer completionTime_UT runs
	/// out.
	/// </summary>
	private float readinessTime = 4f;
	private float readinessTime_;
	private float completionTime_;
	private float completionTime_UT = 1f;

	/// <summary>
	/// Lazily creates a GameObject carrying this component. After Close destroys it, Unity's null
	/// comparison makes the next call build a fresh one.
	/// </summary>
	public static Multiplayer GetInstance()
	{
		if (instance == null)
			instance = new GameObject("MP").AddComponent<Multiplayer>();
		return instance;
	}

	private void OnEnable()
	{
		// E_GameStart_Delay drives OnStartGame, which finishes every room transition after a game
		// start or restart.
		Game.E_GameStart_Delay +=  OnStartGame;
		Scene.ES_OnLoadSceneEnd += OnLoadSceneEnd;
	}

	private void OnDisable()
	{
		Game.E_GameStart_Delay -= OnStartGame;
		Scene.ES_OnLoadSceneEnd -= OnLoadSceneEnd;
	}

	/// <summary>
	/// Leaving the game scenes tears down the connection and this object.
	/// </summary>
	private void OnLoadSceneEnd()
	{
		if (!Scene.IsGameScene)
			Close();
	}

	public void AddReadInfoCallback(string type, NetManager.D_NetCallbackInfo callback)
	{
		if (readInfoDic.ContainsKey(type))
			readInfoDic[type] = callback;
		else
			readInfoDic.Add(type, callback);
	}

	/// <summary>
	/// Connects only when not already connected; if a connection exists, the callback runs at once.
	/// </summary>
	public void Open(Data.D_Void callback)
	{
		De_ConnectionServerEndCallback = callback;
		if (!IsConnecting)
			LoadMultiplayerServerInfo();
		else if (callback != null)
			callback();
	}

	/// <summary>
	/// Asks ClientControl for the multiplayer server address for the current level; the reply
	/// arrives in OnLoadMultiplayerServerInfoEnd.
	/// </summary>
	public void LoadMultiplayerServerInfo()
	{
		GameData gameData = GameData.GetInstance();
		JsonTI jsonTI = new JsonTI();
		jsonTI.type = "[MP_C]";
		if (gameData != null)
			jsonTI.gid = gameData.gid;
		ClientControl.Send(jsonTI, OnLoadMultiplayerServerInfoEnd);
	}

	private void OnLoadMultiplayerServerInfoEnd(JsonTI jti)
	{
		if (jti.si != null)
		{
			// Kept in si so later reconnects can reuse the address.
			si = jti.si;
			ConnectionServer(si);
		}
		else if (jti.error != null)
		{
			UI_InfoBox.Create("获取多人服务器信息失败！", jti.error);
		}
		else
		{
			CreateError("获取多人服务器信息失败！");
		}
	}

	/// <summary>
	/// The NetManager is created once and parented here, so it is destroyed with this object; later
	/// calls only reconnect it to si's address.
	/// </summary>
	public void ConnectionServer(ServerInfo si)
	{
		CreateLog("开始连接多人服务器");
		if (nm == null)
		{
			nm = NetManager.Create();
			nm.transform.SetParent(transform);
			nm.De_ConnectionServer += OnConnectionServerEnd;
			nm.De_Disconnect += OnDisconnect;
			// De_Read is assigned rather than added, so OnRead is its sole reader.
			nm.De_Read = OnRead;
		}
		nm.ConnectServer(si.ip, si.port);
	}

	private void OnConnectionServerEnd(NetCallbackInfo nci)
	{
		// The wait box closes before the callback runs, so a callback such as GetRoomList is not
		// blocked by its own waitIB guard.
		CloseWaitIB();
		if (nci.be)
		{
			CreateLog("连接多人服务器成功");
			AddReadInfoCallback(TYPE_SYSTEM_INFO, OnReadSystemInfo);
			if (De_ConnectionServerEndCallback != null)
				De_ConnectionServerEndCallback();
			// Rejoining happens only after an automatic reconnect has set reJoinRoom.
			if (lastGameRoomID != null && reJoinRoom)
			{
				JoinRoom(lastGameRoomID);
				reJoinRoom = false;
			}
		}
		else
			CreateError("连接多人服务器失败");
	}

	private void OnReadSystemInfo(NetCallbackInfo nci)
	{
		var ifd = nci.GetData<InfoData>();
		if (ifd != null)
			UI_InfoBox.Create(ifd.label, ifd.content);
	}

	/// <summary>
	/// When a room is open outside a running round, the room is cleared but lastGameRoomID is kept.
	/// If other players were present, a reconnect is also scheduled readinessTime seconds later (4
	/// by default).
	/// </summary>
	private void OnDisconnect(NetCallbackInfo nci)
	{
		CreateError("与多人服务器连接断开");
		if (!isStartGame && gri != null)
		{
			if (GetPlayerCount() > 1)
				reConnectServerTime_ = readinessTime;
			SetGameRoomInfo(null);
		}
	}

	private void ReConnectServer()
	{
		if (si != null && lastGameRoomID != null && !IsConnecting)
		{
			reJoinRoom = true;
			ConnectionServer(si);
		}
	}

	/// <summary>
	/// Stores the message and raises E_OnReadData before dispatch, so listeners and handlers can
	/// read it through the static getters. A registered type takes priority over
	/// MultiplayerControl.
	/// </summary>
	private void OnRead(NetCallbackInfo nci)
	{
		lastNetCallbackInfo = nci;
		if (E_OnReadData != null)
			E_OnReadData();
		if (readInfoDic.ContainsKey(nci.type))
			readInfoDic[nci.type](nci);
		else if (mc != null)
			mc.OnRead(nci);
	}

	private void CreateRoom()
	{
		CreateOrSetRoom(GameRoomInfo.GameMode.OL, false);
	}

	/// <summary>
	/// Starts from the pending settings, else the current room, else a new room named after the
	/// user. With qc true the settings go straight to OnInputRoomInfoEnd; with false an attribute
	/// editor opens and saving submits them. Nothing happens while disconnected.
	/// </summary>
	public void CreateOrSetRoom(Multiplayer.GameRoomInfo.GameMode defGM = Multiplayer.GameRoomInfo.GameMode.OL, bool qc = true)
	{
		if (IsConnecting)
		{
			if (createGameRoomInfo == null)
				createGameRoomInfo = gri;
			if (createGameRoomInfo == null)
			{
				createGameRoomInfo = new GameRoomInfo();
				createGameRoomInfo.roomID = User.GetUserName();
			}
			createGameRoomInfo.gm = defGM;
			if (qc)
				OnInputRoomInfoEnd();
			else
			{
				var oae = UI_ObjectAttributesEditor.Create();
				oae.Add(createGameRoomInfo);
				oae.E_OnSave += OnInputRoomInfoEnd;
			}
		}
	}

	private void OnInputRoomInfoEnd()
	{
		if (createGameRoomInfo == null)
			return;
		// Room names must be 1 to 20 characters, so a 21-character name is rejected here before
		// any message is sent.
		if (createGameRoomInfo.roomID == null || createGameRoomInfo.roomID.Length <= 0)
			CreateError("房间名字不能为空");
		else if (createGameRoomInfo.roomID.Length > 20)
			CreateError("房间名字不能超过20个字符");
		else
			CreateRoom(createGameRoomInfo.roomID);
	}

	private void CreateRoom(string name)
	{
		// A visible wait box means a request is outstanding, so a second create is ignored.
		if (waitIB != null)
			return;
		if (createGameRoomInfo == null)
			CreateError("创建房间失败！没有房间信息\n");
		else if (IsConnecting)
		{
			// The room is stamped with the current level and the local user as host before
			// sending; OnCreateRoomEnd handles the reply.
			createGameRoomInfo.gid = gid;
			createGameRoomInfo.mainPlayer = User.GetUserInfo();
			NetMessage nm = NetMessage.Create(TYPE_CREATE_ROOM, createGameRoomInfo);
			nm.userInfo = User.GetUserInfo();
			this.nm.SendToServer(nm);
			AddReadInfoCallback(TYPE_CREATE_ROOM, OnCreateRoomEnd);
			OpenWaitIB();
		}
		else
			CreateError("创建房间失败！没有连接到多人服务器\n");
	}

	private void OnCreateRoomEnd(NetCallbackInfo nci)
	{
		CloseWaitIB();
		if (nci.error == null)
		{
			var gri = nci.GetData<GameRoomInfo>();
			if (gri != null)
			{
				// Without a player list in the reply, the creator is the only known member.
				if (gri.players == null)
					gri.players = new UserInfo[] { User.GetUserInfo() };
				CreateLog("<color=yellow>创建房间成功</color>");
				AddGameRoomInfo(gri);
			}
			else
				CreateError("创建房间失败！- 没有房间信息");
		}
		else
		{
			CreateError("创建房间失败！- " + nci.error);
			// On failure the settings editor reopens when a room is already active, so the host
			// can adjust and resubmit.
			SetRoom();
		}
	}

	public void OpenWaitIB()
	{
		if (waitIB == null)
			waitIB = UI_InfoBox.Create("等待中...", "正在等待服务器信息...");
		// The box stays at least 5 seconds, even if the reply comes sooner.
		waitIB.SetMinShowTime(5f);
	}

	public void CloseWaitIB()
	{
		if (waitIB != null)
			waitIB.Close();
		waitIB = null;
	}

	/// <summary>
	/// Acts as a toggle: an open room panel is closed, and nothing happens while a reply is
	/// awaited. Inside a room it shows the room menu. Otherwise it requests the room list, first
	/// connecting and then calling itself again if needed.
	/// </summary>
	public void GetRoomList()
	{
		if (GameData.GetInstance() != null)
		{
			if (GameData.GetInstance().IsDeathReLoad() || GameData.GetInstance().Gatd.unOL)
			{
				UI_InfoBox.Create("无法多人游戏", "这个关卡不支持多人游戏");
				return;
			}
		}
		if (User.GetUserInfo() == null)
		{
			UI_InfoBox.Create("无法多人游戏", "当前账号未登录");
			return;
		}
		if (roomListSBP != null || waitIB != null)
		{
			if (roomListSBP != null)
				roomListSBP.Close();
			return;
		}
		if (IsConnecting)
		{
			if (gri != null)
			{
				roomListSBP = UI_SelectBoxPanel.Create("房间");
				if (gri.CanGoToPos)
					roomListSBP.Add(BUTTON_GOTO_POS).SetCallback(GoToPos);
				// Host-only actions. Start and room settings vanish once the round is locked,
				// while level switching and kicking stay.
				if (gri.IsMainPlayer())
				{
					if (!gri.isLock)
					{
						if (gri.CanStartGame)
						{
							roomListSBP.Add(BUTTON_START).SetCallback(StartGame);
							roomListSBP.Add(BUTTON_START_CURRENT).SetCallback(StartGame_Current);
						}
						roomListSBP.Add(BUTTON_SET_ROOM).SetCallback(SetRoom);
					}
					roomListSBP.Add(BUTTON_SET_LEVEL).SetCallback(SelectLevel);
					roomListSBP.Add(BUTTON_KILL_PLAYER).SetCallback(KillPlayer);
				}
				// The ranking button appears only once results exist; Init(true) keeps them at
				// round end.
				if (ciList.Count > 0)
					roomListSBP.Add(BUTTON_RL).SetCallback(GetRL);
				roomListSBP.Add(BUTTON_ROOM_INFO).SetCallback(GetRoomInfo);
				if (mv == null)
					roomListSBP.Add(BUTTON_ENTER_VIEW).SetCallback(EnterViewMode);
				else
					roomListSBP.Add(BUTTON_EXIT_VIEW).SetCallback(ExitViewMode);
				roomListSBP.Add(BUTTON_EXIT_ROOM).SetCallback(ExitRoom);
				roomListSBP.AddCanacel();
				return;
			}
			else
			{
				GameRoomInfo gri = new GameRoomInfo();
				gri.gid = gid;
				NetMessage nm = NetMessage.Create(TYPE_ROOM_LIST, gri);
				nm.userInfo = User.GetUserInfo();
				this.nm.SendToServer(nm);
				AddReadInfoCallback(TYPE_ROOM_LIST, OnGetRoomListEnd);
			}
		}
		else
			Open(() =>
				{
					GetRoomList();
				});
		// Reached both after a list request and after starting a connection; the room-menu branch
		// returns before this point.
		OpenWaitIB();
	}

	/// <summary>
	/// The reply goes straight to the caller's callback. It needs an existing NetManager but does
	/// not check the connection.
	/// </summary>
	public void GetAllRoomInfo(NetManager.D_NetCallbackInfo callback)
	{
		if (this.nm == null)
			return;
		NetMessage nm = NetMessage.Create(TYPE_ALL_ROOM_LIST, null);
		nm.userInfo = User.GetUserInfo();
		this.nm.SendToServer(nm);
		AddReadInfoCallback(TYPE_ALL_ROOM_LIST, callback);
	}

	private void OnGetRoomListEnd(NetCallbackInfo nci)
	{
		CloseWaitIB();
		GameRoomInfo[] gris = nci.GetData<GameRoomInfo[]>();
		roomListSBP = UI_SelectBoxPanel.Create("选择房间加入");
		// Reconnecting is offered only when no room is active and the last room's level is the one
		// now loaded.
		if (lastGameRoomID != null && gri == null && gid != null && gid.id == lastGameID)
			roomListSBP.Add("重连上个房间").SetCallback(OnReConnectRoom);
		roomListSBP.Add(BUTTON_ROOM_HELP).SetCallback(Help);
		// These entries carry a GameMode value, which OnSelectRoomSB turns into a quick room
		// creation; the custom entry opens the editor instead.
		roomListSBP.Add("创建OL房间").SetValue(GameRoomInfo.GameMode.OL);
		roomListSBP.Add("创建合作房间").SetValue(GameRoomInfo.GameMode.Team);
		roomListSBP.Add("创建竞速房间").SetValue(GameRoomInfo.GameMode.Racing);
		roomListSBP.Add("创建自定义房间").SetCallback(CreateRoom);
		if (gris == null || gris.Length <= 0)
		{
		}
		else
			for (int i = 0; i < gris.Length; i++)
			{
				UI_SelectBox sb = roomListSBP.Add(gris[i].GetRoomText());
				sb.SetValue(gris[i]);
				// Blue marks rooms mid-round that accept late joiners; red marks locked rooms that
				// do not.
				if (gris[i].IsRunAndCanHalfwayJoin())
					sb.SetTextColor(Color.blue);
				else if (gris[i].isLock)
					sb.SetTextColor(Color.red);
			}
		roomListSBP.AddCanacel();
		roomListSBP.E_OnSelect += OnSelectRoomSB;
	}

	private void OnReConnectRoom()
	{
		if (lastGameRoomID != null)
			JoinRoom(lastGameRoomID);
	}

	private void OnSelectRoomSB(UI_SelectBox sb)
	{
		if (sb.GetValue() is GameRoomInfo)
		{
			GameRoomInfo gri = (GameRoomInfo)sb.GetValue();
			// CanJoin fails both for a locked room without halfway joining and for a full room.
			if (!gri.CanJoin())
				CreateError("该房间已经开始了游戏，无法中途加入！");
			else
			{
				lastSelectRoomInfo = gri;
				PasswordDetection(gri, () =>
					{
						OnPasswordDetectionOK();
					});
			}
		}
		else if (sb.GetValue() is GameRoomInfo.GameMode)
		{
			CreateOrSetRoom((GameRoomInfo.GameMode)sb.GetValue());
		}
	}

	/// <summary>
	/// For rooms with a code, the user is prompted and the callback waits for the input; rooms
	/// without one run the callback at once.
	/// </summary>
	public void PasswordDetection(GameRoomInfo gri, Data.D_Void callback)
	{
		if (gri == null)
			return;
		passwordDetectionCallback = callback;
		if (gri.roomCode != null && gri.roomCode.Length > 0)
		{
			lastSelectRoomInfo = gri;
			UI_TextInputBox.Create(OnInputRoomCodeEnd, "请输入房间密码", string.Empty, InputField.ContentType.Standard);
		}
		else if (passwordDetectionCallback != null)
			passwordDetectionCallback();
	}

	/// <summary>
	/// The entered code is not compared here; it is saved in joinRoomCode and travels with the join
	/// request.
	/// </summary>
	private void OnInputRoomCodeEnd(string code)
	{
		if (lastSelectRoomInfo != null)
		{
			joinRoomCode = code;
			if (passwordDetectionCallback != null)
				passwordDetectionCallback();
		}
		else
		{
			UI_InfoBox.Create("加入房间失败", "密码输入错误");
		}
	}

	private void OnPasswordDetectionOK()
	{
		if (lastSelectRoomInfo != null)
			JoinRoom(lastSelectRoomInfo.roomID);
	}

	/// <summary>
	/// Sends the room id, the saved code and the current level. OnJoinRoomEnd receives the reply
	/// and adopts the room through AddGameRoomInfo.
	/// </summary>
	private void JoinRoom(string name)
	{
		if (IsConnecting)
		{
			Multiplayer.GameRoomInfo gri = new GameRoomInfo();
			gri.roomID = name;
			gri.roomCode = joinRoomCode;
			gri.gid = gid;
			NetMessage nm = NetMessage.Create(TYPE_JOIN_ROOM, gri);
			this.nm.SendToServer(nm);
			AddReadInfoCallback(TYPE_JOIN_ROOM, OnJoinRoomEnd);
			CreateLog("正在加入房间...");
			OpenWaitIB();
		}
		else
			CreateError("加入房间失败！没有连接到多人服务器\n");
	}

	private void OnJoinRoomEnd(NetCallbackInfo nci)
	{
		CloseWaitIB();
		if (nci.error == null)
		{
			var gri = nci.GetData<GameRoomInfo>();
			if (gri != null)
			{
				CreateLog("<color=yellow>加入房间成功</color>");
				AddGameRoomInfo(gri);
			}
			else
			{
				CreateError("加入房间失败！- 没有房间信息");
			}
		}
		else
		{
			CreateError("加入房间失败！- " + nci.error);
		}
	}

	public void Help()
	{
		UI_InfoBox.Create("关于多人模式", "<size=14>多人模式现在分为3种(OL、合作、竞速)\n\n[OL模式]\n - 显示房间内玩家影像\n\n[合作模式]\n - 开始游戏后共享存档点，按照存档数量排名\n - 不保存游戏进度，不记录通关成绩\n\n[竞速模式]\n - 开始游戏后按照通关时间排名\n - 不保存游戏进度\n\n注意：加入多人模式需要在同一关卡中</size>");
	}

	/// <summary>
	/// Lists every entry in playerList, including players flagged as exited, in a multi-select
	/// panel; OnKillPlayerEnd broadcasts the chosen entries.
	/// </summary>
	public void KillPlayer()
	{
		var panel = UI_SelectBoxPanel.Create(BUTTON_KILL_PLAYER);
		for (int i = 0; i < playerList.Count; i++)
		{
			panel.Add(playerList[i].name).SetValue(playerList[i]);
		}
		panel.OpenMultiple();
		panel.AddCanacel();
		panel.E_OnSelect_Array += OnKillPlayerEnd;
	}

	private void OnKillPlayerEnd(UI_SelectBox[] sbs)
	{
		Debug.Log(sbs);
		if (sbs == null)
			return;
		MPlayerInfo[] mpis = new MPlayerInfo[sbs.Length];
		for (int i = 0; i < sbs.Length; i++)
		{
			mpis[i] = (MPlayerInfo)sbs[i].GetValue();
		}
		SendDataToAllPlayer(TYPE_KILL_PLAYER, mpis);
	}

	/// <summary>
	/// Runs on each receiver and announces every listed name. If the local user is listed, this
	/// client leaves the room and stops announcing the rest.
	/// </summary>
	public void KillPlayer(NetCallbackInfo nci)
	{
		var mpis = nci.GetData<MPlayerInfo[]>();
		if (mpis == null)
			return;
		for (int i = 0; i < mpis.Length; i++)
		{
			UI_InfoPanel.AddInfo(mpis[i].name + " <color=red>被请出了游戏！</color>", -1);
			if (mpis[i].id == User.GetUserID())
			{
				ExitRoom();
				return;
			}
		}
	}

	public void SetRoom()
	{
		if (gri != null)
		{
			CreateOrSetRoom(gri.gm, false);
		}
	}

	private void OnSetRoomEnd(NetCallbackInfo nci)
	{
		CloseWaitIB();
		var gri = nci.GetData<GameRoomInfo>();
		if (gri != null)
			SetGameRoomInfo(gri);
	}

	public void SelectLevel()
	{
		var gfsp = UI_GameDisplayPanel.Create(OnSelectLevelEnd);
	}

	/// <summary>
	/// The host's choice is remembered in lastSelectLevel, and its level data is broadcast to the
	/// room.
	/// </summary>
	private void OnSelectLevelEnd(GameInfo gi)
	{
		lastSelectLevel = gi;
		if (gi != null && gi.gid != null)
			SendDataToAllPlayer(TYPE_SET_LEVEL, gi.gid);
	}

	/// <summary>
	/// The host, who has lastSelectLevel set, loads the new level itself and stays in the room.
	/// Everyone else leaves the room, remembers its id and the new level, and is asked to follow;
	/// OnStartGame later rejoins the room when the loaded level matches.
	/// </summary>
	private void SetLevel(NetCallbackInfo nci)
	{
		if (gri == null)
			return;
		if (gri.IsMainPlayer() && lastSelectLevel != null)
		{
			SetLevel(lastSelectLevel);
			return;
		}
		gotoRoomID = gri.roomID;
		ExitRoom();
		var gid = nci.GetData<GameInfoData>();
		if (gid != null)
		{
			gotoLevelGID = gid;
			// Keeps this object through the scene load so gotoLevelGID and gotoRoomID survive
			// until OnStartGame.
			DontDestroyOnLoad(gameObject);
			var confirmed = UI_Confirmed.Create(BUTTON_SET_LEVEL, "房主将关卡切换为了\n\n<b><color=blue>[" + gid.name + "]\n作者 - " + gid.author + "</color></b>\n\n点击确定跟随关卡");
			confirmed.E_OnClickOKButton += OnSetLevel;
		}
	}

	/// <summary>
	/// Prepares the same follow-and-rejoin path for a room chosen elsewhere; rooms without level
	/// data are ignored.
	/// </summary>
	public void SetGotoRoomInfo(GameRoomInfo gri)
	{
		if (gri == null || gri.gid == null)
			return;
		gotoRoomID = gri.roomID;
		gotoLevelGID = gri.gid;
		DontDestroyOnLoad(gameObject);
	}

	private void OnSetLevel()
	{
		if (gotoLevelGID != null)
			Game.LoadGame(gotoLevelGID.id);
	}

	/// <summary>
	/// Resets round state, points the room at the new level and loads it. OnStartGame then sees
	/// lastSelectLevel and only refreshes the room.
	/// </summary>
	private void SetLevel(GameInfo gi)
	{
		if (gri == null || gi == null)
			return;
		DontDestroyOnLoad(gameObject);
		Init();
		gri.gid = gi.gid;
		lastSelectLevel = gi;
		Game.LoadGameCallback(lastSelectLevel);
	}

	/// <summary>
	/// The reply only prints a room summary through CreateGameRoomInfoLog.
	/// </summary>
	public void GetRoomInfo()
	{
		if (gri != null)
		{
			nm.SendToServer(NetMessage.Create(TYPE_ROOM_INFO, gri));
			AddReadInfoCallback(TYPE_ROOM_INFO, OnGetRoomInfoEnd);
			CreateLog("正在获取房间信息...");
			OpenWaitIB();
		}
	}

	private void OnGetRoomInfoEnd(NetCallbackInfo nci)
	{
		var gri = nci.GetData<GameRoomInfo>();
		if (gri != null)
			CreateGameRoomInfoLog(gri);
		CloseWaitIB();
	}

	private void EnterViewMode()
	{
		if (mv == null)
		{
			mv = Multiplayer_View.Create(this);
			mc.OpenViewMode();
		}
	}

	private void ExitViewMode()
	{
		if (mv != null)
		{
			mv.Delete();
			mc.CloseViewMode();
		}
	}

	/// <summary>
	/// Local room state is cleared only when the exit reply arrives in OnExitRoomEnd.
	/// </summary>
	private void ExitRoom()
	{
		if (gri != null)
		{
			nm.SendToServer(NetMessage.Create(TYPE_EXIT_ROOM, gri));
			AddReadInfoCallback(TYPE_EXIT_ROOM, OnExitRoomEnd);
			CreateLog("正在退出房间...");
		}
	}

	private void OnExitRoomEnd(NetCallbackInfo nci)
	{
		// Forgetting these ids removes the reconnect option after a deliberate exit.
		lastGameRoomID = null;
		lastGameID = null;
		SetGameRoomInfo(null);
		CreateLog("退出房间成功");
	}

	/// <summary>
	/// Counts entries not flagged as exited; with three entries of which one has left, it returns
	/// 2.
	/// </summary>
	public int GetPlayerCount()
	{
		int c = 0;
		for (int i = 0; i < playerList.Count; i++)
		{
			if (!playerList[i].isExit)
				c++;
		}
		return c;
	}

	/// <summary>
	/// Per-player round progress: saveCount counts save points credited to the player, spdList
	/// holds the distinct save points reached, and ci holds the finish result.
	/// </summary>
	public class MPlayerInfo
	{
		public ClearanceInfo ci;
		public int saveCount;
		public bool isExit;
		public GameArchiveData.SpawnPointData lastSPD;
		public List<GameArchiveData.SpawnPointData> spdList = new List<GameArchiveData.SpawnPointData>();
		public UserInfo ui;
		public static MPlayerInfo Create(UserInfo ui)
		{
			return new MPlayerInfo() { ui = ui };
		}
		public string id { get { if (ui == null) return null; return ui.id; } }
		public string name { get { if (ui == null) return null; return ui.name; } }

		public void Init()
		{
			saveCount = 0;
			ci = null;
			lastSPD = null;
			spdList.Clear();
		}
		public int GetSPDCount()
		{
			return spdList.Count;
		}

		/// <summary>
		/// A save point whose id is already listed replaces the old entry without changing lastSPD
		/// or the count. A new id, or a null id, is appended and becomes lastSPD. Reaching points
		/// A, B, A leaves two entries, with lastSPD still B.
		/// </summary>
		public void AddSpawnPointData(GameArchiveData.SpawnPointData spd)
		{
			if (spd == null)
				return;
			if (spd.id != null)
			{
				for (int i = 0; i < spdList.Count; i++)
				{
					if (spdList[i].id == spd.id)
					{
						spdList[i] = spd;
						return;
					}
				}
			}
			spdList.Add(spd);
			lastSPD = spd;
		}
	}

	public MPlayerInfo GetMPlayerInfo(string id)
	{
		for (int i = 0; i < playerList.Count; i++)
		{
			if (playerList[i].id == id)
			{
				return playerList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// After the list is updated, the message is retyped to "[I]" and fed back through OnRead.
	/// E_OnReadData therefore fires again, and MultiplayerControl receives it unless that tag is
	/// registered.
	/// </summary>
	private void OnPlayerEnter(NetCallbackInfo nci)
	{
		UserInfo ui = nci.userInfo;
		AddPlayer(ui);
		nci.type = "[I]";
		OnRead(nci);
	}

	/// <summary>
	/// A returning player's entry is revived in place; E_OnPlayerEnter fires only for players not
	/// yet in the list.
	/// </summary>
	private void AddPlayer(UserInfo ui)
	{
		for (int i = 0; i < playerList.Count; i++)
		{
			if (playerList[i].id == ui.id)
			{
				playerList[i].ui = ui;
				playerList[i].isExit = false;
				UpdatePlayerInfoFT();
				return;
			}
		}
		playerList.Add(MPlayerInfo.Create(ui));
		UpdatePlayerInfoFT();
		if (E_OnPlayerEnter != null)
			E_OnPlayerEnter();
	}

	private void OnPlayerExit(NetCallbackInfo nci)
	{
		UserInfo ui = nci.userInfo;
		RemovePlayer(ui);
		nci.type = "[I]";
		OnRead(nci);
	}

	/// <summary>
	/// Flags rather than removes, so the player's progress stays for rankings; unknown ids are
	/// ignored.
	/// </summary>
	private void RemovePlayer(UserInfo ui)
	{
		for (int i = 0; i < playerList.Count; i++)
		{
			if (playerList[i].id == ui.id)
			{
				playerList[i].isExit = true;
				UpdatePlayerInfoFT();
				if (E_OnPlayerExit != null)
					E_OnPlayerExit();
				return;
			}
		}
	}
	private void ClearPlayerInfo()
	{
		playerList.Clear();
		UpdatePlayerInfoFT();
	}
	private void InitPlayerInfo()
	{
		for (int i = 0; i < playerList.Count; i++)
		{
			playerList[i].Init();
		}
	}

	/// <summary>
	/// Creates the room label on first use. The text reads gri.roomID and gri.gid.name, so it needs
	/// an active room with level data. For example, room abc with 2 of 8 players on level L in OL
	/// reads abc(2/8) - L(OL), with the mode shown in red once locked.
	/// </summary>
	private void UpdateRoomInfoFT()
	{
		if (roomInfoFT == null)
		{
			roomInfoFT = UI_FloatingTextManager.CreateFloatingText(string.Empty);
			roomInfoFT.SetLevel(null);
			roomInfoFT.SetPivot(new Vector2(0.5f, 1f));
			roomInfoFT.SetScreenPos(new Vector2(0f, 0.5f));
			roomInfoFT.SetClickCallback(OnClickRoomInfoFT);
		}
		string mode = gri.roomID + "(" + GetPlayerCount() + "/" + gri.maxPlayerCount + ") - ";
		if (!gri.isLock)
			mode += gri.gid.name + "(" + gri.GetGameModeText() + ")";
		else
			mode += gri.gid.name + "<color=red>(" + gri.GetGameModeText() + ")</color>";
		roomInfoFT.SetText(mode);
	}

	/// <summary>
	/// The host can cycle an unlocked room's mode from OL to Racing to Team and back by clicking
	/// the label; each change is sent at once as a quick room update.
	/// </summary>
	private void OnClickRoomInfoFT(UI_FloatingText ft)
	{
		if (gri == null || !gri.IsMainPlayer() || gri.isLock)
			return;
		switch (gri.gm)
		{
			case GameRoomInfo.GameMode.OL: gri.gm = GameRoomInfo.GameMode.Racing; break;
			case GameRoomInfo.GameMode.Racing: gri.gm = GameRoomInfo.GameMode.Team; break;
			case GameRoomInfo.GameMode.Team: gri.gm = GameRoomInfo.GameMode.OL; break;
		}
		CreateOrSetRoom(gri.gm);
	}

	private void ClearRoomInfoFT()
	{
		if (roomInfoFT != null)
			roomInfoFT.SetText(string.Empty);
	}

	/// <summary>
	/// Sorts playerList in place, descending by save count in Team mode and by distinct save points
	/// otherwise, so other panels built from playerList follow this order too. Counts 3 and 5 give
	/// the line for [5] before the one for [3]. Finished players are bold, the host red and the
	/// local user yellow, and exited players are skipped.
	/// </summary>
	private void UpdatePlayerInfoFT()
	{
		if (gri == null)
		{
			if (playerInfoFT != null)
				playerInfoFT.SetText(string.Empty);
			return;
		}
		if (gri.gm == GameRoomInfo.GameMode.Team)
		{
			playerList.Sort((a, b) => { return b.saveCount - a.saveCount; });
		}
		else
		{
			playerList.Sort((a, b) => { return b.GetSPDCount() - a.GetSPDCount(); });
		}
		if (playerInfoFT == null)
		{
			playerInfoFT = UI_FloatingTextManager.CreateFloatingText(string.Empty);
			playerInfoFT.SetLevel(null);
			playerInfoFT.SetPivot(Vector2.one);
			playerInfoFT.SetScreenPos(new Vector2(0.5f, 0.5f));
		}
		string text = string.Empty;
		for (int i = 0; i < playerList.Count; i++)
		{
			if (playerList[i].isExit)
				continue;
			string info;
			if (gri.gm == GameRoomInfo.GameMode.Team)
				info = "[" + playerList[i].saveCount + "] - " + playerList[i].name + "\n";
			else
				info = "[" + playerList[i].GetSPDCount() + "] - " + playerList[i].name + "\n";
			if (playerList[i].ci != null)
				info = "<b>" + info + "</b>";
			if (gri.IsMainPlayer(playerList[i].id))
				info = "<color=red>" + info + "</color>";
			else if (playerList[i].id == User.GetUserID())
				info = "<color=yellow>" + info + "</color>";
			text += info;
		}
		playerInfoFT.SetText(text);
		UpdateRoomInfoFT();
	}

	private void ClearPlayerInfoFT()
	{
		if (playerInfoFT != null)
			playerInfoFT.SetText(string.Empty);
	}

	/// <summary>
	/// The host broadcasts a start with no spawn point; StartGame_Current instead sends the host's
	/// cached spawn point so everyone begins there.
	/// </summary>
	public void StartGame()
	{
		if (gri != null)
			SendDataToAllPlayer(TYPE_START, null);
	}

	public void StartGame_Current()
	{
		if (gri != null)
		{
			GameArchiveData.SpawnPointData spd = new GameArchiveData.SpawnPointData();
			spd.pos = Game.CacheGameArchiveData.spawnPoint;
			spd.levelID = Game.CacheGameArchiveData.spawnPointLevelID;
			SendDataToAllPlayer(TYPE_START, spd);
		}
	}

	/// <summary>
	/// Runs on each receiver, and for halfway joiners through StartGame(null). isStartGame blocks
	/// repeats until OnStartGame clears it. The room is locked, the world data dropped, and the
	/// game restarted in the multiplayer mode that matches the room's mode. OnStartGame finishes
	/// the setup after the restart.
	/// </summary>
	public void StartGame(NetCallbackInfo nci)
	{
		if (gri == null)
			return;
		if (isStartGame)
			return;
		isStartGame = true;
		if (nci != null)
		{
			var spd = nci.GetData<GameArchiveData.SpawnPointData>();
			gri.initSPD = spd;
		}
		else
			gri.initSPD = gri.initSPD;
		Init();
		gri.isLock = true;
		isGoToSPD = false;
		DontDestroyOnLoad(gameObject);
		GameWorld.gameWorldData = null;
		Game.Restart();
		switch (gri.gm)
		{
			case GameRoomInfo.GameMode.OL: Game.gli.gameMode = GameMode.MP_O; break;
			case GameRoomInfo.GameMode.Team: Game.gli.gameMode = GameMode.MP_T; break;
			case GameRoomInfo.GameMode.Racing: Game.gli.gameMode = GameMode.MP_R; break;
		}
		Game.gli.loadMode = GameLoadInfo.GameLoadMode.MP;
		if (GameData.GetInstance() != null)
			GameData.GetInstance().ClearNextGameInfo();
	}

	/// <summary>
	/// Settles the room after every game start in a fixed order. It refuses playback, handles a
	/// pending auto-created room, handles a level follow, and drops out when there is no room or
	/// the level differs. It then finishes a host level switch, drops out when multiplayer mode is
	/// not running, and handles a locked round. Each early case returns before saved spawn points
	/// are applied and E_StartGame fires.
	/// </summary>
	private void OnStartGame()
	{
		isGoToSPD = false;
		if (Game.gli.gameMode == GameMode.Playback)
		{
			UI_InfoBox ib = UI_InfoBox.Create("失败", "在录像回放模式下无法进入多人模式");
			return;
		}
		if (autoCreateGameRoomInfo != null)
		{
			createGameRoomInfo = autoCreateGameRoomInfo;
			autoCreateGameRoomInfo = null;
			CreateOrSetRoom(createGameRoomInfo.gm);
			return;
		}
		if (gotoLevelGID != null && gotoRoomID != null)
		{
			// Following rejoins only when the loaded level is the one the host switched to;
			// otherwise everything is closed.
			if (gid == null || gotoLevelGID.id != gid.id)
				Close();
			else
				JoinRoom(gotoRoomID);
			gotoLevelGID = null;
			gotoRoomID = null;
			return;
		}
		if (gri == null)
		{
			CreateError("没有房间信息！");
			Close();
			return;
		}
		if (gid == null || gri.gid == null || gid.id != gri.gid.id)
		{
			CreateError("关卡不匹配！");
			Close();
			return;
		}
		if (lastSelectLevel != null)
		{
			lastSelectLevel = null;
			Debug.Log(BUTTON_SET_LEVEL);
			UpdateGameRoomInfo();
			return;
		}
		if (!Game.IsMultiplayerModeRun())
		{
			Close();
			return;
		}
		if (gri != null && gri.isLock)
		{
			UpdateGameRoomInfo();
			gri.isLock = true;
			UpdatePlayerInfoFT();
			// A restart without a pending start message skips the countdown.
			if (!isStartGame)
			{
				readinessTime_ = 0f;
				return;
			}
			else
			{
				isStartGame = false;
				// The player is frozen and the countdown armed only at game time zero with
				// movement active. With readinessTime 4, Update logs 3, 2, 1 and 0 one second
				// apart, then restores movement and logs GO.
				if (Unit.GetPlayerUnit() != null && Game.GetGameTime() == 0f)
				{
					SK_PlayerControl spc = (SK_PlayerControl)Unit.GetPlayerUnit().GetSkill(typeof(SK_PlayerControl));
					if (spc != null && spc.moveActive)
					{
						UI_InfoPanel.ClearInfo();
						spc.moveActive = false;
						readinessTime_ = readinessTime;
						completionTime_UT = 1f;
					}
				}
				// Moves the player to the spawn point sent with the start message.
				if (gri.initSPD != null)
				{
					isGoToSPD = true;
					Game.MovePlayerUnitToLevel(LevelManager.GetLevel(gri.initSPD.levelID), gri.initSPD.pos.ToVector2(), 0.5f, true);
				}
			}
		}
		SetInitMSpawnPointDataArray();
		if (E_StartGame != null)
			E_StartGame();
	}

	/// <summary>
	/// The id "*" means the local user: it becomes null, which GameRoomInfo.IsMainPlayer replaces
	/// with the local user id. Returns false outside a room.
	/// </summary>
	[FunctionInfo(Name = "玩家是房主", Text = "·是房主", Explain = "玩家填*代表自己", Type = "R")]
	public static bool IsMainPlayer(string id = "*")
	{
		if (GetInstance().gri == null)
			return false;
		if (id == "*")
			id = null;
		return GetInstance().gri.IsMainPlayer(id);
	}

	[FunctionInfo(Name = "玩家是自己", Text = "ID为·的玩家是自己", Type = "R")]
	public static bool IsLocalPlayer(string id)
	{
		return User.GetUserID() == id;
	}

	public static UserInfo GetLocalPlayer()
	{
		return User.GetUserInfo();
	}

	/// <summary>
	/// The sender of the last received message, or null before any message arrives.
	/// </summary>
	public static UserInfo GetTriggerPlayer()
	{
		if (lastNetCallbackInfo == null) return null;
		return lastNetCallbackInfo.userInfo;
	}

	[FunctionInfo(Name = "触发的玩家ID", Type = "R")]
	public static string GetTriggerPlayerID()
	{
		if (GetTriggerPlayer() != null)
			return GetTriggerPlayer().id;
		return null;
	}

	[FunctionInfo(Name = "触发的玩家名字", Type = "R")]
	public static string GetTriggerPlayerName()
	{
		if (GetTriggerPlayer() != null)
			return GetTriggerPlayer().name;
		return null;
	}

	[FunctionInfo(Name = "自己的玩家ID", Type = "R")]
	public static string GetLocalPlayerID()
	{
		if (GetLocalPlayer() != null)
			return GetLocalPlayer().id;
		return null;
	}

	[FunctionInfo(Name = "自己的玩家名字", Type = "R")]
	public static string GetLocalPlayerName()
	{
		if (GetLocalPlayer() != null)
			return GetLocalPlayer().name;
		return null;
	}

	[FunctionInfo(Name = "最后接收的数据", Type = "R")]
	public static object GetLastReadData()
	{
		if (lastNetCallbackInfo != null)
		{
			var vd = lastNetCallbackInfo.GetData<VarData>();
			if (vd != null)
				return vd.Get(false);
		}
		return null;
	}

	[FunctionInfo(Name = "最后接收的数据(指定下标)", Text = "最后接收的数据,指定下标·", Type = "R")]
	public static object GetLastReadData_Array(int index)
	{
		if (lastNetCallbackInfo != null)
		{
			var vds = lastNetCallbackInfo.GetData<VarData[]>();
			if (vds != null)
			{
				if (index >= 0 && index < vds.Length)
					return vds[index].Get(false);
				return null;
			}
		}
		return null;
	}

	[FunctionInfo(Name = "最后接收的类型", Type = "R")]
	public static string GetLastReadType()
	{
		if (lastNetCallbackInfo != null)
		{
			return lastNetCallbackInfo.type;
		}
		return null;
	}

	[FunctionInfo(Name = "最后接收的类型比较", Text = "最后接收的类型为·", Type = "R")]
	public static bool LastReadTypeEquals(string type)
	{
		if (lastNetCallbackInfo != null)
		{
			return lastNetCallbackInfo.type == type;
		}
		return false;
	}

	[FunctionInfo(Name = "发送数据(自定义)", Text = "发送类型为·的·数据给·玩家", Explain = "玩家填All为全部玩家")]
	public static void SendInfoToPlayer_VarData(string type = "X", object value = null, string id = "All")
	{
		VarData vd = new VarData();
		vd.Set(value);
		SendInfoToPlayer(type, vd, id);
	}

	[FunctionInfo(Name = "发送多个数据(自定义)", Text = "发送类型为·变量名为·数据给·玩家", Explain = "玩家填All为全部玩家")]
	public static void SendInfoToPlayer_VarNameArray(string type = "X", string[] varNames = null, string id = "All")
	{
		if (varNames == null)
			return;
		object[] values = new object[varNames.Length];
		for (int i = 0; i < values.Length; i++)
		{
			values[i] = VarManager.GetVariableValue(varNames[i]);
		}
		SendInfoToPlayer_VarDataArray(type, values, id);
	}

	public static void SendInfoToPlayer_VarDataArray(string type = "X", object[] values = null, string id = "All")
	{
		if (values == null)
			return;
		VarData[] vds = new VarData[values.Length];
		for (int i = 0; i < values.Length; i++)
		{
			vds[i] = new VarData();
			vds[i].Set(values[i]);
		}
		SendInfoToPlayer(type, vds, id);
	}

	/// <summary>
	/// The id All becomes a null target, which SendDataToPlayer sends to the whole room; nothing is
	/// sent outside a room.
	/// </summary>
	public static void SendInfoToPlayer(string type, object value, string id)
	{
		if (id == "All")
			id = null;
		GetInstance().SendDataToPlayer(type, id, value);
	}

	public void SendDataToAllPlayer(string type, object data)
	{
		if (gri == null) return;
		SendDataToPlayer(type, null, data);
	}

	/// <summary>
	/// Every room message travels as a TYPE_FORWARD_INFO wrapper carrying the room id, inner type,
	/// target and data. The handlers registered in AddGameRoomInfo listen for those inner type
	/// tags, and nothing is sent outside a room.
	/// </summary>
	public void SendDataToPlayer(string type, string target, object data)
	{
		if (gri == null) return;
		NetMessage nm = new NetMessage();
		ForwardInfo fi = new ForwardInfo();
		fi.roomID = gri.roomID;
		fi.type = type;
		fi.data = data;
		fi.target = target;
		nm.type = TYPE_FORWARD_INFO;
		nm.data = fi;
		nm.userInfo = User.GetUserInfo();
		this.nm.SendToServer(nm);
	}
	private class ForwardInfo
	{
		public string roomID;
		public UserInfo userInfo;
		public string type;
		public string target;
		public object data;
	}

	/// <summary>
	/// Only one log line is shown at a time: the previous one is removed before the new one is
	/// added.
	/// </summary>
	public UI_InfoPanel.UI_TextInfo CreateLog(string log)
	{
		Debug.Log(log);
		if (logTI != null)
			logTI.Remove(true);
		logTI = UI_InfoPanel.AddInfo(log);
		return logTI;
	}

	public void CreateGameRoomInfoLog(GameRoomInfo gri)
	{
		string info = "\n===房间信息===";
		info += "\n房间ID - " + gri.roomID;
		if (gri.roomCode != null && gri.roomCode.Length > 0)
			info += "\n房间密码 - " + gri.roomCode;
		if (gri.mainPlayer != null)
			info += "\n房主 - " + gri.mainPlayer.name;
		info += "\n游戏模式 - " + gri.GetGameModeText();
		if (gri.gid != null)
			info += "\n关卡名字 - " + gri.gid.name;
		info += "\n房间玩家数 - " + gri.playerCount + "\n";
		CreateLog(info);
	}

	public void UpdateGameRoomInfo()
	{
		SetGameRoomInfo(gri);
	}

	/// <summary>
	/// Outside a game scene the room is forced to null, and a room for another level is exited and
	/// dropped. With a room, MultiplayerControl is created on first use and put online, and the
	/// floating labels refresh after this.gri is set, since they read it. Without one, OL mode is
	/// restored and the labels are cleared.
	/// </summary>
	public void SetGameRoomInfo(GameRoomInfo gri)
	{
		if (!Scene.IsGameScene)
			gri = null;
		else if (gri != null && gri.gid != null && gid != null && gri.gid.id != gid.id)
		{
			ExitRoom();
			gri = null;
		}
		this.gri = gri;
		if (gri != null)
		{
			// Keeping the room code lets a reconnect rejoin a protected room.
			joinRoomCode = gri.roomCode;
			UI_InfoPanel.ClearInfo();
			CreateGameRoomInfoLog(gri);
			if (mc == null)
				mc = MultiplayerControl.Create(si, nm, GameData.GetInstance());
			UpdatePlayerInfoFT();
			mc.roomID = gri.roomID;
			mc.OpenOnline();
			if (Game.GetInstance())
				Game.GetInstance().CloseOLMode();
			UpdateRoomInfoFT();
		}
		else
		{
			if (Game.GetInstance())
				Game.GetInstance().OpenOLMode();
			ClearPlayerInfoFT();
			if (mc != null)
			{
				mc.roomID = null;
				mc.CloseOnline();
			}
			ClearRoomInfoFT();
		}
	}

	/// <summary>
	/// Adopts a room returned by a create or join request, and a level version mismatch closes
	/// everything. Otherwise the ids are remembered for reconnects, the in-room handlers are
	/// registered and the player list is rebuilt from the reply. A room already mid-round starts
	/// the game locally as a halfway join, unless multiplayer mode is already running.
	/// </summary>
	public void AddGameRoomInfo(GameRoomInfo gri)
	{
		if (gri == null || gid == null || gri.gid == null)
			return;
		if (gri.gid.ver != gid.ver)
		{
			CreateError("关卡版本不一致！\n房间关卡版本：" + gri.gid.ver + "\n你的关卡版本：" + gid.ver);
			Close();
			return;
		}
		SetGameRoomInfo(gri);
		lastGameRoomID = gri.roomID;
		lastGameID = gid.id;
		AddReadInfoCallback(TYPE_MOVE, GoToSpawnPointData);
		AddReadInfoCallback(TYPE_START, StartGame);
		AddReadInfoCallback(TYPE_SET_ROOM, OnSetRoomEnd);
		AddReadInfoCallback(TYPE_WIN, OnPlayerWin);
		AddReadInfoCallback(TYPE_OVER, OnOver);
		AddReadInfoCallback(TYPE_SAVE, OnPlayerSaveSpawnPoint);
		AddReadInfoCallback(TYPE_MAIN_SAVE, OnPlayerSaveSpawnPoint);
		AddReadInfoCallback(TYPE_PEN, OnPlayerEnter);
		AddReadInfoCallback(TYPE_PEX, OnPlayerExit);
		AddReadInfoCallback(TYPE_SET_LEVEL, SetLevel);
		AddReadInfoCallback(TYPE_KILL_PLAYER, KillPlayer);
		if (gri.players != null)
		{
			ClearPlayerInfo();
			for (int i = 0; i < gri.players.Length; i++)
				AddPlayer(gri.players[i]);
		}
		if (gri.isLock && !Game.IsMultiplayerModeRun())
			StartGame(null);
		else
			SetInitMSpawnPointDataArray();
	}

	/// <summary>
	/// Applies the save points the room reported for each player without logging, then refreshes
	/// the list once and drops mspds so they are applied only once.
	/// </summary>
	private void SetInitMSpawnPointDataArray()
	{
		if (gri == null)
			return;
		if (gri.mspds != null)
		{
			for (int i = 0; i < gri.mspds.Length; i++)
			{
				var mspd = gri.mspds[i];
				Debug.Log(mspd.id + "___" + mspd.spd);
				if (mspd != null && mspd.id != null && mspd.spd != null)
				{
					var mpi = GetMPlayerInfo(mspd.id);
					Debug.Log(mpi + "___" + mspd.spd.id);
					if (mpi != null)
						SetPlayerSaveSpawnPoint(mpi, mspd.spd, true);
				}
			}
			UpdatePlayerInfoFT();
			gri.mspds = null;
		}
	}

	public class GameRoomInfo
	{
		public enum GameMode
		{
			[Info(Name = "OL")]
			OL,
			[Info(Name = "合作")]
			Team,
			[Info(Name = "竞速")]
			Racing,
		}
		[Info(Name = "房间名")]
		public string roomID;
		[Info(Name = "密码")]
		public string roomCode;
		[Info(Name = "游戏模式")]
		public GameMode gm;
		[Info(Name = "最大玩家数")]
		public int maxPlayerCount = 8;
		[Info(Name = "通关后等待时间")]
		public int completionTime = 30;

		[Info(Name = "可中途加入")]
		public bool canHalfwayJoin = true;
		public GameArchiveData.SpawnPointData initSPD;
		public bool isLock;
		public UserInfo mainPlayer;
		public GameInfoData gid;
		public int playerCount;
		public UserInfo[] players;
		public MSpawnPointData[] mspds;
		public bool NeedCode()
		{
			return roomCode != null && roomCode.Length > 0;
		}
		public string GetGameModeText()
		{
			if (gm == GameMode.OL)
				return "OL";
			else if (gm == GameMode.Racing)
				return "竞速";
			else if (gm == GameMode.Team)
				return "合作";
			return "未知";
		}
		/// <summary>
		/// Names longer than 6 characters are cut to 6 plus an ellipsis, so a room id abcdefghi
		/// shows as abcdef.... Rooms with a code get a red star prefix, and a missing level or id
		/// gives an empty string.
		/// </summary>
		public string GetRoomText()
		{
			if (gid == null || gid.name == null || roomID == null)
				return string.Empty;
			string gameName = gid.name;
			if (gameName != null && gameName.Length > 6)
				gameName = gameName.Substring(0, 6) + "...";
			string rid = roomID;
			if (rid != null && rid.Length > 6)
				rid = rid.Substring(0, 6) + "...";
			string info = gameName + "(" + GetGameModeText() + ") - " + rid + "(" + playerCount + "/" + maxPlayerCount + ")";
			if (roomCode != null && roomCode.Length > 0)
				info = "<color=red>*</color>" + info;
			try
			{
				Debug.Log(info);
			}
			catch (Exception e)
			{
				return string.Empty;
			}
			return info;
		}
		/// <summary>
		/// Jumping is allowed before a round, and during a locked round only in Team mode.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		public bool CanGoToPos
		{
			get
			{
				if (isLock)
				{
					if (gm == GameRoomInfo.GameMode.Team)
						return true;
					return false;
				}
				else return true;
			}
		}
		[Newtonsoft.Json.JsonIgnore]
		public bool CanStartGame
		{
			get
			{
				// OL rooms have no round to start.
				return !(gm == GameRoomInfo.GameMode.OL);
			}
		}
		public bool IsMaxPlayerCount()
		{
			return playerCount >= maxPlayerCount;
		}
		public bool CanJoin()
		{
			return (!isLock || canHalfwayJoin) && !IsMaxPlayerCount();
		}
		public bool IsRunAndCanHalfwayJoin()
		{
			return isLock && canHalfwayJoin;
		}
		/// <summary>
		/// A null id means the local user.
		/// </summary>
		public bool IsMainPlayer(string id = null)
		{
			if (id == null)
				id = User.GetUserID();
			if (mainPlayer != null && mainPlayer.id == id)
				return true;
			return false;
		}
	}

	public class MSpawnPointData
	{
		public string id;
		public GameArchiveData.SpawnPointData spd;
	}

	/// <summary>
	/// Registered for both TYPE_SAVE and TYPE_MAIN_SAVE; senders missing from playerList are
	/// ignored.
	/// </summary>
	private void OnPlayerSaveSpawnPoint(NetCallbackInfo nci)
	{
		if (gri == null)
			return;
		if (nci.userInfo == null)
			return;
		var mpi = GetMPlayerInfo(nci.userInfo.id);
		if (mpi == null)
			return;
		var spd = nci.GetData<GameArchiveData.SpawnPointData>();
		if (spd == null)
			return;
		SetPlayerSaveSpawnPoint(mpi, spd);
	}

	public void CreateError(string error)
	{
		if (Scene.IsGameScene)
		{
			var ti = UI_InfoPanel.AddInfo(error);
			if (ti != null)
				ti.color = Color.red;
		}
		else
			UI_InfoBox.Create("错误", error);
	}

	public void GoToSpawnPointData(NetCallbackInfo nci)
	{
		var spd = nci.GetData<GameArchiveData.SpawnPointData>();
		if (spd != null)
		{
			Unit player = Unit.GetPlayerUnit();
			if (player != null)
				Game.MovePlayerUnitToLevel(LevelManager.GetLevel(spd.levelID), spd.pos.ToVector2(), 1f, true);
		}
	}

	/// <summary>
	/// With isOver true, only the round lock and timers reset, keeping isWin, player progress and
	/// ciList for the ranking. Otherwise progress and results are wiped too.
	/// </summary>
	public void Init(bool isOver = false)
	{
		if (gri != null)
			gri.isLock = false;
		if (isOver)
			this.isOver = true;
		else
		{
			isWin = false;
			this.isOver = false;
		}
		if (!isOver)
		{
			InitPlayerInfo();
			ciList.Clear();
		}
		readinessTime_ = 0f;
		completionTime_ = 0f;
		completionTime_UT = 1f;
	}

	/// <summary>
	/// A save point unit without an [MP_SPDFT] label has not been labeled by any arrival, so it is
	/// sent as TYPE_MAIN_SAVE. A labeled unit, or no unit with that id, is sent as TYPE_SAVE, and
	/// both reach OnPlayerSaveSpawnPoint.
	/// </summary>
	public void SetSave(GameArchiveData.SpawnPointData spd)
	{
		if (gri == null)
			return;
		Unit u = UnitManager.GetInstance().GetUnit(spd.id);
		if (u != null)
		{
			UI_FloatingText ft = u.GetValue<UI_FloatingText>("[MP_SPDFT]");
			if (ft == null)
			{
				SendDataToAllPlayer(TYPE_MAIN_SAVE, spd);
				return;
			}
		}
		SendDataToAllPlayer(TYPE_SAVE, spd);
	}

	/// <summary>
	/// Always records the point on the player. The [MP_SPDFT] label on the save point unit marks
	/// the first player credited there. Only that first arrival, or any restored point when
	/// isInitSet, is labeled and counted in saveCount, and only live arrivals are logged. In a
	/// running Team round, a remote player's first arrival also runs the unit's save skill locally,
	/// muted when restoring.
	/// </summary>
	private void SetPlayerSaveSpawnPoint(MPlayerInfo pi, GameArchiveData.SpawnPointData spd, bool isInitSet = false)
	{
		pi.AddSpawnPointData(spd);
		if (spd.id != null)
		{
			Unit u = UnitManager.GetInstance().GetUnit(spd.id);
			if (u != null)
			{
				UI_FloatingText ft = u.GetValue<UI_FloatingText>("[MP_SPDFT]");
				if (ft == null || isInitSet)
				{
					if (!isInitSet)
					{
						if (u.GetLevel() == LevelManager.CurrentLevel)
							CreateLog(pi.name + " 到达了 " + spd.pos.ToVector2());
						else
							CreateLog(pi.name + " 到达了 " + u.GetLevel().GetLevelName() + "_" + spd.pos.ToVector2());
					}
					if (ft == null)
					{
						ft = UI_FloatingTextManager.CreateFloatingText(pi.name, u);
						u.AddValue("[MP_SPDFT]", ft);
						ft.SetColor(new Color(1f, 1f, 0f, 0.5f));
						ft.SetLevel(u.GetLevel());
						ft.SetValue(spd);
						ft.SetClickCallback(OnClickSPDFT);
						ft.SetOffset(new Vector2(0f, 0.5f));
						if (pi.id != User.GetUserID() && gri.gm == GameRoomInfo.GameMode.Team && Game.IsMultiplayerModeRun())
						{
							SK_SaveSpawnPoint ssp = (SK_SaveSpawnPoint)u.GetSkill(typeof(SK_SaveSpawnPoint));
							if (ssp != null)
							{
								ssp.spd = spd;
								if (isInitSet)
									ssp.closeSound = true;
								ssp.Run();
								ssp.closeSound = false;
								ssp.spd = null;
							}
						}
					}
					pi.saveCount++;
				}
			}
		}
		// Restores skip this refresh because SetInitMSpawnPointDataArray refreshes once after its
		// loop.
		if (!isInitSet)
			UpdatePlayerInfoFT();
	}

	/// <summary>
	/// Lists only players who have a last save point.
	/// </summary>
	private void GoToPos()
	{
		var panel = UI_SelectBoxPanel.Create(BUTTON_GOTO_POS);
		for (int i = 0; i < playerList.Count; i++)
		{
			if (playerList[i].lastSPD != null)
				panel.Add(playerList[i].name + "最后的存档点").SetValue(playerList[i].lastSPD);
		}
		panel.AddCanacel();
		panel.E_OnSelect += OnSelectSPDSB;
	}

	private void OnSelectSPDSB(UI_SelectBox sb)
	{
		var spd = (GameArchiveData.SpawnPointData)sb.GetValue();
		if (spd != null)
			GoToSPD(spd);
	}

	/// <summary>
	/// Asks for confirmation only outside a multiplayer round and before any jump; after one jump,
	/// or during a round, it moves at once.
	/// </summary>
	private void GoToSPD(GameArchiveData.SpawnPointData spd)
	{
		lastGoToSpawnPointData = spd;
		if (!isGoToSPD && !Game.IsMultiplayerModeRun())
			UI_Confirmed.Create("你确定要跳转存档点吗？", "<color=red>[跳转存档点后将会导致]</color>\n - 游戏进度不被保存\n - 通关成绩不被记录", OnGoToSPD);
		else
			OnGoToSPD();
	}

	private void OnClickSPDFT(UI_FloatingText ft)
	{
		if (gri == null || !gri.CanGoToPos)
			return;
		var spd = ft.GetValue<GameArchiveData.SpawnPointData>();
		if (spd == null)
			return;
		GoToSPD(spd);
	}

	private void OnGoToSPD()
	{
		if (lastGoToSpawnPointData != null)
		{
			Game.MovePlayerUnitToLevel(LevelManager.GetLevel(lastGoToSpawnPointData.levelID), lastGoToSpawnPointData.pos.ToVector2(), 0.5f, true);
			isGoToSPD = true;
		}
	}

	/// <summary>
	/// Moves only when the entry carries both a level id and a position.
	/// </summary>
	private void OnClickSetSave(UI_InfoPanel.UI_TextInfo ti)
	{
		var spd = ti.GetValue<GameArchiveData.SpawnPointData>();
		if (spd != null && spd.levelID != null && spd.pos != null)
			Game.MovePlayerUnitToLevel(LevelManager.GetLevel(spd.levelID), spd.pos.ToVector2(), 0.5f, true);
	}

	/// <summary>
	/// Reports the local finish once per round. The finish time moves into t and time is zeroed,
	/// and the name and id are stamped on before broadcasting.
	/// </summary>
	public void Win(ClearanceInfo ci)
	{
		if (!isWin && gri != null)
		{
			isWin = true;
			ci.n = User.GetUserName();
			ci.u = User.GetUserID();
			ci.t = ci.time;
			ci.time = 0f;
			SendDataToAllPlayer(TYPE_WIN, ci);
		}
	}

	/// <summary>
	/// Team mode ranks by save count, so every player gets an entry with t set to saveCount; other
	/// modes list only players with a finish result.
	/// </summary>
	private void SetClearanceInfoList()
	{
		if (gri == null)
			return;
		ciList.Clear();
		for (int i = 0; i < playerList.Count; i++)
		{
			if (gri.gm == GameRoomInfo.GameMode.Team)
			{
				ClearanceInfo ci = new ClearanceInfo();
				ci.n = playerList[i].name;
				ci.u = playerList[i].id;
				ci.t = playerList[i].saveCount;
				ciList.Add(ci);
			}
			else if (playerList[i].ci != null)
				ciList.Add(playerList[i].ci);
		}
	}

	private float completionTime
	{
		get
		{
			if (gri == null) return 0f;
			return gri.completionTime;
		}
	}

	/// <summary>
	/// In a locked, unfinished round, the first Racing finish starts the deadline (completionTime,
	/// 30 seconds by default), and all active players finishing cuts it to one second. In Team mode
	/// ciList already holds every entry, exited ones included, so the first finish triggers the
	/// one-second end.
	/// </summary>
	private void OnPlayerWin(NetCallbackInfo nci)
	{
		if (gri == null || nci.userInfo == null)
			return;
		var ci = nci.GetData<ClearanceInfo>();
		if (ci != null)
		{
			var pi = GetMPlayerInfo(nci.userInfo.id);
			if (pi != null)
				pi.ci = ci;
			SetClearanceInfoList();
			UI_InfoPanel.AddInfo("<color=yellow>" + ci.n + "</color> 完成了关卡\n用时 <color=yellow>" + ci.t + "</color>\n");
			if (gri.isLock && !isOver)
			{
				if (ciList.Count >= 1 && gri.gm == GameRoomInfo.GameMode.Racing && completionTime_ <= 0f)
					completionTime_ = completionTime;
				if (ciList.Count >= GetPlayerCount())
					completionTime_ = 1f;
			}
			UpdatePlayerInfoFT();
		}
	}

	/// <summary>
	/// Orders results by ascending t: times 12 and 9 become 9 then 12, ranked 1 and 2. Team mode
	/// reverses the order so the highest save count ranks first. The ranking is shown, then
	/// Init(true) unlocks the room while keeping the results.
	/// </summary>
	private void OnOver(NetCallbackInfo nci)
	{
		if (gri == null)
			return;
		for (int i = 0; i < ciList.Count; i++)
		{
			for (int j = i + 1; j < ciList.Count; j++)
			{
				if (ciList[i].t > ciList[j].t)
				{
					ClearanceInfo ci = ciList[i];
					ciList[i] = ciList[j];
					ciList[j] = ci;
				}
			}
		}
		if (gri.gm == GameRoomInfo.GameMode.Team)
			ciList.Reverse();
		GetRL();
		Init(true);
	}

	/// <summary>
	/// Writes ranks into the ClearanceInfo objects themselves, which the players' ci entries share.
	/// </summary>
	public void GetRL()
	{
		RankingList rl = new RankingList();
		rl.cis = ciList.ToArray();
		if (rl.cis != null)
		{
			for (int i = 0; i < rl.cis.Length; i++)
			{
				rl.cis[i].r = i + 1;
			}
		}
		UI_RankingList.Create(null, rl, false);
	}

	/// <summary>
	/// The start countdown takes precedence: while it runs, the finish deadline pauses, and both
	/// share the one-second timer completionTime_UT. When the deadline reaches zero, only the host
	/// broadcasts TYPE_OVER. The reconnect delay runs independently and calls ReConnectServer once
	/// when it crosses zero.
	/// </summary>
	private void Update()
	{
		if (readinessTime_ > 0f)
		{
			completionTime_UT -= Time.deltaTime;
			if (completionTime_UT <= 0f)
			{
				readinessTime_--;
				completionTime_UT = 1;
				CreateLog("\n准备：" + (int)readinessTime_);
				if (readinessTime_ <= 0f && Unit.GetPlayerUnit() != null)
				{
					SK_PlayerControl spc = (SK_PlayerControl)Unit.GetPlayerUnit().GetSkill(typeof(SK_PlayerControl));
					if (spc != null)
					{
						spc.moveActive = true;
						Game.SetGameTime(0f);
						CreateLog("\nGO!");
					}
				}
			}
		}
		else if (completionTime_ > 0 && gri != null)
		{
			completionTime_UT -= Time.deltaTime;
			if (completionTime_UT <= 0f)
			{
				completionTime_--;
				completionTime_UT = 1f;
				CreateLog("剩余时间：" + (int)completionTime_);
				if (completionTime_ <= 0f && gri.IsMainPlayer())
					SendDataToAllPlayer(TYPE_OVER, null);
			}
		}
		if (reConnectServerTime_ > 0f)
		{
			reConnectServerTime_ -= Time.deltaTime;
			if (reConnectServerTime_ <= 0)
				ReConnectServer();
		}
	}

	/// <summary>
	/// Closes the connection, takes MultiplayerControl offline and destroys this object together
	/// with its NetManager child.
	/// </summary>
	private void Close()
	{
		if (nm != null)
			nm.Close();
		if (mc != null)
			mc.CloseOnline();
		Destroy(gameObject);
	}

	/// <summary>
	/// Keeps the settings across a load; OnStartGame then creates the room from them once and
	/// clears them.
	/// </summary>
	public void SetAutoCreateRoomInfo(GameRoomInfo gri)
	{
		autoCreateGameRoomInfo = gri;
		DontDestroyOnLoad(gameObject);
	}

	private GameRoomInfo autoCreateGameRoomInfo;
}
