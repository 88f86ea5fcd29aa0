namespace GenshinImpactMonitor.Services;

/// <summary>
/// Represents a single battle within an Abyss half.
/// </summary>
/// <param name="HalfIndex">The index of the half (1 or 2).</param>
/// <param name="TimestampLocal">The local timestamp of when the battle occurred.</param>
/// <param name="Avatars">The list of avatars in the battle team.</param>
/// <param name="Monsters">The list of monsters encountered in the battle.</param>
public sealed record AbyssBattleInfo(
    int HalfIndex,
    DateTime? TimestampLocal,
    List<AbyssBattleAvatarInfo> Avatars,
    List<AbyssMonsterInfo> Monsters);
/// <summary>
/// Represents a single chamber within an Abyss floor.
/// </summary>
/// <param name="ChamberIndex">The index of the chamber.</param>
/// <param name="Stars">Number of stars earned.</param>
/// <param name="MaxStars">Maximum possible stars for the chamber.</param>
/// <param name="Battles">List of battles in the chamber.</param>
public sealed record AbyssChamberInfo(
    int ChamberIndex,
    int Stars,
    int MaxStars,
    List<AbyssBattleInfo> Battles);
/// <summary>
/// Represents a single floor of the Abyss.
/// </summary>
/// <param name="FloorIndex">The index of the floor.</param>
/// <param name="Stars">Number of stars earned.</param>
/// <param name="MaxStars">Maximum possible stars for the floor.</param>
/// <param name="LeyLineDisorders">Optional list of ley line disorders present.</param>
/// <param name="Chambers">Optional list of chambers in the floor.</param>
public sealed record AbyssFloorInfo(
    int FloorIndex,
    int Stars,
    int MaxStars,
    List<string>? LeyLineDisorders = null,
    List<AbyssChamberInfo>? Chambers = null);
/// <summary>
/// Represents an avatar's ranking in Abyss (e.g., Top Damage).
/// </summary>
/// <param name="AvatarId">The unique ID of the avatar.</param>
/// <param name="AvatarIconUrl">URL for the avatar's icon.</param>
/// <param name="Value">The damage or defeat count value.</param>
/// <param name="Rarity">Star rarity of the avatar.</param>
public sealed record AbyssAvatarRank(int AvatarId, string AvatarIconUrl, int Value, int Rarity);
