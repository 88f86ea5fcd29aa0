// Part of the HoYoLAB stand-in (stubs/HoYoLabServer, for local runs and tests): turns the
// account file's relative times into current ones, so its periods, events and banners are current
// on whatever day it runs.

using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

/// <summary>
/// Replaces time tokens in the strings of an answer. A token is {{kind:offset}}; the offset, e.g.
/// "-6d+14h30m" (units d, h, m, s; a part without a sign takes the sign before it), counts from
/// the last 04:00 at UTC+8, HoYoLAB's daily reset.
/// Kinds: unix (unix seconds as text), unix_number (unix seconds), until (seconds from now to
/// then, never below 0), date ("yyyy/MM/dd HH:mm" at UTC+8) and datetime ({year, month, day,
/// hour, minute, second} at UTC+8). A string that is one token alone becomes a number for
/// unix_number and until and an object for datetime; inside longer text each token is written as
/// text.
/// </summary>
static class Times
{
    private static readonly TimeSpan HoYoLabOffset = TimeSpan.FromHours(8);
    private static readonly Regex TokenRegex = new(@"\{\{(unix|unix_number|until|date|datetime):([+-]\d+[dhms](?:[+-]?\d+[dhms])*)\}\}");
    private static readonly Regex PartRegex = new(@"([+-]?)(\d+)([dhms])");

    /// <summary>Resolves the tokens under <paramref name="node"/> in place and returns the node (or its replacement).</summary>
    public static JsonNode? Resolve(JsonNode? node)
    {
        switch (node)
        {
            case JsonObject obj:
                foreach (var key in obj.Select(p => p.Key).ToList())
                    Replace(obj[key], value => obj[key] = value);
                return obj;
            case JsonArray array:
                for (var i = 0; i < array.Count; i++)
                    Replace(array[i], value => array[i] = value);
                return array;
            case JsonValue value when value.TryGetValue<string>(out var text) && text.Contains("{{"):
                return Expand(text);
            default:
                return node;
        }
    }

    /// <summary>Resolves a child, setting it again only when it was replaced (a node keeps one parent).</summary>
    private static void Replace(JsonNode? child, Action<JsonNode?> set)
    {
        var resolved = Resolve(child);
        if (!ReferenceEquals(resolved, child)) set(resolved);
    }

    private static JsonNode Expand(string text)
    {
        var now = DateTimeOffset.UtcNow;
        var whole = TokenRegex.Match(text);
        if (whole.Success && whole.Length == text.Length)
        {
            var at = At(whole.Groups[2].Value, now);
            switch (whole.Groups[1].Value)
            {
                case "unix_number": return JsonValue.Create(at.ToUnixTimeSeconds());
                case "until": return JsonValue.Create(Until(at, now));
                case "datetime":
                    var local = at.ToOffset(HoYoLabOffset);
                    return new JsonObject
                    {
                        ["year"] = local.Year, ["month"] = local.Month, ["day"] = local.Day,
                        ["hour"] = local.Hour, ["minute"] = local.Minute, ["second"] = local.Second
                    };
            }
        }

        return JsonValue.Create(TokenRegex.Replace(text, m =>
        {
            var at = At(m.Groups[2].Value, now);
            return m.Groups[1].Value switch
            {
                "until" => Until(at, now).ToString(CultureInfo.InvariantCulture),
                "date" or "datetime" => at.ToOffset(HoYoLabOffset).ToString("yyyy/MM/dd HH:mm", CultureInfo.InvariantCulture),
                _ => at.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture)
            };
        }));
    }

    private static long Until(DateTimeOffset at, DateTimeOffset now) => Math.Max(0, (long)(at - now).TotalSeconds);

    /// <summary>The moment an offset names, counted from the last daily reset (04:00 at UTC+8) before <paramref name="now"/>.</summary>
    private static DateTimeOffset At(string offset, DateTimeOffset now)
    {
        var local = now.ToOffset(HoYoLabOffset);
        var reset = new DateTimeOffset(local.Date, HoYoLabOffset).AddHours(4);
        if (reset > local) reset = reset.AddDays(-1);
        var sign = 1;
        foreach (Match part in PartRegex.Matches(offset))
        {
            if (part.Groups[1].Value != "") sign = part.Groups[1].Value == "-" ? -1 : 1;
            var n = sign * int.Parse(part.Groups[2].Value, CultureInfo.InvariantCulture);
            reset = part.Groups[3].Value switch
            {
                "d" => reset.AddDays(n),
                "h" => reset.AddHours(n),
                "m" => reset.AddMinutes(n),
                _ => reset.AddSeconds(n)
            };
        }

        return reset;
    }
}
