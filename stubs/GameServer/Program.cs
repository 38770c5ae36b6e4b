// Stand-in for the game's server and its sign-in service: the four calls src/Login.cs makes
// (/access/token, /xgqxapi/v1/user/info, /xgqxapi/v1/archive/save, /xgqxapi/v1/archive/load),
// served by HttpListener on 127.0.0.1. Accounts, tokens and archives live in one JSON data file.
//
//   serve:        dotnet run --project stubs/GameServer
//   add account:  dotnet run --project stubs/GameServer -- add USER PASSWORD NICKNAME [VIPCODE]
// Settings: GAME_SERVER_PORT (default 5080), GAME_SERVER_DATA (default gameserver.json here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

class Account
{
    public string user;
    public string password;
    public string nickname;
    public string vipcode;
}

class Data
{
    public List<Account> accounts = new List<Account>();
    public Dictionary<string, string> tokens = new Dictionary<string, string>();   // token -> user
    public Dictionary<string, string> archives = new Dictionary<string, string>(); // user -> archive text
}

static class Program
{
    // The sign key Login.login appends to the signed string (the placeholder the game code holds).
    const string SignKey = "YOUR_SIGN_KEY";

    static readonly JsonSerializerOptions Json = new JsonSerializerOptions
    {
        IncludeFields = true,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };
    static readonly JsonSerializerOptions FileJson = new JsonSerializerOptions(Json) { WriteIndented = true };

    static string dataPath;

    static int Main(string[] args)
    {
        dataPath = Path.GetFullPath(Env("GAME_SERVER_DATA", "gameserver.json"));
        if (args.Length > 0)
        {
            if (args[0] != "add" || args.Length < 4 || args.Length > 5)
            {
                Console.Error.WriteLine("usage: GameServer [add USER PASSWORD NICKNAME [VIPCODE]]");
                return 2;
            }
            var data = Load();
            var acc = data.accounts.Find(a => a.user == args[1]);
            if (acc == null)
            {
                acc = new Account { user = args[1], vipcode = "0" };
                data.accounts.Add(acc);
            }
            acc.password = args[2];
            acc.nickname = args[3];
            if (args.Length == 5) acc.vipcode = args[4];
            // A fresh token, as the register page would hand back to the game.
            string token = NewToken(data, acc.user);
            Save(data);
            Console.WriteLine($"account {acc.user} ({acc.nickname}) saved in {dataPath}; token {token}");
            return 0;
        }

        int port = int.Parse(Env("GAME_SERVER_PORT", "5080"));
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Console.WriteLine($"GameServer listening on http://127.0.0.1:{port}/ (data {dataPath})");
        while (true)
        {
            var ctx = listener.GetContext();
            try
            {
                Handle(ctx);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                try { Reply(ctx, 500, Fail(500, e.Message)); } catch { }
            }
        }
    }

    static void Handle(HttpListenerContext ctx)
    {
        var req = ctx.Request;
        string body;
        using (var reader = new StreamReader(req.InputStream, Encoding.UTF8))
            body = reader.ReadToEnd();
        var data = Load(); // read on every request, so accounts added meanwhile are seen
        string token = req.Headers["Authorization"];
        string user = token != null && data.tokens.TryGetValue(token, out var u) ? u : null;
        bool post = req.HttpMethod == "POST";

        object answer;
        switch (req.Url.AbsolutePath)
        {
            case "/access/token" when post:
                answer = IssueToken(data, body, req.Headers["X-AC-S"]);
                break;
            case "/xgqxapi/v1/user/info":
                var acc = data.accounts.Find(a => a.user == user);
                answer = acc == null
                    ? Fail(403, "登录已失效，请重新登录")
                    : Ok(new Dictionary<string, string> { ["nickname"] = acc.nickname, ["vipcode"] = acc.vipcode });
                break;
            case "/xgqxapi/v1/archive/save" when post:
                if (user == null) answer = Fail(403, "登录已失效，请重新登录");
                else if (body.Length == 0) answer = Fail(1, "存档为空");
                else
                {
                    data.archives[user] = body;
                    Save(data);
                    answer = Ok(null);
                }
                break;
            case "/xgqxapi/v1/archive/load":
                if (user == null) answer = Fail(403, "登录已失效，请重新登录");
                else if (data.archives.TryGetValue(user, out var archive)) answer = Ok(archive);
                else answer = Fail(1, "没有云存档");
                break;
            default:
                Reply(ctx, 404, Fail(404, "not found"));
                return;
        }
        Reply(ctx, 200, answer);
    }

    // Body: JSON object of grant_type, access_key, username, password, timestamp (a number).
    // X-AC-S: uppercase hex MD5 of "k1=v1&k2=v2&...&key=SIGNKEY" over every body field, keys sorted.
    static object IssueToken(Data data, string body, string sign)
    {
        var fields = new Dictionary<string, string>();
        try
        {
            using var doc = JsonDocument.Parse(body);
            foreach (var p in doc.RootElement.EnumerateObject())
                fields[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
        }
        catch (Exception)
        {
            return Fail(400, "请求格式错误");
        }
        fields.TryGetValue("username", out var user);
        fields.TryGetValue("password", out var password);
        if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password))
            return Fail(1, "请输入账号和密码");

        var signed = new StringBuilder();
        foreach (var kv in fields.OrderBy(k => k.Key, StringComparer.Ordinal))
            signed.Append(kv.Key).Append('=').Append(kv.Value).Append('&');
        signed.Append("key=").Append(SignKey);
        string expected = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(signed.ToString())));
        if (!string.Equals(expected, sign, StringComparison.OrdinalIgnoreCase))
            return Fail(2, "签名错误");

        var acc = data.accounts.Find(a => a.user == user);
        if (acc == null || acc.password != password)
            return Fail(3, "账号或密码错误");
        string token = NewToken(data, user);
        Save(data);
        return Ok(new Dictionary<string, string> { ["access_token"] = token });
    }

    static string NewToken(Data data, string user)
    {
        string token = Guid.NewGuid().ToString("N");
        data.tokens[token] = user;
        return token;
    }

    static object Ok(object payload) => new { code = 0, msg = "ok", data = payload };

    static object Fail(int code, string msg) => new { code, msg };

    static void Reply(HttpListenerContext ctx, int status, object answer)
    {
        byte[] bytes = JsonSerializer.SerializeToUtf8Bytes(answer, Json);
        var res = ctx.Response;
        res.StatusCode = status;
        res.ContentType = "application/json; charset=utf-8";
        res.ContentLength64 = bytes.Length;
        res.OutputStream.Write(bytes, 0, bytes.Length);
        res.Close();
        string text = Encoding.UTF8.GetString(bytes);
        Console.WriteLine($"{ctx.Request.HttpMethod} {ctx.Request.Url.PathAndQuery} -> {status} {(text.Length > 120 ? text.Substring(0, 120) + "..." : text)}");
    }

    static Data Load() =>
        File.Exists(dataPath) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(dataPath), FileJson) ?? new Data() : new Data();

    static void Save(Data data)
    {
        string tmp = dataPath + ".tmp";
        File.WriteAllText(tmp, JsonSerializer.Serialize(data, FileJson));
        File.Move(tmp, dataPath, true);
    }

    static string Env(string name, string fallback)
    {
        string v = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(v) ? fallback : v;
    }
}
