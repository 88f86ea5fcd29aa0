/*
 * Immutable records describe theater avatars and enemies; Element defaults to an empty string when
 * omitted.
 */
namespace GenshinImpactMonitor.Services;

public sealed record TheaterAvatarInfo(
    int AvatarId,
    string AvatarIconUrl,
    int Level,
    int Rarity,
    int AvatarType,
    string Element = "");

public sealed record TheaterEnemyInfo(
    string Name,
    string IconUrl,
    int Level);
