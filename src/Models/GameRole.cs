namespace GenshinImpactMonitor.Models;

/// <summary>Запись о персонаже/аккаунте (UID + сервер Mi-Hoyo).</summary>
public sealed class GameRole
{
    public string Uid { get; set; } = "";
    public string Region { get; set; } = "os_euro";
    public string RegionName { get; set; } = "Europe";

    /// <summary>Ник персонажа в Genshin (подтягивается из API).</summary>
    public string Nickname { get; set; } = "";

    /// <summary>Уровень авантюриста (AR).</summary>
    public int Level { get; set; }

    /// <summary>URL аватарки аккаунта (опционально).</summary>
    public string AvatarUrl { get; set; } = "";

    /// <summary>
    /// Shows "—" when Uid is blank. The AR suffix is left out while Level is 0.
    /// </summary>
    public string ShortLabel =>
        !string.IsNullOrWhiteSpace(Uid) ? $"{RegionName} • {Uid}{(Level > 0 ? $" (AR {Level})" : "")}" : "—";

    /// <summary>
    /// Without a nickname, AR is left out too. A role added only from a UID then shows no "AR 0".
    /// </summary>
    public string MenuLabel =>
        !string.IsNullOrWhiteSpace(Nickname)
            ? $"{RegionName} — {Nickname} (UID {Uid}, AR {Level})"
            : $"{RegionName} — UID {Uid}";
}
