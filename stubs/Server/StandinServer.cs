// Stand-in for the game's servers (not the real ones): one HTTP program on 127.0.0.1 that answers, by URL path,
// what the game asks of its servers. Replies are computed from the request and the data files in data/.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

public sealed partial class StandinServer : IDisposable
{
    static readonly byte[] BlankPng = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

    readonly HttpListener listener = new HttpListener();
    readonly JsonObject catalogue, talk, notices, skills;
    readonly List<JsonObject> users;
    /// <summary>Where the users are kept: a file in STANDIN_DATA (the player's default folder without it).</summary>
    readonly string usersFile;
    readonly object gate = new object();

    /// <summary>http://127.0.0.1:PORT</summary>
    public string BaseUrl { get; }

    /// <summary>The setting that puts the service in maintenance.</summary>
    public bool Maintenance { get; set; }

    /// <summary>The setting that makes requests of these types (e.g. "check_item_revision"), or of these path ends (e.g. "textToSpeech"), fail with a server error.</summary>
    public readonly HashSet<string> Failing = new HashSet<string>();

    /// <summary>The setting that makes requests of these types get no answer at all, as a server that does not respond.</summary>
    public readonly HashSet<string> Unanswered = new HashSet<string>();
    readonly System.Threading.CancellationTokenSource closing = new System.Threading.CancellationTokenSource();

    /// <summary>Each request as "path-end type", in the order received.</summary>
    public readonly List<string> Requests = new List<string>();

    public StandinServer(int port = 0)
    {
        catalogue = Data("catalogue.json");
        talk = Data("talk.json");
        notices = Data("notifications.json");
        skills = Data("skills.json");
        string folder = Environment.GetEnvironmentVariable("STANDIN_DATA");
        if (string.IsNullOrEmpty(folder)) folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-standin");
        Directory.CreateDirectory(folder);
        usersFile = Path.Combine(folder, "server-users.json");
        var kept = File.Exists(usersFile) ? JsonNode.Parse(File.ReadAllText(usersFile)).AsObject() : Data("users.json");
        users = kept["users"].AsArray().Select(u => u.DeepClone().AsObject()).ToList();
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        BaseUrl = "http://127.0.0.1:" + port;
        listener.Prefixes.Add(BaseUrl + "/");
        listener.Start();
        Task.Run(Loop);
    }

    static JsonObject Data(string file)
    {
        return JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", file))).AsObject();
    }

    async Task Loop()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Handle(context));
        }
    }

    void Handle(HttpListenerContext context)
    {
        string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
        bool unanswered;
        lock (gate) unanswered = Unanswered.Any(t => body.Contains("\"type\":\"" + t + "\""));
        if (unanswered)
        {
            closing.Token.WaitHandle.WaitOne();
            return;
        }
        int status = 200;
        byte[] reply;
        try
        {
            lock (gate) reply = Route(context.Request.Url.AbsolutePath, body);
            if (reply is null) { status = 404; reply = Encoding.UTF8.GetBytes("not found"); }
        }
        catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is KeyNotFoundException)
        {
            status = e.Message == "server error" ? 500 : 400;
            reply = Encoding.UTF8.GetBytes(e.Message);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("server stand-in: " + e);
            status = 500;
            reply = Encoding.UTF8.GetBytes(e.Message);
        }
        context.Response.StatusCode = status;
        context.Response.OutputStream.Write(reply);
        context.Response.Close();
    }

    byte[] Route(string path, string body)
    {
        string end = path.Substring(path.LastIndexOf('/') + 1);
        if (end == "textToSpeech") return Failing.Contains(end) ? throw new InvalidOperationException("server error") : TextToSpeech(body);
        var request = body.Length > 0 ? JsonNode.Parse(body)?.AsObject() : null;
        Requests.Add(end + " " + request?["type"]);
        if (Failing.Contains((string)request?["type"] ?? end)) throw new InvalidOperationException("server error");
        if (path.EndsWith("/state/index.php")) return Json(new JsonObject { ["state"] = Maintenance ? "Maintenance" : "Available" });
        if (end == "game_data.php") return Json(GameData(request));
        if (end == "old_app.php") return Json(UserData(users.FirstOrDefault(u => (string)u["old_app_token"] == (string)request["tmp_token"])));
        if (end == "game.php")
        {
            var reply = Json(Game(request));
            File.WriteAllBytes(usersFile, Json(new JsonObject { ["users"] = new JsonArray(users.Select(u => (JsonNode)u.DeepClone()).ToArray()) }));
            return reply;
        }
        if (path.Contains("/equipment/")) return ItemBundle(end);
        if (path.EndsWith("/ui/gachaimage")) return Bundle(catalogue["gacha_images"].AsArray().ToDictionary(n => (string)n, n => BlankPng));
        if (path.EndsWith("/Android/Android")) return Bundle(new Dictionary<string, byte[]> { ["AssetBundleManifest"] = new byte[0] });
        return null;
    }

    JsonNode GameData(JsonObject request)
    {
        string revision = catalogue["revision"].ToString();
        switch ((string)request["type"])
        {
            case "check_item_revision":
                return new JsonObject
                {
                    ["status"] = (string)request["revision"] == revision ? "none" : "update",
                    ["items"] = string.Empty,
                    ["revision"] = revision,
                };
            case "get_all_item_id":
                return new JsonArray(Items().Select(i => (JsonNode)(string)i["item_id"]).ToArray());
            case "get_skill_by_skill_type":
                return new JsonArray(Skills().Where(s => (string)s["skill_type"] == (string)request["skill_type"])
                    .Select(s => (JsonNode)new JsonObject { ["skill_name"] = (string)s["skill_name"] }).ToArray());
            case "get_local_skill_content":
                // A skill it does not hold comes back with no name.
                var skill = Skills().FirstOrDefault(s => (string)s["skill_name"] == (string)request["skill_name"]);
                return skill?.DeepClone() ?? new JsonObject { ["skill_name"] = null, ["skill_type"] = null, ["content"] = null };
            default:
                throw new InvalidOperationException("unknown game_data type " + request["type"]);
        }
    }

    IEnumerable<JsonObject> Skills() { return skills["skills"].AsArray().Select(s => s.AsObject()); }

    IEnumerable<JsonObject> Items() { return catalogue["items"].AsArray().Select(i => i.AsObject()); }

    /// <summary>A user's data, items and skills; no user gives no user_data.</summary>
    static JsonObject UserData(JsonObject user)
    {
        if (user is null) return new JsonObject { ["user_data"] = null, ["items"] = new JsonArray(), ["skills"] = new JsonArray() };
        var data = new JsonObject();
        foreach (var key in new[] { "user_id", "name", "token", "level", "max_hp", "coin", "free_coin" }) data[key] = user[key].ToString();
        var owned = AcquiredItems(user);
        owned["user_data"] = data;
        return owned;
    }

    /// <summary>The user's items (id and count) and skills (name).</summary>
    static JsonObject AcquiredItems(JsonObject user)
    {
        return new JsonObject
        {
            ["items"] = new JsonArray(user["items"].AsObject().Select(i => (JsonNode)new JsonObject { ["item_id"] = i.Key, ["count"] = (int)i.Value }).ToArray()),
            ["skills"] = new JsonArray(user["skills"].AsArray().Select(s => (JsonNode)new JsonObject { ["skill_name"] = (string)s }).ToArray()),
        };
    }

    /// <summary>An item's bundle: "info" is the item's JSON, "All" and the part images are blank PNGs.</summary>
    byte[] ItemBundle(string itemId)
    {
        var item = Items().FirstOrDefault(i => (string)i["item_id"] == itemId);
        if (item is null) return null;
        var assets = catalogue["part_images"].AsArray().ToDictionary(n => (string)n + ".png", n => BlankPng);
        assets["info.txt"] = Encoding.UTF8.GetBytes(item.ToJsonString());
        return Bundle(assets);
    }

    /// <summary>A bundle is a zip whose entries are its assets by name.</summary>
    static byte[] Bundle(Dictionary<string, byte[]> assets)
    {
        var stream = new MemoryStream();
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            foreach (var asset in assets)
                using (var entry = zip.CreateEntry(asset.Key).Open()) entry.Write(asset.Value);
        return stream.ToArray();
    }

    static byte[] Json(JsonNode node)
    {
        return Encoding.UTF8.GetBytes(node.ToJsonString(new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
    }

    public void Dispose()
    {
        closing.Cancel();
        listener.Close();
    }
}
