/*
 * Opens HoYoLabLoginForm on a UI thread against a loopback page that sets two login cookies. It
 * checks that the form closes with OK and joins the cookies into one string. A 15-second timer
 * closes the form so a stalled page cannot hang the run.
 */
using GenshinImpactMonitor.UI;
using Xunit;

namespace GenshinImpactMonitor.Tests;

public class LoginFormTests
{
    [Fact]
    public void SignInCapturesTheLoginCookiesTheSiteSets() => UiThread.Run(() =>
    {
        using var site = new LoopbackSite((_, _) => (200, "<html>HoYoLAB</html>"));
        site.Headers.Add(("Set-Cookie", "ltoken_v2=v2_token; Path=/"));
        site.Headers.Add(("Set-Cookie", "ltuid_v2=236015109; Path=/"));
        using var form = new HoYoLabLoginForm();
        using var timeout = new System.Windows.Forms.Timer { Interval = 15000 };
        timeout.Tick += (_, _) => form.Close();
        timeout.Start();

        Assert.Equal(DialogResult.OK, form.ShowDialog());
        Assert.Equal("ltoken_v2=v2_token; ltuid_v2=236015109", form.CapturedCookie);
        Assert.Contains("GET /", site.Requests);
    });
}
