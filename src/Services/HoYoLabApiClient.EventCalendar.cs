using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using GenshinImpactMonitor.Models;

namespace GenshinImpactMonitor.Services;

public sealed partial class HoYoLabApiClient
{
    /// <summary>
    /// The calendar of the role's server: wish banners (character, weapon and Chronicled pools)
    /// and events with their rewards, both without those already over, each linked to its HoYoLAB
    /// article where one is found. Null when the calendar can't be read. forceRefresh drops the
    /// remembered article searches first.
    /// </summary>
    public async Task<EventCalendarSummary?> GetEventCalendarSummaryAsync(string cookie, GameRole role, bool forceRefresh)
    {
        try
        {
            if (forceRefresh) _articleSearchCache.Clear();
            var apiLangCode = L.ApiLangCode;
            var cleanCookie = CleanCookie(cookie);
            var url = $"{GlobalBattleChronicleBaseUrl}/act_calendar";
            var calendarTask = SendWithRetryAsync(() => CreateAuthorizedRolePostRequest(url, cleanCookie, role.Uid, role.Region));
            // Notices carry the wish announcements and events the event announcements.
            var noticesTask = FetchHoYoLabNewsPageAsync(1, apiLangCode);
            var eventsTask = FetchHoYoLabNewsPageAsync(2, apiLangCode);

            using var doc = JsonDocument.Parse(await calendarTask);
            if (ReadRetcode(doc.RootElement) != 0 || !TryGetObjectProperty(doc.RootElement, doc.RootElement, "data", out var data))
                return null;

            var officialArticles = (await noticesTask).Concat(await eventsTask).ToList();
            var now = DateTime.Now;
            var banners = new List<EventBannerInfo>();
            await ParseEventBannersAsync(data, "avatar_card_pool_list", now, banners, BannerPoolKind.Character, officialArticles, apiLangCode);
            await ParseEventBannersAsync(data, "weapon_card_pool_list", now, banners, BannerPoolKind.Weapon, officialArticles, apiLangCode);
            await ParseEventBannersAsync(data, "mixed_card_pool_list", now, banners, BannerPoolKind.Chronicled, officialArticles, apiLangCode);

            var events = new List<CalendarEventInfo>();
            if (data.TryGetProperty("act_list", out var acts) && acts.ValueKind == JsonValueKind.Array)
            {
                foreach (var act in acts.EnumerateArray())
                {
                    var info = await ParseCalendarEventAsync(act, now, officialArticles, apiLangCode);
                    if (info != null) events.Add(info);
                }
            }

            return new EventCalendarSummary(banners, events, now);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// One act_list entry. As with banners, status 3 or an end already passed drops it, and status 2
    /// or a later start makes it upcoming. Missing times are taken from the schedule in its
    /// description. The progress line comes from its detail: double drops left, exploration percent
    /// or check-in days.
    /// </summary>
    private async Task<CalendarEventInfo?> ParseCalendarEventAsync(
        JsonElement act, DateTime now, List<OfficialArticleEntry> officialArticles, string apiLangCode)
    {
        var name = ReadFirstString(act, "name", "title").Trim();
        if (act.ValueKind != JsonValueKind.Object || name.Length == 0) return null;

        var descHtml = ReadFirstString(act, "desc", "description");
        var description = HtmlToPlainText(descHtml);
        var (start, end) = ReadEventTimeRange(act, now);
        if ((start == DateTime.MinValue || end == DateTime.MinValue)
            && TryReadScheduleFromText(description, out var textStart, out var textEnd))
        {
            if (start == DateTime.MinValue) start = textStart;
            if (end == DateTime.MinValue) end = textEnd;
        }

        var status = ReadInt(act, "status");
        if (status == 3 || (end > DateTime.MinValue && end <= now)) return null;

        string? progress = null;
        if (TryGetObjectProperty(act, act, "double_detail", out var doubleDetail) && ReadInt(doubleDetail, "total") > 0)
            progress = L.EventsDoubleDropsLeft(ReadInt(doubleDetail, "left"), ReadInt(doubleDetail, "total"));
        else if (TryGetObjectProperty(act, act, "explore_detail", out var exploreDetail))
            progress = L.EventsExploreProgress(ReadInt(exploreDetail, "explore_percent"));
        else if (TryGetObjectProperty(act, act, "sign_in_detail", out var signDetail) && ReadInt(signDetail, "total_day") > 0)
            progress = L.EventsSignProgress(ReadInt(signDetail, "sign_day"), ReadInt(signDetail, "total_day"));

        var rewards = new List<EventRewardInfo>();
        if (act.TryGetProperty("reward_list", out var rewardList) && rewardList.ValueKind == JsonValueKind.Array)
        {
            foreach (var r in rewardList.EnumerateArray())
            {
                rewards.Add(new EventRewardInfo(ReadInt(r, "item_id"), ReadFirstString(r, "name"),
                    ReadFirstString(r, "icon"), ReadInt(r, "num"), ReadInt(r, "rarity")));
            }
        }

        var jumpUrl = ReadFirstString(act, "url", "jump_url", "web_url", "link").Trim();
        var targetUrl = await ResolveEventArticleUrlAsync(name, "", jumpUrl, descHtml, officialArticles, apiLangCode);
        return new CalendarEventInfo(name, description, ReadFirstString(act, "banner_url", "icon", "image"),
            start, end, status == 2 || start > now, ReadBoolFlag(act, "is_finished"), progress, rewards, targetUrl);
    }

    /// <summary>
    /// The page for a banner or event, in this order: a HoYoLAB article the server links (its jump
    /// url, then a link in the description), a news-page article matching the title or subtitle, a
    /// search for the title, and last any other web link the server gives. Null when none is found.
    /// </summary>
    private async Task<string?> ResolveEventArticleUrlAsync(
        string title,
        string subtitle,
        string jumpUrl,
        string? descriptionHtml,
        List<OfficialArticleEntry> officialArticles,
        string apiLangCode)
    {
        var links = new List<string> { jumpUrl };
        if (!string.IsNullOrEmpty(descriptionHtml))
        {
            links.AddRange(AnnouncementHrefRegex.Matches(descriptionHtml).Cast<Match>().Select(m => WebUtility.HtmlDecode(m.Groups["href"].Value)));
            links.AddRange(InlineHttpUrlRegex.Matches(descriptionHtml).Cast<Match>().Select(m => m.Value));
        }

        var webLinks = links
            .Where(l => Uri.TryCreate(l?.Trim(), UriKind.Absolute, out var u) && (u.Scheme == Uri.UriSchemeHttp || u.Scheme == Uri.UriSchemeHttps))
            .Select(l => l.Trim())
            .ToList();
        var articleLink = webLinks.FirstOrDefault(l => l.Contains("hoyolab.com/article/"));
        if (articleLink != null) return articleLink;

        var matched = MatchOfficialArticle(title, officialArticles);
        if (string.IsNullOrEmpty(matched) && !string.IsNullOrWhiteSpace(subtitle))
            matched = MatchOfficialArticle(subtitle, officialArticles);
        if (!string.IsNullOrEmpty(matched)) return matched;

        return await TryResolveEventArticleUrlAsync(apiLangCode, title, subtitle) ?? webLinks.FirstOrDefault();
    }

    /// <summary>
    /// The match entry of a news or search post, which may wrap the post in "post" or be the post
    /// itself; null without a subject or id. With restrictToTarget only official posts of Genshin
    /// Impact (game_id 2) count, since a search also finds players' posts. A wish announcement
    /// ('Event Wish "Name": ...') is keyed by its first quoted name, the wish's own; with
    /// forceActivityForWish it is keyed as an event post is, by the text before its first colon
    /// or dash.
    /// </summary>
    private static OfficialArticleEntry? TryParsePostToArticleEntry(JsonElement item, bool forceActivityForWish = false, bool restrictToTarget = false)
    {
        if (item.ValueKind != JsonValueKind.Object) return null;
        TryGetObjectProperty(item, item, "post", out var post);
        var subject = ReadFirstString(post, "subject", "title").Trim();
        var postId = ReadFirstString(post, "post_id", "id").Trim();
        if (subject.Length == 0 || postId.Length == 0) return null;

        if (restrictToTarget)
        {
            var gameId = ReadInt(post, "game_id");
            var official = ReadInt(post, "official_type") > 0
                           || (TryGetObjectProperty(post, post, "post_status", out var postStatus) && ReadBoolFlag(postStatus, "is_official"));
            if (gameId != 2 || !official) return null;
        }

        var normalizedTitle = NormalizeMatchText(subject);
        var quoted = ExtractQuotedSubjects(subject).Select(NormalizeMatchText).Where(q => q.Length > 0).Distinct().ToList();
        var separator = subject.IndexOfAny(new[] { ':', '：', '—', '|' });
        var prefix = NormalizeMatchText(separator > 0 ? subject.Substring(0, separator) : subject);
        var isWish = !forceActivityForWish && quoted.Count > 0 && (prefix.Contains("wish") || prefix.Contains("молитв"));

        return new OfficialArticleEntry(
            normalizedTitle,
            quoted,
            isWish ? quoted[0] : prefix,
            MatchTokens(normalizedTitle),
            "https://www.hoyolab.com/article/" + postId);
    }

    /// <summary>
    /// The article for a banner or event name, by the first rule that finds one: the same subject
    /// (the article's prefix or a quoted name equals the text or a name quoted in it), the whole
    /// text as a phrase of the title, or most shared words, at least two and at least 60% of the
    /// text's words. Texts under four characters match nothing.
    /// </summary>
    private static string? MatchOfficialArticle(string text, List<OfficialArticleEntry> articles)
    {
        var norm = NormalizeMatchText(text);
        if (norm.Length < 4 || articles.Count == 0) return null;

        var quoted = ExtractQuotedSubjects(text).Select(NormalizeMatchText).Where(q => q.Length > 0).ToList();
        var same = articles.FirstOrDefault(a =>
            a.PrefixSubject == norm || a.QuotedSubjects.Contains(norm)
            || quoted.Any(q => q == a.PrefixSubject || a.QuotedSubjects.Contains(q)));
        if (same != null) return same.ArticleUrl;

        var phrase = articles.FirstOrDefault(a => ContainsPhrase(a.NormalizedTitle, norm));
        if (phrase != null) return phrase.ArticleUrl;

        var tokens = MatchTokens(norm);
        var best = articles
            .Select(a => (Article: a, Shared: a.Tokens.Count(tokens.Contains)))
            .OrderByDescending(x => x.Shared)
            .FirstOrDefault();
        return best.Article != null && best.Shared >= 2 && best.Shared >= tokens.Count * 0.6 ? best.Article.ArticleUrl : null;
    }

    /// <summary>Lower case, punctuation and symbols as spaces, single spaces, trimmed.</summary>
    private static string NormalizeMatchText(string text)
    {
        var plain = NonWordCharsRegex.Replace((text ?? "").ToLowerInvariant(), " ");
        return MultiWhitespaceRegex.Replace(plain, " ").Trim();
    }

    /// <summary>The words of a normalized text that carry meaning: three letters or more.</summary>
    private static HashSet<string> MatchTokens(string normalized) =>
        new(normalized.Split(' ').Where(w => w.Length >= 3));

    /// <summary>The quoted names in a title («...» or "..."), trimmed, in order, without repeats.</summary>
    private static List<string> ExtractQuotedSubjects(string text) =>
        QuotedTitleRegex.Matches(text ?? "").Cast<Match>()
            .Select(m => m.Groups["q"].Value.Trim())
            .Where(q => q.Length > 0)
            .Distinct()
            .ToList();

    /// <summary>Whether a normalized phrase occurs in a normalized text as whole words.</summary>
    private static bool ContainsPhrase(string text, string phrase) =>
        phrase.Length > 0 && (" " + text + " ").Contains(" " + phrase + " ");
}
