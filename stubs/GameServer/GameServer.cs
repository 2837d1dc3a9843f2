// Stand-in for the game's server (not rebuilt): a small HTTP server on loopback serving the five POST endpoints the client calls.
// Wire format (JSON member names = the client's C# field names, case-sensitive; src/cServerManager.cs, src/cServerProfiles.cs):
//   leaderboard/newScore {"LBID","FBID","AccessToken","Score":long}     -> {}
//   leaderboard          {"FBIDs":[..],"LBIDs":[..],"AccessToken"}     -> {"Results":{LBID:{FBID:best,..best first},..}}
//   profiles/save        {"FBID","AccessToken","PrivateProfile","PublicProfile"} (base64) -> {}
//   profiles             {"FBID","AccessToken"}                        -> {"PublicProfile","PrivateProfile"} or null
//   profiles/public      {"FBIDs":[..],"AccessToken"}                  -> {"Profiles":{FBID:PublicProfile,..}}
// Failure is the body `null` (status 200): the client ignores the status and treats a null parse as failure.
// AccessToken is accepted but not checked (local stand-in, no Facebook to verify it against).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

public class GameServer : IDisposable
{
    private static readonly JsonDocumentOptions ParseOptions = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
    // Relaxed escaping keeps base64 '+' literal instead of \u002B, which a minimal client parser may not decode.
    private static readonly JsonSerializerOptions WriteOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    private readonly object mLock = new object();
    private readonly Dictionary<string, string[]> mProfiles = new Dictionary<string, string[]>();   // FBID -> [public, private]
    private readonly Dictionary<string, Dictionary<string, long>> mBoards = new Dictionary<string, Dictionary<string, long>>(); // LBID -> FBID -> best
    private readonly int mRequestedPort;
    private HttpListener mListener;
    private Thread mThread;

    public int Port { get; private set; }
    public string Url => "http://127.0.0.1:" + Port + "/";

    public GameServer(int port) => mRequestedPort = Port = port >= 0 && port <= 65535 ? port : throw new ArgumentOutOfRangeException(nameof(port));

    public void Start()
    {
        lock (mLock) if (mListener != null) throw new InvalidOperationException("GameServer already started");
        // HttpListener cannot take port 0, so a free port is found first.
        Port = mRequestedPort != 0 ? mRequestedPort : FreePort();
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(Url);
        listener.Prefixes.Add("http://localhost:" + Port + "/");   // same 127.0.0.1 socket; also accepts Host: localhost
        listener.Start();
        lock (mLock) mListener = listener;
        mThread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
        mThread.Start(mListener);
    }

    public void Stop()
    {
        HttpListener listener;
        lock (mLock) { listener = mListener; mListener = null; }
        if (listener == null) return;
        try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
        if (mThread != Thread.CurrentThread) mThread.Join(2000);
    }
    public void Dispose() => Stop();

    private static int FreePort()
    {
        using (TcpListener probe = new TcpListener(IPAddress.Loopback, 0)) { probe.Start(); return ((IPEndPoint)probe.LocalEndpoint).Port; }
    }

    private void Serve(object state)   // accept loop; each request is answered on the thread pool
    {
        HttpListener listener = (HttpListener)state;
        while (listener.IsListening)
        {
            try { HttpListenerContext context = listener.GetContext(); ThreadPool.QueueUserWorkItem(_ => Respond(context)); }
            catch (Exception) { }   // Stop() makes GetContext throw; the loop condition then ends the thread
        }
    }

    private void Respond(HttpListenerContext context)
    {
        string method = context.Request.HttpMethod, path = context.Request.Url.AbsolutePath.TrimStart('/');
        string reply, result;
        try
        {
            using (StreamReader reader = new StreamReader(context.Request.InputStream, new UTF8Encoding(false)))
                (reply, result) = method == "POST" ? Handle(path, reader.ReadToEnd()) : (null, "null: not a POST");
        }
        catch (Exception e) { (reply, result) = (null, "null: error " + e.GetType().Name + ": " + e.Message); }
        try
        {
            byte[] bytes = Encoding.UTF8.GetBytes(reply ?? "null");   // status 200 always: the client only looks at the body
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.Close(bytes, false);
        }
        catch (Exception e) { result += " (reply not sent: " + e.Message + ")"; }
        Console.WriteLine(new string((method + " /" + path + " -> " + result).Select(c => c < ' ' ? '?' : c).ToArray()));
    }

    /// <summary>Serves one request body for a path (no leading slash). Returns the reply JSON (null = body `null`) and a log note.</summary>
    public (string Reply, string Result) Handle(string path, string body)
    {
        Func<JsonElement, (string, string)> route = path switch
        {
            "leaderboard/newScore" => PostScore, "leaderboard" => GetScores,
            "profiles/save" => SaveProfile, "profiles" => GetProfile, "profiles/public" => GetPublicProfiles, _ => null
        };
        if (route == null) return (null, "null: unknown path");
        if (!TryParse(body ?? "", out JsonElement request)) return (null, "null: malformed JSON");
        if (request.ValueKind != JsonValueKind.Object) return (null, "null: body is not a JSON object");
        return route(request);
    }

    private (string, string) PostScore(JsonElement req)
    {
        string lbid = Str(req, "LBID"), fbid = Str(req, "FBID");
        long score = 0;
        if (lbid == null || fbid == null || !req.TryGetProperty("Score", out JsonElement s) || s.ValueKind != JsonValueKind.Number || !s.TryGetInt64(out score))
            return (null, "null: needs LBID, FBID and an integer Score");
        long best;
        lock (mLock)
        {   // one score per player per board (the reply format allows no more): keep the best
            if (!mBoards.TryGetValue(lbid, out Dictionary<string, long> board)) mBoards[lbid] = board = new Dictionary<string, long>();
            if (!board.TryGetValue(fbid, out best) || score > best) board[fbid] = best = score;
        }
        return ("{}", "ok: " + lbid + " " + fbid + " scored " + score + ", best " + best);
    }

    private (string, string) GetScores(JsonElement req)
    {
        List<string> fbids = StrList(req, "FBIDs"), lbids = StrList(req, "LBIDs");
        if (fbids == null || lbids == null) return (null, "null: needs FBIDs and LBIDs arrays");
        JsonObject results = new JsonObject();
        int count = 0;
        lock (mLock)
            foreach (string lbid in lbids)
            {
                JsonObject board = new JsonObject();   // a board with no scores for these players is sent as {}
                if (mBoards.TryGetValue(lbid, out Dictionary<string, long> scores))
                    foreach (string fbid in fbids.Where(scores.ContainsKey).OrderByDescending(id => scores[id]))   // stable: ties keep request order
                    { board[fbid] = scores[fbid]; count++; }
                results[lbid] = board;
            }
        return (Write(new JsonObject { ["Results"] = results }), "ok: " + lbids.Count + " board(s), " + count + " score(s)");
    }

    private (string, string) SaveProfile(JsonElement req)
    {
        string fbid = Str(req, "FBID"), priv = Str(req, "PrivateProfile"), pub = Str(req, "PublicProfile");
        if (fbid == null || priv == null || pub == null) return (null, "null: needs FBID, PrivateProfile and PublicProfile");
        // The client base64-decodes both on download and would throw on anything else, so refuse it here.
        if (!IsBase64(priv) || !IsBase64(pub)) return (null, "null: profiles must be base64");
        lock (mLock) mProfiles[fbid] = new[] { pub, priv };
        return ("{}", "ok: saved " + fbid + " (public " + pub.Length + " chars, private " + priv.Length + " chars)");
    }

    private (string, string) GetProfile(JsonElement req)
    {
        string fbid = Str(req, "FBID");
        if (fbid == null) return (null, "null: needs FBID");
        string[] saved;
        lock (mLock) saved = mProfiles.GetValueOrDefault(fbid);
        if (saved == null) return (null, "null: no profile for " + fbid);
        return (Write(new JsonObject { ["PublicProfile"] = saved[0], ["PrivateProfile"] = saved[1] }), "ok: profile of " + fbid);
    }

    private (string, string) GetPublicProfiles(JsonElement req)
    {
        List<string> fbids = StrList(req, "FBIDs");
        if (fbids == null) return (null, "null: needs FBIDs array");
        JsonObject profiles = new JsonObject();   // only ids that have a saved profile
        lock (mLock)
            foreach (string fbid in fbids)
                if (mProfiles.TryGetValue(fbid, out string[] saved)) profiles[fbid] = saved[0];
        return (Write(new JsonObject { ["Profiles"] = profiles }), "ok: " + profiles.Count + " of " + fbids.Count + " profile(s)");
    }

    // A non-empty string member, else null (absent, JSON null, wrong type or "" all count as missing).
    private static string Str(JsonElement obj, string name) =>
        obj.TryGetProperty(name, out JsonElement v) && v.ValueKind == JsonValueKind.String && v.GetString().Length > 0 ? v.GetString() : null;

    // The non-empty strings of an array member, duplicates dropped (reply objects need unique keys); null if not an array.
    private static List<string> StrList(JsonElement obj, string name)
    {
        if (!obj.TryGetProperty(name, out JsonElement v) || v.ValueKind != JsonValueKind.Array) return null;
        return v.EnumerateArray().Where(e => e.ValueKind == JsonValueKind.String && e.GetString().Length > 0).Select(e => e.GetString()).Distinct().ToList();
    }

    private static bool IsBase64(string s) => Convert.TryFromBase64String(s, new byte[s.Length], out _);
    private static string Write(JsonNode node) => node.ToJsonString(WriteOptions);

    private static bool TryParse(string body, out JsonElement root)
    {
        try { using (JsonDocument doc = JsonDocument.Parse(body, ParseOptions)) { root = doc.RootElement.Clone(); return true; } }
        catch (JsonException) { root = default; return false; }
    }

    public static void Main(string[] args)
    {
        int port = 5080;
        if (args.Length > 0 && (!int.TryParse(args[0], out port) || port < 0 || port > 65535))
        {
            Console.Error.WriteLine("usage: GameServer [port]   (0 = any free loopback port; default: port of GAME_SERVER_URL, else 5080)");
            Environment.Exit(2);
        }
        if (args.Length == 0 && Uri.TryCreate(Environment.GetEnvironmentVariable("GAME_SERVER_URL"), UriKind.Absolute, out Uri url) && url.Port > 0)
            port = url.Port;

        using (GameServer server = new GameServer(port))
        {
            try { server.Start(); }
            catch (HttpListenerException e) { Console.Error.WriteLine("GameServer: cannot listen on " + server.Url + ": " + e.Message); Environment.Exit(1); }
            Console.WriteLine("GameServer serving " + server.Url + " (stops when stdin closes, on Ctrl+C or SIGTERM)");
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { stop.Set(); server.Dispose(); };
            Stopwatch clock = Stopwatch.StartNew();
            new Thread(() =>
            {   // EOF straight away (e.g. started in the background with </dev/null) means "no stdin": run until killed.
                bool readSomething = false;
                try { while (Console.In.ReadLine() != null) readSomething = true; } catch (Exception) { return; }
                if (readSomething || clock.ElapsedMilliseconds > 1000) stop.Set();
                else Console.WriteLine("GameServer: stdin is at EOF, running until killed");
            }) { IsBackground = true }.Start();
            stop.WaitOne();
            Console.WriteLine("GameServer stopping");
        }
    }
}
