using GenshinImpactMonitor.Services;

namespace GenshinImpactMonitor.Infrastructure;

/// <summary>
/// Estimates regenerating values (resin, realm currency) between refreshes from the last snapshot,
/// and formats the times the tray and dashboard show.
/// </summary>
public static class ResinCalculator
{
    /// <summary>
    /// The value now, from the snapshot's value and the moment it is full: each unit still missing
    /// takes secondsPerUnit (480 s for resin), so the units still missing are the remaining time
    /// divided by that, rounded up. A snapshot at or over max, or a full time already passed, gives
    /// max (or the higher snapshot value). The estimate never goes below the snapshot value.
    /// </summary>
    public static int EstimateValue(int current, int max, DateTime fullAtUtc, double secondsPerUnit)
    {
        if (current >= max) return current;
        var remaining = (fullAtUtc - DateTime.UtcNow).TotalSeconds;
        if (remaining <= 0 || secondsPerUnit <= 0) return max;
        var missing = (int)Math.Ceiling(remaining / secondsPerUnit);
        return Math.Clamp(max - missing, current, max);
    }

    /// <summary>A countdown through L.Duration; zero and negative spans read as zero minutes.</summary>
    public static string FormatDuration(TimeSpan span, bool includeSeconds = true) =>
        L.Duration(span, includeSeconds);

    /// <summary>
    /// "Today", "Tomorrow", "In 2 days" or the short date, through L.RelativeDay. forCurrencyCap
    /// lower-cases the label for the middle of "Full … at …"; showYearInDate adds the year to a
    /// date that falls in another year than today.
    /// </summary>
    public static string FormatRelativeDay(DateTime localDate, bool showYearInDate = false, bool forCurrencyCap = false)
    {
        var label = L.RelativeDay(localDate, lowercase: forCurrencyCap);
        if (showYearInDate && (localDate.Date - DateTime.Today).Days is < 0 or > 2 && localDate.Year != DateTime.Today.Year)
            label += " " + localDate.Year;
        return label;
    }
}
