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
        var dashboard = new DashboardForm(() => Task.CompletedTask, () => { }, switchRole,
            () => Task.FromResult(config.Roles), () => config, () => null!, () => null!, () => null!);
        dashboard.Show();
        dashboard.Activate();
        return dashboard;
    }

    [Fact]
    public void AvatarDialogSwitchesToTheChosenRoleAndGivesTheFocusBack() => UiThread.Run(() =>
    {
        string? switchedTo = null;
        using var dashboard = ShowDashboard(new AppConfig { Uid = Europe.Uid, Roles = [Europe, America] }, uid => { switchedTo = uid; return Task.CompletedTask; });
        using var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (_, _) =>
        {
            if (Application.OpenForms.OfType<CharacterSelectForm>().FirstOrDefault() is not { Visible: true } dialog) return;
            timer.Stop();
            dialog.Controls.OfType<ListBox>().Single().SelectedIndex = 1;
            dialog.Controls.OfType<Button>().Single(b => b.Text == L.CharSelectConfirm).PerformClick();
        };
        timer.Start();

        var open = (Task)typeof(DashboardForm).GetMethod("OpenCharacterSelectorAsync", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(dashboard, null)!;

        Assert.True(open.IsCompleted);
        Assert.Equal(America.Uid, switchedTo);
        Assert.True(dashboard.Focused);
    });
}
