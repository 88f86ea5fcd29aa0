/*
 * Exercises RedeemPromoCodeAsync against a loopback redemption endpoint that accepts one listed
 * code, once per UID. The method returns the retcode and message as a tuple, with a null retcode
 * when no API reply arrives. The handler checks the path, the exact Cookie header and the cdkey,
 * region and game_biz parameters. Any change in how the client builds the request therefore shows
 * up as a 404 or an invalid-code answer.
 */
using GenshinImpactMonitor.Models;
using GenshinImpactMonitor.Services;
using Xunit;

namespace GenshinImpactMonitor.Tests;

public class PromoCodeTests
{
    private static readonly GameRole Role = new() { Uid = "700000001", Region = "os_euro", RegionName = "Europe" };

    [Fact]
    public async Task AListedCodeRedeemsOnceThenReportsInUseAndAnUnknownCodeIsInvalid()
    {
        // Remembers the UIDs that have redeemed, so a second redemption for the same role gets
        // -2017.
        var redeemed = new HashSet<string>();
        using var site = new LoopbackSite((request, _) =>
        {
            var q = request.QueryString;
            if (request.Url.AbsolutePath != "/common/apicdkey/api/webExchangeCdkey" || request.Headers["Cookie"] != "ltoken_v2=t; ltuid_v2=1")
                return (404, "");
            // Any other code, region or game_biz gets -2003, the invalid-code reply.
            if (q["cdkey"] != "GENSHINGIFT" || q["region"] != "os_euro" || q["game_biz"] != "hk4e_global")
                return (200, """{"retcode":-2003,"message":"Invalid Redemption Code","data":null}""");
            return redeemed.Add(q["uid"])
                ? (200, """{"retcode":0,"message":"Redeemed successfully","data":{"msg":"Redeemed successfully"}}""")
                : (200, """{"retcode":-2017,"message":"This Redemption Code is already in use","data":null}""");
        });
        using var client = new HoYoLabApiClient();

        Assert.Equal((0, "Redeemed successfully"), await client.RedeemPromoCodeAsync("ltoken_v2=t; ltuid_v2=1", Role, "GENSHINGIFT"));
        Assert.Equal((-2017, "This Redemption Code is already in use"), await client.RedeemPromoCodeAsync("ltoken_v2=t; ltuid_v2=1", Role, "GENSHINGIFT"));
        Assert.Equal((-2003, "Invalid Redemption Code"), await client.RedeemPromoCodeAsync("ltoken_v2=t; ltuid_v2=1", Role, "NOSUCHCODE"));
    }

    [Fact]
    public async Task NoAnswerOfTheApiGivesNoRetcode()
    {
        // A 502 with an HTML body is not an API reply, so no retcode comes back.
        using (new LoopbackSite((_, _) => (502, "<html>Bad gateway</html>")))
        using (var client = new HoYoLabApiClient())
            Assert.Null((await client.RedeemPromoCodeAsync("ltoken_v2=t; ltuid_v2=1", Role, "GENSHINGIFT")).Retcode);

        // The second case refuses the connection outright by pointing the client at a port with no
        // listener.
        Environment.SetEnvironmentVariable(HoYoLabBaseUrlHandler.VariableName, $"http://127.0.0.1:{LoopbackSite.FreePort()}");
        try
        {
            using var client = new HoYoLabApiClient();
            Assert.Null((await client.RedeemPromoCodeAsync("ltoken_v2=t; ltuid_v2=1", Role, "GENSHINGIFT")).Retcode);
        }
        finally
        {
            Environment.SetEnvironmentVariable(HoYoLabBaseUrlHandler.VariableName, null);
        }
    }
}
