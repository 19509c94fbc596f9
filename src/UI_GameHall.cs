using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏大厅: the main menu's screen a custom level is started from. The level is chosen in the level
/// browser (UI_GameDisplayPanel when defOpenValue is "gdp", else UI_GameFielSelectPanel) or handed in
/// with SelectGameFileEnd, shown, and started with StartGame.
/// On a LAN the hall of the host (Open_Net) lists the players that joined and answers the discovery
/// broadcasts of UI_Net; the hall of a client (Join_Net) waits for the host to start. Starting sends
/// the level and the players to every client, and each machine loads it (GameLoadMode.Custom_Net).
/// </summary>
public class UI_GameHall : MonoBehaviour
{
    /// <summary>
    /// A LAN host as announced to UI_Net: its address and name (JSON, UDP).
    /// </summary>
    public class GameHallInfo
    {
        public string ip;
        public string name;
    }

    /// <summary>
    /// What the host sends when it starts: the level and the players.
    /// </summary>
    class HallStartInfo
    {
        public GameInfoData gid;
        public PlayerInfo[] pis;
    }

    enum HallMode
    {
        Local,
        Host,
        Client,
    }

    /// <summary>
    /// "gdp" opens the newer level browser (UI_GameDisplayPanel) the next time a level is chosen.
    /// </summary>
    public static string defOpenValue;

    public Text labelText;
    public Text gameNameText;
    public Text authorText;
    public Text describeText;
    public Image iconImage;
    public Text playerText;
    public Text infoText;
    public Button selectButton;
    public Button startButton;
    public Button closeButton;

    /// <summary>
    /// TCP port of a LAN game; UI_Net broadcasts to it (UDP) and listens for answers on
    /// DISCOVERY_REPLY_PORT.
    /// </summary>
    public const int NET_PORT = 6000;
    public const int DISCOVERY_REPLY_PORT = 6001;

    const string JOIN = "[Join]";
    const string OK_JOIN = "[OKJoin]";
    const string EXIT = "[Exit]";
    const string PLAYER_LIST = "[PlayerList]";
    const string SELECT_GAME = "[SelectGame]";
    const string LOAD_GAME = "[LoadGame]";

    private HallMode mode = HallMode.Local;
    private string lastOpenValue;
    private GameInfo gi;
    private List<PlayerInfo> players = new List<PlayerInfo>();
    private HallStartInfo pendingStart;
    private bool isAwake;

    private Thread discoveryThread;
    private Socket discoverySocket;
    private volatile bool discoveryRun;
    private string hallName;
    private string hallIP;

    private void Awake()
    {
        if (isAwake)
        {
            return;
        }
        isAwake = true;
        selectButton.onClick.AddListener(OnClickSelectButton);
        startButton.onClick.AddListener(StartGame);
        closeButton.onClick.AddListener(Close);
    }

    private void OnDisable()
    {
        StopDiscovery();
    }

    private void OnApplicationQuit()
    {
        StopDiscovery();
    }

    static NetManager NM
    {
        get { return NetManager.GetInstance(); }
    }

    #region 打开

    /// <summary>
    /// Shows the hall. While a LAN game is connected the hall keeps its LAN role.
    /// </summary>
    public void Open()
    {
        gameObject.SetActive(true);
        Awake();
        if (mode != HallMode.Local && NM.IsConnect())
        {
            return;
        }
        mode = HallMode.Local;
        players.Clear();
        SetInfo(null);
        UpdateView();
    }

    /// <summary>
    /// Opens the hall of a LAN host: this machine is the first player and answers UI_Net's
    /// discovery broadcasts.
    /// </summary>
    public void Open_Net()
    {
        gameObject.SetActive(true);
        Awake();
        mode = HallMode.Host;

        players.Clear();
        PlayerInfo host = new PlayerInfo();
        host.playerID = 0;
        host.keyIndex = 0;
        host.isHost = true;
        host.isNet = true;
        host.name = GetLocalPlayerName("主机");
        host.soketID = NM.GetNetID();
        players.Add(host);

        NM.De_Read = OnRead;
        NM.De_Disconnect = OnDisconnect;

        StartDiscovery(host.name);
        SetInfo("等待其他玩家加入...");
        UpdateView();
        SendPlayerList();
    }

    /// <summary>
    /// Opens the hall of a LAN client and tells the host this machine joined.
    /// </summary>
    public void Join_Net()
    {
        gameObject.SetActive(true);
        Awake();
        mode = HallMode.Client;
        StopDiscovery();

        NM.De_Read = OnRead;
        NM.De_Disconnect = OnDisconnect;

        SetInfo("已加入主机，等待主机开始游戏...");
        UpdateView();
        SendJoinMessage();
    }

    /// <summary>
    /// Client: asks the host to take this machine's player (the host answers "[OKJoin]").
    /// </summary>
    public void SendJoinMessage()
    {
        PlayerInfo pi = new PlayerInfo();
        pi.isNet = true;
        pi.name = GetLocalPlayerName("玩家");
        pi.soketID = NM.GetNetID();
        NM.SendToServer(NetMessage.Create(JOIN, pi));
    }

    static string GetLocalPlayerName(string def)
    {
        if (User.GetUserInfo() != null && User.GetUserInfo().name != null && User.GetUserInfo().name.Length > 0)
        {
            return User.GetUserInfo().name;
        }
        return def;
    }

    #endregion

    #region 选择游戏

    /// <summary>
    /// Opens the level browser; the chosen level comes back through SelectGameFileEnd. Only the
    /// host chooses in a LAN game.
    /// </summary>
    public void SelectGameFile()
    {
        if (mode == HallMode.Client)
        {
            SetInfo("只有主机可以选择游戏");
            return;
        }
        string open = defOpenValue;
        defOpenValue = null;
        lastOpenValue = open;
        if (open == "gdp")
        {
            UI_GameDisplayPanel.Create();
        }
        else
        {
            UI_GameFielSelectPanel.Create(SelectGameFileEnd);
        }
    }

    /// <summary>
    /// The hall's own button opens the browser the hall was opened with.
    /// </summary>
    void OnClickSelectButton()
    {
        if (defOpenValue == null)
        {
            defOpenValue = lastOpenValue;
        }
        SelectGameFile();
    }

    /// <summary>
    /// Takes the chosen level and shows it; a LAN host shows it to the clients too.
    /// </summary>
    public void SelectGameFileEnd(GameInfo gi)
    {
        if (gi == null || gi.gid == null)
        {
            return;
        }
        // The browsers reuse their GameInfo, so the hall keeps its own.
        GameInfo copy = new GameInfo();
        copy.gid = gi.gid;
        copy.egid = gi.egid;
        copy.gad = gi.gad;
        copy.icon = gi.icon;
        copy.filePath = gi.filePath;
        copy.fileName = gi.fileName;
        copy.autoUpdate = gi.autoUpdate;
        this.gi = copy;

        SetInfo(null);
        UpdateView();

        if (mode == HallMode.Host)
        {
            NM.SendAll(NetMessage.Create(SELECT_GAME, copy.gid));
        }
    }

    #endregion

    #region 开始游戏

    /// <summary>
    /// Starts the chosen level: alone through Game (downloading it first when there is no local
    /// copy), or on a LAN for every player.
    /// </summary>
    public void StartGame()
    {
        if (mode == HallMode.Client)
        {
            SetInfo("等待主机开始游戏...");
            return;
        }
        if (gi == null || gi.gid == null)
        {
            SetInfo("请先选择游戏");
            return;
        }
        if (mode == HallMode.Local)
        {
            Game.LoadGameCallback(gi);
            return;
        }

        // The host needs the level on disk before it sends it.
        if (gi.gid.LocalPath == null)
        {
            gi.gid.LoadLocalPath();
        }
        if (gi.gid.LocalPath == null)
        {
            if (gi.gid.id == null)
            {
                SetInfo("找不到该关卡的文件");
                return;
            }
            gi.gid.LocalPath = Data.ServerDownloadPath + "/AG_" + gi.gid.id;
            UI_ServerDownPanel.Create(gi.gid.id, gi.gid.LocalPath, OnDownEnd_Host);
            return;
        }

        HallStartInfo info = new HallStartInfo();
        info.gid = gi.gid;
        info.pis = players.ToArray();
        NM.SendAll(NetMessage.Create(LOAD_GAME, info));
        LoadNetGame(gi, info.pis);
    }

    void OnDownEnd_Host(UI_ServerDownPanel sdp)
    {
        StartGame();
    }

    /// <summary>
    /// Loads the level with the LAN players; NetGame starts it once every machine has loaded.
    /// </summary>
    void LoadNetGame(GameInfo gi, PlayerInfo[] pis)
    {
        StopDiscovery();
        // A level read from its folder (GameInfo.Create) holds the folder only as its full path.
        gi.gid.LocalPath = gi.gid.LocalPath ?? gi.gid.GetFileFullPath_New();
        for (int i = 0; i < pis.Length; i++)
        {
            // Each machine drives its own player with its first key layout.
            pis[i].keyIndex = 0;
        }
        PlayerInfoManager.GetInstance().SetPlayerInfoArray(pis);
        PlayerManager.gamePlayerInfoArray = pis;

        GameMode gm = GameMode.None;
        if (gi.gad != null && gi.gad.isWorldMode)
        {
            gm = GameMode.World;
        }
        Game.LoadGame(gi, GameLoadInfo.GameLoadMode.Custom_Net, gm);
    }

    /// <summary>
    /// Client: the host started; the level is read from disk, or downloaded by its id first.
    /// </summary>
    void OnLoadGame(HallStartInfo info)
    {
        if (info == null || info.gid == null || info.pis == null)
        {
            return;
        }
        players.Clear();
        players.AddRange(info.pis);
        UpdateView();

        info.gid.LoadLocalPath();
        if (info.gid.LocalPath == null)
        {
            if (info.gid.id == null)
            {
                SetInfo("本地没有该关卡，无法加入游戏");
                return;
            }
            SetInfo("下载关卡中...");
            pendingStart = info;
            UI_ServerDownPanel.Create_ID(info.gid.id, OnDownEnd_Client);
            return;
        }
        LoadNetGame(GameInfo.Create(info.gid.LocalPath), info.pis);
    }

    void OnDownEnd_Client(UI_ServerDownPanel sdp)
    {
        HallStartInfo info = pendingStart;
        pendingStart = null;
        if (info == null || !NM.IsConnect())
        {
            return;
        }
        info.gid.LocalPath = null;
        info.gid.LoadLocalPath();
        if (info.gid.LocalPath == null)
        {
            SetInfo("下载关卡失败，无法加入游戏");
            return;
        }
        LoadNetGame(GameInfo.Create(info.gid.LocalPath), info.pis);
    }

    #endregion

    #region 局域网消息

    void OnRead(NetCallbackInfo nci)
    {
        if (mode == HallMode.Host)
        {
            OnRead_Host(nci);
        }
        else if (mode == HallMode.Client)
        {
            OnRead_Client(nci);
        }
    }

    /// <summary>
    /// Host: a joining player gets the next free id (one already here by its net id keeps its
    /// own); every client then hears "[OKJoin]", the player list and the chosen level.
    /// </summary>
    void OnRead_Host(NetCallbackInfo nci)
    {
        if (nci.type == JOIN)
        {
            PlayerInfo pi = nci.GetData<PlayerInfo>();
            if (pi == null)
            {
                return;
            }
            PlayerInfo old = players.Find(p => p.soketID == pi.soketID);
            if (old != null)
            {
                old.name = pi.name;
            }
            else
            {
                pi.playerID = NextPlayerID();
                pi.isNet = true;
                pi.isHost = false;
                players.Add(pi);
                SetInfo("[" + pi.name + "] 加入了游戏");
            }
            NM.SendAll(NetMessage.Create(OK_JOIN));
            SendPlayerList();
            if (gi != null && gi.gid != null)
            {
                NM.SendAll(NetMessage.Create(SELECT_GAME, gi.gid));
            }
            UpdateView();
        }
        else if (nci.type == EXIT)
        {
            string id = nci.GetData<string>();
            PlayerInfo pi = players.Find(p => p.soketID == id && !p.isHost);
            if (pi != null)
            {
                players.Remove(pi);
                SetInfo("[" + pi.name + "] 离开了游戏");
                SendPlayerList();
                UpdateView();
            }
        }
    }

    int NextPlayerID()
    {
        int id = 0;
        while (players.Exists(p => p.playerID == id))
        {
            id++;
        }
        return id;
    }

    void SendPlayerList()
    {
        NM.SendAll(NetMessage.Create(PLAYER_LIST, players.ToArray()));
    }

    void OnRead_Client(NetCallbackInfo nci)
    {
        switch (nci.type)
        {
            case PLAYER_LIST:
                PlayerInfo[] pis = nci.GetData<PlayerInfo[]>();
                if (pis != null)
                {
                    players.Clear();
                    players.AddRange(pis);
                    UpdateView();
                }
                break;
            case SELECT_GAME:
                GameInfoData gid = nci.GetData<GameInfoData>();
                if (gid != null)
                {
                    GameInfo g = new GameInfo();
                    g.gid = gid;
                    gi = g;
                    UpdateView();
                }
                break;
            case LOAD_GAME:
                OnLoadGame(nci.GetData<HallStartInfo>());
                break;
        }
    }

    /// <summary>
    /// A client that lost the host is back on its own.
    /// </summary>
    void OnDisconnect(NetCallbackInfo nci)
    {
        if (mode == HallMode.Client)
        {
            mode = HallMode.Local;
            players.Clear();
            SetInfo("与主机的连接断开了");
            UpdateView();
        }
    }

    #endregion

    #region 局域网发现

    /// <summary>
    /// Answers UI_Net's broadcasts ("host:&lt;ip&gt;" to NET_PORT) with this hall's GameHallInfo
    /// (JSON: the "LanHost" address of the network settings, where NetManager hosts) to
    /// DISCOVERY_REPLY_PORT of the asking machine, when the settings name its address.
    /// </summary>
    void StartDiscovery(string name)
    {
        StopDiscovery();
        hallName = name;
        hallIP = ServerInfo.GetSetting("LanHost").ip;
        try
        {
            discoverySocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            discoverySocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            discoverySocket.Bind(new IPEndPoint(IPAddress.Any, NET_PORT));
        }
        catch (Exception e)
        {
            Debug.Log("局域网发现无法开启：" + e.Message);
            if (discoverySocket != null)
            {
                discoverySocket.Close();
                discoverySocket = null;
            }
            return;
        }
        discoveryRun = true;
        discoveryThread = new Thread(DiscoveryLoop);
        discoveryThread.IsBackground = true;
        discoveryThread.Start();
    }

    void DiscoveryLoop()
    {
        Socket socket = discoverySocket;
        byte[] bytes = new byte[1024];
        try
        {
            while (discoveryRun)
            {
                EndPoint ep = new IPEndPoint(IPAddress.Any, 0);
                int length = socket.ReceiveFrom(bytes, ref ep);
                string str = Encoding.UTF8.GetString(bytes, 0, length);
                if (!str.StartsWith("host:"))
                {
                    continue;
                }
                // The asker is answered at the address it came from, else at the one it named.
                IPAddress address = ((IPEndPoint)ep).Address;
                IPAddress named;
                if ((address == null || address.Equals(IPAddress.Any)) && IPAddress.TryParse(str.Substring(5), out named))
                {
                    address = named;
                }
                GameHallInfo ghi = new GameHallInfo();
                ghi.ip = hallIP;
                ghi.name = hallName;
                byte[] reply = Encoding.UTF8.GetBytes(XJson.ToJson(ghi));
                socket.SendTo(reply, new IPEndPoint(address, DISCOVERY_REPLY_PORT));
            }
        }
        catch (Exception e)
        {
            if (discoveryRun)
            {
                Debug.Log("局域网发现结束：" + e.Message);
            }
        }
    }

    void StopDiscovery()
    {
        discoveryRun = false;
        if (discoverySocket != null)
        {
            // Closing ends the blocked ReceiveFrom.
            discoverySocket.Close();
            discoverySocket = null;
        }
        discoveryThread = null;
    }

    #endregion

    #region 显示

    void UpdateView()
    {
        switch (mode)
        {
            case HallMode.Host:
                labelText.text = "游戏大厅 - 局域网主机";
                break;
            case HallMode.Client:
                labelText.text = "游戏大厅 - 局域网";
                break;
            default:
                labelText.text = "游戏大厅";
                break;
        }

        if (gi != null && gi.gid != null)
        {
            gameNameText.text = gi.gid.name;
            authorText.text = "作者：" + gi.gid.author;
            describeText.text = gi.egid != null ? gi.egid.describe : string.Empty;
            iconImage.sprite = gi.icon;
        }
        else
        {
            gameNameText.text = "未选择游戏";
            authorText.text = string.Empty;
            describeText.text = string.Empty;
            iconImage.sprite = null;
        }

        if (mode == HallMode.Local)
        {
            playerText.text = string.Empty;
        }
        else
        {
            StringBuilder sb = new StringBuilder("玩家(" + players.Count + ")：");
            for (int i = 0; i < players.Count; i++)
            {
                sb.Append(i == 0 ? " " : "，");
                sb.Append(players[i].name);
                if (players[i].isHost)
                {
                    sb.Append("[主机]");
                }
            }
            playerText.text = sb.ToString();
        }

        selectButton.gameObject.SetActive(mode != HallMode.Client);
        startButton.gameObject.SetActive(mode != HallMode.Client);
    }

    void SetInfo(string str)
    {
        infoText.text = str ?? string.Empty;
    }

    #endregion

    /// <summary>
    /// Leaves the hall; a LAN host stops hosting and a client leaves the host.
    /// </summary>
    public void Close()
    {
        if (mode == HallMode.Client && NM.IsConnect())
        {
            NM.SendToServer(NetMessage.Create(EXIT, NM.GetNetID()));
            NM.Close();
        }
        else if (mode == HallMode.Host)
        {
            NM.Close();
        }
        mode = HallMode.Local;
        StopDiscovery();
        players.Clear();
        gameObject.SetActive(false);
    }
}
