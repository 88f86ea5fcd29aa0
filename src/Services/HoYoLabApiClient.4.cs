namespace GenshinImpactMonitor.Services;

public sealed partial class HoYoLabApiClient
{
    /// <summary>
    /// The server a UID belongs to, from its leading digits: 6 America, 7 Europe, 8 and 18 Asia,
    /// 9 TW/HK/MO. Anything else falls back to Europe, as GameRole's defaults do.
    /// </summary>
    public static string DetectServer(string? uid)
    {
        var u = (uid ?? "").Trim();
        if (u.StartsWith("18")) return "os_asia";
        return u.Length == 0 ? "os_euro" : u[0] switch
        {
            '6' => "os_usa",
            '8' => "os_asia",
            '9' => "os_cht",
            _ => "os_euro"
        };
    }

    /// <summary>The name shown for a server; an unknown region shows as Europe.</summary>
    public static string GetRegionDisplayName(string? region) => region switch
    {
        "os_usa" => "America",
        "os_asia" => "Asia",
        "os_cht" => "TW/HK/MO",
        _ => "Europe"
    };
}
