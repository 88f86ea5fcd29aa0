using System.Reflection;
using GenshinImpactMonitor.Models;
using GenshinImpactMonitor.UI;
using Xunit;

namespace GenshinImpactMonitor.Tests;

/// <summary>The dashboard shown as the tray shows it, its hover tooltip raised as a hover raises it.</summary>
public class DashboardFormTests
{
    [Fact]
    public void HoverTooltipLeavesTheFocusAndSoTheWheelWithTheDashboard() => UiThread.Run(() =>
    {
        using var dashboard = new DashboardForm(() => Task.CompletedTask, () => { }, _ => Task.CompletedTask,
            () => Task.FromResult(new List<GameRole>()), () => new AppConfig(), () => null!, () => null!, () => null!);
        dashboard.Show();
        dashboard.Activate();
        var tooltip = (Form)typeof(DashboardForm).GetField("_floatingTooltip", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(dashboard)!;
        tooltip.GetType().GetMethod("ShowTooltip")!.Invoke(tooltip, [dashboard, "Ley Line Disorders:\n• Hydro DMG +75%"]);

        Assert.True(tooltip.Visible);
        Assert.True(dashboard.Focused);
    });
}
