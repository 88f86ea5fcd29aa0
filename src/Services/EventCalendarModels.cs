namespace GenshinImpactMonitor.Services;

/// <summary>
/// One event of the in-game calendar. Times are DateTime.MinValue when unknown, which the
/// dashboard shows as an open end; IsFinished means its rewards are all collected.
/// </summary>
public sealed record CalendarEventInfo(
    string Name,
    string Description,
    string? IconUrl,
    DateTime StartLocal,
    DateTime EndLocal,
    bool IsUpcoming,
    bool IsFinished,
    string? ExtraProgressText,
    List<EventRewardInfo> Rewards,
    string? TargetUrl);

/// <summary>Running and upcoming wish banners and events, with the time they were read.</summary>
public sealed record EventCalendarSummary(
    List<EventBannerInfo> Banners,
    List<CalendarEventInfo> Events,
    DateTime FetchedAtLocal);
