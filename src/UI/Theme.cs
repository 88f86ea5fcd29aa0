using GenshinImpactMonitor.Services;

namespace GenshinImpactMonitor.UI;

/// <summary>
/// The palette every form paints with. Colours are read at paint time, so after Apply a repaint
/// is enough to show the other set. Until the first Apply the dark set is active.
/// </summary>
public static class Theme
{
    sealed record Palette(
        Color BgMain, Color BgCard, Color BgCardHover, Color BgInput, Color BorderSubtle,
        Color TextPrimary, Color TextSecondary, Color TextMuted,
        Color AccentGold, Color AccentCyan, Color AccentGreen, Color AccentAmber,
        Color AccentRed, Color AccentBlue, Color AccentPurple,
        Color ErrorText, Color ErrorBg);

    static readonly Palette Dark = new(
        BgMain: Color.FromArgb(22, 24, 31),
        BgCard: Color.FromArgb(32, 35, 45),
        BgCardHover: Color.FromArgb(44, 48, 61),
        BgInput: Color.FromArgb(27, 30, 39),
        BorderSubtle: Color.FromArgb(56, 61, 76),
        TextPrimary: Color.FromArgb(233, 235, 241),
        TextSecondary: Color.FromArgb(172, 178, 192),
        TextMuted: Color.FromArgb(118, 124, 140),
        AccentGold: Color.FromArgb(232, 191, 104),
        AccentCyan: Color.FromArgb(88, 200, 222),
        AccentGreen: Color.FromArgb(98, 201, 132),
        AccentAmber: Color.FromArgb(245, 166, 48),
        AccentRed: Color.FromArgb(236, 92, 92),
        AccentBlue: Color.FromArgb(92, 152, 240),
        AccentPurple: Color.FromArgb(172, 132, 240),
        ErrorText: Color.FromArgb(255, 156, 156),
        ErrorBg: Color.FromArgb(72, 32, 36));

    static readonly Palette Light = new(
        BgMain: Color.FromArgb(243, 244, 247),
        BgCard: Color.FromArgb(255, 255, 255),
        BgCardHover: Color.FromArgb(234, 237, 243),
        BgInput: Color.FromArgb(248, 249, 251),
        BorderSubtle: Color.FromArgb(216, 220, 228),
        TextPrimary: Color.FromArgb(28, 31, 38),
        TextSecondary: Color.FromArgb(82, 88, 102),
        TextMuted: Color.FromArgb(134, 140, 154),
        AccentGold: Color.FromArgb(180, 131, 28),
        AccentCyan: Color.FromArgb(0, 138, 164),
        AccentGreen: Color.FromArgb(30, 144, 76),
        AccentAmber: Color.FromArgb(212, 118, 0),
        AccentRed: Color.FromArgb(208, 52, 52),
        AccentBlue: Color.FromArgb(40, 106, 210),
        AccentPurple: Color.FromArgb(124, 82, 208),
        ErrorText: Color.FromArgb(168, 32, 32),
        ErrorBg: Color.FromArgb(253, 234, 234));

    static Palette _current = Dark;

    public static bool IsDark => _current == Dark;

    public static Color BgMain => _current.BgMain;
    public static Color BgCard => _current.BgCard;
    public static Color BgCardHover => _current.BgCardHover;
    public static Color BgInput => _current.BgInput;
    public static Color BorderSubtle => _current.BorderSubtle;
    public static Color TextPrimary => _current.TextPrimary;
    public static Color TextSecondary => _current.TextSecondary;
    public static Color TextMuted => _current.TextMuted;
    public static Color AccentGold => _current.AccentGold;
    public static Color AccentCyan => _current.AccentCyan;
    public static Color AccentGreen => _current.AccentGreen;
    public static Color AccentAmber => _current.AccentAmber;
    public static Color AccentRed => _current.AccentRed;
    public static Color AccentBlue => _current.AccentBlue;
    public static Color AccentPurple => _current.AccentPurple;
    public static Color ErrorText => _current.ErrorText;
    public static Color ErrorBg => _current.ErrorBg;

    /// <summary>
    /// "Dark" and "Light" pick their set, matched case-insensitively; anything else, "System"
    /// included, follows the Windows app theme as it is now, so calling Apply("System") again after
    /// a system theme change picks up the new one.
    /// </summary>
    public static void Apply(string? mode)
    {
        bool dark = mode?.Trim().ToLowerInvariant() switch
        {
            "dark" => true,
            "light" => false,
            _ => SystemIntegration.IsSystemDarkMode()
        };
        _current = dark ? Dark : Light;
    }
}
