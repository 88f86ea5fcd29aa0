/*
 * Fetches and parses three kinds of HoYoLAB data: a page of community news posts, the account's
 * envisaged echoes, and event wish banners. Each request goes through SendWithRetryAsync, and the
 * response must have a zero retcode and the expected data/list shape before any items are read.
 * Both fetch methods return an empty list instead of throwing when a request or parse fails. The
 * echo method makes a second stats call only when some echoes have no level, and merges those
 * stats in before sorting. Banner parsing appends to a list the caller owns and resolves each
 * pool's article URL against the supplied official articles.
 */
using System.Net.Http;
using System.Text.Json;

namespace GenshinImpactMonitor.Services;

public sealed partial class HoYoLabApiClient : IDisposable
{
    /// <summary>
    /// Requests one page of at most 50 posts of the given type. Posts that
    /// TryParsePostToArticleEntry returns null for are skipped.
    /// </summary>
    private async Task<List<OfficialArticleEntry>> FetchHoYoLabNewsPageAsync(int newsType, string apiLangCode)
    {
        var result = new List<OfficialArticleEntry>();
        var url = $"{HoYoLabNewsListUrl}?gids=2&page_size=50&type={newsType}";

        try
        {
            var content = await SendWithRetryAsync(() => CreateHoYoLabCommunityGetRequest(url, apiLangCode), 1);
            // A body that does not start with '{', such as an HTML error page, returns empty
            // before parsing is tried.
            if (string.IsNullOrWhiteSpace(content) || !content.TrimStart().StartsWith('{')) return result;
            using var doc = JsonDocument.Parse(content);
            if (ReadRetcode(doc.RootElement) != 0) return result;
            if (!doc.RootElement.TryGetProperty("data", out var data) || data.ValueKind != JsonValueKind.Object)
                return result;
            if (!data.TryGetProperty("list", out var listElem) || listElem.ValueKind != JsonValueKind.Array)
                return result;
            foreach (var item in listElem.EnumerateArray())
            {
                var entry = TryParsePostToArticleEntry(item, forceActivityForWish: false);
                if (entry != null) result.Add(entry);
            }
        }
        catch { }

        return result;
    }

    private async Task<List<EnvisagedEchoInfo>> FetchOwnedEnvisagedEchoesAsync(string cleanCookie, string uid, string server)
    {
        try
        {
            var url = $"{GlobalBattleChronicleBaseUrl}/char_master?role_id={Uri.EscapeDataString(uid)}&server={Uri.EscapeDataString(server)}";
            var content = await SendWithRetryAsync(() => CreateAuthorizedGetRequest(url, cleanCookie, "2.90.1"), 1);
            using var doc = JsonDocument.Parse(content);
            if (ReadRetcode(doc.RootElement) != 0) return new List<EnvisagedEchoInfo>();
            if (!doc.RootElement.TryGetProperty("data", out var payload) || payload.ValueKind != JsonValueKind.Object)
                return new List<EnvisagedEchoInfo>();
            if (!payload.TryGetProperty("list", out var list) || list.ValueKind != JsonValueKind.Array)
                return new List<EnvisagedEchoInfo>();

            var results = new List<EnvisagedEchoInfo>();
            foreach (var item in list.EnumerateArray())
            {
                var echo = ParseEnvisagedEcho(item);
                if (echo != null) results.Add(echo);
            }

            // Collects the distinct avatar ids of echoes with no level (<= 0), ignoring AvatarId
            // 0, so the stats call asks only for what is missing.
            var unleveledIds = results
                .Where(e => e.AvatarId > 0 && e.Level <= 0)
                .Select(e => e.AvatarId)
                .Distinct()
                .ToList();
            if (unleveledIds.Count > 0)
            {
                var stats = await FetchOwnedAvatarsStatsAsync(cleanCookie, uid, server, unleveledIds);
                if (stats.Count > 0)
                {
                    for (var i = 0; i < results.Count; i++)
                    {
                        var echo = results[i];
                        // Echoes that already have a level keep their parsed values and are not
                        // overwritten by the stats.
                        if (echo.Level > 0) continue;
                        if (!stats.TryGetValue(echo.AvatarId, out var lv)) continue;
                        const int maxLevel = 90;
                        const int maxFetter = 8;
                        // The fetched stats mark an echo unlocked only when both caps are met. For
                        // example, level 90 with fetter 8 unlocks it, but level 90 with fetter 7
                        // does not, unless it was already flagged unlocked or completed.
                        var unlocked = echo.IsUnlocked || echo.IsCompleted || (lv.Item1 >= maxLevel && lv.Item2 >= maxFetter);
                        // Status 0 becomes 2 only for an echo that is unlocked and not completed;
                        // any other status is kept.
                        var status = echo.Status == 0 && unlocked && !echo.IsCompleted ? 2 : echo.Status;
                        results[i] = echo with
                        {
                            Level = lv.Item1,
                            Fetter = lv.Item2,
                            IsUnlocked = unlocked,
                            Status = status
                        };
                    }
                }
            }

            // Completed echoes come first, then unlocked ones, then those with a known level, and
            // within each group the higher level and then the higher fetter come first.
            var sorted = results
                .OrderByDescending(e => e.IsCompleted)
                .ThenByDescending(e => e.IsUnlocked)
                .ThenByDescending(e => e.Level > 0)
                .ThenByDescending(e => e.Level)
                .ThenByDescending(e => e.Fetter);

            return sorted.ToList();
        }
        catch
        {
            return new List<EnvisagedEchoInfo>();
        }
    }

    /// <summary>
    /// Adds one EventBannerInfo to target for each pool under arrayKey that has not ended. A
    /// missing or non-array key leaves target unchanged.
    /// </summary>
    private async Task ParseEventBannersAsync(
        JsonElement data,
        string arrayKey,
        DateTime now,
        List<EventBannerInfo> target,
        BannerPoolKind kind,
        List<OfficialArticleEntry> officialArticles,
        string apiLangCode)
    {
        if (!data.TryGetProperty(arrayKey, out var arr) || arr.ValueKind != JsonValueKind.Array) return;

        foreach (var pool in arr.EnumerateArray())
        {
            if (pool.ValueKind != JsonValueKind.Object) continue;

            // Reads the id from pool_id, falling back to id when the value is 0. Status below uses
            // the same fallback.
            var poolId = ReadInt(pool, "pool_id");
            if (poolId == 0) poolId = ReadInt(pool, "id");

            string name = ReadFirstString(pool, "pool_name", "name", "title");
            string? versionName = ReadFirstString(pool, "version_name", "version");

            var poolStatus = ReadInt(pool, "pool_status");
            if (poolStatus == 0) poolStatus = ReadInt(pool, "status");

            var (startTime, endTime) = ReadEventTimeRange(pool, now);
            // Skips pools with status 3 or with an end time already past. An end of
            // DateTime.MinValue counts as no end time and does not exclude the pool.
            if (poolStatus == 3 || (endTime > DateTime.MinValue && endTime <= now))
                continue;

            var isUpcoming = poolStatus == 2 || startTime > now;

            var items = new List<EventBannerItemInfo>();

            // 角色池 (avatars)
            if (pool.TryGetProperty("avatars", out var avatars) && avatars.ValueKind == JsonValueKind.Array)
            {
                foreach (var avatar in avatars.EnumerateArray())
                {
                    var item = ParseBannerItem(avatar, isWeapon: false);
                    if (item != null) items.Add(item);
                }
            }

            // 武器池
            foreach (var weaponKey in new[] { "weapon", "weapons", "weapon_list" })
            {
                // The weapon keys are tried in order, and the loop breaks once items is non-empty.
                // Because items already holds any avatars, a pool with avatars reads only the
                // first weapon array it finds.
                if (pool.TryGetProperty(weaponKey, out var weapons) && weapons.ValueKind == JsonValueKind.Array)
                {
                    foreach (var weapon in weapons.EnumerateArray())
                    {
                        var item = ParseBannerItem(weapon, isWeapon: true);
                        if (item != null) items.Add(item);
                    }

                    if (items.Count > 0) break;
                }
            }

            // Highest rarity comes first, and ties keep their parse order because LINQ ordering is
            // stable.
            items = items.OrderByDescending(i => i.Rarity).ToList();

            var jumpUrl = ReadFirstString(pool, "url", "jump_url", "web_url", "link").Trim();
            // The article URL is resolved for each pool from its name and jump link, matched
            // against officialArticles.
            var serverArticleUrl = await ResolveEventArticleUrlAsync(name, "", jumpUrl, null, officialArticles, apiLangCode);

            target.Add(new EventBannerInfo(poolId, kind, name, versionName,
                startTime, endTime, isUpcoming, items, null, null, serverArticleUrl));
        }
    }
}
