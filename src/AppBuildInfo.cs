/*
 * Computes build metadata once, when the class is first used: a display version, a developer name
 * and the build date in local time. Each value is read from assembly attributes first. If that
 * fails, it falls back to the executable's file time or to fixed defaults. FormatBuildDate renders
 * the stored date together with the UTC offset that was in effect on that date.
 */
using System.Globalization;
using System.Reflection;

namespace GenshinImpactMonitor;

/// <summary>
/// Build metadata: version, developer, compile date with timezone.
/// Date is embedded from the project file (primary) or resolved at runtime (fallback).
/// </summary>
public static class AppBuildInfo
{
    public static string Version { get; } = ResolveVersion();
    public static string Developer { get; } = ResolveDeveloper();
    public static DateTime BuildDateLocal { get; } = ResolveBuildDateLocal();

    public static string FormatBuildDate()
    {
        string formatted = BuildDateLocal.ToString("dd.MM.yyyy", CultureInfo.CurrentCulture);
        // The offset is taken for the build date rather than for today, so the daylight-saving
        // state on that day is what gets shown.
        string offset = FormatUtcOffset(TimeZoneInfo.Local.GetUtcOffset(BuildDateLocal));
        return formatted + " (" + offset + ")";
    }

    private static string FormatUtcOffset(TimeSpan offset)
    {
        if (offset == TimeSpan.Zero)
            return "UTC";

        string sign = offset > TimeSpan.Zero ? "+" : "-";
        // TimeSpan components are negative for western offsets, so the sign is split off first.
        // For example, -3:30 gives "UTC-3:30", +5:45 gives "UTC+5:45" and +2:00 gives "UTC+2".
        int hours = Math.Abs(offset.Hours);
        int minutes = Math.Abs(offset.Minutes);

        if (minutes != 0)
            return $"UTC{sign}{hours}:{minutes:D2}";

        return $"UTC{sign}{hours}";
    }

    private static string ResolveVersion()
    {
        var asm = Assembly.GetExecutingAssembly();

        string? informational = asm.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
        if (!string.IsNullOrWhiteSpace(informational))
        {
            // Drops build metadata after '+', so "1.4.2+abc123" becomes "1.4.2".
            int plusIndex = informational.IndexOf('+');
            if (plusIndex >= 0)
                informational = informational[..plusIndex];

            string cleaned = informational.Trim();
            if (!string.IsNullOrEmpty(cleaned))
                return cleaned;
        }

        Version? version = asm.GetName().Version;
        if (version == null)
            return "1.0.0";

        // Build is -1 when the version has only two parts, so the Max call turns 2.1 into "2.1.0".
        return $"{version.Major}.{version.Minor}.{Math.Max(0, version.Build)}";
    }

    private static string ResolveDeveloper()
    {
        string? company = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyCompanyAttribute>()?.Company;
        // A company value equal to the assembly's own name, compared case-insensitively, counts as
        // unset, and the code falls through to the fixed name.
        if (!string.IsNullOrWhiteSpace(company) && !company.Equals("GenshinImpactMonitor", StringComparison.OrdinalIgnoreCase))
            return company.Trim();

        return "TorleRio-X";
    }

    private static DateTime ResolveBuildDateLocal()
    {
        foreach (var metadata in Assembly.GetExecutingAssembly().GetCustomAttributes<AssemblyMetadataAttribute>())
        {
            // RoundtripKind keeps any offset or Z in the stored value, and ToLocalTime then
            // converts the time into this machine's zone.
            if (metadata.Key.Equals("BuildDate", StringComparison.OrdinalIgnoreCase)
                && DateTimeOffset.TryParse(metadata.Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTimeOffset parsed))
                return parsed.ToLocalTime().DateTime;
        }

        string? processPath = Environment.ProcessPath;
        // Second fallback: the executable's last write time, which is already local. If that is
        // missing too, the current time is returned.
        if (!string.IsNullOrWhiteSpace(processPath) && File.Exists(processPath))
            return File.GetLastWriteTime(processPath);

        return DateTime.Now;
    }
}
