/*
 * Immutable records describe a hard challenge season, which holds single and multiplayer mode
 * data; each mode lists stages, and each stage holds its team, best avatars and monster.
 */
using System;
using System.Collections.Generic;

namespace GenshinImpactMonitor.Services;

public sealed record HardChallengeStageInfo(
    string Name,
    int Second,
    List<HardChallengeAvatarInfo> Team,
    List<HardChallengeBestAvatar> BestAvatars,
    HardChallengeMonsterInfo Monster);

public sealed record HardChallengeBestAvatar(
    int AvatarId,
    string Name,
    string AvatarIconUrl,
    string SideIconUrl,
    int Rarity,
    long Dps,
    int Type);

public sealed record HardChallengeMonsterInfo(
    int MonsterId,
    string Name,
    int Level,
    string IconUrl,
    List<string> Descriptions);

/// <summary>
/// Record equality compares List members by reference, so two instances with equal but separate
/// lists are unequal.
/// </summary>
public sealed record HardChallengeModeData(
    bool HasData,
    int Difficulty,
    int BestSecond,
    string MedalIconUrl,
    List<HardChallengeStageInfo> Challenges);

public sealed record HardChallengeSeason(
    int ScheduleId,
    string Name,
    DateTime StartLocal,
    DateTime EndLocal,
    bool IsValid,
    HardChallengeModeData Single,
    HardChallengeModeData Multiplayer);
