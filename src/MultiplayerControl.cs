/*
 * Drives the online session for one game. After OpenOnline sends the client's details, Update
 * uploads the local player's recorded actions on a schedule the server sets, and OnRead dispatches
 * replies by their type tag. Incoming recordings become UnitPlayback ghosts in upList. FixedUpdate
 * runs them each physics step and removes those that stay inactive too long. Chat input is sent
 * with per-message and per-game-share cooldowns, and clicking a received message opens report or
 * administrator actions, kept in aoc until confirmed. A single NetMessage nm is reused, so every
 * send overwrites its type and data just before handing it to netManager.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// 统一用这个来控制发送的信息给多人联机
/// </summary>

public class MultiplayerControl : MonoBehaviour {
	//---游戏ID，用作唯一值来联系多人联机
	public string gameID;
	//房间ID
	public string roomID;
	/// <summary>
	/// Seconds allowed to pass while actions are pending before an upload is forced. updateTime_
	/// accumulates toward it and UpUnitRec resets it; zero or less disables this trigger.
	/// </summary>
	private float updateTime;
	private float updateTime_;
	/// <summary>
	/// Upload once the recorder reports being unchanged for longer than this; zero or less disables
	/// it.
	/// </summary>
	private float waitUpdateTime;
	//设置更新帧数
	private int updateFrame = 0;
	//设置发送文本的最小时间间隔
	private float minSendInputInfoTime = 3;
	/// <summary>
	/// Remaining chat cooldown in seconds, set to minSendInputInfoTime after a send and counted
	/// down in Update.
	/// </summary>
	private float minSendInputInfoTime_;
	//设置发送文本的最小时间间隔
	private float minSendGameInfoTime_;
	/// <summary>
	/// Cooldown after sharing the current game with the tt shortcut; minSendGameInfoTime_ holds
	/// what remains of it.
	/// </summary>
	private float minSendGameInfoTime = 60;
	//设置发送的最久未移动消息时间
	private float maxRECWaitTime;
	//设置残影玩家动画执行最久未移动时间
	private float RECWaitTime;
	//设置聊天记录信息长度
	private int maxInfoLength;
	//控制信息类
	private GameOnlineInfo goi;
	//动画记录信息类
	private UnitREC ur;
	//服务器网址
	private ServerInfo si;
	//与服务器通信
	private NetManager netManager;
	/// <summary>
	/// OpenOnline creates this message, so every sender here needs OpenOnline to have run first.
	/// </summary>
	private NetMessage nm;
	//玩家在线时的提示文本计时器
	private float openOLTextTime;
	//连接次数
	private int connectionCount = 0;
	//是否打开了网络
	private bool openOnline;
	//是否为管理员
	private bool isAdministrator;
	/// <summary>
	/// Pending moderation request, filled by OnClickSBP and read later by the confirmation
	/// callbacks SendReport, SendAOControl_Info and SendAOControl.
	/// </summary>
	private AOControl aoc;
	//用于记录其他玩家的动画记录信息
	private List<UnitPlayback> upList;
	/// <summary>
	/// Null until the first recording arrives.
	/// </summary>
	public List<UnitPlayback> UpList => upList;

	//游戏
	public static Game_Online gol;

	/// <summary>
	/// Creates the controller on a new GameObject. netManager is set here because OpenOnline sends
	/// through it.
	/// </summary>
	public static MultiplayerControl Create(ServerInfo si, NetManager nm, GameData gd){
		MultiplayerControl _mc = new GameObject("MC").AddComponent<MultiplayerControl>();

		_mc.si = si;
		_mc.netManager = nm;
		_mc.gameID = gd.gid.id;

		return _mc;
	}

	public void OpenOnline(){
		openOnline = true;

		if (ur == null) {
			// The recorder is created once and reused across repeated OpenOnline calls, with
			// useMaxRecTime turned off.
			ur = UnitREC.Create(Unit.GetPlayerUnit(), gameID, false);
			ur.useMaxRecTime = false;
		}

		// nm and goi are recreated on every call.
		nm = new NetMessage();
		goi = new GameOnlineInfo();

		//--发送记录信息
		nm.type = "[CI]";
		ClientInfo _ci = new ClientInfo();
		_ci.gameID = gameID;
		_ci.levelID = LevelManager.CurrentLevel.ld.id;
		_ci.playerID = User.GetUserID();
		_ci.playerName = User.GetUserName();
		_ci.gp = Data.GamePlatform;
		_ci.ver = Data.GetGameVer();
		nm.data = _ci;

		netManager.SendToServer(nm);
	}

	/// <summary>
	/// 游玩不提供网络服务
	/// </summary>
	public void CloseOnline(){
		// Ghosts are deleted before the flag drops, so none are left in the scene.
		ClearUnitPlayback();
		openOnline = false;
	}
	#region 用户输入信息文本
	/// <summary>
	/// 初始化事件
	/// </summary>
	private void OnEnable() {
		UI_InfoInputBox.E_OnInfoInputEnd += OnInputInfo;
	}
	/// <summary>
	/// 删除事件
	/// </summary>
	private void OnDisable() {
		UI_InfoInputBox.E_OnInfoInputEnd -= OnInputInfo;
	}
	/// <summary>
	/// 添加错误信息
	/// </summary>
	/// <param name="errorInfo"></param>
	private void AddErrorInfo(string errorInfo){
		// Removes the most recently created info line first, so the new error replaces it instead
		// of appearing beside it.
		UI_InfoPanel.UI_TextInfo lastTI = UI_InfoPanel.UI_TextInfo.lastCreatedTextInfo;
		if (lastTI != null) {
			lastTI.Remove(true);
		}
		UI_InfoPanel.AddInfo(errorInfo, -1f);
	}
	/// <summary>
	/// 在线上向服务器发送玩家输入的消息
	/// </summary>
	private void OnInputInfo(){
		if (!openOnline) {
			return;
		}

		// error is set while the chat send interval has not yet elapsed.
		string error = null;
		// A positive remaining cooldown blocks the send and reports the seconds left, formatted to
		// one decimal.
		if (minSendInputInfoTime_ > 0) {
			error = "<color=red>发送失败：</color>还需要等待<color=yellow> " + minSendInputInfoTime_.ToString("f1") + " </color>秒才能继续发送";
		}
		if (error != null) {
			AddErrorInfo(error);
			return;
		}

		if (openOnline && User.GetUserInfo() != null) {
			string inputInfo = UI_InfoInputBox.inputInfo;
			//---内容不为空
			if (inputInfo != null && inputInfo.Length > 0) {
				nm.type = "[OI]";

				// Example: with maxInfoLength 5, "hello world" becomes "hello...". Zero or less
				// means no limit.
				if (maxInfoLength > 0 && inputInfo.Length > maxInfoLength) {
					inputInfo = inputInfo.Substring(0, maxInfoLength) + "...";
				}

				OnlineInfo oi = new OnlineInfo();
				oi.playerID = User.GetUserID();
				oi.playerName = User.GetUserName();

				// 聊天消息缩写为 tt 自动发送当前游戏的信息
				if (inputInfo.Equals("tt") || inputInfo.Equals("TT")) {
					//---判断是否可以发送
					if (minSendGameInfoTime_ <= 0) {
						GameInfoData gid = GameData.GetInstance().gid;
						inputInfo = "我正在游玩 <color=yellow> " + gid.author + " </color> 创作的 <color=yellow>" + gid.name + "</color>";
						// Game info is attached only when IsBelvanexPath is false. Receivers use a
						// non-null gid to offer joining the game.
						if (!gid.IsBelvanexPath) {
							oi.gid = gid;
						}
						minSendGameInfoTime_ = minSendGameInfoTime;
					} else {
						
						error = "<color=red>推图失败：</color>还需要等待<color=yellow> " + minSendGameInfoTime_.ToString("f1") + " </color>秒才能继续发送";
						AddErrorInfo(error);
						return;
					}
				}
					
				// Administrators' messages carry a leading asterisk before the bracketed name.
				if (User.GetUserInfo().IsOLAdm()) {
					oi.content = "*[" + oi.playerName + "]: " + inputInfo;
				} else {
					oi.content = "[" + oi.playerName + "]: " + inputInfo;
				}
				//---清除之前发送的消息
				UI_InfoPanel.UI_TextInfo lastTI = UI_InfoPanel.UI_TextInfo.lastCreatedTextInfo;
				if (lastTI != null) {
					lastTI.Remove(true);
				}

				oi.roomID = roomID;
				nm.data = oi;
				netManager.SendToServer(nm);

				// The cooldown starts only after a message actually goes out; rejected or empty
				// input leaves it untouched.
				minSendInputInfoTime_ = minSendInputInfoTime;
			}
		}
	}
	/// <summary>
	/// 当点击文本冒泡
	/// </summary>
	/// <param name="ti"></param>
	private void OnClickInputInfo(UI_InfoPanel.UI_TextInfo ti){
		// Options are added in a fixed order because OnClickSBP dispatches on their index: 0
		// reports, and 1 to 3 are administrator-only.
		UI_SelectBoxPanel _sbp = UI_SelectBoxPanel.Create("聊天处理 - " + ti.text);
		_sbp.Add("举报").SetValue(ti); 
		if (isAdministrator) {
			_sbp.Add("发送消息").SetValue(ti);
			_sbp.Add("警告一次").SetValue(ti);
			_sbp.Add("账号封禁").SetValue(ti);
		}
		_sbp.AddCanacel();
		_sbp.E_OnSelect += OnClickSBP; 
	}
	/// <summary>
	/// 在聊天文本冒泡时点击选项
	/// </summary>
	/// <param name="sb"></param>
	private void OnClickSBP(UI_SelectBox sb){
		//---设置处理方式
		if (sb.GetValue() == null || !(sb.GetValue() is UI_InfoPanel.UI_TextInfo)) {
			return;
		}
		// Only bubbles whose value is an OnlineInfo, as set by OnSyncInputInfo, can be acted on.
		UI_InfoPanel.UI_TextInfo _ti = (UI_InfoPanel.UI_TextInfo)sb.GetValue();
		OnlineInfo _oi = _ti.GetValue<OnlineInfo>();
		if (_oi == null){
			return;
		}
		// A fresh request replaces any earlier one. The dialogs call back later and read this
		// field.
		aoc = new AOControl();
		aoc.id = User.GetUserID();
		aoc.name = User.GetUserName();
		aoc.targetID = _oi.playerID;
		aoc.targetName = _oi.playerName;
		aoc.targetInfo = _oi.content;
		if (sb.index == 0) {
			UI_Confirmed.Create("你确定要举报 [" + aoc.targetName + "] 吗", "请确定以下内容是否有违规\n\n" + aoc.targetInfo, SendReport);
		} else if (sb.index == 1) {
			aoc.type = "[AO_I]";
			UI_TextInputBox.Create(SendAOControl_Info, "向 [" + aoc.targetName + "] 发送系统信息", string.Empty, InputField.ContentType.Standard);
		} else if (sb.index == 2) {
			aoc.type = "[AO_W]";
			UI_Confirmed.Create("你确定要警告 [" + aoc.targetName + "] 吗", "请确定以下内容是否有违规\n\n" + aoc.targetInfo, SendAOControl);
		} else if (sb.index == 3) {
			aoc.type = "[AO_B]";
			UI_Confirmed.Create("你确定要封禁 [" + aoc.targetName + "] 吗", "请确定以下内容是否有违规\n\n" + aoc.targetInfo, SendAOControl);
		}
	}

	/// <summary>
	/// 发送举报
	/// </summary>
	private void SendReport(){
		if (aoc != null) {
			User.Report("OI", aoc.targetInfo, aoc.targetID, GameData.GetInstance().gid, aoc);
		}
	}

	/// <summary>
	/// Stores the administrator's typed text in the pending request before sending it.
	/// </summary>
	private void SendAOControl_Info(string info){
		if (aoc != null) {
			aoc.info = info;
			SendAOControl();
		}
	}
	/// <summary>
	/// Reuses nm, so it relies on OpenOnline having created it.
	/// </summary>
	private void SendAOControl(){
		if (netManager == null) {
			return;
		}

		nm.type = "[AOC]";
		nm.data = aoc;
		if (aoc != null) {
			netManager.SendToServer(nm);
		}
	}
	#endregion
	#region 事件
	/// <summary>
	/// 服务器残影信息量同步结束的时候
	/// </summary>
	private void OnSyncInfoEnd(){
		// Lets Update upload again while server sync gating is on.
		isRECInfoUpEnd = true;
	}
	#endregion
	#region 残影
	/// 是否开启接收服务器残影信息
	bool openServerRECInfoSync;
	/// <summary>
	/// 是否收到残影信息
	/// </summary>
	bool isRECInfoUpEnd;

	/// <summary>
	/// Turning gating on also marks the previous upload as acknowledged, so the first upload is not
	/// held back.
	/// </summary>
	private void SetServerRECInfoSync(bool be){
		openServerRECInfoSync = be;
		isRECInfoUpEnd = be;
	}
	#region 玩家控制，在没有关卡启动时，先直接记录残影信息
	public void OpenViewMode(){
		isViewMode = true;
	}
	public void CloseViewMode(){
		isViewMode = false;
	}
	#endregion
	#region 添加动作
	/// <summary>
	/// 当前上次同步的ID位置
	/// </summary>
	int lastSyncIndex_;
	/// <summary>
	/// 同步到服务器UnitREC记录
	/// </summary>
	private void UpUnitRec(){
		// Sends only the actions recorded since lastSyncIndex_, and sets id to the total count so
		// the next upload starts after them. Example: with 30 actions and lastSyncIndex_ 20, ten
		// are sent and lastSyncIndex_ becomes 30.
		goi.uri = UnitRECInfo.Create(User.GetUserInfo(), ur.GetURAS(lastSyncIndex_));
		goi.uri.SetAni(ur.GetUnit());
		goi.uri.id = ur.GetURAListCount();
		goi.gameID = gameID;
		goi.levelID = LevelManager.CurrentLevel.ld.id;
		Unit _unit = ur.GetUnit();
		if (_unit != null) {
			goi.pos = VectorData.Create(_unit.GetPos(0));
			if (goi.uri != null && goi.uri.uras != null && goi.uri.uras.Length > 0) {
				
				// Any missing animation, scale, lossy scale or level on the first action is filled
				// from the live unit.
				UnitRECAction ura = goi.uri.uras[0];
				if (_unit.ua != null && ura.ani == null) {
					ura.ani = _unit.ua.GetCurrentAnimationName();
				}
				if (ura.scale == null) {
					ura.scale = VectorData.Create(_unit.GetScale());
				}
				if (ura.nScale == null) {
					ura.nScale = VectorData.Create(_unit.GetUSLossyScale());
				}
				if (ura.levelID == null) {
					ura.levelID = goi.levelID;
				}
			}
		}
		lastSyncIndex_ = goi.uri.id;
		//重置时间
		updateTime_ = 0;
		//重置发送数据
		isRECInfoUpEnd = false;

		//目前这个系统没有用到，纯粹就是一边播放一边累计动作信息，导致动作信息太大，所以有断句就清理一下
		if (ur.GetURAListCount() > 1000) {
			// Clearing also resets lastSyncIndex_ to 0, so the next upload starts at the beginning
			// of the emptied list.
			ur.ClearURA();
			lastSyncIndex_ = 0;
		}
		goi.roomID = roomID;
		goi.isViewMode = isViewMode;
		nm.type = "[OL_U]";
		nm.data = goi;
		netManager.SendToServer(nm);
	}
	/// <summary>
	/// 添加玩家的记录
	/// </summary>
	/// <param name="uris"></param>
	private void OnSyncInfoEnd(UnitRECInfo[] uris){ 
		// A null batch is ignored, and the list is created on the first data that arrives.
		if (uris != null) {
			if (upList == null) {
				upList = new List<UnitPlayback>();
			}
			Add(uris);
		}
	}
	/// <summary>
	/// 添加单个玩家的记录
	/// </summary>
	/// <param name="uri"></param>
	private void OnSyncInfoEnd(UnitRECInfo uri){ 
		if (uri != null) {
			if (upList == null) {
				upList = new List<UnitPlayback>();
			}
			Add(uri);
		}
	}
	#endregion
	#region 多玩家
	/// <summary>
	/// 添加玩家
	/// </summary>
	/// <param name="uris"></param>
	private void Add(UnitRECInfo[] uris){
		for (int i = 0; i < uris.Length; i++) {
			Add(uris[i]);
		}
	}
	/// <summary>
	/// 添加玩家残影
	/// </summary>
	/// <param name="uri"></param>
	private void Add(UnitRECInfo uri){
		// Players are matched by playerID. GetUnitPlayback needs upList to exist, which both
		// OnSyncInfoEnd overloads ensure.
		UnitPlayback up = GetUnitPlayback(uri.playerID);
		if (up == null) {
			AddUnitPlayback(uri);
		} else {
			up.AddUnitRECAction(uri.uras);
			up.uri.id = uri.id;
			// A recording without a level follows the viewer's current level. One naming an
			// unknown level keeps the ghost's previous level.
			if (uri.levelID == null) {
				if (up.GetLevel() != LevelManager.CurrentLevel) {
					up.SetLevel(LevelManager.CurrentLevel);
				}
			} else {
				Level level = LevelManager.GetLevel(uri.levelID);
				if (level != null) {
					up.SetLevel(level);
				}
			}
			//---刷新等待时间
			up.noUraWaitTime = 0;
		}
		if (up != null) {
			// A positive playerOLAlpha from the extended settings sets the ghost's transparency;
			// otherwise it is fully opaque.
			if (ExtendedSetInfoData.GetInstance().playerOLAlpha > 0) {
				up.SetAlpha(ExtendedSetInfoData.GetInstance().playerOLAlpha);
			} else {
				up.SetAlpha(1);
			}
		}
	}

	/// <summary>
	/// 用玩家ID作为查询，返回返回他的残影
	/// </summary>
	/// <param name="playerID"></param>
	/// <returns></returns>
	private UnitPlayback GetUnitPlayback(string playerID){
		UnitPlayback _up;
		for (int i = 0; i < upList.Count; i++) {
			_up = upList[i];
			if (playerID.Equals(_up.uri.playerID)) {
				return _up;
			}
		}
		return null;
	}
	/// <summary>
	/// 删除UP残影
	/// </summary>
	/// <param name="up"></param>
	private void RemoveUnitPlayback(UnitPlayback up){
		upList.Remove(up);
		up.Delete();
	}
	/// <summary>
	/// 清理UP
	/// </summary>
	private void ClearUnitPlayback(){
		if (upList == null) {
			return;
		}

		// The increment and decrement cancel out, so each pass deletes and removes index 0 until
		// the list is empty.
		for (int i = 0; i < upList.Count; i++, i--) {
			upList[i].Delete();
			upList.RemoveAt(i);
		}
	}
	/// <summary>
	/// 创建一个UP残影
	/// </summary>
	/// <param name="uri"></param>
	private void AddUnitPlayback(UnitRECInfo uri){
		// autoDelete is turned off, so removal is left to this class's timeouts and
		// ClearUnitPlayback.
		UnitPlayback up = UnitPlayback.Create(uri);
		up.uri = uri;
		upList.Add(up);
		//---取消自动删除
		up.autoDelete = false;
	}
	#endregion

	private void FixedUpdate() {
		if (!openOnline) {
			return;
		}

		//---显示其他在线玩家
		if (upList != null) {
			UnitPlayback up;
			for (int i = 0; i < upList.Count; i++) {
				up = upList[i];
				// Each ghost advances one step per physics tick.
				up.Run(false);
				//---长时间没动作的玩家就会被删除
				if (maxRECWaitTime > 0 && up.noUraWaitTime > maxRECWaitTime 
					|| RECWaitTime > 0 && up.noUraWaitTime > RECWaitTime && !up.AnimationNameComparison("Idle")) {
					// && binds before ||. A ghost is removed after maxRECWaitTime whatever it
					// plays, or after RECWaitTime if it is not playing Idle. Example with limits
					// 30 and 5: a ghost idle for 10s stays, while one stuck in a run for 6s is
					// removed. i-- keeps the next ghost from being skipped.
					RemoveUnitPlayback(up);
					i--;
				}	
			}
		}
	}
	private void Update() {
		//---减少发言时间
		if (minSendInputInfoTime_ > 0) {
			// Cooldowns tick in Update even while offline.
			minSendInputInfoTime_ -= Time.deltaTime;
		}
		//---减少发言时间
		if (minSendGameInfoTime_ > 0) {
			minSendGameInfoTime_ -= Time.deltaTime;
		}

		//---同步自己与玩家行动
		if (openOnline) {
			if (ur == null) {
				return;
			}

			// With server gating on, at most one upload is outstanding until the server's
			// end-of-sync reply sets isRECInfoUpEnd again.
			if (openServerRECInfoSync) {
				if (!isRECInfoUpEnd) {
					return;
				}
			}
			//---更新玩家动画状态
			if (lastSyncIndex_ != ur.GetURAListCount()) {
				//---保证每帧最大发送
				if (updateFrame > 0 && ur.GetURAListCount() - lastSyncIndex_ >= updateFrame) {
					// Example: with updateFrame 10 and lastSyncIndex_ 20, an upload goes out once
					// the recorder holds 30 actions.
					UpUnitRec();
					//---当状态几秒内都不发生改变时，发送信息，目的是为了让初始化状态时发送一次信息，不然可能会出现人物判断在空中而不是判断在地面的 IdleToOL 动作
				} else if (waitUpdateTime > 0 && ur.GetWaitTime() > waitUpdateTime) {
					UpUnitRec();
					//---当在经过一段时间后，必须同步状态
				} else if (updateTime > 0 && updateTime_ < updateTime) {
					// Time counts only while actions are pending. Reaching updateTime sends them,
					// and UpUnitRec resets the counter.
					updateTime_ += Time.deltaTime;
					if (updateTime_ >= updateTime) {
						UpUnitRec();
					}
				}
			//---没有任何实质性的行动更改时，
			} else if (isViewMode) {
				// In view mode with nothing new, the state is resent every viewModeUpdateTime
				// seconds.
				viewModeUpdateTime_ += Time.deltaTime;
				if (viewModeUpdateTime_ >= viewModeUpdateTime) {
					viewModeUpdateTime_ = 0;
					UpUnitRec();
				}
			}
		}
	}
	float viewModeUpdateTime = 1f;
	float viewModeUpdateTime_;
	//是否为浏览模式
	bool isViewMode;
	#endregion
	#region 处理返回
	public void OnRead(NetCallbackInfo nci){
		// Replies are told apart by their type tag, and unknown tags are ignored.
		if (nci.type.Equals("[S]")) {
			UnitRECInfo _infos = nci.GetData<UnitRECInfo>();
			OnSyncInfoEnd(_infos);

		} else if (nci.type.Equals("[SE]")) {
			OnSyncInfoEnd();

		} else if (nci.type.Equals("[SI]")) {
			SyncInfo si = nci.GetData<SyncInfo>();
			updateFrame = si.updateFrame;
			updateTime = si.updateTime;
			waitUpdateTime = si.waitUpdateTime;
			RECWaitTime = si.RECWaitTime;
			maxRECWaitTime = si.maxRECWaitTime;
			maxInfoLength = si.maxInfoLength;
			isAdministrator = si.isAdministrator;
			// The user's own administrator flag sets isAdministrator even when the server's
			// settings leave it false.
			if (!isAdministrator && User.GetUserInfo() != null && User.GetUserInfo().IsOLAdm()) {
				isAdministrator = true;
			}

			SetServerRECInfoSync(si.openServerRECInfoSync);

		} else if (nci.type.Equals("[I]")) {
			OnSyncInputInfo(nci);
		}
	}

	/// <summary>
	/// 当同步到玩家发送的文本
	/// </summary>
	/// <param name="nci"></param>
	private void OnSyncInputInfo(NetCallbackInfo nci){
		OnlineInfo _oi = nci.GetData<OnlineInfo>();
		if (_oi != null) {
			UI_InfoPanel.UI_TextInfo _ti = UI_InfoPanel.AddInfo(_oi.content, -1f);
			// A missing playerID marks a system message. It gets no type and no moderation click.
			if (_oi.playerID == null) {
				_oi.playerID = "System";
			}
			if (_oi.playerID != "System") {
				_ti.SetType("I");
			}
			_ti.SetValue(_oi);
			_ti.SetTime(7f);
			//你不知道对方的游戏ID的话就取消跳转
			if (_oi.gid != null) {
				// Messages carrying game info get a join hint and open that game on click instead
				// of the moderation menu.
				_ti.Set(_oi.content + " - (<color=red>点击加入游戏</color>)", -1f);
				_ti.SetCallback(JoinGame);
			} else {
				if (_oi.playerID != "System") {
					_ti.SetCallback(OnClickInputInfo);
				}
			}
		}
	}
	/// <summary>
	/// 加入其他玩家的游戏
	/// </summary>
	/// <param name="ti"></param>
	private void JoinGame(UI_InfoPanel.UI_TextInfo ti){
		OnlineInfo _oi = ti.GetValue<OnlineInfo>();
		if (_oi != null && _oi.gid != null) {
			Game.LoadGame(_oi.gid.id);
		}
	}
	#endregion

	//在线同步信息
	public class GameOnlineInfo{
		/// <summary>
		/// 关卡ID
		/// </summary>
		public string levelID;
		/// <summary>
		/// 游戏ID
		/// </summary>
		public string gameID;
		/// <summary>
		/// 房间ID
		/// </summary>
		public string roomID;
		/// <summary>
		/// Position of the local unit at upload time.
		/// </summary>
		public VectorData pos;
		/// <summary>
		/// Built from the user info and the actions recorded since the previous upload.
		/// </summary>
		public UnitRECInfo uri;
		//是否为浏览模式
		public bool isViewMode;
	}
	//服务器信息
	class SyncInfo{
		/// <summary>
		/// Settings from the [SI] reply, copied into the matching controller fields. A zero value
		/// turns the matching upload trigger, timeout or length limit off.
		/// </summary>
		public float waitUpdateTime; 
		public float updateTime; 
		public int updateFrame; 
		public bool openServerRECInfoSync; 
		public float maxRECWaitTime; 
		public float RECWaitTime; 
		public int maxInfoLength; 
		public bool isAdministrator;
	}
	//发送客户端信息
	class ClientInfo{
		/// <summary>
		/// Sent once by OpenOnline to register the client's game, level, version and platform.
		/// </summary>
		public string playerName;
		public string playerID;
		public string gameID;
		public string levelID;
		public float ver;
		public GamePlatform gp;
	}
	//文本信息
	class OnlineInfo{
		/// <summary>
		/// Chat payload in both directions; gid is set only when a game is shared.
		/// </summary>
		public string roomID;
		public string playerName;
		public string playerID;
		public string content;
		public GameInfoData gid;
	}
	//聊天处理信息
	class AOControl{
		//处理的玩家信息
		public string id;
		public string name;
		//处理的对象
		public string targetID;
		public string targetName;
		public string targetInfo;

		/// <summary>
		/// type holds the action tag set by OnClickSBP, and info holds an administrator's typed
		/// text.
		/// </summary>
		public string type;
		public string info;
	}
}
