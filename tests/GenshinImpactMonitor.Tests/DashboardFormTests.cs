/*
 * Calls DashboardForm's private OpenCharacterSelectorAsync by reflection, as an avatar click
 * would, and answers the modal CharacterSelectForm from a WinForms timer that fires once the
 * dialog is visible. One test checks that confirming a role calls the switch callback and hands
 * focus back to the dashboard. The other builds the tray context from a saved config and checks
 * that switch account clears the stored cookie, hides the dashboard and shows the welcome window.
 */
using System.Reflection;
using GenshinImpactMonitor.Models;
using GenshinImpactMonitor.Services;
using GenshinImpactMonitor.UI;
using Xunit;

namespace GenshinImpactMonitor.Tests;

/// <summary>
/// The dashboard shown as the tray shows it; its character dialog raised as an avatar click raises
/// it. The focus is where Mono sends the mouse wheel.
/// </summary>
public class DashboardFormTests
{
    private static readonly GameRole Europe = new() { Uid = "700000001", Region = "os_euro", RegionName = "Europe", Nickname = "Aether", Level = 58 };
    private static readonly GameRole America = new() { Uid = "600000002", Region = "os_usa", RegionName = "America", Nickname = "Lumine", Level = 45 };

    private static DashboardForm ShowDashboard(AppConfig config, Func<string, Task> switchRole)
    {
        // Only the switch, role-list and config delegates matter to these tests; the rest return a
        // completed task, do nothing or return null.
        var dashboard = new DashboardForm(() => Task.CompletedTask, () => { }, switchRole,
            () => Task.FromResult(config.Roles), () => config, () => null!, () => null!, () => null!);
        dashboard.Show();
        dashboard.Activate();
        return dashboard;
    }

    /// <summary>Opens the character dialog as an avatar click does and answers it with <c>answer</c>.</summary>
    private static Task OpenCharacterSelector(DashboardForm dashboard, Action<CharacterSelectForm> answer)
    {
        // The dialog is shown modally inside the invoked method, so the answer cannot come from
        // this thread's code after the call. The timer's ticks run in the dialog's message loop
        // instead, polling every 50 ms.
        using var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (_, _) =>
        {
            // Ticks before the dialog exists or is visible do nothing. The first visible one stops
            // the timer, so the answer runs once.
            if (Application.OpenForms.OfType<CharacterSelectForm>().FirstOrDefault() is not { Visible: true } dialog) return;
            timer.Stop();
            answer(dialog);
        };
        timer.Start();
        // Invoke returns only after the modal dialog closes, so the returned task is checked as
        // already complete.
        return (Task)typeof(DashboardForm).GetMethod("OpenCharacterSelectorAsync", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(dashboard, null)!;
    }

    private static void Click(CharacterSelectForm dialog, string text) => dialog.Controls.OfType<Button>().Single(b => b.Text == text).PerformClick();

    [Fact]
    public void AvatarDialogSwitchesToTheChosenRoleAndGivesTheFocusBack() => UiThread.Run(() =>
    {
        string? switchedTo = null;
        using var dashboard = ShowDashboard(new AppConfig { Uid = Europe.Uid, Roles = [Europe, America] }, uid => { switchedTo = uid; return Task.CompletedTask; });

        var open = OpenCharacterSelector(dashboard, dialog =>
        {
            dialog.Controls.OfType<ListBox>().Single().SelectedIndex = 1;
            Click(dialog, L.CharSelectConfirm);
        });

        Assert.True(open.IsCompleted);
        Assert.Equal(America.Uid, switchedTo);
        Assert.True(dashboard.Focused);
    });

    [Fact]
    public void AvatarDialogSwitchAccountInTheTraysDashboardSignsOutToTheWelcomeWindow() => UiThread.Run(() =>
    {
        var configPath = Path.Combine(AppConfig.ExecutableDirectory, "config.json");
        using var site = new LoopbackSite((_, _) => (404, ""));
        // The config is saved before the tray is built, so the tray starts from this uid, these
        // roles and the cookie.
        new AppConfig { Uid = Europe.Uid, Roles = [Europe, America], Cookie = "ltoken_v2=secret-token; ltuid_v2=1234" }.Save();
        try
        {
            using var tray = new TrayMonitorContext();
            // _dashboard is private, so reflection reaches the tray's own dashboard instance,
            // which the test then shows.
            var dashboard = (DashboardForm)typeof(TrayMonitorContext).GetField("_dashboard", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(tray)!;
            dashboard.Show();

            var open = OpenCharacterSelector(dashboard, dialog => Click(dialog, L.CharSelectSwitchAccount));

            Assert.True(open.IsCompleted);
            // Signing out is persisted: the reloaded config has an empty cookie.
            Assert.Equal("", AppConfig.Load().Cookie);
            Assert.False(dashboard.Visible);
            Assert.Contains(Application.OpenForms.OfType<WelcomeLoginForm>(), form => form.Visible);
        }
        finally
        {
            // Welcome windows opened by the sign-out are disposed before the config file is
            // deleted.
            foreach (var form in Application.OpenForms.OfType<WelcomeLoginForm>().ToList()) form.Dispose();
            File.Delete(configPath);
        }
    });
}
