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
/// Requests to the game's server (accounts, server levels, clear results, rankings, recordings, rooms).
/// One TCP connection to the "GameServer" address of the settings (ServerInfo.GetSetting), opened by the first
/// request and kept: each request is one JsonTI as one JSON line, and the server answers every request with exactly
/// one JsonTI line, in the order the requests came. The server may keep state for the connection (a file transfer
/// goes on with "[GFT_DATA]" and no content). Connecting, writing and reading run on background threads; replies
/// and the reading progress reach the callbacks on the main thread, from a runner object's Update.
/// When the server cannot be reached, or the connection drops before the reply, the callback gets an error reply:
/// error set and content "X", the failure mark the download chain reads (UI_ServerDownPanel); De_errorCallback gets
/// the exception. The requests whose callers take any reply as success get no callback then (NO_ERROR_REPLY).
/// Close drops the connection and every waiting request without a reply.
/// </summary>
public static class ClientControl
{
    public delegate void D_Callback_JTI(JsonTI jti);
    public delegate void D_ErrorCallback(Exception e);

    /// <summary>
    /// What Send returns: the receiver of the connection that serves the request, whose callback_SRI shows the
    /// progress of a long reply, and the request's error callback.
    /// </summary>
    public class SendInfo
    {
        public SocketReceive sc;
        public D_ErrorCallback De_errorCallback;

        internal string type;
        internal string line;
        internal D_Callback_JTI callback;
        internal int generation;
        internal IPEndPoint endPoint;
    }

    /// <summary>
    /// Requests whose callbacks treat any reply as success: the connection test of the file panel ("[CS]"),
    /// loading the cloud save ("[SAVE]", which then marks this device as the sync device) and the level
    /// management of UI_UserPanel ("&lt;Delete&gt;", "&lt;ReGameData&gt;"). An unreachable server gives them no callback.
    /// </summary>
    static readonly HashSet<string> NO_ERROR_REPLY = new HashSet<string>() { "[CS]", "[SAVE]", "<Delete>", "<ReGameData>" };

    const int CONNECT_TIMEOUT = 3000;
    const int SEND_TIMEOUT = 10000;

    static readonly JsonSerializerSettings jss = new JsonSerializerSettings()
    {
        NullValueHandling = NullValueHandling.Ignore,
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
    };

    class Connection
    {
        public TcpClient client;
        public NetworkStream stream;
        public SocketReceive receive;
        public int generation;
        public readonly Queue<SendInfo> awaiting = new Queue<SendInfo>();
        public bool isClose;
    }

    class Reply
    {
        public SendInfo si;
        public string line;
        public Exception error;
    }

    static readonly object sync = new object();
    static int generation;
    static Connection connection;
    static SocketReceive receive = new SocketReceive();
    static readonly BlockingCollection<SendInfo> outbox = new BlockingCollection<SendInfo>();
    static readonly ConcurrentQueue<Reply> replies = new ConcurrentQueue<Reply>();
    static Thread worker;
    static Runner runner;

    /// <summary>
    /// Drains the replies on the main thread.
    /// </summary>
    class Runner : MonoBehaviour
    {
        void Update()
        {
            ClientControl.Update();
        }
    }

    public static SendInfo Send(JsonTI jti)
    {
        return Send(jti, null);
    }

    public static SendInfo Send(string type, string content, D_Callback_JTI callback)
    {
        JsonTI jti = new JsonTI();
        jti.type = type;
        jti.content = content;
        return Send(jti, callback);
    }

    /// <summary>
    /// Sends the request as it is now (the caller may change jti afterwards) and calls callback with the reply.
    /// </summary>
    public static SendInfo Send(JsonTI jti, D_Callback_JTI callback)
    {
        StartRunner();
        SendInfo si = new SendInfo();
        si.callback = callback;
        si.type = jti != null ? jti.type : null;
        lock (sync)
        {
            si.generation = generation;
            si.sc = receive;
        }
        try
        {
            si.line = JsonConvert.SerializeObject(jti, jss);
        }
        catch (Exception e)
        {
            Debug.LogError("发送到服务器的数据错误：" + e.Message);
            Fail(si, e);
            return si;
        }

        ServerInfo server = ServerInfo.GetSetting("GameServer");
        IPAddress address;
        if (server == null || server.ip == null || !IPAddress.TryParse(server.ip, out address))
        {
            Fail(si, new Exception("没有设置服务器地址"));
            return si;
        }
        si.endPoint = new IPEndPoint(address, server.port);

        StartWorker();
        outbox.Add(si);
        return si;
    }

    /// <summary>
    /// Drops the connection and every request still waiting, without replies. be: the player cancelled a
    /// transfer (a download closed before its end), which the log tells apart from a plain close.
    /// </summary>
    public static void Close(bool be)
    {
        Connection c;
        lock (sync)
        {
            generation++;
            c = connection;
            connection = null;
            receive = new SocketReceive();
        }
        if (c != null)
        {
            Debug.Log(be ? "取消与服务器的传输，关闭连接" : "关闭与服务器的连接");
            CloseConnection(c);
        }
    }

    static void StartRunner()
    {
        if (runner == null)
        {
            runner = new GameObject("ClientControl").AddComponent<Runner>();
            UnityEngine.Object.DontDestroyOnLoad(runner.gameObject);
        }
    }

    static void StartWorker()
    {
        lock (sync)
        {
            if (worker != null)
            {
                return;
            }
            worker = new Thread(Work);
            worker.IsBackground = true;
            worker.Name = "ClientControl";
            worker.Start();
        }
    }

    /// <summary>
    /// Background thread: connects when needed and writes the requests in order.
    /// </summary>
    static void Work()
    {
        while (true)
        {
            SendInfo si = outbox.Take();
            Connection c;
            lock (sync)
            {
                if (si.generation != generation)
                {
                    continue;
                }
                c = connection;
            }
            if (c == null)
            {
                try
                {
                    c = Connect(si);
                }
                catch (Exception e)
                {
                    Fail(si, e);
                    continue;
                }
                lock (sync)
                {
                    if (si.generation != generation)
                    {
                        CloseConnection(c);
                        continue;
                    }
                    connection = c;
                }
                StartReceive(c);
            }
            lock (c.awaiting)
            {
                if (c.isClose)
                {
                    Fail(si, new Exception("与服务器的连接已断开"));
                    continue;
                }
                c.awaiting.Enqueue(si);
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(si.line + "\n");
                c.stream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception e)
            {
                Lost(c, e);
            }
        }
    }

    static Connection Connect(SendInfo si)
    {
        TcpClient client = new TcpClient(AddressFamily.InterNetwork);
        try
        {
            var task = client.ConnectAsync(si.endPoint.Address, si.endPoint.Port);
            if (!task.Wait(CONNECT_TIMEOUT))
            {
                throw new TimeoutException("连接服务器超时");
            }
        }
        catch (AggregateException e)
        {
            client.Close();
            throw e.InnerException != null ? e.InnerException : e;
        }
        catch (Exception)
        {
            client.Close();
            throw;
        }
        client.NoDelay = true;
        client.SendTimeout = SEND_TIMEOUT;
        Connection c = new Connection();
        c.client = client;
        c.stream = client.GetStream();
        c.receive = si.sc;
        c.generation = si.generation;
        return c;
    }

    static void StartReceive(Connection c)
    {
        c.receive.Start(c.stream, (line) =>
        {
            SendInfo si = null;
            lock (c.awaiting)
            {
                if (c.awaiting.Count > 0)
                {
                    si = c.awaiting.Dequeue();
                }
            }
            if (si == null)
            {
                Debug.Log("服务器发来了没有请求的回复：" + line);
                return;
            }
            replies.Enqueue(new Reply() { si = si, line = line });
        }, (e) =>
        {
            Lost(c, e != null ? e : new Exception("服务器关闭了连接"));
        });
    }

    /// <summary>
    /// The connection dropped: it is forgotten and every request waiting on it fails.
    /// </summary>
    static void Lost(Connection c, Exception e)
    {
        lock (sync)
        {
            if (connection == c)
            {
                connection = null;
                receive = new SocketReceive();
            }
        }
        List<SendInfo> failed = new List<SendInfo>();
        lock (c.awaiting)
        {
            c.isClose = true;
            failed.AddRange(c.awaiting);
            c.awaiting.Clear();
        }
        CloseConnection(c);
        for (int i = 0; i < failed.Count; i++)
        {
            Fail(failed[i], e);
        }
    }

    static void CloseConnection(Connection c)
    {
        lock (c.awaiting)
        {
            c.isClose = true;
        }
        if (c.receive != null)
        {
            c.receive.Close();
        }
        try
        {
            c.client.Close();
        }
        catch (Exception)
        {
        }
    }

    static void Fail(SendInfo si, Exception e)
    {
        replies.Enqueue(new Reply() { si = si, error = e });
    }

    /// <summary>
    /// Main thread: progress, then the replies that arrived, each to its callback.
    /// </summary>
    static void Update()
    {
        SocketReceive sr;
        int current;
        lock (sync)
        {
            sr = receive;
            current = generation;
        }
        try
        {
            sr.Update();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        Reply r;
        while (replies.TryDequeue(out r))
        {
            lock (sync)
            {
                current = generation;
            }
            if (r.si.generation != current)
            {
                continue;
            }
            try
            {
                Answer(r);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    static void Answer(Reply r)
    {
        SendInfo si = r.si;
        JsonTI jti = null;
        Exception error = r.error;
        if (error == null)
        {
            try
            {
                jti = JsonConvert.DeserializeObject<JsonTI>(r.line, jss);
            }
            catch (Exception e)
            {
                error = e;
            }
            if (jti == null && error == null)
            {
                error = new Exception("服务器的回复为空");
            }
        }
        if (error != null)
        {
            Debug.Log("服务器请求失败 " + si.type + "：" + error.Message);
            if (si.De_errorCallback != null)
            {
                si.De_errorCallback(error);
            }
            if (si.type != null && NO_ERROR_REPLY.Contains(si.type))
            {
                return;
            }
            jti = new JsonTI();
            jti.type = si.type;
            jti.error = "无法连接服务器：" + error.Message;
            jti.content = "X";
        }
        if (si.callback != null)
        {
            si.callback(jti);
        }
    }
}
