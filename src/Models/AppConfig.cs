using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using GenshinImpactMonitor.Services;

namespace GenshinImpactMonitor.Models;

/// <summary>
/// Settings kept as config.json beside the executable. Load and Save both run Normalize, so values
/// read back stay within the accepted sets and ranges.
/// </summary>
public sealed class AppConfig
{
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        PropertyNameCaseInsensitive = true
    };

    public string Uid { get; set; } = "";

    /// <summary>Кука HoYoLab; в JSON хранится в зашифрованном виде (StoredCookie).</summary>
    [JsonIgnore]
    public string Cookie { get; set; } = "";

    /// <summary>
    /// Cookie itself is [JsonIgnore], so the file holds only the EncryptSecret output, under the
    /// JSON name "Cookie". Reading goes back through DecryptSecret.
    /// </summary>
    [JsonPropertyName("Cookie")]
    public string StoredCookie
    {
        get => SystemIntegration.EncryptSecret(Cookie);
        set => Cookie = SystemIntegration.DecryptSecret(value);
    }
    public string ThemeMode { get; set; } = "System";
    public string LanguageMode { get; set; } = "System";
    public int NotifyThreshold { get; set; } = 180;
    public int PollIntervalMinutes { get; set; } = 10;

    /// <summary>Автоматически выполнять ежедневный check-in при открытии дашборда.</summary>
    public bool AutoCheckIn { get; set; } = true;

    /// <summary>Уведомлять при достижении порога смол.</summary>
    public bool NotifyResin { get; set; } = true;

    /// <summary>
    /// When set, Normalize turns NotifyResin off, so the two resin modes never stay on together.
    /// </summary>
    public bool NotifyResinMultiple { get; set; }

    /// <summary>
    /// Only 20, 40 or 60 survive Normalize. Any other value becomes 40.
    /// </summary>
    public int ResinMultipleStep { get; set; } = 40;

    /// <summary>Уведомлять об экспедициях.</summary>
    public bool NotifyExpeditions { get; set; } = true;

    /// <summary>Уведомлять о Параметрическом преобразователе.</summary>
    public bool NotifyTransformer { get; set; } = true;

    /// <summary>Уведомлять о валюте обители.</summary>
    public bool NotifyHomeCoin { get; set; } = true;

    /// <summary>Порог валюты обители для уведомления.</summary>
    public int HomeCoinThreshold { get; set; } = 2400;

    /// <summary>Что показывать на иконке в трее: смолу, валюту обители, поручения или ничего.</summary>
    public string TrayBadgeMode { get; set; } = "Resin";

    /// <summary>Левый клик по трей-иконке: переключить панель или обновить данные.</summary>
    public string TrayLeftClickAction { get; set; } = "Toggle";

    /// <summary>Показывать подробности в подсказке к трей-иконке.</summary>
    public bool TrayShowTooltipDetails { get; set; } = true;

    /// <summary>Показать дашборд поверх других окон.</summary>
    public bool TopMostDashboard { get; set; } = true;

    /// <summary>Скрывать дашборд, когда он теряет фокус.</summary>
    public bool HideDashboardOnDeactivate { get; set; }

    /// <summary>
    /// Normalize only trims this string and never parses it.
    /// </summary>
    public string LastCheckInDate { get; set; } = "";
    public List<GameRole> Roles { get; set; } = new();

    /// <summary>
    /// Reads the file beside the exe, or else the newest copy under the temp extraction folder. Any
    /// read or parse error falls through to defaults, which are saved only when ConfigPath does not
    /// exist, so a file that failed to load is not overwritten.
    /// </summary>
    public static AppConfig Load()
    {
        try
        {
            var path = File.Exists(ConfigPath)
                ? ConfigPath
                : FindPreviousExtractedConfig();
            // True only when the file came from the temp search, so the copy gets written to
            // ConfigPath.
            var migrated = path is not null &&
                           !string.Equals(path, ConfigPath, StringComparison.OrdinalIgnoreCase);
            if (path is not null && File.Exists(path))
            {
                var json = File.ReadAllText(path, System.Text.Encoding.UTF8);
                // Checked on the raw text because after deserializing, a missing bool looks the
                // same as false. Files written before the flag existed lack the key.
                var hadThresholdInitialization =
                    json.Contains("\"HomeCoinDefaultsInitialized\"",
                                  StringComparison.OrdinalIgnoreCase);
                var cfg = JsonSerializer.Deserialize<AppConfig>(json, JsonOptions) ?? new AppConfig();
                // Setting the flag and saving puts the key in the file, so this branch runs once
                // per file.
                if (!hadThresholdInitialization) cfg.HomeCoinDefaultsInitialized = true;
                cfg.Normalize();
                // The file is rewritten only on migration or a missing flag, not on every start.
                if (migrated || !hadThresholdInitialization) cfg.Save();
                return cfg;
            }
        }
        catch
        {
            /* new config is created below */
        }

        // The flag is written as false here. Because the key is then present, later loads leave it
        // unchanged. A config.json that failed to load is kept as it is.
        var created = new AppConfig { HomeCoinDefaultsInitialized = false };
        created.Normalize();
        if (!File.Exists(ConfigPath)) created.Save();
        return created;
    }

    /// <summary>Находит последнюю распакованную копию config.json для миграции.</summary>
    private static string? FindPreviousExtractedConfig()
    {
        try
        {
            // Searches all subfolders and the newest write time wins. Returns null when the folder
            // is missing or on any IO error.
            var tempRoot = Path.Combine(
                Path.GetTempPath(),
                ".net",
                "GenshinImpactMonitor");
            if (!Directory.Exists(tempRoot)) return null;

            return Directory
                .GetFiles(tempRoot, "config.json", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc)
                .FirstOrDefault();
        }
        catch
        {
            return null;
        }
    }

    public void Normalize()
    {
        Uid = (Uid ?? "").Trim();
        Cookie ??= "";
        LastCheckInDate = (LastCheckInDate ?? "").Trim();
        // Matched case-insensitively and stored in canonical casing. A null or unknown value
        // becomes "System".
        ThemeMode = ThemeMode?.Trim() switch
        {
            var v when string.Equals(v, "Dark", StringComparison.OrdinalIgnoreCase) => "Dark",
            var v when string.Equals(v, "Light", StringComparison.OrdinalIgnoreCase) => "Light",
            _ => "System"
        };
        LanguageMode = LanguageMode?.Trim() switch
        {
            var v when string.Equals(v, "ru", StringComparison.OrdinalIgnoreCase) => "ru",
            var v when string.Equals(v, "en", StringComparison.OrdinalIgnoreCase) => "en",
            var v when string.Equals(v, "uk", StringComparison.OrdinalIgnoreCase) => "uk",
            _ => "System"
        };
        // Unlike ThemeMode, this is case-sensitive, so "resin" resets to "Resin".
        TrayBadgeMode = TrayBadgeMode is "Resin" or "HomeCoin" or "Commissions" or "None"
            ? TrayBadgeMode
            : "Resin";
        TrayLeftClickAction = TrayLeftClickAction is "Toggle" or "Refresh"
            ? TrayLeftClickAction
            : "Toggle";
        ResinMultipleStep = ResinMultipleStep is 20 or 40 or 60 ? ResinMultipleStep : 40;
        // Out-of-range values are reset, not clamped. For example, 300 becomes 2400, not 500.
        if (HomeCoinThreshold is < 500 or > 2400) HomeCoinThreshold = 2400;
        if (NotifyResinMultiple) NotifyResin = false;
        // HideDashboardOnDeactivate takes precedence over TopMostDashboard.
        if (HideDashboardOnDeactivate) TopMostDashboard = false;
        // For example, 0 becomes 1 and 250 becomes 200. The poll interval is capped at one day
        // (1440 minutes).
        NotifyThreshold = Math.Clamp(NotifyThreshold, 1, 200);
        PollIntervalMinutes = Math.Clamp(PollIntervalMinutes, 1, 1440);
        // Roles without a UID are dropped. Duplicate UIDs are kept.
        Roles = (Roles ?? new()).Where(r => r is not null && !string.IsNullOrWhiteSpace(r.Uid)).ToList();
        // Runs after the filter, so the active UID is appended to the cleaned list.
        EnsureActiveRoleInList();
    }

    /// <summary>Добавляет текущий UID в Roles, если его там ещё нет.</summary>
    public void EnsureActiveRoleInList()
    {
        // UIDs are compared exactly after trimming Uid. A missing one is appended last, with a
        // region from DetectServer and no nickname or level.
        Roles ??= new List<GameRole>();
        var uid = (Uid ?? "").Trim();
        if (string.IsNullOrWhiteSpace(uid)) return;
        // Roles is replaced with a new list rather than changed in place. Existing order is kept.
        var roles = Roles.ToArray();
        foreach (var r in roles)
            if (r.Uid == uid) return;

        var server = HoYoLabApiClient.DetectServer(uid);
        Roles =
        [
            .. roles,
            new GameRole
            {
                Uid = uid,
                Region = server,
                RegionName = HoYoLabApiClient.GetRegionDisplayName(server)
            }
        ];
    }

    /// <summary>
    /// Returns the stored instance for the current UID. With a blank Uid, the fallback role is
    /// built fresh and is never added to Roles.
    /// </summary>
    public GameRole GetActiveRole()
    {
        EnsureActiveRoleInList();
        var uid = (Uid ?? "").Trim();
        foreach (var r in Roles)
            if (r.Uid == uid)
                return r;

        var server = HoYoLabApiClient.DetectServer(uid);
        return new GameRole
        {
            Uid = uid,
            Region = server,
            RegionName = HoYoLabApiClient.GetRegionDisplayName(server)
        };
    }

    /// <summary>
    /// Normalizes first, so the file never holds out-of-range values. The payload goes to a temp
    /// file that then replaces config.json, so an interrupted write leaves the old file whole.
    /// Write errors are swallowed.
    /// </summary>
    public void Save()
    {
        Normalize();
        var payload = JsonSerializer.Serialize(this, JsonOptions);
        var tempPath = ConfigPath + ".tmp";

        try
        {
            // Не оставляем файл пустым при краше/внезапном выключении.
            File.WriteAllText(tempPath, payload, System.Text.Encoding.UTF8);
            File.Move(tempPath, ConfigPath, overwrite: true);
        }
        catch
        {
            try
            {
                if (File.Exists(tempPath)) File.Delete(tempPath);
            }
            catch
            {
                // cleanup not critical
            }

            try
            {
                // Last resort: a direct write, which is not protected against interruption.
                File.WriteAllText(ConfigPath, payload, System.Text.Encoding.UTF8);
            }
            catch
            {
                // config not critical — UI remains usable
            }
        }
    }

    //
    // config.json хранится рядом с самим .exe. Под single-file publish
    // AppContext.BaseDirectory указывает во временную папку распаковки
    // (%TEMP%\.net\...), поэтому каталог берётся из пути процесса.
    public static string ExecutableDirectory
    {
        get
        {
            // ProcessPath can be null, in which case the base directory is used. Under Mono it
            // names the runtime, so the assembly's own path is taken there.
            var processPath = Type.GetType("Mono.Runtime") is null ? Environment.ProcessPath : typeof(AppConfig).Assembly.Location;
            if (!string.IsNullOrWhiteSpace(processPath))
            {
                var dir = Path.GetDirectoryName(processPath);
                if (!string.IsNullOrWhiteSpace(dir))
                    return dir;
            }
            return AppContext.BaseDirectory;
        }
    }

    private static string ConfigPath => Path.Combine(ExecutableDirectory, "config.json");

    /// <summary>
    /// The property name must stay equal to the key text searched in Load, or every load resaves
    /// the file and sets the flag to true.
    /// </summary>
    public bool HomeCoinDefaultsInitialized { get; set; }
}
