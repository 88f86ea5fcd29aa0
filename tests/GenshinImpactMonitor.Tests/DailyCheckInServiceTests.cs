/*
 * Tests DailyCheckInService against a LoopbackSite whose answers come from Account, a small
 * in-memory check-in server. Account keeps totals, missed days and make-up counters across
 * requests, so a test can call the service several times and assert how that state moved.
 * PostBodies records every POST, which lets the tests prove how many sign and make-up calls were
 * really sent. One case points the service at a port where nothing answers, through the base URL
 * environment variable, to force a network error.
 */
using System.Net;
using GenshinImpactMonitor.Services;
using Xunit;

namespace GenshinImpactMonitor.Tests;

public class DailyCheckInServiceTests
{
    private const string Cookie = "ltoken_v2=v2_token; ltuid_v2=12345";
    private const string ActIdBody = "{\"act_id\":\"e202102251931481\"}";

    /// <summary>One account's check-in as HoYoLAB answers it, kept across requests.</summary>
    private sealed class Account
    {
        /// <summary>
        /// Total starts at 4, so the first successful sign gives 5 and day 5's reward: odd, so
        /// Primogem, with count 5 × 10 = 50.
        /// </summary>
        public int Total = 4, Missed, DailyUsed, MonthlyUsed;
        public bool Signed;
        public string? SignAnswer;
        public List<string> PostBodies { get; } = new();

        private static (int, string) Ok(string data) => (200, "{\"retcode\":0,\"message\":\"OK\",\"data\":" + data + "}");

        public (int, string) Respond(HttpListenerRequest request, string body)
        {
            // Any other cookie gets retcode -100 with "Not logged in", which the service must pass
            // on as its error message.
            if (request.Headers["Cookie"] != Cookie) return (200, "{\"retcode\":-100,\"message\":\"Not logged in\",\"data\":null}");
            // Bodies are recorded before routing, so refused POSTs are counted too.
            if (request.HttpMethod == "POST") PostBodies.Add(body);
            const string noRisk = "\"gt_result\":{\"risk_code\":0,\"gt\":\"\",\"challenge\":\"\",\"success\":0,\"is_risk\":false}";
            switch (request.Url.AbsolutePath)
            {
                case "/event/sol/info":
                    return Ok($"{{\"total_sign_day\":{Total},\"today\":\"2024-05-14\",\"is_sign\":{(Signed ? "true" : "false")},\"first_bind\":false,\"is_sub\":false,\"region\":\"os_euro\",\"sign_cnt_missed\":{Missed}}}");
                case "/event/sol/home":
                    // Day d's award is Primogem when d is odd and Mora when even, with count d ×
                    // 10. For example, day 5 gives "Primogem ×50" and award5.png.
                    var awards = Enumerable.Range(1, 31).Select(d =>
                        $"{{\"icon\":\"https://upload-os-bbs.hoyolab.com/award{d}.png\",\"name\":\"{(d % 2 == 0 ? "Mora" : "Primogem")}\",\"cnt\":{d * 10}}}");
                    return Ok("{\"month\":5,\"awards\":[" + string.Join(",", awards) + "],\"resign\":true}");
                // Case order matters. A canned SignAnswer wins, then an already signed account
                // gets -5003, and only otherwise does the sign succeed and raise Total.
                case "/event/sol/sign" when SignAnswer != null:
                    return (200, SignAnswer);
                case "/event/sol/sign" when Signed:
                    return (200, "{\"retcode\":-5003,\"message\":\"Traveler, you've already checked in today~\",\"data\":null}");
                case "/event/sol/sign":
                    Signed = true;
                    Total++;
                    return Ok("{\"code\":\"\",\"first_bind\":false," + noRisk + "}");
                case "/event/sol/resign_info":
                    return Ok($"{{\"resign_cnt_daily\":{DailyUsed},\"resign_cnt_monthly\":{MonthlyUsed},\"resign_limit_daily\":1,\"resign_limit_monthly\":3,\"sign_cnt_missed\":{Missed},\"quality_cnt\":0,\"signed\":true,\"sign_cnt\":{Total},\"cost\":0}}");
                // A make-up succeeds only while days are missed and fewer than 1 daily and 3
                // monthly make-ups are used. Each success moves one day from missed to total.
                case "/event/sol/resign" when Missed > 0 && DailyUsed < 1 && MonthlyUsed < 3:
                    Missed--; DailyUsed++; MonthlyUsed++; Total++;
                    return Ok("{\"code\":\"ok\"," + noRisk + "}");
                case "/event/sol/resign":
                    return (200, "{\"retcode\":-5007,\"message\":\"Make-up limit reached\",\"data\":null}");
                default:
                    return (404, "");
            }
        }
    }

    [Fact]
    public async Task ClaimsAnUnclaimedDayOnceAndThenReadsItAsClaimed()
    {
        var account = new Account { Missed = 2 };
        using var site = new LoopbackSite(account.Respond);
        using var service = new DailyCheckInService();

        var read = await service.CheckAndClaimAsync(Cookie, claim: false);
        // Before claiming, the result is a success but not claimed, with total 4, two missed days
        // and a make-up possible, since 0 of 1 daily and 0 of 3 monthly are used.
        Assert.Equal((true, false, 4, 2, true), (read.IsSuccess, read.IsClaimed, read.TotalSignDays, read.MissedDays, read.CanMakeUpNow));

        var claimed = await service.CheckAndClaimAsync(Cookie, claim: true);
        Assert.Equal((true, true, true, 5, "2024-05-14"), (claimed.IsSuccess, claimed.IsClaimed, claimed.ClaimedJustNow, claimed.TotalSignDays, claimed.TodayDateKey));
        Assert.Equal(("Primogem ×50", "https://upload-os-bbs.hoyolab.com/award5.png"), (claimed.RewardSummary, claimed.RewardIconUrl));
        // Unclaimed at total 4 and claimed at total 5 both name day 5's reward. The service
        // therefore reports the day being claimed, not the last one claimed.
        Assert.Equal(read.RewardSummary, claimed.RewardSummary);

        // The third call sees is_sign true and does not sign again. Over all three calls only one
        // POST, the act_id body, was sent.
        var again = await service.CheckAndClaimAsync(Cookie, claim: true);
        Assert.Equal((true, true, false, 5, ""), (again.IsSuccess, again.IsClaimed, again.ClaimedJustNow, again.TotalSignDays, again.ErrorMessage));
        Assert.Equal([ActIdBody], account.PostBodies);
        Assert.Contains($"GET /event/sol/info?lang={L.ApiLangCode}&act_id=e202102251931481", site.Requests);
    }

    [Fact]
    public async Task RefusalsBecomeErrorsButAlreadyClaimedIsASuccess()
    {
        // -5003 counts as a claimed success. A retcode 0 answer whose gt_result flags risk becomes
        // the captcha error, and any other retcode passes its message through.
        var cases = new (string SignAnswer, bool Success, string Error)[]
        {
            ("{\"retcode\":-5003,\"message\":\"Traveler, you've already checked in today~\",\"data\":null}", true, ""),
            ("{\"retcode\":0,\"message\":\"OK\",\"data\":{\"code\":\"\",\"gt_result\":{\"risk_code\":5001,\"gt\":\"e8a1\",\"challenge\":\"c3f0\",\"success\":1,\"is_risk\":true}}}", false, L.CheckInCaptchaError),
            ("{\"retcode\":-10002,\"message\":\"No character created yet\",\"data\":null}", false, "No character created yet")
        };
        foreach (var (answer, success, error) in cases)
        {
            // A fresh site, account and service for each case, so no state carries between them.
            using var site = new LoopbackSite(new Account { SignAnswer = answer }.Respond);
            using var service = new DailyCheckInService();
            var result = await service.CheckAndClaimAsync(Cookie, claim: true);
            Assert.Equal((success, success, false, error), (result.IsSuccess, result.IsClaimed, result.ClaimedJustNow, result.ErrorMessage));
        }

        using (new LoopbackSite(new Account().Respond))
        using (var service = new DailyCheckInService())
            Assert.Equal("Not logged in", (await service.CheckAndClaimAsync("ltoken_v2=expired", claim: true)).ErrorMessage);

        try
        {
            // With nothing answering on the free port, the request fails, and the service must
            // report the network error.
            Environment.SetEnvironmentVariable(HoYoLabBaseUrlHandler.VariableName, $"http://127.0.0.1:{LoopbackSite.FreePort()}");
            using var service = new DailyCheckInService();
            var result = await service.CheckAndClaimAsync(Cookie, claim: true);
            Assert.Equal((false, L.CheckInNetworkError), (result.IsSuccess, result.ErrorMessage));
        }
        finally
        {
            // Cleared in finally so later services no longer see the variable.
            Environment.SetEnvironmentVariable(HoYoLabBaseUrlHandler.VariableName, null);
        }
    }

    [Fact]
    public async Task MakesUpMissedDaysOnlyWithinTheDailyAndMonthlyLimits()
    {
        // Trace: signed, two missed days and 2 of 3 monthly make-ups used. One make-up succeeds
        // (missed 2→1, daily 0→1, monthly 2→3, total 4→5), after which both limits are reached.
        var account = new Account { Signed = true, Missed = 2, MonthlyUsed = 2 };
        using var site = new LoopbackSite(account.Respond);
        using var service = new DailyCheckInService();

        var first = await service.RecoverMissedDaysAsync(Cookie);
        Assert.Equal((true, 1, 5, 1, false, true), (first.IsSuccess, first.RecoveredDays, first.TotalSignDays, first.RemainingMissedDays, first.CanMakeUpMore, first.LimitReached));
        Assert.Equal("Primogem ×50", first.RewardSummary);

        var sameDay = await service.RecoverMissedDaysAsync(Cookie);
        // Resetting DailyUsed acts as a new day, but MonthlyUsed is already 3, so the make-up
        // stays blocked and no error text is set.
        account.DailyUsed = 0;
        var nextDay = await service.RecoverMissedDaysAsync(Cookie);
        foreach (var blocked in new[] { sameDay, nextDay })
            Assert.Equal((0, 1, true, ""), (blocked.RecoveredDays, blocked.RemainingMissedDays, blocked.LimitReached, blocked.ErrorMessage));
        // Only the successful make-up sent a POST, and the blocked calls sent none.
        Assert.Equal([ActIdBody], account.PostBodies);
    }
}
