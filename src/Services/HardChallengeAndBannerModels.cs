using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GenshinImpactMonitor.Services
{
    /// <summary>异境之敌 (HardChallenge) 摘要：解锁状态、当期 / 上一期期次与读取时间。</summary>
    public sealed record HardChallengeSummary(bool IsUnlocked, HardChallengeSeason Current, HardChallengeSeason Previous, DateTime FetchedAtLocal);

    /// <summary>祈愿池中的一个角色或武器：Id、名称、图标、元素、星级与是否为武器。</summary>
    public sealed record EventBannerItemInfo(int Id, string Name, string IconUrl, string Element, int Rarity, bool IsWeapon);

    /// <summary>一期祈愿池：池 ID、类型、名称、版本、起止时间、是否未开启、UP 项目及可选的副标题/条幅/链接。</summary>
    public sealed record EventBannerInfo(
        int PoolId,
        BannerPoolKind Kind,
        string Name,
        string Version,
        DateTime StartLocal,
        DateTime EndLocal,
        bool IsUpcoming,
        List<EventBannerItemInfo> Items,
        string? Subtitle = null,
        string? BannerImageUrl = null,
        string? TargetUrl = null);

    /// <summary>活动奖励项：物品 ID、名称、图标、数量与星级。</summary>
    public sealed record EventRewardInfo(int ItemId, string Name, string IconUrl, int Count, int Rarity);
}
