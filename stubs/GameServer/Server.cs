// A plain stand-in for the game's online server: not the game's real server. It answers the requests of the game's
// ClientControl from what it was sent before, and keeps nothing else.
using System;
using System.Collections.Generic;
using System.Globalization;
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
    /// A plain stand-in for the game's online server. It listens on 127.0.0.1 at the port of the "GameServer" setting
    /// (Resources/NetSettings.json) and answers each request line (a JsonTI) with exactly one reply line, in order.
    /// It keeps what it is sent in its folder: accounts, cloud saves, level statistics, clears, follows, favourites,
    /// shares and reports in state.json, recordings in REC/&lt;level id&gt;/&lt;user id&gt;.json. Its levels are the
    /// level folders DataBase/GF/&lt;category&gt;/AG_&lt;level id&gt; (put there by hand: the game uploads no level),
    /// which the game addresses as "X:\DataBase\GF\...". Accounts get the ids U1, U2, ...: no Steam ("S_") ids.
    /// Rights ("SetLevel", "SetTag", "RecommendLevel", "DeleteRL", "OLAdm") come only from a user's "rights" in state.json,
    /// server achievements ("[AIA]") only from its "aia" there.
    /// </summary>
    public class Server
    {
        readonly string root;
        readonly TcpListener listener;
        readonly List<TcpClient> clients = new List<TcpClient>();
        readonly JObject db;

        static readonly JsonSerializerSettings plain = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
        static readonly Dictionary<string, string> sorts = new Dictionary<string, string>
        {
            ["Time"] = "ut", ["Download"] = "dc", ["Clearance"] = "cc", ["ClearanceRate"] = "ccr", ["Like"] = "lc",
            ["Difficulty"] = "gd", ["Type"] = "gt", ["FileName"] = "id", ["GameName"] = "name", ["AuthorName"] = "author",
        };

        /// <summary>dotnet GameServer.dll [folder]; the folder defaults to $GAME_SERVER_HOME, else GameServerHome.</summary>
        public static int Main(string[] args)
        {
            string folder = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_HOME") ?? "GameServerHome";
            string settings = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/NetSettings.json"));
            int port = (int)JObject.Parse(settings)["GameServer"]["port"];
            Start(folder, port);
            RoomServer.StartAll(settings);
            Console.WriteLine("Game server stand-in on 127.0.0.1:" + port + ", folder " + Path.GetFullPath(folder));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>Listens at 127.0.0.1:port (0: a free port) with its data in folder, until Stop.</summary>
        public static Server Start(string folder, int port) => Running = new Server(folder, port);

        /// <summary>The last started server, whose users' rights the room server asks.</summary>
        public static Server Running;

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        Server(string folder, int port)
        {
            root = Path.GetFullPath(folder);
            Directory.CreateDirectory(Gf);
            string state = Path.Combine(root, "state.json");
            db = File.Exists(state) ? Parse(File.ReadAllText(state)) : new JObject();
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        /// <summary>Stops listening and drops every connection.</summary>
        public void Stop()
        {
            listener.Stop();
            lock (clients) clients.ForEach(c => c.Close());
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient c = listener.AcceptTcpClient();
                    lock (clients) clients.Add(c);
                    new Thread(() => Serve(c)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { }
        }

        /// <summary>One connection: one reply line per request line; a file transfer goes on along the connection.</summary>
        void Serve(TcpClient c)
        {
            var transfer = new Queue<JObject>();
            try
            {
                using NetworkStream stream = c.GetStream();
                using var reader = new StreamReader(stream, new UTF8Encoding(false));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    JObject q = null, a;
                    try
                    {
                        q = Parse(line);
                        lock (db) a = Answer((string)q["type"], q, transfer);
                    }
                    catch (Exception e) { a = Error(e.Message); }
                    a["type"] = q?["type"];
                    byte[] bytes = Encoding.UTF8.GetBytes(a.ToString(Formatting.None) + "\n");
                    // A long reply is announced by its size, for the game's progress display (SocketReceive).
                    if (bytes.Length > 65536) stream.Write(Encoding.UTF8.GetBytes(bytes.Length + "\n"));
                    stream.Write(bytes);
                }
            }
            catch (Exception) { }
            finally
            {
                c.Close();
                lock (clients) clients.Remove(c);
            }
        }

        /// <summary>The reply to one request, from what is kept.</summary>
        JObject Answer(string type, JObject q, Queue<JObject> transfer)
        {
            string id = (string)q["content"], user = (string)(q["userID"] ?? q["userInfo"]?["id"] ?? q["uri"]?["playerID"]);
            // What a user does needs the user; "<Like>" names its user in content, "<Delete>" and "<ReGameData>" none.
            if (type.StartsWith("<") && user == null && !(type is "<Like>" or "<DisLike>" or "<Delete>" or "<ReGameData>")) return Error("请先登录");
            switch (type)
            {
                case "[LOGIN]": // content: the login key of an earlier login; else label: the account name (a new name, a new account)
                    {
                        string name = ((string)q["label"])?.Trim();
                        string uid = id != null ? (string)Obj(db, "keys")[id] : (string)Obj(db, "users").Properties().FirstOrDefault(p => (string)p.Value["name"] == name)?.Name;
                        if (uid == null && (id != null || string.IsNullOrEmpty(name))) return Error("账号不存在，请重新登录");
                        if (uid == null)
                        {
                            uid = "U" + (Obj(db, "users").Count + 1);
                            Obj(db, "users")[uid] = new JObject { ["id"] = uid, ["name"] = name };
                            Arr(Obj(Obj(db, "favs"), uid), "收藏夹");
                        }
                        id = id ?? Guid.NewGuid().ToString("N");
                        Obj(db, "keys")[id] = uid;
                        return Save(new JObject { ["userInfo"] = Account(uid), ["content"] = id });
                    }
                case "<SaveUser>":
                    {
                        if (!(Obj(db, "users")[user ?? ""] is JObject u)) return Error("账号不存在");
                        foreach (string f in new[] { "name", "iconID", "key" }) u[f] = q["userInfo"][f];
                        return Save(new JObject { ["userInfo"] = Account(user) });
                    }
                case "[SAVE]":
                    return new JObject { ["ssda"] = new JObject { ["ssds"] = new JArray((db["saves"]?[user ?? ""] as JObject ?? new JObject()).Properties().Select(p => new JObject { ["key"] = p.Name, ["json"] = p.Value })) } };
                case "[SAVE_UP]":
                    Obj(Obj(db, "saves"), user)[(string)q["label"]] = id;
                    return Save(new JObject());
                case "<Report>":
                    Arr(db, "reports").Add(q);
                    return Save(new JObject());
                case "[AIA]": // the user's achievements (AchievementInfoArray), kept in state.json and set by hand as rights are
                    return new JObject { ["aia"] = db["users"]?[user ?? ""]?["aia"] };
                case "[CS]":
                    return new JObject();

                case "[GDC]":
                    return new JObject { ["scis"] = new JArray(Categories().Select(d => new JObject { ["name"] = Path.GetFileName(d), ["path"] = Remote(d) })) };
                case "[GDPLT]":
                    return new JObject { ["data"] = new JArray(Categories().Select(d => new JObject { ["label"] = Path.GetFileName(d), ["srList"] = new JArray(new JObject { ["type"] = "path", ["op"] = "c", ["value"] = Remote(d), ["isText"] = true }) })) };
                case "[GAD]":
                    return new JObject { ["contents"] = new JArray(Categories().Select(Remote)) };
                case "[GAGF]":
                    {
                        JToken o = q["ggfo"];
                        string dir = Existing(Local((string)o["path"])), key = sorts.GetValueOrDefault((string)o["sort"] ?? "");
                        JObject a = Page(Directory.GetDirectories(dir, "AG_*"), key, key != null && !(Value(null, key) is string), (int)o["index"], (int)o["count"], user);
                        a["gdia"] = new JObject { ["gdis"] = new JArray(Directory.GetDirectories(dir).Where(d => !Path.GetFileName(d).StartsWith("AG_")).OrderBy(d => d).Select(d => new JObject { ["fullPath"] = Remote(d) })) };
                        return a;
                    }
                case "[FAGF]":
                    {
                        JToken f = q["gffi"];
                        var dirs = LevelDirs(Gf).Where(d =>
                        {
                            JObject g = Part(d, "GameInfoData");
                            return Is(f["id"], Id(d)) && Is(f["user"], g["user"]) && Is(f["gd"], g["gd"]) && Is(f["gt"], g["gt"]) && Has(f["name"], g["name"]) && Has(f["author"], g["author"]);
                        });
                        return Page(dirs, null, false, (int?)q["ggfo"]?["index"] ?? 0, (int?)q["ggfo"]?["count"] ?? 0, user);
                    }
                case "[GS]": // by rules; type "DS": what the followed users made or shared, "PR": what the user played
                    {
                        JToken g = q["gsi"];
                        string who = (string)g["userID"], kind = (string)g["type"];
                        var follows = Read(db["follows"], who).Values<string>().ToList();
                        var dirs = LevelDirs(Gf).Where(d => kind == "DS" ? follows.Contains((string)Part(d, "GameInfoData")["user"]) || follows.Any(u => Read(db["shares"], u).Any(x => (string)x == Id(d)))
                            : kind == "PR" ? Read(Peek(Id(d)), "down").Any(x => (string)x == who) || Ranking(Id(d)).Any(c => (string)c["u"] == who) : true);
                        dirs = dirs.Where(d => (g["srList"] as JArray ?? new JArray()).All(r => Match(d, r)));
                        return Page(dirs, (string)g["ss"], (bool?)g["useReverse"] ?? true, (int)g["index"], (int)g["count"], who);
                    }
                case "[GGF]": // content: the level's server path
                    return new JObject { ["gfi"] = LevelInfo(Existing(Local(id)), user) };
                case "[SGI]":
                    return new JObject { ["sgi"] = Sgi(id, user), ["si"] = RoomServer.Online?.Address };
                case "[MP_C]":
                    return RoomServer.Rooms == null ? Error("没有多人服务器") : new JObject { ["si"] = RoomServer.Rooms.Address };
                case "[GFT_ID]": // content: a level id; or "[GFT_DATA]" with a server path; "[GFT_DATA]" alone: the next entry
                case "[GFT_DATA]":
                    if (id != null)
                    {
                        string dir = type == "[GFT_ID]" ? LevelDir(id) : Local(id);
                        if (dir == null || !Directory.Exists(dir)) return Error("服务器上没有这个游戏文件");
                        transfer.Clear();
                        Transfer(dir, q["ids"] as JArray).ForEach(transfer.Enqueue);
                    }
                    return transfer.Count > 0 ? new JObject { ["fti"] = transfer.Dequeue() } : new JObject();
                case "<SGI_D>":
                    Add(Arr(Level(id), "down"), user);
                    return Save(new JObject());
                case "<Like>": // label: the level, content: the user; "Y" set, "C" taken back
                case "<DisLike>":
                    {
                        JObject l = Level((string)q["label"]);
                        bool on = Toggle(Arr(l, type == "<Like>" ? "like" : "dislike"), id);
                        if (on) Arr(l, type == "<Like>" ? "dislike" : "like").Where(x => (string)x == id).ToList().ForEach(x => x.Remove());
                        return Save(new JObject { ["content"] = on ? "Y" : "C" });
                    }
                case "<LU>": // follow the user of content
                    Add(Arr(Obj(db, "follows"), user), id);
                    return Save(new JObject());
                case "<DLU>":
                    Arr(Obj(db, "follows"), user).Where(x => (string)x == id).ToList().ForEach(x => x.Remove());
                    return Save(new JObject());
                case "<ID_SL>": // share a level with the followers
                    Add(Arr(Obj(db, "shares"), user), (string)q["infoData"]?["gid"]?["id"]);
                    return Save(new JObject());
                case "[UGFL]": // the favourite folders of the user of content
                    return new JObject { ["contents"] = new JArray((db["favs"]?[id ?? ""] as JObject ?? new JObject()).Properties().Select(p => p.Name)) };
                case "<AUGI>":
                    Add(Arr(Obj(Obj(db, "favs"), user), (string)q["label"]), id);
                    return Save(new JObject());
                case "<DUGI>":
                    Obj(Obj(db, "favs"), user).Properties().SelectMany(p => p.Value.Where(x => (string)x == id).ToList()).ToList().ForEach(x => x.Remove());
                    return Save(new JObject());

                case "<REL>": // recommend a level, or take the recommendation back ("C")
                    if (!Can(user, "RecommendLevel")) return Error("没有推荐关卡的权限");
                    return Save(new JObject { ["content"] = Toggle(Arr(Level(id), "rec"), user) ? "Y" : "C" });
                case "<SLT>":
                    if (!Can(user, "SetTag")) return Error("没有设置标签的权限");
                    Level(id)["tag"] = q["label"];
                    return Save(new JObject());
                case "<AD>":
                    if (!Can(user, "SetLevel")) return Error("没有管理分类的权限");
                    Directory.CreateDirectory(Path.Combine(Gf, Path.GetFileName(id)));
                    return new JObject();
                case "<MD>": // move the level at content into the category at url
                    {
                        if (!Can(user, "SetLevel")) return Error("没有管理分类的权限");
                        string from = Existing(Local(id));
                        Directory.Move(from, Path.Combine(Existing(Local((string)q["url"])), Path.GetFileName(from)));
                        return new JObject();
                    }
                case "<AO_Delete>": // delete the level at url, for the reason of content
                    if (!Can(user, "SetLevel")) return Error("没有删除关卡的权限");
                    Directory.Delete(Existing(Local((string)q["url"])), true);
                    Arr(db, "deletions").Add(q);
                    return Save(new JObject());
                case "<Delete>": // the user panel: delete the level at the server path of content
                    Directory.Delete(Existing(Local(id)), true);
                    return new JObject();
                case "<ReGameData>": // label: "PM" messages (none kept), "WRI" the world record, "RL" the ranking, "Down" downloads; none: all
                    {
                        JObject l = Peek(id);
                        string what = (string)q["label"];
                        JObject wr = Ranking(id).FirstOrDefault();
                        if (what == "WRI" && wr != null) Drop(id, (string)wr["u"]);
                        if (what == null || what == "RL") Ranking(id).ForEach(c => Drop(id, (string)c["u"]));
                        if (what == null || what == "Down") l.Remove("down");
                        if (what == null) l.Remove("clears");
                        return Save(new JObject());
                    }

                case "[RL]": // the ranking of the level of content; label "R": larger values rank first
                    if (q["label"] != null) Level(id)["rr"] = true;
                    return new JObject { ["rl"] = RankingList(id, user, (int?)q["ggfo"]?["count"] ?? 0) };
                case "<SGI_C>": // a clear; its ci (when no item was used) is the player's entry when it beats the last
                    {
                        JObject l = Level(id), ci = q["ci"] as JObject;
                        l["clears"] = ((int?)l["clears"] ?? 0) + 1;
                        if (q["label"] != null) l["rr"] = true;
                        bool best = false;
                        if (ci != null && user != null)
                        {
                            float t = (float)ci["time"];
                            JToken old = Arr(l, "cis").FirstOrDefault(c => (string)c["u"] == user);
                            best = old == null || ((bool?)l["rr"] == true ? t > (float)old["t"] : t < (float)old["t"]);
                            if (best)
                            {
                                old?.Remove();
                                int deaths = (int?)(float?)(ci["grds"] as JArray)?.FirstOrDefault(r => (string)r["name"] == "Death")?["value"] ?? 0;
                                Arr(l, "cis").Add(new JObject { ["n"] = q["userInfo"]["name"], ["u"] = user, ["t"] = t, ["d"] = deaths, ["v"] = ci["v"] });
                            }
                        }
                        // "UREC": a new record of the player, whose recording the game then uploads.
                        return Save(new JObject { ["content"] = best ? "UREC" : null, ["rl"] = RankingList(id, user, 0) });
                    }
                case "<DRLI>": // delete a ranking entry: its player, the level's author or a user with "DeleteRL"
                    {
                        string who = (string)q["ci"]?["u"];
                        if (!Ranking(id).Any(c => (string)c["u"] == who)) return Error("没有这个排名");
                        if (user != who && !Can(user, "DeleteRL") && (string)Part(LevelDir(id), "GameInfoData")["user"] != user) return Error("没有删除这个排名的权限");
                        Drop(id, who);
                        return Save(new JObject());
                    }
                case "<GFREC>": // a recording (uri, of its playerID) of the level of content
                    {
                        if (id == null) return Error("录像不完整");
                        Directory.CreateDirectory(Path.GetDirectoryName(Rec(id, user)));
                        File.WriteAllText(Rec(id, user), q["uri"].ToString(Formatting.None));
                        return new JObject { ["content"] = "Y" };
                    }
                case "[GFREC]": // the recordings of the users of contents; without them the best-ranked one (the world record's)
                    {
                        var who = q["contents"]?.Values<string>() ?? Ranking(id).Select(c => (string)c["u"]);
                        var uris = who.Select(u => Rec(id, u)).Where(File.Exists).Take(q["contents"] == null ? 1 : int.MaxValue).Select(f => Parse(File.ReadAllText(f))).ToList();
                        return uris.Count > 0 ? new JObject { ["uris"] = new JArray(uris) } : new JObject();
                    }
                default:
                    return Error("服务器不认识这个请求：" + type);
            }
        }

        /// <summary>The account as it goes out: what is kept, and how many users it follows.</summary>
        JObject Account(string uid)
        {
            var u = (JObject)Obj(db, "users")[uid].DeepClone();
            u["likeUserCount"] = Read(db["follows"], uid).Count;
            return u;
        }

        public bool Can(string user, string right)
        {
            lock (db) return db["users"]?[user ?? ""]?["rights"]?.Values<string>().Contains(right) == true;
        }

        /// <summary>The server's statistics of a level, and the user's relation to it.</summary>
        JObject Sgi(string id, string user)
        {
            JObject l = Peek(id);
            string dir = LevelDir(id), author = (string)Part(dir, "GameInfoData")["user"];
            List<JObject> cis = Ranking(id);
            JObject me = cis.FirstOrDefault(c => (string)c["u"] == user), wr = cis.FirstOrDefault();
            var favs = (db["favs"]?[user ?? ""] as JObject ?? new JObject()).Properties().Where(p => p.Value.Any(x => (string)x == id)).Select(p => p.Name).ToList();
            var ru = Read(l, "rec").Select(u => (string)db["users"]?[(string)u]?["name"]).ToList();
            return new JObject
            {
                ["ver"] = (int?)Part(dir, "GameInfoData")["ver"] ?? 0,
                ["autoUpdate"] = (bool?)Part(dir, "GameAttributeData")["openAutoUpdate"] ?? false,
                ["fileSize"] = dir == null ? 0 : Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length),
                ["downloadTimes"] = Read(l, "down").Count,
                ["clearanceTimes"] = (int?)l["clears"] ?? 0,
                ["like"] = Read(l, "like").Count,
                ["fansCount"] = (db["follows"] as JObject ?? new JObject()).Properties().Count(p => p.Value.Any(x => (string)x == author)),
                ["timeAVG"] = cis.Count > 0 ? cis.Average(c => (double)c["t"]) : 0,
                ["deathAVG"] = cis.Count > 0 ? cis.Average(c => (double)c["d"]) : 0,
                ["tag"] = l["tag"],
                ["ru"] = ru.Count > 0 ? string.Join("&", ru) : null,
                ["isLike"] = Read(l, "like").Any(x => (string)x == user),
                ["isDisLike"] = Read(l, "dislike").Any(x => (string)x == user),
                ["isLikeUser"] = author != null && Read(db["follows"], user).Any(x => (string)x == author),
                ["isClearance"] = me != null,
                ["favorites"] = favs.Count > 0 ? new JArray(favs) : null,
                ["ci"] = me,
                ["wri"] = wr == null ? null : new JObject { ["worldRecordID"] = wr["u"], ["worldRecordName"] = wr["n"], ["worldRecordTime"] = wr["t"] },
            };
        }

        /// <summary>The kept entries of a level, best first, with their ranks.</summary>
        List<JObject> Ranking(string id)
        {
            bool rr = (bool?)Peek(id)["rr"] == true;
            var list = Read(Peek(id), "cis").Cast<JObject>().OrderBy(c => rr ? -(double)c["t"] : (double)c["t"]).Select(c => (JObject)c.DeepClone()).ToList();
            for (int i = 0; i < list.Count; i++) list[i]["r"] = i + 1;
            return list;
        }

        JObject RankingList(string id, string user, int count)
        {
            List<JObject> cis = Ranking(id);
            return new JObject { ["cis"] = new JArray(count > 0 ? cis.Take(count) : cis), ["playerRanking"] = cis.FindIndex(c => (string)c["u"] == user) + 1 };
        }

        /// <summary>Removes a player's ranking entry and recording.</summary>
        void Drop(string id, string who)
        {
            Read(Peek(id), "cis").Where(c => (string)c["u"] == who).ToList().ForEach(c => c.Remove());
            File.Delete(Rec(id, who));
        }

        string Rec(string id, string who) => Path.Combine(root, "REC", Path.GetFileName(id), Path.GetFileName(who) + ".json");

        /// <summary>A page of levels sorted by a key of Value (or "rand()"), as the game's GameFileInfoArray.</summary>
        JObject Page(IEnumerable<string> dirs, string key, bool reverse, int index, int count, string user)
        {
            var list = key == "rand()" ? dirs.OrderBy(d => Guid.NewGuid()).ToList() : dirs.OrderBy(d => key == null ? d : Value(d, key)).ToList();
            if (reverse) list.Reverse();
            var page = list.Skip(index).Take(count > 0 ? count : list.Count).ToList();
            return new JObject { ["gfia"] = new JObject { ["gfis"] = new JArray(page.Select(d => LevelInfo(d, user))), ["maxCount"] = list.Count, ["endIndex"] = index + page.Count } };
        }

        /// <summary>A search key of a level (SearchRules): a number, a time or a text.</summary>
        IComparable Value(string dir, string key)
        {
            string f = key switch { "fans" => "fansCount", "lc" => "like", "dc" => "downloadTimes", "cc" => "clearanceTimes", "ta" => "timeAVG", "da" => "deathAVG", _ => null };
            if (dir == null) return f != null || key == "ccr" ? 0.0 : key == "ct" || key == "ut" ? DateTime.MinValue : (IComparable)"";
            JObject s = Sgi(Id(dir), null);
            return key switch
            {
                "id" => Id(dir),
                "path" => Remote(dir),
                "tag" => (string)s["tag"] ?? "",
                "ct" => Directory.GetCreationTime(dir),
                "ut" => Updated(dir),
                "ccr" => (double)s["downloadTimes"] > 0 ? (double)s["clearanceTimes"] / (double)s["downloadTimes"] : 0.0,
                _ => f != null ? (double)s[f] : (IComparable)((string)Part(dir, "GameInfoData")[key] ?? ""),
            };
        }

        bool Match(string dir, JToken rule)
        {
            string op = (string)rule["op"] ?? "c", value = (string)rule["value"] ?? "";
            IComparable v = Value(dir, (string)rule["type"]);
            if (op == "c") return v.ToString().Contains(value, StringComparison.OrdinalIgnoreCase);
            int c = v is double d ? d.CompareTo(double.Parse(value, CultureInfo.InvariantCulture)) : v is DateTime t ? t.CompareTo(DateTime.Parse(value)) : string.CompareOrdinal((string)v, value);
            return op switch { ">" => c > 0, ">=" => c >= 0, "<" => c < 0, "<=" => c <= 0, "=" => c == 0, "!=" => c != 0, _ => false };
        }

        /// <summary>A level as a server listing gives it (GameFileInfo): its parts as the level files hold them.</summary>
        JObject LevelInfo(string dir, string user) => new JObject
        {
            ["path"] = Remote(Path.GetDirectoryName(dir)),
            ["updateTime"] = Updated(dir).ToString("yyyy-MM-dd HH:mm:ss"),
            ["createTime"] = Directory.GetCreationTime(dir).ToString("yyyy-MM-dd HH:mm:ss"),
            ["isCl"] = user != null && Ranking(Id(dir)).Any(c => (string)c["u"] == user),
            ["sgi"] = Sgi(Id(dir), user),
            ["gidJson"] = Wrap(dir, "GameInfoData"),
            ["egidJson"] = Wrap(dir, "ExtendedGameInfoData"),
            ["gadJson"] = Wrap(dir, "GameAttributeData"),
        };

        /// <summary>The entries of a download (FileTransferInfo): the folders, then the files the game does not
        /// have already (ids: relative path with '\', write time, length).</summary>
        List<JObject> Transfer(string dir, JArray have)
        {
            string top = Path.GetFileName(dir);
            var known = new HashSet<string>((have ?? new JArray()).Select(i => i["label"] + "|" + i["content"] + "|" + i["length"]));
            var list = new List<JObject> { new JObject { ["FullPath"] = top, ["isDirectory"] = true } };
            list.AddRange(Directory.GetDirectories(dir, "*", SearchOption.AllDirectories).Select(d => new JObject { ["FullPath"] = top + "/" + Rel(dir, d), ["isDirectory"] = true }));
            foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
            {
                string time = File.GetLastWriteTime(f).ToString("yyyy-MM-dd HH:mm:ss");
                if (!known.Contains("\\" + Rel(dir, f).Replace('/', '\\') + "|" + time + "|" + new FileInfo(f).Length))
                    list.Add(new JObject { ["FullPath"] = top + "/" + Rel(dir, f), ["data"] = File.ReadAllBytes(f), ["lastWriteTime"] = time });
            }
            for (int i = 0; i < list.Count; i++) list[i]["schedule"] = (float)(i + 1) / list.Count;
            return list;
        }

        string Gf => Path.Combine(root, "DataBase", "GF");
        IEnumerable<string> Categories() => Directory.GetDirectories(Gf).OrderBy(d => d);
        static IEnumerable<string> LevelDirs(string under) => Directory.GetDirectories(under, "AG_*", SearchOption.AllDirectories);
        string LevelDir(string id) => id == null ? null : LevelDirs(Path.Combine(root, "DataBase")).FirstOrDefault(d => Path.GetFileName(d) == "AG_" + id);
        static string Id(string dir) => Path.GetFileName(dir).Substring(3);
        static string Rel(string dir, string path) => Path.GetRelativePath(dir, path).Replace('\\', '/');
        static string Existing(string dir) => Directory.Exists(dir) ? dir : throw new Exception("服务器上没有这个文件夹");

        /// <summary>The folder of a server path ("X:\DataBase\...", either slash).</summary>
        string Local(string remote)
        {
            int i = remote?.IndexOf("DataBase") ?? -1;
            if (i < 0 || remote.Contains("..")) throw new Exception("不是服务器上的路径：" + remote);
            return Path.Combine(root, remote.Substring(i).Replace('\\', '/'));
        }

        string Remote(string dir) => "X:\\" + Path.GetRelativePath(root, dir).Replace('/', '\\');

        static DateTime Updated(string dir) =>
            Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Select(File.GetLastWriteTime).DefaultIfEmpty(Directory.GetLastWriteTime(dir)).Max();

        /// <summary>One part of a level (GameInfoData, ...) when it is plain JSON; empty otherwise.</summary>
        static JObject Part(string dir, string name)
        {
            try { return Parse(File.ReadAllText(Path.Combine(dir, name + ".json"))); }
            catch (Exception) { return new JObject(); }
        }

        /// <summary>A part's file as the game's JsonData {type, json} text.</summary>
        static string Wrap(string dir, string name)
        {
            string f = Path.Combine(dir, name + ".json");
            return File.Exists(f) ? new JObject { ["type"] = name, ["json"] = File.ReadAllText(f) }.ToString(Formatting.None) : null;
        }

        JObject Level(string id) => Obj(Obj(db, "levels"), id);
        JObject Peek(string id) => db["levels"]?[id ?? ""] as JObject ?? new JObject();
        static JArray Read(JToken o, string key) => key == null ? new JArray() : o?[key] as JArray ?? new JArray();
        static JObject Obj(JObject o, string key) => key == null ? new JObject() : (JObject)(o[key] ??= new JObject());
        static JArray Arr(JObject o, string key) => key == null ? new JArray() : (JArray)(o[key] ??= new JArray());
        static JObject Parse(string text) => JsonConvert.DeserializeObject<JObject>(text, plain);
        static bool Is(JToken want, JToken have) => string.IsNullOrEmpty((string)want) || (string)want == (string)have;
        static bool Has(JToken want, JToken have) => string.IsNullOrEmpty((string)want) || ((string)have ?? "").Contains((string)want, StringComparison.OrdinalIgnoreCase);

        static void Add(JArray a, string v)
        {
            if (v != null && !a.Any(x => (string)x == v)) a.Add(v);
        }

        /// <summary>Adds v, or takes it away when it is there; true when added.</summary>
        static bool Toggle(JArray a, string v)
        {
            JToken t = a.FirstOrDefault(x => (string)x == v);
            if (t == null) a.Add(v);
            else t.Remove();
            return t == null;
        }

        JObject Save(JObject reply)
        {
            File.WriteAllText(Path.Combine(root, "state.json"), db.ToString());
            return reply;
        }

        static JObject Error(string message) => new JObject { ["error"] = message, ["content"] = "N" };
    }
}
