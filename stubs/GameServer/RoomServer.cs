// Part of a plain stand-in for the game's online server: not the game's real server. The room server and the online
// (ghost) server: it keeps the rooms and who is connected in memory and answers or relays from what it keeps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// Listens on 127.0.0.1 at one port (the "RoomServer" or "OLServer" setting); one JSON line per message
    /// {type, data, userInfo, error}, as the game's NetManager writes them. Rooms ("[MP_*]"): a request is answered
    /// with its own type; "[MP_FI]" goes to the room (to every member, the sender too, or to its target) with the
    /// sender as userInfo; enters, exits and room changes are pushed; a room's password is listed as "*" and checked on
    /// join. Ghosts and chat: "[CI]" gets the sync settings ("[SI]") and the others' last places, "[OL_U]" goes to the
    /// others of the room (without a room: of the same level) as "[S]", "[OI]" to them as "[I]" (in a room to its sender
    /// too); "[AOC]" of a user with the right "OLAdm" gives its target "[I]" (a notice or warning) or "[B]" (a ban).
    /// Nothing is kept once the server stops.
    /// </summary>
    public class RoomServer
    {
        class Client
        {
            public TcpClient tcp;
            public JObject user;    // the last userInfo it sent, else from its [CI]
            public string gameID;
            public JObject room;
            public JObject last;    // its last move: the first action of its last "[OL_U]", at its last position
        }

        readonly TcpListener listener;
        readonly List<Client> clients = new List<Client>();
        readonly Dictionary<string, JObject> rooms = new Dictionary<string, JObject>();
        readonly Dictionary<JObject, List<Client>> members = new Dictionary<JObject, List<Client>>();

        /// <summary>What the clients are told in "[SI]": how often they send their moves, when a still ghost goes.</summary>
        static readonly JObject sync = new JObject
        {
            ["updateFrame"] = 10, ["updateTime"] = 0.5, ["waitUpdateTime"] = 0.5, ["maxRECWaitTime"] = 60,
            ["RECWaitTime"] = 0, ["maxInfoLength"] = 50, ["openServerRECInfoSync"] = false, ["isAdministrator"] = false,
        };

        /// <summary>The running room server and online server, whose addresses the game's server hands out.</summary>
        public static RoomServer Rooms, Online;

        /// <summary>Listens at 127.0.0.1:port (0: a free port) until Stop.</summary>
        public static RoomServer Start(int port) => new RoomServer(port);

        /// <summary>The room server and the online server at the ports of their settings (the text of NetSettings.json).</summary>
        public static void StartAll(string settings)
        {
            JObject s = JObject.Parse(settings);
            Rooms = Start((int)s["RoomServer"]["port"]);
            Online = Start((int)s["OLServer"]["port"]);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>Its address as the game reads it (ServerInfo).</summary>
        public JObject Address => new JObject { ["ip"] = "127.0.0.1", ["port"] = Port };

        RoomServer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var c = new Client { tcp = listener.AcceptTcpClient() };
                        lock (clients) clients.Add(c);
                        new Thread(() => Serve(c)) { IsBackground = true }.Start();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            lock (clients) clients.ToList().ForEach(c => c.tcp.Close());
        }

        void Serve(Client c)
        {
            try
            {
                var reader = new StreamReader(c.tcp.GetStream(), new UTF8Encoding(false));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    JObject m;
                    try { m = JsonConvert.DeserializeObject<JObject>(line, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }); }
                    catch (Exception) { continue; }
                    try { lock (clients) Handle(c, (string)m["type"], m["data"], m["userInfo"] as JObject); }
                    catch (Exception e) { Console.Error.WriteLine("RoomServer: " + m["type"] + ": " + e.Message); }
                }
            }
            catch (Exception) { }
            lock (clients)
            {
                Leave(c);
                clients.Remove(c);
            }
            c.tcp.Close();
        }

        void Handle(Client c, string type, JToken data, JObject user)
        {
            if (user != null) c.user = user;
            JObject room;
            switch (type)
            {
                case "[MP_ARL]":
                case "[MP_RL]":
                    string gid = (string)data?["gid"]?["id"];
                    Send(c, type, new JArray(rooms.Values.Where(r => gid == null || (string)r["gid"]?["id"] == gid).Select(Listed)));
                    return;
                case "[MP_CR]": // create a room, or change one's settings (its host only)
                    {
                        string id = (string)data["roomID"];
                        if (rooms.TryGetValue(id ?? "", out room) && (string)room["mainPlayer"]?["id"] != (string)c.user?["id"])
                        {
                            Send(c, type, null, "房间名已被使用");
                            return;
                        }
                        if (room == null)
                        {
                            Leave(c);
                            room = rooms[id] = new JObject { ["roomID"] = id, ["mainPlayer"] = c.user, ["gid"] = data["gid"] };
                            members[room] = new List<Client> { c };
                            c.room = room;
                        }
                        foreach (string f in new[] { "roomCode", "gm", "maxPlayerCount", "completionTime", "canHalfwayJoin" })
                            room[f] = data[f];
                        Send(c, type, Info(room));
                        foreach (Client o in members[room].Where(o => o != c)) Send(o, "[MP_SR]", Info(room));
                        return;
                    }
                case "[MP_JR]":
                    {
                        if (!rooms.TryGetValue((string)data["roomID"] ?? "", out room)) { Send(c, type, null, "房间不存在"); return; }
                        if ((string)room["gid"]?["id"] != (string)data["gid"]?["id"]) { Send(c, type, null, "不在房间的关卡中"); return; }
                        if (c.room != room)
                        {
                            if (!string.IsNullOrEmpty((string)room["roomCode"]) && (string)room["roomCode"] != (string)data["roomCode"]) { Send(c, type, null, "密码输入错误"); return; }
                            if (members[room].Count >= (int)room["maxPlayerCount"]) { Send(c, type, null, "房间已满"); return; }
                            if ((bool?)room["isLock"] == true && (bool?)room["canHalfwayJoin"] != true) { Send(c, type, null, "房间已经开始游戏"); return; }
                            Leave(c);
                            foreach (Client o in members[room]) Send(o, "[MP_PEN]", Line(Name(c) + " 进入了房间"), null, c.user);
                            members[room].Add(c);
                            c.room = room;
                        }
                        Send(c, type, Info(room));
                        return;
                    }
                case "[MP_RI]":
                    if (c.room != null) Send(c, type, Info(c.room));
                    else Send(c, type, null, "不在房间中");
                    return;
                case "[MP_ER]":
                    Leave(c);
                    Send(c, type, new JObject());
                    return;
                case "[MP_FI]": // ForwardInfo {roomID, type, target, data}
                    {
                        room = c.room;
                        if (room == null || (string)room["roomID"] != (string)data["roomID"]) return;
                        string t = (string)data["type"], target = (string)data["target"];
                        JToken d = data["data"];
                        if (t == "[MP_START]") { room["isLock"] = true; room["initSPD"] = d; room["mspds"] = new JArray(); }
                        if (t == "[MP_OVER]") room["isLock"] = false;
                        if (t == "[MP_SET_LEVEL]") room["gid"] = d;
                        if (t == "[MP_SAVE]" || t == "[MP_MAIN_SAVE]") ((JArray)(room["mspds"] ??= new JArray())).Add(new JObject { ["id"] = c.user?["id"], ["spd"] = d });
                        foreach (Client o in members[room].Where(o => target == null || (string)o.user?["id"] == target).ToList())
                            Send(o, t, d, null, c.user);
                        return;
                    }
                case "[CI]": // ClientInfo: the player on this connection
                    c.gameID = (string)data?["gameID"];
                    c.user ??= new JObject { ["id"] = data?["playerID"], ["name"] = data?["playerName"] };
                    c.last = null;
                    Send(c, "[SI]", sync);
                    foreach (Client o in Near(c).Where(o => o != c && o.last != null)) Send(c, "[S]", o.last);
                    return;
                case "[OL_U]": // GameOnlineInfo: the player's moves, to the others as a ghost
                    if (data?["isViewMode"]?.Value<bool>() == true) return;
                    foreach (Client o in Near(c).Where(o => o != c)) Send(o, "[S]", data["uri"]);
                    if (data["uri"]?["uras"]?.FirstOrDefault() is JObject first)
                    {
                        c.last = (JObject)data["uri"].DeepClone();
                        first = (JObject)first.DeepClone();
                        first["pos"] = data["pos"] ?? first["pos"];
                        c.last["uras"] = new JArray(first);
                    }
                    return;
                case "[OI]": // OnlineInfo: a chat line; outside a room its sender shows it already
                    foreach (Client o in Near(c).Where(o => c.room != null || o != c)) Send(o, "[I]", data);
                    return;
                case "[AOC]": // AOControl {targetID, type "[AO_I]" a notice (info), "[AO_W]" a warning, "[AO_B]" a ban}
                    {
                        if (Server.Running?.Can((string)c.user?["id"], "OLAdm") != true) return;
                        string t = (string)data["type"];
                        string text = t == "[AO_I]" ? (string)data["info"] : "<color=red>[系统]: 你因违规发言被警告</color>";
                        foreach (Client o in clients.Where(o => (string)o.user?["id"] == (string)data["targetID"]))
                            Send(o, t == "[AO_B]" ? "[B]" : "[I]", t == "[AO_B]" ? null : new JObject { ["content"] = text });
                        return;
                    }
            }
        }

        /// <summary>Who sees this player: its room; without a room, those on the same game who are in no room.</summary>
        IEnumerable<Client> Near(Client c) =>
            c.room != null ? members[c.room] : clients.Where(o => o.room == null && o.gameID != null && o.gameID == c.gameID);

        /// <summary>The player leaves its room: the others are told; the next player hosts; an empty room goes.</summary>
        void Leave(Client c)
        {
            JObject room = c.room;
            if (room == null) return;
            c.room = null;
            List<Client> left = members[room];
            left.Remove(c);
            if (left.Count == 0)
            {
                rooms.Remove((string)room["roomID"]);
                members.Remove(room);
                return;
            }
            foreach (Client o in left) Send(o, "[MP_PEX]", Line(Name(c) + " 离开了房间"), null, c.user);
            if ((string)room["mainPlayer"]?["id"] == (string)c.user?["id"])
            {
                room["mainPlayer"] = left[0].user;
                foreach (Client o in left) Send(o, "[MP_SR]", Info(room));
            }
        }

        /// <summary>The room as it goes out: what is kept, with its players now.</summary>
        JObject Info(JObject room)
        {
            var r = (JObject)room.DeepClone();
            r["playerCount"] = members[room].Count;
            r["players"] = new JArray(members[room].Select(o => o.user));
            return r;
        }

        /// <summary>The room as a list shows it: a password only as "*", so that it is asked for and checked here on join.</summary>
        JObject Listed(JObject room)
        {
            JObject r = Info(room);
            if (!string.IsNullOrEmpty((string)r["roomCode"])) r["roomCode"] = "*";
            return r;
        }

        static string Name(Client c) => (string)c.user?["name"] ?? "?";

        static JObject Line(string text) => new JObject { ["content"] = text };

        static void Send(Client c, string type, JToken data, string error = null, JObject user = null)
        {
            var m = new JObject { ["type"] = type };
            if (data != null) m["data"] = data;
            if (error != null) m["error"] = error;
            if (user != null) m["userInfo"] = user;
            byte[] bytes = Encoding.UTF8.GetBytes(m.ToString(Formatting.None) + "\n");
            try { c.tcp.GetStream().Write(bytes, 0, bytes.Length); }
            catch (Exception) { }
        }
    }
}
