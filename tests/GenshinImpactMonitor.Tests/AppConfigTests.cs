/*
 * Tests AppConfig persistence and normalisation, and the uid-to-server mapping of
 * HoYoLabApiClient.DetectServer. The save test writes the real config.json beside the executable
 * and deletes it in finally. That file is shared with any other test that saves a config.
 */
using GenshinImpactMonitor.Models;
using GenshinImpactMonitor.Services;
using Xunit;

namespace GenshinImpactMonitor.Tests;

public class AppConfigTests
{
    private static string ConfigPath => Path.Combine(AppConfig.ExecutableDirectory, "config.json");

    [Fact]
    public void CookieIsStoredEncryptedAndReadBack()
    {
        try
        {
            // The raw file must not contain the token, yet Load must return the exact cookie, so
            // the cookie is stored encrypted and decrypted on load.
            new AppConfig { Uid = "700000001", Cookie = "ltoken_v2=secret-token; ltuid_v2=1234" }.Save();

            var text = File.ReadAllText(ConfigPath);
            Assert.DoesNotContain("secret-token", text);
            Assert.Equal(Path.GetDirectoryName(typeof(AppConfig).Assembly.Location), AppConfig.ExecutableDirectory);

            var loaded = AppConfig.Load();
            Assert.Equal("ltoken_v2=secret-token; ltuid_v2=1234", loaded.Cookie);
            // Region was never set. os_euro is worked out from the uid's leading 7, matching the
            // DetectServer cases below.
            Assert.Equal("os_euro", loaded.GetActiveRole().Region);

            // A file cut short fails to load; the defaults come back but are not saved over it.
            File.WriteAllText(ConfigPath, text.Substring(0, text.Length / 2));
            var cut = File.ReadAllText(ConfigPath);
            Assert.Equal("", AppConfig.Load().Uid);
            Assert.Equal(cut, File.ReadAllText(ConfigPath));
        }
        finally
        {
            File.Delete(ConfigPath);
        }
    }

    [Fact]
    public void NormalizeResetsValuesOutsideTheirSetsAndRanges()
    {
        var cfg = new AppConfig
        {
            Uid = " 600000001 ",
            ThemeMode = "dark",
            LanguageMode = "de",
            TrayBadgeMode = "resin",
            ResinMultipleStep = 30,
            HomeCoinThreshold = 300,
            NotifyResinMultiple = true,
            HideDashboardOnDeactivate = true,
            NotifyThreshold = 250,
            PollIntervalMinutes = 0,
            Roles = [new GameRole { Uid = "" }, null!]
        };

        // Expected results: "dark" becomes "Dark", the unknown "de" becomes "System", a step of 30
        // becomes 40, 300 home coins become 2400, a threshold of 250 becomes 200 and 0 minutes
        // become 1. NotifyResin and TopMostDashboard end false, and Roles ends with one role for
        // the trimmed uid.
        cfg.Normalize();

        Assert.Equal(("Dark", "System", "Resin"), (cfg.ThemeMode, cfg.LanguageMode, cfg.TrayBadgeMode));
        Assert.Equal((40, 2400, 200, 1), (cfg.ResinMultipleStep, cfg.HomeCoinThreshold, cfg.NotifyThreshold, cfg.PollIntervalMinutes));
        Assert.False(cfg.NotifyResin);
        Assert.False(cfg.TopMostDashboard);
        var role = Assert.Single(cfg.Roles);
        Assert.Equal(("600000001", "os_usa", "America"), (role.Uid, role.Region, role.RegionName));
    }

    [Theory]
    [InlineData("600000001", "os_usa")]
    [InlineData("700000001", "os_euro")]
    [InlineData("800000001", "os_asia")]
    [InlineData("1800000001", "os_asia")]
    [InlineData("900000001", "os_cht")]
    [InlineData("100000001", "os_euro")]
    public void DetectServerFollowsTheLeadingDigits(string uid, string region)
    {
        // Per the cases: a leading 6 maps to os_usa, 7 to os_euro, 8 or 18 to os_asia and 9 to
        // os_cht, while an unlisted lead such as 1 falls to os_euro.
        Assert.Equal(region, HoYoLabApiClient.DetectServer(uid));
    }
}
