/*
 * Immutable records hold one abyss schedule's time window, star and battle totals, floors and
 * optional avatar rankings, plus a summary that pairs two schedules.
 */
namespace GenshinImpactMonitor.Services;

public sealed record SpiralAbyssCycle(
    int ScheduleId,
    DateTime StartLocal,
    DateTime EndLocal,
    bool IsUnlocked,
    string MaxFloor,
    int TotalStars,
    int TotalBattles,
    int TotalWins,
    List<AbyssFloorInfo> Floors,
    List<AbyssAvatarRank>? RevealRank,
    AbyssAvatarRank? DefeatRank,
    AbyssAvatarRank? DamageRank,
    AbyssAvatarRank? TakeDamageRank,
    AbyssAvatarRank? NormalSkillRank,
    AbyssAvatarRank? EnergySkillRank
);

/// <summary>
/// Either cycle may be null, so callers must check Current and Previous before reading them.
/// </summary>
public sealed record SpiralAbyssSummary(
    SpiralAbyssCycle? Current,
    SpiralAbyssCycle? Previous,
    DateTime FetchedAtLocal
);
