/*
 * Checks Theme and SystemIntegration against the current user's registry. It covers the palette
 * under light, dark and System modes, where System follows AppsUseLightTheme, and the autostart
 * Run value. Each test first reads the value it will change and writes it back through Restore in
 * finally.
 */
using GenshinImpactMonitor.Services;
using GenshinImpactMonitor.UI;
using Microsoft.Win32;
using Xunit;

namespace GenshinImpactMonitor.Tests;

/// <summary>Runs against Mono's own HKCU registry; every value touched is put back.</summary>
public class SystemIntegrationTests
{
    private const string PersonalizeKey = @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";
    private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
    private const string RunValue = "GenshinImpactMonitor";

    /// <summary>
    /// Returns null when either the key or the value is missing.
    /// </summary>
    private static object? Read(string key, string name)
    {
        using var k = Registry.CurrentUser.OpenSubKey(key);
        return k?.GetValue(name);
    }

    /// <summary>
    /// Creates the key if needed. A null value deletes the name, and passing false means an absent
    /// name raises no error.
    /// </summary>
    private static void Restore(string key, string name, object? value)
    {
        using var k = Registry.CurrentUser.CreateSubKey(key);
        if (value is null) k.DeleteValue(name, false);
        else k.SetValue(name, value);
    }

    [Fact]
    public void ThemeApplySwitchesThePaletteAndSystemFollowsTheAppsSetting()
    {
        var previous = Read(PersonalizeKey, "AppsUseLightTheme");
        try
        {
            Theme.Apply("Light");
            Assert.False(Theme.IsDark);
            // Only the brightness order is asserted: in light mode the text is darker than the
            // background.
            Assert.True(Theme.TextPrimary.GetBrightness() < Theme.BgMain.GetBrightness());
            var lightBackground = Theme.BgMain;

            // The mode is matched regardless of case, since "dark" is given in lower case.
            Theme.Apply("dark");
            Assert.True(Theme.IsDark);
            Assert.True(Theme.TextPrimary.GetBrightness() > Theme.BgMain.GetBrightness());
            Assert.NotEqual(lightBackground, Theme.BgMain);

            // System mode reads AppsUseLightTheme: 1 yields light and 0 yields dark.
            Restore(PersonalizeKey, "AppsUseLightTheme", 1);
            Theme.Apply("System");
            Assert.False(Theme.IsDark);
            Restore(PersonalizeKey, "AppsUseLightTheme", 0);
            Theme.Apply("System");
            Assert.True(Theme.IsDark);
        }
        finally
        {
            Restore(PersonalizeKey, "AppsUseLightTheme", previous);
        }
    }

    [Fact]
    public void AutoStartRunValueIsSetSyncedAndCleared()
    {
        var previous = Read(RunKey, RunValue);
        try
        {
            SystemIntegration.SetAutoStartEnabled(true);
            Assert.True(SystemIntegration.IsAutoStartEnabled());
            var command = Assert.IsType<string>(Read(RunKey, RunValue));
            // The command is the quoted assembly path followed by --autostart.
            Assert.Equal($"\"{typeof(SystemIntegration).Assembly.Location}\" --autostart", command);

            // A value left by a moved executable is pointed back at this one.
            Restore(RunKey, RunValue, "\"C:\\Old\\GenshinImpactMonitor.exe\" --autostart");
            // Sync rewrites an enabled entry whose path differs so that it holds the current
            // command.
            SystemIntegration.SyncAutoStartCommandIfEnabled();
            Assert.Equal(command, Read(RunKey, RunValue));

            // Toggle returns the new state; coming from enabled, it turns autostart off and
            // deletes the value.
            Assert.False(SystemIntegration.ToggleAutoStart());
            Assert.Null(Read(RunKey, RunValue));
            // With the value gone, sync does not recreate it.
            SystemIntegration.SyncAutoStartCommandIfEnabled();
            Assert.False(SystemIntegration.IsAutoStartEnabled());
        }
        finally
        {
            Restore(RunKey, RunValue, previous);
        }
    }
}
