// Stand-in for the WebView2 browser control for runs off Windows: the cookies the sites set.
using System.Globalization;

namespace Microsoft.Web.WebView2.Core;

/// <summary>
/// The cookies the sites set, kept in memory. A cookie set without a Domain attribute is kept
/// under the host that set it; one with Domain=x under ".x", which also matches x's subdomains.
/// Paths are not told apart. A Max-Age of zero or less or an Expires in the past removes it.
/// </summary>
public sealed class CoreWebView2CookieManager
{
    private readonly List<CoreWebView2Cookie> _cookies = new();

    /// <summary>The cookies that match the host of <paramref name="uri"/>; all of them for "".</summary>
    public Task<List<CoreWebView2Cookie>> GetCookiesAsync(string uri) =>
        Task.FromResult(uri.Length == 0 ? _cookies.ToList() : Match(new Uri(uri).Host));

    /// <summary>Removes the cookie with the same name kept under the same domain.</summary>
    public void DeleteCookie(CoreWebView2Cookie cookie) =>
        _cookies.RemoveAll(c => c.Name == cookie.Name && c.Domain.Equals(cookie.Domain, StringComparison.OrdinalIgnoreCase));

    public void DeleteAllCookies() => _cookies.Clear();

    internal List<CoreWebView2Cookie> Match(string host) =>
        _cookies.Where(c => c.Domain.StartsWith(".")
                ? ("." + host).EndsWith(c.Domain, StringComparison.OrdinalIgnoreCase)
                : host.Equals(c.Domain, StringComparison.OrdinalIgnoreCase))
            .ToList();

    /// <summary>Keeps (or removes) the cookie one Set-Cookie header of <paramref name="host"/> names.</summary>
    internal void Keep(string host, string setCookie)
    {
        var parts = setCookie.Split(';');
        var pair = parts[0].Split(new[] { '=' }, 2);
        if (pair.Length < 2 || pair[0].Trim().Length == 0) return;

        var cookie = new CoreWebView2Cookie(pair[0].Trim(), pair[1].Trim(), host);
        var expired = false;
        foreach (var attribute in parts.Skip(1))
        {
            var nameValue = attribute.Split(new[] { '=' }, 2);
            var name = nameValue[0].Trim();
            var value = nameValue.Length > 1 ? nameValue[1].Trim() : "";
            if (name.Equals("Domain", StringComparison.OrdinalIgnoreCase) && value.Length > 0)
                cookie.Domain = "." + value.TrimStart('.');
            else if (name.Equals("Max-Age", StringComparison.OrdinalIgnoreCase) && int.TryParse(value, out var seconds))
                expired = seconds <= 0;
            else if (name.Equals("Expires", StringComparison.OrdinalIgnoreCase) &&
                     DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var at))
                expired = at <= DateTime.UtcNow;
        }

        DeleteCookie(cookie);
        if (!expired) _cookies.Add(cookie);
    }
}

/// <summary>A kept cookie: its name and value, and the domain it is kept under.</summary>
public sealed class CoreWebView2Cookie
{
    internal CoreWebView2Cookie(string name, string value, string domain)
    {
        Name = name;
        Value = value;
        Domain = domain;
    }

    public string Name { get; }

    public string Value { get; }

    internal string Domain { get; set; }
}

/// <summary>The browser profile. Cookies are all the stand-in keeps, so clearing it clears them.</summary>
public sealed class CoreWebView2Profile
{
    private readonly CoreWebView2CookieManager _cookies;

    internal CoreWebView2Profile(CoreWebView2CookieManager cookies) => _cookies = cookies;

    public Task ClearBrowsingDataAsync()
    {
        _cookies.DeleteAllCookies();
        return Task.CompletedTask;
    }

    public Task ClearBrowsingDataAsync(CoreWebView2BrowsingDataKinds dataKinds) => ClearBrowsingDataAsync();
}

/// <summary>The kinds of data ClearBrowsingDataAsync clears.</summary>
public enum CoreWebView2BrowsingDataKinds
{
    /// <summary>All the data of the profile.</summary>
    AllProfile
}
