/*
 * Drives CharacterSelectForm through ShowDialog inside the UI thread helper. All clicks happen in
 * the Shown handler, because ShowDialog blocks until the dialog closes. One test refreshes the
 * list from a stubbed loader and confirms a new choice, and the other asks to switch account.
 */
using GenshinImpactMonitor.Models;
using GenshinImpactMonitor.Services;
using GenshinImpactMonitor.UI;
using Xunit;

namespace GenshinImpactMonitor.Tests;

/// <summary>Shows the dialog modally, as the program does, and clicks its own buttons once it is up.</summary>
public class CharacterSelectFormTests
{
    private static readonly GameRole Europe = new() { Uid = "700000001", Region = "os_euro", RegionName = "Europe", Nickname = "Aether", Level = 58 };
    private static readonly GameRole Asia = new() { Uid = "800000002", Region = "os_asia", RegionName = "Asia", Nickname = "Lumine", Level = 31 };

    private static Button ButtonNamed(Form form, string text) => form.Controls.OfType<Button>().Single(b => b.Text == text);

    [Fact]
    public void ConfirmGivesTheUidOfTheRoleChosenFromTheRefreshedList() => UiThread.Run(() =>
    {
        var config = new AppConfig { Uid = Europe.Uid, Roles = [Europe] };
        using var form = new CharacterSelectForm(config, () => Task.FromResult(new List<GameRole> { Asia, Europe }));
        int listed = 0;
        string? keptSelection = null;
        form.Shown += (_, _) =>
        {
            // Refresh replaces the config's single role with the loader's two while the selection
            // stays on the configured uid. Both facts are recorded before the choice is changed.
            ButtonNamed(form, L.CharSelectRefresh).PerformClick();
            var list = form.Controls.OfType<ListBox>().Single();
            listed = list.Items.Count;
            keptSelection = (list.SelectedItem as GameRole)?.Uid;
            // Index 0 is Asia, the first role the loader returned, so confirming it must yield
            // Asia's uid.
            list.SelectedIndex = 0;
            ButtonNamed(form, L.CharSelectConfirm).PerformClick();
        };

        Assert.Equal(DialogResult.OK, form.ShowDialog());
        Assert.Equal(2, listed);
        Assert.Equal(Europe.Uid, keptSelection);
        Assert.Equal(Asia.Uid, form.SelectedUid);
        Assert.True(form.HasRoles);
    });

    [Fact]
    public void SwitchAccountClosesWithoutAChoice() => UiThread.Run(() =>
    {
        var config = new AppConfig { Uid = Asia.Uid, Roles = [Europe, Asia] };
        using var form = new CharacterSelectForm(config, () => Task.FromResult(new List<GameRole>()));
        form.Shown += (_, _) => ButtonNamed(form, L.CharSelectSwitchAccount).PerformClick();

        // Switch account closes without an OK result and leaves SelectedUid empty.
        Assert.NotEqual(DialogResult.OK, form.ShowDialog());
        Assert.True(form.SwitchAccountRequested);
        Assert.Equal("", form.SelectedUid);
    });
}
