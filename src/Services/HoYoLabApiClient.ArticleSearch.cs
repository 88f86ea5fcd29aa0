/*
 * Finds the URL of an official HoYoLAB post for an event by searching the community API with a
 * keyword taken from the event text. Two search endpoints are tried in order, and the loop stops
 * at the first one that yields a match. Each endpoint's posts are parsed into article entries, and
 * the entries are matched against the title, then the subtitle, then the quoted subject. Results,
 * misses included, are stored in _articleSearchCache under a key made from the language and the
 * normalized query, each with its own expiry.
 */
using System.Collections.Concurrent;
using System.Net.Http;
using System.Text.Json;

namespace GenshinImpactMonitor.Services;

public sealed partial class HoYoLabApiClient : IDisposable
{
    public async Task<string?> TryResolveEventArticleUrlAsync(string apiLangCode, string title, string subtitle)
    {
        var quotedSubjects = ExtractQuotedSubjects(title);
        // Keyword priority: the first quoted subject in the title, then the trimmed title, then
        // the trimmed subtitle.
        string query = quotedSubjects.Count > 0
            ? quotedSubjects[0]
            : !string.IsNullOrWhiteSpace(title) ? title.Trim() : subtitle.Trim();

        // Queries shorter than four characters return null at once and are never cached.
        if (query.Length < 4)
            return null;

        // Normalizing the query lets different spellings of the same text share one cache entry.
        // The language prefix keeps results for each language apart.
        string cacheKey = apiLangCode + ":" + NormalizeMatchText(query);
        // An entry is used only before its expiry. Expired entries stay in place until the
        // assignment at the end of the method overwrites them.
        if (_articleSearchCache.TryGetValue(cacheKey, out var cachedValue) && cachedValue.Item1 > DateTime.UtcNow)
            return cachedValue.Item2;

        string encodedQuery = Uri.EscapeDataString(query);
        var urls = new[]
        {
            "https://bbs-api-os.hoyolab.com/community/apihub/wapi/searchPosts?gids=2&keyword=" + encodedQuery + "&size=12",
            "https://bbs-api-os.hoyolab.com/community/post/wapi/searchPosts?gids=2&keyword=" + encodedQuery + "&size=12"
        };

        string? matchedUrl = null;
        foreach (string url in urls)
        {
            // Any failure on one endpoint, whether in the request or in JSON parsing, is swallowed
            // by the empty catch, and the next URL is tried instead.
            try
            {
                string? payload = await SendWithRetryAsync(
                    () => BuildRequest(HttpMethod.Get, url, apiLangCode));
                // Empty or non-object payloads skip to the next endpoint without parsing.
                if (string.IsNullOrWhiteSpace(payload) || !payload.TrimStart().StartsWith('{'))
                    continue;

                using JsonDocument doc = JsonDocument.Parse(payload);
                if (ReadRetcode(doc.RootElement) != 0)
                    continue;
                if (!doc.RootElement.TryGetProperty("data", out JsonElement data) || data.ValueKind != JsonValueKind.Object)
                    continue;

                JsonElement posts;
                // The post array may appear under either "posts" or "list", depending on the
                // endpoint.
                if (data.TryGetProperty("posts", out posts) && posts.ValueKind == JsonValueKind.Array)
                {
                    // ok
                }
                else if (data.TryGetProperty("list", out posts) && posts.ValueKind == JsonValueKind.Array)
                {
                    // ok
                }
                else
                {
                    continue;
                }

                var officialArticles = new List<OfficialArticleEntry>();
                foreach (JsonElement post in posts.EnumerateArray())
                {
                    var entry = TryParsePostToArticleEntry(post, restrictToTarget: true);
                    if (entry != null)
                        officialArticles.Add(entry);
                }

                if (officialArticles.Count == 0)
                    continue;

                // A subtitle match is tried only when the title finds nothing.
                matchedUrl = MatchOfficialArticle(title, officialArticles);
                if (string.IsNullOrEmpty(matchedUrl) && !string.IsNullOrWhiteSpace(subtitle))
                    matchedUrl = MatchOfficialArticle(subtitle, officialArticles);

                // Fallback: accept the first restricted candidate that contains the quoted title.
                if (string.IsNullOrEmpty(matchedUrl) && quotedSubjects.Count > 0)
                {
                    string quotedNorm = NormalizeMatchText(quotedSubjects[0]);
                    // The quoted fallback accepts the first entry whose quoted subjects or
                    // normalized title contain the quoted phrase, in the order the API returned
                    // them.
                    var restrictedQuotedFallback = officialArticles.FirstOrDefault(a =>
                        a.QuotedSubjects.Contains(quotedNorm) || ContainsPhrase(a.NormalizedTitle, quotedNorm));
                    if (restrictedQuotedFallback != null)
                        matchedUrl = restrictedQuotedFallback.ArticleUrl;
                }

                if (!string.IsNullOrEmpty(matchedUrl))
                    break;
            }
            catch
            {
            }
        }

        // Hits are cached for 45 minutes and misses for 15, so a missing article is searched for
        // again sooner. A miss is stored as null; the ! only silences the nullability warning.
        _articleSearchCache[cacheKey] = (
            DateTime.UtcNow.AddMinutes(matchedUrl != null ? 45 : 15),
            matchedUrl!);

        return matchedUrl;
    }
}
