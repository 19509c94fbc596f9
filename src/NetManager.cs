using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A TCP connection of the game: the LAN singleton (GetInstance) hosts a LAN game (OpenServer) or joins one
/// (ConnectServer), and Create makes one client per connection to a room or online server. Messages are NetMessage
/// objects written as one JSON line each; each line read becomes a NetCallbackInfo for De_Read. Connecting and
/// reading run on background threads; every callback runs on the main thread, from Update. Close ends everything
/// without callbacks; De_Disconnect tells of a connection that dropped on its own.
/// </summary>
public class NetManager : MonoBehaviour
{
    public delegate void D_NetCallbackInfo(NetCallbackInfo nci);

    /// <summary>
    /// Result of ConnectServer: be, error.
    /// </summary>
    public D_NetCallbackInfo De_ConnectionServer;
    /// <summary>
    /// A connection dropped: the one to the server, or on a host one client's (sk).
    /// </summary>
    public D_NetCallbackInfo De_Disconnect;
    /// <summary>
    /// One message read.
    /// </summary>
    public D_NetCallbackInfo De_Read;
    /// <summary>
    /// Result of OpenServer: be, error.
    /// </summary>
    public D_NetCallbackInfo De_OpenServer;

    const int CONNECT_TIMEOUT = 5000;
    const int SEND_TIMEOUT = 5000;

    static NetManager instance;

    static readonly JsonSerializerSettings jss = new JsonSerializerSettings()
    {
        NullValueHandling = NullValueHandling.Ignore,
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
    };

    /// <summary>
    /// One connection: to the server on a client, to one client on a host.
    /// </summary>
    class Peer
    {
        public Socket socket;
        public NetworkStream stream;
        public SocketReceive receive = new SocketReceive();
        /// <summary>
        /// The other side's end point, as this side sees it.
        /// </summary>
        public string id;
        /// <summary>
        /// This side's end point of the connection.
        /// </summary>
        public string localID;
        public int lost;
        public readonly object writeLock = new object();

        public Peer(Socket socket)
        {
            this.socket = socket;
            socket.NoDelay = true;
            socket.SendTimeout = SEND_TIMEOUT;
            stream = new NetworkStream(socket, true);
            id = EndPointText(socket.RemoteEndPoint);
            localID = EndPointText(socket.LocalEndPoint);
        }

        public void Close()
        {
            receive.Close();
            try
            {
                stream.Close();
            }
            catch (Exception)
            {
            }
        }
    }

    enum EventKind
    {
        Connected,
        ConnectFailed,
        Opened,
        OpenFailed,
        Read,
        Lost,
    }

    class NetEvent
    {
        public int generation;
        public EventKind kind;
        public Peer peer;
        public string text;
    }

    readonly ConcurrentQueue<NetEvent> events = new ConcurrentQueue<NetEvent>();
    readonly object sync = new object();
    int generation;
    bool isServer;
    bool isClient;
    Peer server;
    TcpListener listener;
    string listenID;
    readonly List<Peer> clients = new List<Peer>();

    /// <summary>
    /// The LAN connection, kept across scenes.
    /// </summary>
    public static NetManager GetInstance()
    {
        if (instance == null)
        {
            instance = new GameObject("NetManager").AddComponent<NetManager>();
            DontDestroyOnLoad(instance.gameObject);
        }
        return instance;
    }

    /// <summary>
    /// A new connection object of its own (a room or online server); it ends with its GameObject.
    /// </summary>
    public static NetManager Create()
    {
        return new GameObject("NetManager").AddComponent<NetManager>();
    }

    /// <summary>
    /// Hosting a LAN game.
    /// </summary>
    public bool IsServer
    {
        get { return isServer; }
    }

    /// <summary>
    /// Connected to a server.
    /// </summary>
    public bool IsClient
    {
        get { return isClient; }
    }

    public bool IsConnect()
    {
        return isServer || isClient;
    }

    /// <summary>
    /// The connection to the server is made and up.
    /// </summary>
    public bool IsConnectServerEnd()
    {
        return isClient;
    }

    /// <summary>
    /// Ends every connection and forgets the callbacks, as the LAN screen opens.
    /// </summary>
    public void Init()
    {
        Close();
        InitCallback();
    }

    public void InitCallback()
    {
        De_ConnectionServer = null;
        De_Disconnect = null;
        De_Read = null;
        De_OpenServer = null;
    }

    /// <summary>
    /// Connects to the server at ip:port, ending any connection this object had; De_ConnectionServer tells how it
    /// went.
    /// </summary>
    public void ConnectServer(string ip, int port)
    {
        Close();
        int gen = generation;
        IPAddress address;
        if (ip == null || !IPAddress.TryParse(ip.Trim(), out address))
        {
            Post(gen, EventKind.ConnectFailed, null, "地址无效：" + ip);
            return;
        }
        Thread thread = new Thread(() => Connect(address, port, gen));
        thread.IsBackground = true;
        thread.Name = "NetManager.Connect";
        thread.Start();
    }

    /// <summary>
    /// Hosts on ip:port (null: the "LanHost" address of the settings), ending any connection this object had;
    /// De_OpenServer tells how it went.
    /// </summary>
    public void OpenServer(string ip, int port)
    {
        Close();
        int gen = generation;
        if (ip == null)
        {
            ServerInfo host = ServerInfo.GetSetting("LanHost");
            if (host != null)
            {
                ip = host.ip;
            }
        }
        IPAddress address;
        if (ip == null || !IPAddress.TryParse(ip.Trim(), out address))
        {
            Post(gen, EventKind.OpenFailed, null, "地址无效：" + ip);
            return;
        }
        TcpListener l = new TcpListener(address, port);
        try
        {
            l.Start();
        }
        catch (Exception e)
        {
            Post(gen, EventKind.OpenFailed, null, e.Message);
            return;
        }
        listener = l;
        listenID = EndPointText(l.LocalEndpoint);
        Post(gen, EventKind.Opened, null, null);
        Thread thread = new Thread(() => Accept(l, gen));
        thread.IsBackground = true;
        thread.Name = "NetManager.Accept";
        thread.Start();
    }

    /// <summary>
    /// Client: sends m to the server. Nothing happens when not connected.
    /// </summary>
    public void SendToServer(NetMessage m)
    {
        if (!isClient || server == null)
        {
            return;
        }
        string line = ToLine(m);
        if (line != null)
        {
            Write(server, line);
        }
    }

    /// <summary>
    /// Host: sends m to every client. Nothing happens when not hosting.
    /// </summary>
    public void SendAll(NetMessage m)
    {
        if (!isServer)
        {
            return;
        }
        string line = ToLine(m);
        if (line == null)
        {
            return;
        }
        Peer[] list;
        lock (sync)
        {
            list = clients.ToArray();
        }
        for (int i = 0; i < list.Length; i++)
        {
            Write(list[i], line);
        }
    }

    /// <summary>
    /// Ends the connection to the server, or stops hosting and drops every client; no callback follows.
    /// </summary>
    public void Close()
    {
        Peer[] list;
        Peer s;
        TcpListener l;
        lock (sync)
        {
            generation++;
            list = clients.ToArray();
            clients.Clear();
            s = server;
            server = null;
            l = listener;
            listener = null;
        }
        isServer = false;
        isClient = false;
        listenID = null;
        if (s != null)
        {
            s.Close();
        }
        if (l != null)
        {
            try
            {
                l.Stop();
            }
            catch (Exception)
            {
            }
        }
        for (int i = 0; i < list.Length; i++)
        {
            list[i].Close();
        }
    }

    /// <summary>
    /// This machine's id in the game: on a client its end of the connection, on a host the address it listens on;
    /// null when not connected. A host sees a client under the same id (GetSocketID).
    /// </summary>
    public string GetNetID()
    {
        if (isClient && server != null)
        {
            return server.localID;
        }
        if (isServer)
        {
            return listenID;
        }
        return null;
    }

    /// <summary>
    /// The id of the other side of a connection: on a host a client's GetNetID, on a client the host's.
    /// </summary>
    public string GetSocketID(Socket sk)
    {
        if (sk == null)
        {
            return null;
        }
        lock (sync)
        {
            if (server != null && server.socket == sk)
            {
                return server.id;
            }
            for (int i = 0; i < clients.Count; i++)
            {
                if (clients[i].socket == sk)
                {
                    return clients[i].id;
                }
            }
        }
        try
        {
            return EndPointText(sk.RemoteEndPoint);
        }
        catch (Exception)
        {
            return null;
        }
    }

    void Update()
    {
        NetEvent e;
        while (events.TryDequeue(out e))
        {
            if (e.generation != generation)
            {
                if (e.kind == EventKind.Connected && e.peer != null)
                {
                    e.peer.Close();
                }
                continue;
            }
            try
            {
                Dispatch(e);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }
    }

    void Dispatch(NetEvent e)
    {
        NetCallbackInfo nci;
        switch (e.kind)
        {
            case EventKind.Connected:
                lock (sync)
                {
                    server = e.peer;
                }
                isClient = true;
                StartReceive(e.peer, e.generation);
                nci = new NetCallbackInfo() { be = true, sk = e.peer.socket };
                if (De_ConnectionServer != null)
                {
                    De_ConnectionServer(nci);
                }
                break;
            case EventKind.ConnectFailed:
                nci = new NetCallbackInfo() { be = false, error = e.text };
                if (De_ConnectionServer != null)
                {
                    De_ConnectionServer(nci);
                }
                break;
            case EventKind.Opened:
                isServer = true;
                nci = new NetCallbackInfo() { be = true };
                if (De_OpenServer != null)
                {
                    De_OpenServer(nci);
                }
                break;
            case EventKind.OpenFailed:
                nci = new NetCallbackInfo() { be = false, error = e.text };
                if (De_OpenServer != null)
                {
                    De_OpenServer(nci);
                }
                break;
            case EventKind.Read:
                nci = NetCallbackInfo.Parse(e.text);
                if (nci == null || nci.type == null)
                {
                    Debug.Log("收到无法识别的网络消息：" + e.text);
                    break;
                }
                nci.sk = e.peer.socket;
                if (De_Read != null)
                {
                    De_Read(nci);
                }
                break;
            case EventKind.Lost:
                bool isServerPeer = false;
                bool known = false;
                lock (sync)
                {
                    if (server == e.peer)
                    {
                        server = null;
                        isServerPeer = true;
                        known = true;
                    }
                    else if (clients.Remove(e.peer))
                    {
                        known = true;
                    }
                }
                if (!known)
                {
                    break;
                }
                if (isServerPeer)
                {
                    isClient = false;
                }
                e.peer.Close();
                nci = new NetCallbackInfo() { be = false, error = e.text, sk = e.peer.socket };
                if (De_Disconnect != null)
                {
                    De_Disconnect(nci);
                }
                break;
        }
    }

    void Post(int gen, EventKind kind, Peer peer, string text)
    {
        events.Enqueue(new NetEvent() { generation = gen, kind = kind, peer = peer, text = text });
    }

    int Generation
    {
        get
        {
            lock (sync)
            {
                return generation;
            }
        }
    }

    /// <summary>
    /// Background thread of ConnectServer.
    /// </summary>
    void Connect(IPAddress address, int port, int gen)
    {
        Socket socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        try
        {
            var task = socket.ConnectAsync(address, port);
            if (!task.Wait(CONNECT_TIMEOUT))
            {
                throw new TimeoutException("连接超时");
            }
            Post(gen, EventKind.Connected, new Peer(socket), null);
        }
        catch (Exception e)
        {
            if (e is AggregateException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            try
            {
                socket.Close();
            }
            catch (Exception)
            {
            }
            Post(gen, EventKind.ConnectFailed, null, e.Message);
        }
    }

    /// <summary>
    /// Background thread of OpenServer: takes in clients until the listener stops.
    /// </summary>
    void Accept(TcpListener l, int gen)
    {
        try
        {
            while (true)
            {
                Socket socket = l.AcceptSocket();
                Peer p = new Peer(socket);
                lock (sync)
                {
                    if (gen != generation)
                    {
                        p.Close();
                        return;
                    }
                    clients.Add(p);
                }
                StartReceive(p, gen);
            }
        }
        catch (Exception e)
        {
            if (gen == Generation)
            {
                Debug.Log("局域网主机停止接收连接：" + e.Message);
            }
        }
    }

    void StartReceive(Peer p, int gen)
    {
        p.receive.Start(p.stream, (line) =>
        {
            Post(gen, EventKind.Read, p, line);
        }, (e) =>
        {
            PeerLost(p, gen, e != null ? e.Message : "连接已断开");
        });
    }

    void PeerLost(Peer p, int gen, string error)
    {
        if (Interlocked.Exchange(ref p.lost, 1) == 0)
        {
            Post(gen, EventKind.Lost, p, error);
        }
    }

    void Write(Peer p, string line)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(line + "\n");
        try
        {
            lock (p.writeLock)
            {
                p.stream.Write(bytes, 0, bytes.Length);
            }
        }
        catch (Exception e)
        {
            PeerLost(p, generation, e.Message);
        }
    }

    static string ToLine(NetMessage m)
    {
        if (m == null)
        {
            return null;
        }
        try
        {
            return JsonConvert.SerializeObject(m, jss);
        }
        catch (Exception e)
        {
            Debug.LogError("网络消息无法发送（" + m.type + "）：" + e.Message);
            return null;
        }
    }

    static string EndPointText(EndPoint ep)
    {
        IPEndPoint ipe = ep as IPEndPoint;
        if (ipe == null)
        {
            return ep != null ? ep.ToString() : null;
        }
        IPAddress address = ipe.Address;
        if (address.IsIPv4MappedToIPv6)
        {
            address = address.MapToIPv4();
        }
        return address + ":" + ipe.Port;
    }

    void OnDestroy()
    {
        Close();
    }

    void OnApplicationQuit()
    {
        Close();
    }
}
