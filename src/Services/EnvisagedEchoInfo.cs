using System.Collections.Concurrent;

namespace GenshinImpactMonitor.Services
{
    /// <summary>
    /// 预演的回音单个角色信息
    /// </summary>
    public sealed record EnvisagedEchoInfo(
        int AvatarId,
        string Name,
        string AvatarIconUrl,
        int Rarity,
        string Element,
        int Status,
        bool IsCompleted,
        bool IsUnlocked,
        int Level = 0,
        int Fetter = 0);
}
