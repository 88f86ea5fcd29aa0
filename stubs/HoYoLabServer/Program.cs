// A stand-in for HoYoLAB's servers (its API hosts and the sign-in site), for local runs and tests
// of GenshinImpactMonitor; a game's server is not rebuilt. It serves one account file (a sample,
// account.json, ships beside it) on 127.0.0.1 in HoYoLAB's answer shapes, routing by path alone,
// as the program sends every request there when HOYOLAB_BASE_URL points at it:
//   dotnet run --project stubs/HoYoLabServer -- stubs/HoYoLabServer/account.json [port]
// Times.cs turns the file's relative times into current ones.

using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

if (args.Length < 1 || !File.Exists(args[0]))
{
    Console.Error.WriteLine("usage: HoYoLabServer <account.json> [port]");
    return 2;
}

var port = args.Length > 1 ? int.Parse(args[1]) : 5077;
var stand = new StandIn(args[0]);
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"HoYoLAB stand-in on http://127.0.0.1:{port} serving {args[0]}");

while (true)
{
    var context = await listener.GetContextAsync();
    stand.Serve(context);
}

/// <summary>
/// Answers each request from the account file. Requests are served one at a time, so the state
/// kept while it runs (check-in claims, redeemed codes) needs no locking.
/// </summary>
sealed class StandIn(string accountPath)
{
    private const string ChroniclePrefix = "/game_record/genshin/api/";

    private static readonly JsonSerializerOptions JsonOptions = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    /// <summary>A blank 1×1 PNG, the answer to every image path.</summary>
    private static readonly byte[] PlaceholderPng = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR42mNgAAIAAAUAAen63NgAAAAASUVORK5CYII=");

    private static readonly string[] ImageExtensions = [".png", ".jpg", ".jpeg", ".webp", ".gif"];

    /// <summary>Battle Chronicle names; the ones listed under POST take their role from the JSON body.</summary>
    private static readonly string[] ChronicleGets = ["dailyNote", "index", "spiralAbyss", "role_combat", "hard_challenge", "char_master"];
    private static readonly string[] ChroniclePosts = ["character/list", "act_calendar"];

    private JsonObject _account = new();
    private DateTime _accountStamp;
    private readonly CheckIn _checkIn = new();

    /// <summary>UID + "|" + upper-case code of every code already redeemed.</summary>
    private readonly HashSet<string> _redeemed = new();

    public void Serve(HttpListenerContext context)
    {
        var request = context.Request;
        var response = context.Response;
        int status;
        string contentType = "", note = "";
        var bytes = Array.Empty<byte>();
        try
        {
            (status, contentType, bytes, note) = Reply(request, response);
        }
        catch (Exception ex)
        {
            (status, note) = (500, " " + ex.Message);
        }

        Console.WriteLine($"{DateTime.Now:HH:mm:ss} {request.HttpMethod} {request.Url!.PathAndQuery} -> {status}{note}");
        try
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes);
            response.Close();
        }
        catch (Exception ex) when (ex is HttpListenerException or IOException or ObjectDisposedException)
        {
            // The client went away before the answer was sent.
        }
    }

    /// <summary>The status, content type, body and log note of the answer to one request.</summary>
    private (int Status, string ContentType, byte[] Body, string Note) Reply(HttpListenerRequest request, HttpListenerResponse response)
    {
        ReloadIfChanged();
        var path = request.Url!.AbsolutePath;
        var (method, login) = RouteOf(path);
        if (method is null) return (404, "", [], "");
        if (method != "*" && method != request.HttpMethod) return (405, "", [], "");
        if (method == "*") return (200, "image/png", PlaceholderPng, "");

        if (path == "/")
        {
            foreach (var (name, value) in (JsonObject)_account["cookies"]!)
                response.AppendHeader("Set-Cookie", $"{name}={value}; Path=/");
            return (200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(
                "<!DOCTYPE html><html><head><title>HoYoLAB</title></head><body>" +
                $"<p>HoYoLAB stand-in: signed in as account {WebUtility.HtmlEncode(Cookie("ltuid_v2"))}.</p></body></html>"), "");
        }

        var answer = login && !HasLogin(request)
            ? Answer(-100, "Please login")
            : Api(path, request.QueryString, ReadBody(request));
        return (200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(answer.ToJsonString(JsonOptions)), $" retcode {answer["retcode"]}");
    }

    /// <summary>
    /// The method a path takes ("*" for any, images only; null for an unknown path) and whether it
    /// needs the login cookies: the sign-in page, images, news and search, and the check-in rewards
    /// list are public, as on HoYoLAB.
    /// </summary>
    private static (string? Method, bool Login) RouteOf(string path)
    {
        if (path == "/") return ("GET", false);
        if (ImageExtensions.Any(e => path.EndsWith(e, StringComparison.OrdinalIgnoreCase))) return ("*", false);
        if (path.StartsWith(ChroniclePrefix))
        {
            var name = path[ChroniclePrefix.Length..];
            return (ChronicleGets.Contains(name) ? "GET" : ChroniclePosts.Contains(name) ? "POST" : null, true);
        }

        return path switch
        {
            "/account/binding/api/getUserGameRolesByCookie" => ("GET", true),
            "/community/post/wapi/getNewsList" or "/community/apihub/wapi/searchPosts" or "/community/post/wapi/searchPosts" => ("GET", false),
            "/event/sol/home" => ("GET", false),
            "/event/sol/info" or "/event/sol/resign_info" => ("GET", true),
            "/event/sol/sign" or "/event/sol/resign" => ("POST", true),
            "/common/apicdkey/api/webExchangeCdkey" => ("GET", true),
            _ => (null, false)
        };
    }

    private JsonObject Api(string path, NameValueCollection query, JsonObject? body)
    {
        // POST endpoints read their parameters from the JSON body, GET ones from the query.
        string Param(string name) => query[name] ?? body?[name]?.ToString() ?? "";

        if (path.StartsWith(ChroniclePrefix))
            return Chronicle(path[ChroniclePrefix.Length..], Param("role_id"), Param("server"), Param("schedule_type"));

        switch (path)
        {
            case "/account/binding/api/getUserGameRolesByCookie":
                var gameBiz = Param("game_biz");
                var list = new JsonArray();
                foreach (var role in Roles().Where(r => gameBiz == "" || (string?)r["game_biz"] == gameBiz))
                {
                    var item = (JsonObject)role.DeepClone();
                    item.Remove("data");
                    list.Add(item);
                }
                return Answer(0, "OK", new JsonObject { ["list"] = list });

            case "/community/post/wapi/getNewsList":
                var posts = _account["news"]?[Param("type")]?.DeepClone() ?? new JsonArray();
                return Answer(0, "OK", new JsonObject { ["list"] = Times.Resolve(posts), ["last_id"] = "", ["is_last"] = true });

            case "/community/apihub/wapi/searchPosts":
            case "/community/post/wapi/searchPosts":
                var keyword = Param("keyword").Trim();
                var found = new JsonArray();
                foreach (var post in ((JsonObject?)_account["news"] ?? new()).SelectMany(t => t.Value!.AsArray()))
                {
                    if (keyword != "" && ((string?)post!["post"]?["subject"] ?? "").Contains(keyword, StringComparison.OrdinalIgnoreCase))
                        found.Add(post.DeepClone());
                }
                return Answer(0, "OK", new JsonObject { ["posts"] = Times.Resolve(found), ["last_id"] = "", ["is_last"] = true });

            case "/common/apicdkey/api/webExchangeCdkey":
                return Redeem(Param("uid"), Param("cdkey").Trim());
        }

        // The check-in endpoints, /event/sol/<name>.
        var checkIn = (JsonObject)_account["check_in"]!;
        if (Param("act_id") != (string?)checkIn["act_id"])
            return Answer(-1, "Activity not found");
        return _checkIn.Handle(path["/event/sol/".Length..], checkIn);
    }

    /// <summary>
    /// A Battle Chronicle answer: the data the account file holds for the role under this name
    /// (spiralAbyss by schedule_type, 1 current and 2 previous), with its times made current.
    /// </summary>
    private JsonObject Chronicle(string name, string roleId, string server, string scheduleType)
    {
        var role = Roles().FirstOrDefault(r => (string?)r["game_uid"] == roleId && (string?)r["region"] == server);
        if (role is null)
            return Answer(-1, $"No role {roleId} on server {server}");

        var data = role["data"]?[name];
        if (name == "spiralAbyss")
            data = data?[scheduleType == "" ? "1" : scheduleType];
        return data is null
            ? Answer(-1, $"No {name} data for role {roleId}")
            : Answer(0, "OK", Times.Resolve(data.DeepClone()));
    }

    /// <summary>
    /// Listed codes redeem once per UID; expired ones and unknown ones are refused, with HoYoLAB's
    /// retcodes and messages.
    /// </summary>
    private JsonObject Redeem(string uid, string code)
    {
        var listed = (_account["promo_codes"] as JsonArray ?? new()).FirstOrDefault(c =>
            string.Equals((string?)c!["code"], code, StringComparison.OrdinalIgnoreCase));
        if (code == "" || listed is null)
            return Answer(-2003, "Invalid Redemption Code");
        if ((bool?)listed["expired"] == true)
            return Answer(-2001, "Redemption code has expired");
        if (!_redeemed.Add(uid + "|" + code.ToUpperInvariant()))
            return Answer(-2017, "This Redemption Code is already in use");
        return Answer(0, "Redeemed successfully", new JsonObject { ["msg"] = "Redeemed successfully" });
    }

    private IEnumerable<JsonObject> Roles() =>
        (_account["roles"] as JsonArray ?? new()).OfType<JsonObject>();

    private string Cookie(string name) => (string?)_account["cookies"]?[name] ?? "";

    /// <summary>The request's Cookie header carries ltoken_v2 and ltuid_v2 with the account file's values.</summary>
    private bool HasLogin(HttpListenerRequest request)
    {
        var sent = (request.Headers["Cookie"] ?? "")
            .Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(pair => pair.Split('=', 2))
            .Where(pair => pair.Length == 2)
            .GroupBy(pair => pair[0])
            .ToDictionary(g => g.Key, g => g.Last()[1]);
        return new[] { "ltoken_v2", "ltuid_v2" }.All(name =>
            Cookie(name) != "" && sent.TryGetValue(name, out var value) && value == Cookie(name));
    }

    /// <summary>
    /// Reads the account file again when it changed on disk; a file that doesn't parse (e.g. while
    /// an editor writes it) keeps the last good one and is tried again on the next request.
    /// </summary>
    private void ReloadIfChanged()
    {
        var stamp = File.GetLastWriteTimeUtc(accountPath);
        if (stamp == _accountStamp) return;
        try
        {
            _account = JsonNode.Parse(File.ReadAllText(accountPath))!.AsObject();
            _accountStamp = stamp;
            Console.WriteLine($"{DateTime.Now:HH:mm:ss} account file read: {accountPath}");
        }
        catch (Exception ex) when (ex is JsonException or IOException or InvalidOperationException)
        {
            Console.WriteLine($"{DateTime.Now:HH:mm:ss} account file not read, keeping the last one: {ex.Message}");
        }
    }

    private static JsonObject? ReadBody(HttpListenerRequest request)
    {
        if (!request.HasEntityBody) return null;
        using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
        var text = reader.ReadToEnd();
        try { return JsonNode.Parse(text) as JsonObject; }
        catch (JsonException) { return null; }
    }

    /// <summary>HoYoLAB's answer envelope.</summary>
    public static JsonObject Answer(int retcode, string message, JsonNode? data = null) =>
        new() { ["retcode"] = retcode, ["message"] = message, ["data"] = data };
}

/// <summary>
/// The daily check-in (/event/sol/), kept while the stand-in runs. It starts from the account
/// file's check_in section and starts again from it only when that section changes. The check-in
/// day turns at midnight UTC+8; a day that passes unclaimed counts as missed, and a new month
/// starts from zero, as on HoYoLAB.
/// </summary>
sealed class CheckIn
{
    private string _seed = "";
    private DateTime _day;
    private int _total;
    private int _missed;
    private bool _signed;
    private int _resignedToday;
    private int _resignedThisMonth;

    private static DateTime Today => DateTime.UtcNow.AddHours(8).Date;

    public JsonObject Handle(string name, JsonObject file)
    {
        Sync(file);
        var limitDaily = (int?)file["resign_limit_daily"] ?? 1;
        var limitMonthly = (int?)file["resign_limit_monthly"] ?? 3;
        switch (name)
        {
            case "info":
                return StandIn.Answer(0, "OK", new JsonObject
                {
                    ["total_sign_day"] = _total,
                    ["today"] = _day.ToString("yyyy-MM-dd"),
                    ["is_sign"] = _signed,
                    ["first_bind"] = false,
                    ["is_sub"] = false,
                    ["region"] = "",
                    ["month_last_day"] = _day.AddDays(1).Day == 1,
                    ["sign_cnt_missed"] = _missed,
                    ["short_sign_day"] = 0
                });

            case "home":
                return StandIn.Answer(0, "OK", new JsonObject
                {
                    ["month"] = _day.Month,
                    ["awards"] = file["awards"]?.DeepClone() ?? new JsonArray(),
                    ["biz"] = "hk4e",
                    ["resign"] = _missed > 0
                });

            case "sign":
                if (_signed)
                    return StandIn.Answer(-5003, "Traveler, you've already checked in today~");
                var risk = (bool?)file["sign_risk"] == true;
                if (!risk)
                {
                    _signed = true;
                    _total++;
                }
                return StandIn.Answer(0, "OK", new JsonObject
                {
                    ["code"] = risk ? "" : "ok",
                    ["first_bind"] = false,
                    ["gt_result"] = new JsonObject
                    {
                        ["risk_code"] = risk ? 5001 : 0,
                        ["gt"] = risk ? Guid.NewGuid().ToString("N") : "",
                        ["challenge"] = risk ? Guid.NewGuid().ToString("N") : "",
                        ["success"] = risk ? 1 : 0,
                        ["is_risk"] = risk
                    }
                });

            case "resign_info":
                return StandIn.Answer(0, "OK", new JsonObject
                {
                    ["resign_cnt_daily"] = _resignedToday,
                    ["resign_cnt_monthly"] = _resignedThisMonth,
                    ["resign_limit_daily"] = limitDaily,
                    ["resign_limit_monthly"] = limitMonthly,
                    ["sign_cnt_missed"] = _missed,
                    ["signed"] = _signed,
                    ["sign_cnt"] = _total
                });

            default: // resign: one missed day at a time, within the daily and monthly limits
                if (_missed == 0)
                    return StandIn.Answer(-5013, "There are no missed check-ins to make up this month");
                if (_resignedToday >= limitDaily)
                    return StandIn.Answer(-5011, "You've reached today's make-up check-in limit");
                if (_resignedThisMonth >= limitMonthly)
                    return StandIn.Answer(-5012, "You've reached this month's make-up check-in limit");
                _missed--;
                _total++;
                _resignedToday++;
                _resignedThisMonth++;
                return StandIn.Answer(0, "OK", new JsonObject { ["code"] = "ok" });
        }
    }

    /// <summary>Starts from the file's section when it changed, then brings the state up to today.</summary>
    private void Sync(JsonObject file)
    {
        var seed = file.ToJsonString();
        if (seed != _seed)
        {
            _seed = seed;
            _day = Today;
            _total = (int?)file["total_sign_day"] ?? 0;
            _missed = (int?)file["sign_cnt_missed"] ?? 0;
            _signed = (bool?)file["is_sign"] == true;
            _resignedToday = (int?)file["resign_cnt_daily"] ?? 0;
            _resignedThisMonth = (int?)file["resign_cnt_monthly"] ?? 0;
        }

        while (_day < Today)
        {
            if (!_signed) _missed++;
            _day = _day.AddDays(1);
            _signed = false;
            _resignedToday = 0;
            if (_day.Day == 1)
                _total = _missed = _resignedThisMonth = 0;
        }
    }
}
