using System.Text.Json;
using GenshinImpactMonitor.Models;

namespace GenshinImpactMonitor.Services;

public sealed partial class HoYoLabApiClient
{
    private const string PromoCodeRedeemUrl = "https://sg-hk4e-api.hoyoverse.com/common/apicdkey/api/webExchangeCdkey";

    /// <summary>
    /// Redeems a promo code for <paramref name="role"/> with the login cookie. Returns the API's
    /// retcode and its own message: 0 redeemed, -2017 already in use, -2001 expired, -2003 invalid.
    /// A null retcode means no answer of the API came back: no connection, or a body that is not
    /// the API's JSON. The request is sent once, never retried, so a code is not redeemed twice.
    /// </summary>
    public async Task<(int? Retcode, string Message)> RedeemPromoCodeAsync(string cookie, GameRole role, string code)
    {
        var lang = L.ApiLangCode;
        var url = $"{PromoCodeRedeemUrl}?uid={Uri.EscapeDataString(role.Uid)}&region={Uri.EscapeDataString(role.Region)}" +
                  $"&lang={lang.Split('-')[0]}&cdkey={Uri.EscapeDataString(code)}&game_biz=hk4e_global&sLangKey={lang}";
        try
        {
            var content = await SendWithRetryAsync(() => CreateAuthorizedGetRequest(url, CleanCookie(cookie), RecordAppVersion), 0);
            using var doc = JsonDocument.Parse(content);
            if (doc.RootElement.ValueKind != JsonValueKind.Object || !doc.RootElement.TryGetProperty("retcode", out _))
                return (null, "");
            return (ReadRetcode(doc.RootElement), ReadFirstString(doc.RootElement, "message"));
        }
        catch
        {
            return (null, "");
        }
    }
}
