// Stand-in of the game's web server: players, sessions, saves, ghosts and weekly boards, in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace GameServer
{
    /// <summary>
    /// Answers UserService on http://127.0.0.1:port/ with the paths register, login, restore, change,
    /// get, sendtrack, gettrack, gettoplist and getsettings (GET query and form-encoded POST body are
    /// both read, for every path). Every answer is HTTP 200 with JSON: {"errorCode":0,"data":...} on
    /// success, {"errorCode":N,"errorText":"...","errorInfo":"..."} on failure.
    /// The token parameter is "&lt;token&gt;$&lt;platform letter&gt;&lt;version&gt;" (GameEnvironment.ServerVersion);
    /// a version below MinVersion answers -3 before the token is looked at, a token without '$' is not
    /// version-checked. Boards are keyed by the track id the client sends, and track T is week T, week
    /// = ((Today - 2017-12-11).Days / 7) + 1 as UI_Online counts it.
    /// </summary>
    public class Server : IDisposable
    {
        public const int ErrOldVersion = -3, ErrField = 1, ErrLogin = 4, ErrToken = 5, ErrEmailTaken = 7,
            ErrNoGhost = 400, ErrPath = 404, ErrServer = 500;

        static readonly DateTime WeekZero = new DateTime(2017, 12, 11);
        static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly string[] TokenPaths = { "change", "get", "sendtrack", "gettrack", "gettoplist", "getsettings" };

        /// <summary>The day that decides the current week; tests set it.</summary>
        public Func<DateTime> Today = () => DateTime.Today;
        public string Url { get; }
        /// <summary>From the settings file; settable for tests.</summary>
        public decimal MinVersion { get; set; }
        public int PrizeCarId { get; set; }
        /// <summary>Rows of the board sent before the asker's own row (when the asker is not among them).</summary>
        public int TopSize { get; set; }
        /// <summary>The week's RaceSetup as JSON text, served as getsettings' "data".</summary>
        public string RaceSetupJson { get; set; }

        class Player { public int Id; public string Email, Password, Name, Created, Data = ""; }
        class Entry { public int UserId, Score; public long Seq; public string Ghost = "", Tag = ""; }

        readonly object gate = new object();
        readonly List<Player> players = new List<Player>();
        readonly Dictionary<string, Player> sessions = new Dictionary<string, Player>();
        readonly Dictionary<string, Dictionary<int, Entry>> boards = new Dictionary<string, Dictionary<int, Entry>>();
        readonly HashSet<string> bonusesGiven = new HashSet<string>();
        long seq;
        readonly HttpListener listener = new HttpListener();
        Thread loop;

        /// <summary>Port 0 picks a free port (see Url). settingsPath defaults to settings.json beside the program.</summary>
        public Server(int port, string settingsPath = null)
        {
            if (port == 0) port = FreePort();
            Url = "http://127.0.0.1:" + port + "/";
            string path = settingsPath ?? Path.Combine(AppContext.BaseDirectory, "settings.json");
            JsonNode s = JsonNode.Parse(File.ReadAllText(path));
            MinVersion = decimal.Parse(s["minVersion"]?.ToString() ?? "0", CultureInfo.InvariantCulture);
            PrizeCarId = (int?)s["prizeCarId"] ?? 1;
            TopSize = (int?)s["topSize"] ?? 5;
            RaceSetupJson = s["raceSetup"]?.ToJsonString() ?? "{}";
        }

        /// <summary>A port on 127.0.0.1 that nothing listens on right now.</summary>
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static int WeekOf(DateTime day) => ((day.Date - WeekZero).Days / 7) + 1;

        public void Start()
        {
            listener.Prefixes.Add(Url);
            listener.Start();
            loop = new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); }
                    catch (Exception) { return; } // stopped
                    ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
                }
            }) { IsBackground = true, Name = "GameServer" };
            loop.Start();
        }

        public void Stop()
        {
            if (listener.IsListening) listener.Stop();
            listener.Close();
        }

        public void Dispose() => Stop();

        void Handle(HttpListenerContext ctx)
        {
            JsonObject answer;
            try
            {
                NameValueCollection p = HttpUtility.ParseQueryString(ctx.Request.Url.Query);
                if (ctx.Request.HasEntityBody)
                    using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                        p.Add(HttpUtility.ParseQueryString(r.ReadToEnd()));
                string path = ctx.Request.Url.AbsolutePath.Trim('/').ToLowerInvariant();
                lock (gate) answer = Answer(path, p);
            }
            catch (Exception e) { answer = Error(ErrServer, "server error", e.Message); }
            try
            {
                byte[] body = Encoding.UTF8.GetBytes(answer.ToJsonString(JsonOut));
                ctx.Response.StatusCode = 200;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
            catch (Exception) { } // the client went away
        }

        JsonObject Answer(string path, NameValueCollection p)
        {
            switch (path)
            {
                case "register": return Register(p["name"] ?? "", p["email"], p["password"]);
                case "login":
                    Player u = FindEmail(p["email"]);
                    if (u == null || u.Password != p["password"]) return Error(ErrLogin, "wrong email or password");
                    return Ok(UserJson(u, NewSession(u)));
                case "restore":
                    return FindEmail(p["email"]) != null ? Ok(null) : Error(ErrLogin, "unknown email");
            }
            if (!TokenPaths.Contains(path)) return Error(ErrPath, "unknown path", path);

            string token = p["token"] ?? "";
            int cut = token.IndexOf('$');
            if (cut >= 0)
            {
                string ver = token.Substring(cut + 1);
                token = token.Substring(0, cut);
                if (ver.Length < 2 || !decimal.TryParse(ver.Substring(1), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal v) || v < MinVersion)
                    return Error(ErrOldVersion, "client version too old", ver + " < " + MinVersion.ToString(CultureInfo.InvariantCulture));
            }
            if (!sessions.TryGetValue(token, out Player me)) return Error(ErrToken, "unknown token");

            int week = WeekOf(Today());
            switch (path)
            {
                case "change":
                    if (p["name"] != null) me.Name = p["name"];
                    if (p["data"] != null) me.Data = p["data"];
                    return Ok(UserJson(me, token));
                case "get":
                    return Ok(UserJson(me, token));
                case "sendtrack":
                    return SendTrack(me, p["track_id"], p["score"], p["data"], p["tag"]);
                case "gettrack":
                {
                    string track = Nonempty(p["track"], week.ToString());
                    if (!int.TryParse(p["user_id"], out int id)) return Error(ErrField, "user_id is required");
                    if (!boards.TryGetValue(track, out var board) || !board.TryGetValue(id, out Entry e) || e.Ghost == "")
                        return Error(ErrNoGhost, "no ghost", "user " + id + " on track " + track);
                    return Ok(new JsonObject { ["user_id"] = id, ["track"] = TrackNode(track), ["data"] = e.Ghost });
                }
                case "gettoplist":
                    return Ok(TopList(me, week));
                default: // getsettings
                    return Ok(new JsonObject
                    {
                        ["id"] = Nonempty(p["track"], week.ToString()),
                        ["data"] = RaceSetupJson,
                        ["bonus"] = "CarID_" + PrizeCarId,
                    });
            }
        }

        JsonObject Register(string name, string email, string password)
        {
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
                return Error(ErrField, "email and password are required");
            if (FindEmail(email) != null) return Error(ErrEmailTaken, "email already registered", email);
            var u = new Player
            {
                Id = players.Count + 1, Email = email.Trim(), Password = password, Name = name,
                Created = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
            };
            players.Add(u);
            return Ok(UserJson(u, NewSession(u)));
        }

        /// <summary>Keeps the player's best score on the track; a better score also replaces ghost and tag.</summary>
        JsonObject SendTrack(Player me, string track, string score, string ghost, string tag)
        {
            if (string.IsNullOrEmpty(track) || !int.TryParse(score, out int s))
                return Error(ErrField, "track_id and a numeric score are required");
            if (!boards.TryGetValue(track, out var board)) boards[track] = board = new Dictionary<int, Entry>();
            if (!board.TryGetValue(me.Id, out Entry e) || s > e.Score)
                board[me.Id] = e = new Entry { UserId = me.Id, Score = s, Seq = ++seq, Ghost = ghost ?? "", Tag = tag ?? "" };
            return Ok(new JsonObject
            {
                ["track"] = TrackNode(track), ["score"] = e.Score,
                ["position"] = Ranked(track).FindIndex(x => x.UserId == me.Id) + 1,
            });
        }

        /// <summary>
        /// The week's board: the best TopSize rows, then the asker's own row when it is not among them
        /// (score 0 and the position after the others when the asker has no score this week).
        /// </summary>
        JsonArray TopList(Player me, int week)
        {
            string bonus = "";
            List<Entry> prev = Ranked((week - 1).ToString());
            if (prev.Count > 0 && prev[0].UserId == me.Id && prev[0].Score > 0 && bonusesGiven.Add(me.Id + ":" + week))
                bonus = "CarID_" + PrizeCarId;

            List<Entry> ranked = Ranked(week.ToString());
            int mine = ranked.FindIndex(x => x.UserId == me.Id);
            var rows = new JsonArray();
            for (int i = 0; i < ranked.Count && i < TopSize; i++)
                rows.Add(Row(ranked[i], i + 1, me, bonus));
            if (mine < 0)
                rows.Add(Row(new Entry { UserId = me.Id }, ranked.Count + 1, me, bonus));
            else if (mine >= TopSize)
                rows.Add(Row(ranked[mine], mine + 1, me, bonus));
            return rows;
        }

        JsonObject Row(Entry e, int position, Player me, string bonus)
        {
            bool iAm = e.UserId == me.Id;
            return new JsonObject
            {
                ["user_id"] = e.UserId, ["position"] = position, ["score"] = e.Score,
                ["name"] = players[e.UserId - 1].Name, ["i_am"] = iAm, ["tag"] = e.Tag,
                ["bonus"] = iAm ? bonus : "",
            };
        }

        /// <summary>Score descending; of equal scores the earlier one first.</summary>
        List<Entry> Ranked(string track) =>
            boards.TryGetValue(track, out var board)
                ? board.Values.OrderByDescending(e => e.Score).ThenBy(e => e.Seq).ToList()
                : new List<Entry>();

        Player FindEmail(string email) =>
            players.FirstOrDefault(u => string.Equals(u.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

        string NewSession(Player u)
        {
            string token = Guid.NewGuid().ToString("N");
            sessions[token] = u;
            return token;
        }

        static JsonObject UserJson(Player u, string token) => new JsonObject
        {
            ["id"] = u.Id, ["email"] = u.Email, ["password"] = "", ["name"] = u.Name, ["created"] = u.Created,
            ["rate1"] = 0, ["rate2"] = 0, ["rate3"] = 0, ["rate4"] = 0, ["rate5"] = 0,
            ["data"] = u.Data, ["token"] = token,
        };

        static JsonNode TrackNode(string track) => int.TryParse(track, out int n) ? JsonValue.Create(n) : JsonValue.Create(track);

        static string Nonempty(string value, string fallback) => string.IsNullOrEmpty(value) ? fallback : value;

        static JsonObject Ok(JsonNode data)
        {
            var o = new JsonObject { ["errorCode"] = 0 };
            if (data != null) o["data"] = data;
            return o;
        }

        static JsonObject Error(int code, string text, string info = "") =>
            new JsonObject { ["errorCode"] = code, ["errorText"] = text, ["errorInfo"] = info };
    }
}
