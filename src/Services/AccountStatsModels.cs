using System;

namespace GenshinImpactMonitor.Services;

/// <summary>
/// 原神账号游戏内统计数据（活跃天数、角色、成就、深渊、战斗数据、宝箱数等）。
/// </summary>
public sealed record AccountStats(
    int ActiveDays,           // 活跃天数
    int Characters,           // 角色数
    int Achievements,         // 成就数
    string SpiralAbyss,       // 深渊当期进度
    int MaxFriendshipCharacters, // 好感满级角色数
    int RoleCombatRound,      // 幻想真境剧诗总轮数
    int HardChallengeDifficulty, // 剧诗最高难度
    int Waypoints,            // 解锁传送点数
    int Domains,              // 解锁秘境数
    int Anemoculi,            // 风神瞳
    int Geoculi,              // 岩神瞳
    int Electroculi,          // 雷神瞳
    int Dendroculi,           // 草神瞳
    int Hydroculi,            // 水神瞳
    int Pyroculi,             // 火神瞳
    int Moonoculi,
    int Cryoculi,             // 冰神瞳
    int LuxuriousChests,
    int PreciousChests,
    int ExquisiteChests,
    int CommonChests,
    int MagicChests,
    DateTime FetchedAtLocal,
    string AvatarUrl = ""    // 当前选中角色立绘 URL
)
{
    /// <summary>
    /// Recomputed on every read from the five chest counts, so it always matches them. For example,
    /// 10 luxurious + 20 precious + 30 exquisite + 40 common + 5 magic gives 105. The sum uses
    /// plain int addition, unchecked by default.
    /// </summary>
    public int TotalChests => LuxuriousChests + PreciousChests + ExquisiteChests + CommonChests + MagicChests;
}

/// <summary>
/// 深渊战斗阵容中的角色信息（头像 + 等级 + 星级）。
/// </summary>
public sealed record AbyssBattleAvatarInfo(
    int AvatarId,
    string AvatarIconUrl,
    int Level,
    int Rarity);

/// <summary>
/// 深渊单层中的怪物信息（名称 + 图标 URL + 等级）。
/// </summary>
public sealed record AbyssMonsterInfo(
    string Name,
    string IconUrl,
    int Level);
