// Stand-in of the game's server: an HTTP server on 127.0.0.1 answering the endpoints CommunicationManager builds from data/GameSettingsAsset.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public static class GameServer
{
    // Settings file shape: {"gameSettingList":[{"ID":"...","Text":"..."}, ...]}.
    public class SettingsFile { public List<SettingEntry> gameSettingList; }
    public class SettingEntry { public string ID; public string Text; }

    public class Announcement { public string id; public string title; public string text; }

    // Everything the server remembers; saved to GAME_SERVER_DATA/state.json after each change.
    public class State
    {
        public long next_user_id = 100001;
        public Dictionary<string, string> users = new Dictionary<string, string>();   // user_id -> uuid
        public Dictionary<string, SavedData> saves = new Dictionary<string, SavedData>(); // code -> save
    }
    public class SavedData { public string password; public string user_id; public string save_data; public string stored_at; }

    static readonly JsonSerializerOptions Json = new JsonSerializerOptions
    {
        IncludeFields = true,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };
    static readonly Random random = new Random();
    static State state;
    static string statePath;
    static List<Announcement> announcements;

    public static int Main(string[] args)
    {
        string settingsPath = args.Length > 0 ? args[0] : FindUpwards(Path.Combine("data", "GameSettingsAsset.json"));
        if (settingsPath == null || !File.Exists(settingsPath))
        {
            Console.Error.WriteLine("GameServer: settings file not found (give its path as the first argument)");
            return 1;
        }
        var settings = JsonSerializer.Deserialize<SettingsFile>(File.ReadAllText(settingsPath), Json)
            .gameSettingList.ToDictionary(e => e.ID, e => e.Text);
        string project = settings["PROJECT_NAME"];
        string protocol = settings["SERVER_PROTOCOL"];
        string host = string.Format(settings["CONFIG_DNS_PROD"], project);
        int port = new Uri("http://" + host).Port;
        // The path of each endpoint, as CommunicationManager formats its URL.
        Func<string, string> pathOf = id => new Uri(string.Format(settings[id], protocol, host, project)).AbsolutePath;

        var routes = new Dictionary<string, Func<Dictionary<string, string>, Reply>>
        {
            [pathOf("USER_CREATE_URL")] = CreateUser,
            [pathOf("USER_CHECK_URL")] = CheckUser,
            [pathOf("COM_INFO_URL")] = ListAnnouncements,
            [pathOf("USER_DATA_STORE_URL")] = StoreData,
            [pathOf("USER_DATA_RESTORE_URL")] = RestoreData,
            [new Uri(string.Format(settings["USER_AGREEMENT_URL"], project)).AbsolutePath] = q => Text(
                "User agreement of " + project + " (stand-in page).\n\nThis is a placeholder text served by the stand-in of the game's server.\n"),
            [new Uri(string.Format(settings["CUSTOMER_SUPPORT_URL"], protocol, "https://support.example", "sp/inquiry/game/form.php")).AbsolutePath] = q => Text(
                "Customer support of " + project + " (stand-in page).\n\n" + string.Concat(q.Select(p => p.Key + ": " + p.Value + "\n"))),
        };

        string dataDir = Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
        if (string.IsNullOrEmpty(dataDir)) dataDir = Path.Combine(Directory.GetCurrentDirectory(), "server-data");
        Directory.CreateDirectory(dataDir);
        statePath = Path.Combine(dataDir, "state.json");
        state = File.Exists(statePath) ? JsonSerializer.Deserialize<State>(File.ReadAllText(statePath), Json) : new State();

        string announcementsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "announcements.json");
        announcements = JsonSerializer.Deserialize<List<Announcement>>(File.ReadAllText(announcementsPath), Json);

        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Prefixes.Add("http://localhost:" + port + "/");
        try { listener.Start(); }
        catch (Exception e)
        {
            Console.Error.WriteLine("GameServer: cannot listen on port " + port + ": " + e.Message);
            return 1;
        }
        Console.WriteLine("GameServer: listening on http://127.0.0.1:" + port + "/ and http://localhost:" + port + "/ (settings " +
            Path.GetFullPath(settingsPath) + ", state " + statePath + ")");
        foreach (var route in routes.Keys) Console.WriteLine("GameServer: endpoint " + route);

        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            Reply reply;
            try
            {
                Func<Dictionary<string, string>, Reply> handler;
                string path = context.Request.Url.AbsolutePath;
                reply = routes.TryGetValue(path, out handler)
                    ? handler(ReadParameters(context.Request))
                    : new Reply { Status = 404, Body = Error("Unknown endpoint: " + path) };
            }
            catch (Exception e)
            {
                reply = new Reply { Status = 500, Body = Error("Server error: " + e.Message) };
            }
            byte[] body = Encoding.UTF8.GetBytes(reply.Body);
            context.Response.StatusCode = reply.Status;
            context.Response.ContentType = reply.ContentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
            string raw = context.Request.RawUrl;
            Console.WriteLine("GameServer: " + context.Request.HttpMethod + " " + (raw.Length > 160 ? raw.Substring(0, 160) + "..." : raw) +
                " -> " + reply.Status + " " + (reply.Log ?? ""));
        }
    }

    public class Reply
    {
        public int Status = 200;
        public string ContentType = "application/json; charset=utf-8";
        public string Body;
        public string Log;
    }

    static Reply Ok(object data, string log) =>
        new Reply { Body = JsonSerializer.Serialize(new Dictionary<string, object> { ["status"] = "OK", ["data"] = data }, Json), Log = "OK " + log };

    static Reply Ng(string message) => new Reply { Body = Error(message), Log = "NG " + message };

    static string Error(string message) =>
        JsonSerializer.Serialize(new Dictionary<string, object> { ["status"] = "NG", ["message"] = message }, Json);

    static Reply Text(string text) => new Reply { Body = text, ContentType = "text/plain; charset=utf-8", Log = "page" };

    // user create: a fresh user id, remembered with its uuid.
    static Reply CreateUser(Dictionary<string, string> q)
    {
        string uuid = Get(q, "uuid");
        if (uuid == "") return Ng("uuid is required.");
        string userId = (state.next_user_id++).ToString();
        state.users[userId] = uuid;
        Save();
        return Ok(new Dictionary<string, object> { ["user_id"] = userId }, "user " + userId);
    }

    // user check: OK for a known user id with the uuid it is registered with.
    static Reply CheckUser(Dictionary<string, string> q)
    {
        string message = UserError(Get(q, "user_id"), Get(q, "uuid"));
        if (message != null) return Ng(message);
        return Ok(new Dictionary<string, object> { ["user_id"] = Get(q, "user_id") }, "user " + Get(q, "user_id"));
    }

    static string UserError(string userId, string uuid)
    {
        string known;
        if (userId == "" || uuid == "") return "user_id and uuid are required.";
        if (!state.users.TryGetValue(userId, out known)) return "Unknown user.";
        if (known != uuid) return "This user is registered on another device.";
        return null;
    }

    // announcements: an array whose first element is {"status":"OK","data":[{"id","title","text"}, ...]}, one page of them.
    static Reply ListAnnouncements(Dictionary<string, string> q)
    {
        int page, limit;
        string p = Get(q, "page"), l = Get(q, "limit");
        if (!int.TryParse(p == "" ? "1" : p, out page) || page < 1 || !int.TryParse(l == "" ? "20" : l, out limit) || limit < 1)
            return new Reply { Body = "[" + Error("page and limit must be whole numbers from 1.") + "]", Log = "NG bad page or limit" };
        var items = announcements.Skip((page - 1) * limit).Take(limit).ToList();
        var reply = Ok(items, "page " + page + " of " + limit + ": " + items.Count + " items");
        reply.Body = "[" + reply.Body + "]";
        return reply;
    }

    // data store: keeps the save data of a known user under a fresh code and password.
    static Reply StoreData(Dictionary<string, string> q)
    {
        string userId = Get(q, "user_id"), uuid = Get(q, "uuid");
        // Base64 never holds a space: a '+' that came unescaped in the query is read back as '+'.
        string saveData = Get(q, "save_data").Replace(' ', '+');
        string message = UserError(userId, uuid);
        if (message != null) return Ng(message);
        if (saveData == "") return Ng("save_data is required.");
        string code;
        do code = RandomText("0123456789", 10); while (state.saves.ContainsKey(code));
        string password = RandomText("ABCDEFGHJKLMNPQRSTUVWXYZ23456789", 8);
        state.saves[code] = new SavedData { password = password, user_id = userId, save_data = saveData, stored_at = DateTime.UtcNow.ToString("o") };
        Save();
        return Ok(new Dictionary<string, object> { ["code"] = code, ["password"] = password }, "code " + code + " (" + saveData.Length + " chars)");
    }

    // data restore: the save data for the right code and password; the account then belongs to the restoring uuid.
    static Reply RestoreData(Dictionary<string, string> q)
    {
        string code = Get(q, "code").ToUpperInvariant(), password = Get(q, "password"), uuid = Get(q, "uuid");
        SavedData saved;
        if (code == "" || password == "") return Ng("The transfer code and password are required.");
        if (!state.saves.TryGetValue(code, out saved) || saved.password != password) return Ng("The transfer code or password is wrong.");
        if (uuid != "" && saved.user_id != null && state.users.ContainsKey(saved.user_id) && state.users[saved.user_id] != uuid)
        {
            state.users[saved.user_id] = uuid;
            Save();
        }
        return Ok(new Dictionary<string, object> { ["save_data"] = saved.save_data, ["user_id"] = saved.user_id }, "code " + code);
    }

    static string Get(Dictionary<string, string> q, string key)
    {
        string value;
        return q.TryGetValue(key, out value) && value != null ? value.Trim() : "";
    }

    // The query string's parameters, then those of a JSON object or form body that the query does not have.
    static Dictionary<string, string> ReadParameters(HttpListenerRequest request)
    {
        var result = new Dictionary<string, string>();
        string raw = request.RawUrl;
        if (raw.IndexOf('?') >= 0) ParseForm(raw.Substring(raw.IndexOf('?') + 1), result);
        if (!request.HasEntityBody) return result;
        string body;
        using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
        if (body.TrimStart().StartsWith("{"))
        {
            try
            {
                using (var doc = JsonDocument.Parse(body))
                    foreach (var property in doc.RootElement.EnumerateObject())
                        if (!result.ContainsKey(property.Name))
                            result[property.Name] = property.Value.ValueKind == JsonValueKind.String ? property.Value.GetString() : property.Value.GetRawText();
            }
            catch (JsonException) { }
        }
        else ParseForm(body, result);
        return result;
    }

    static void ParseForm(string text, Dictionary<string, string> result)
    {
        foreach (string pair in text.Split('&'))
        {
            if (pair == "") continue;
            int eq = pair.IndexOf('=');
            string key = Unescape(eq < 0 ? pair : pair.Substring(0, eq));
            if (!result.ContainsKey(key)) result[key] = eq < 0 ? "" : Unescape(pair.Substring(eq + 1));
        }
    }

    static string Unescape(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

    static string RandomText(string alphabet, int length)
    {
        var chars = new char[length];
        for (int i = 0; i < length; i++) chars[i] = alphabet[random.Next(alphabet.Length)];
        return new string(chars);
    }

    static void Save()
    {
        File.WriteAllText(statePath + ".tmp", JsonSerializer.Serialize(state, Json));
        if (File.Exists(statePath)) File.Delete(statePath);
        File.Move(statePath + ".tmp", statePath);
    }

    static string FindUpwards(string relative)
    {
        foreach (string start in new[] { AppDomain.CurrentDomain.BaseDirectory, Directory.GetCurrentDirectory() })
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, relative))) return Path.Combine(dir.FullName, relative);
        return null;
    }
}
