/*
 * Positional records hold fetched challenge results: a summary pairs the current and previous
 * season with the local fetch time, and each season carries its stars, medals, avatars, rounds and
 * rankings.
 */
using System.Collections.Generic;

namespace GenshinImpactMonitor.Services
{
    /// <summary>
    /// Record equality compares the List members by reference, so two seasons whose lists hold the
    /// same contents are still unequal.
    /// </summary>
    public sealed record RoleCombatSeason(
        int ScheduleId,
        System.DateTime StartLocal,
        System.DateTime EndLocal,
        bool HasData,
        int DifficultyId,
        int MaxRoundId,
        int StarsEarned,
        int TotalActSlots,
        int TarotFinishedCount,
        int TarotTotalCount,
        List<int> ActMedals,
        int CoinNum,
        int AvatarBonusNum,
        int FriendSupportCount,
        int TotalUseTimeSeconds,
        List<TheaterAvatarInfo> BackupAvatars,
        List<TheaterRoundInfo> Rounds,
        AbyssAvatarRank DamageRank,
        AbyssAvatarRank DefeatRank,
        AbyssAvatarRank TakeDamageRank,
        AbyssAvatarRank FastestActRank
    );

    /// <summary>
    /// EnvisagedEchoes stays null when omitted, so callers must check it before use.
    /// </summary>
    public sealed record RoleCombatSummary(
        RoleCombatSeason Current,
        RoleCombatSeason Previous,
        System.DateTime FetchedAtLocal,
        List<EnvisagedEchoInfo>? EnvisagedEchoes = null
    );

    public sealed record HardChallengeAvatarInfo(
        int AvatarId,
        string Name,
        string Element,
        string AvatarIconUrl,
        int Level,
        int Rarity,
        int Rank
    );
}
