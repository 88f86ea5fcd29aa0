using System.Drawing.Drawing2D;

namespace GenshinImpactMonitor.UI;

/// <summary>
/// Small flags drawn in code for the language menus and combo, 20 x 14 px: "System" is a globe in
/// the theme's text colour, each supported language code its flag. Images are cached and shared,
/// so callers must not dispose them; the globe is cached per theme, which is why the tray rebuilds
/// its language submenu on a theme switch.
/// </summary>
internal static class LanguageFlagIcons
{
    const int W = 20, H = 14;
    static readonly Dictionary<string, Image> Cache = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>Returns null for a code without a flag, which the menus and combo draw as text only.</summary>
    public static Image? GetIcon(string code)
    {
        bool globe = string.Equals(code, "System", StringComparison.OrdinalIgnoreCase);
        string key = globe ? (Theme.IsDark ? "System-dark" : "System-light") : code;
        if (Cache.TryGetValue(key, out var cached)) return cached;

        Action<Graphics>? draw = globe ? DrawGlobe : code.ToLowerInvariant() switch
        {
            "en" => DrawUnionFlag,
            "ru" => g => DrawStripes(g, Color.White, Color.FromArgb(0, 57, 166), Color.FromArgb(213, 43, 30)),
            "uk" => g => DrawStripes(g, Color.FromArgb(0, 87, 183), Color.FromArgb(255, 215, 0)),
            _ => null
        };
        if (draw == null) return null;

        var bmp = new Bitmap(W, H);
        using (var g = Graphics.FromImage(bmp))
        {
            draw(g);
            if (!globe)
            {
                using var edge = new Pen(Color.FromArgb(90, 0, 0, 0), 1f);
                g.DrawRectangle(edge, 0, 0, W - 1, H - 1);
            }
        }
        Cache[key] = bmp;
        return bmp;
    }

    /// <summary>Equal horizontal stripes, top to bottom.</summary>
    static void DrawStripes(Graphics g, params Color[] colors)
    {
        for (int i = 0; i < colors.Length; i++)
        {
            int top = H * i / colors.Length;
            int bottom = H * (i + 1) / colors.Length;
            using var brush = new SolidBrush(colors[i]);
            g.FillRectangle(brush, 0, top, W, bottom - top);
        }
    }

    static void DrawUnionFlag(Graphics g)
    {
        g.Clear(Color.FromArgb(1, 33, 105));
        g.SmoothingMode = SmoothingMode.AntiAlias;
        using (var white = new Pen(Color.White, 3f))
        {
            g.DrawLine(white, 0, 0, W, H);
            g.DrawLine(white, 0, H, W, 0);
        }
        using (var red = new Pen(Color.FromArgb(200, 16, 46), 1f))
        {
            g.DrawLine(red, 0, 0, W, H);
            g.DrawLine(red, 0, H, W, 0);
        }
        g.SmoothingMode = SmoothingMode.None;
        using (var white = new SolidBrush(Color.White))
        {
            g.FillRectangle(white, 0, H / 2 - 2, W, 4);
            g.FillRectangle(white, W / 2 - 2, 0, 4, H);
        }
        using var redCross = new SolidBrush(Color.FromArgb(200, 16, 46));
        g.FillRectangle(redCross, 0, H / 2 - 1, W, 2);
        g.FillRectangle(redCross, W / 2 - 1, 0, 2, H);
    }

    static void DrawGlobe(Graphics g)
    {
        g.SmoothingMode = SmoothingMode.AntiAlias;
        using var pen = new Pen(Theme.TextSecondary, 1.2f);
        var globe = new RectangleF(W / 2f - 6, 1, 12, 12);
        g.DrawEllipse(pen, globe);
        g.DrawEllipse(pen, globe.X + 3.5f, globe.Y, 5, 12);
        g.DrawLine(pen, globe.X, globe.Y + 6, globe.Right, globe.Y + 6);
    }
}
