/*
 * Draws small item icons into a caller's Graphics, preferring a PNG from an Icons folder beside
 * the executable, then a matching embedded resource, and finally a hand-drawn GDI+ shape for each
 * known kind. GetIconImage resolves and caches one bitmap per kind. DrawIcon scales that bitmap
 * into the bounds, or falls back to the matching vector routine when no bitmap was found. Every
 * vector routine first paints a translucent circular badge via DrawBadgeBackground. Shape sizes
 * derive from bounds.Width, so the height does not change the shape's size.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using GenshinImpactMonitor.UI;

namespace GenshinImpactMonitor.Services;

/// <summary>游戏内物品图标：外部 Icons\ 目录 → 嵌入资源 → GDI 矢量。</summary>
public static class GameIconService
{
    /// <summary>
    /// Resolved once when the class is first used, so moving the executable directory afterwards
    /// has no effect.
    /// </summary>
    static readonly string ExternalIconsDir = Path.Combine(Models.AppConfig.ExecutableDirectory, "Icons");

    /// <summary>
    /// Caches null as well as images, so a kind whose file and resource both failed keeps using the
    /// vector fallback without retrying disk or resources.
    /// </summary>
    static readonly System.Collections.Concurrent.ConcurrentDictionary<GameIconKind, Image?> IconCache = new();

    public static void DrawIcon(Graphics g, GameIconKind kind, Rectangle bounds, Color accent)
    {
        // A zero or negative size draws nothing and skips the image lookup.
        if (bounds.Width <= 0 || bounds.Height <= 0) return;
        var image = GetIconImage(kind);
        if (image != null)
        {
            // The caller's interpolation mode is restored after drawing, so scaling quality does
            // not leak into later drawing on the same Graphics.
            var previous = g.InterpolationMode;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.DrawImage(image, bounds);
            g.InterpolationMode = previous;
            return;
        }

        // Kinds without a case here draw nothing when no image is available.
        switch (kind)
        {
            case GameIconKind.Resin:
                DrawResinVector(g, bounds, accent);
                break;
            case GameIconKind.HomeCoin:
                DrawHomeCoinVector(g, bounds, accent);
                break;
            case GameIconKind.Commission:
                DrawCommissionVector(g, bounds);
                break;
            case GameIconKind.Boss:
                DrawBossVector(g, bounds, accent);
                break;
            case GameIconKind.Transformer:
                DrawTransformerVector(g, bounds, accent);
                break;
        }
    }

    static Image? GetIconImage(GameIconKind kind)
    {
        // Under concurrent first access GetOrAdd may run this factory more than once for a kind,
        // but only one result is stored.
        return IconCache.GetOrAdd(kind, k =>
        {
            var fileName = k switch
            {
                GameIconKind.Resin => "resin.png",
                GameIconKind.HomeCoin => "home_coin.png",
                GameIconKind.Commission => "commission.png",
                GameIconKind.Boss => "boss.png",
                GameIconKind.Transformer => "transformer.png",
                _ => ""
            };
            // Unmapped kinds cache null and go straight to the vector path.
            if (string.IsNullOrEmpty(fileName)) return null;

            var externalPath = Path.Combine(ExternalIconsDir, fileName);
            if (File.Exists(externalPath))
            {
                try
                {
                    // Reading all bytes first closes the file immediately, so the PNG on disk is
                    // not held locked while the image lives.
                    using var ms = new MemoryStream(File.ReadAllBytes(externalPath));
                    using var raw = Image.FromStream(ms);
                    // Copying into a new bitmap lets the stream and decoded image be disposed
                    // here, because GDI+ images from FromStream otherwise need their stream kept
                    // open.
                    return ToPArgbBitmap(raw);
                }
                catch { /* ignore */ }
            }

            try
            {
                var asm = Assembly.GetExecutingAssembly();
                var resName = asm.GetManifestResourceNames()
                    .FirstOrDefault(n => n.EndsWith("." + fileName, StringComparison.OrdinalIgnoreCase));
                if (resName != null)
                {
                    using var stream = asm.GetManifestResourceStream(resName);
                    if (stream != null)
                    {
                        using var raw = Image.FromStream(stream);
                        return ToPArgbBitmap(raw);
                    }
                }
            }
            catch { /* ignore */ }

            return null;
        });
    }

    /// <summary>转为预乘 Alpha 位图：无底色，保留 PNG 透明边。</summary>
    static Bitmap ToPArgbBitmap(Image raw)
    {
        // The premultiplied 32-bit format lets later scaled drawing blend transparent edges
        // without dark fringes.
        var bmp = new Bitmap(raw.Width, raw.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
        using var g = Graphics.FromImage(bmp);
        // SourceCopy writes the source pixels and their alpha directly instead of blending them
        // onto the empty bitmap.
        g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
        g.DrawImage(raw, 0, 0, raw.Width, raw.Height);
        return bmp;
    }

    static void DrawBadgeBackground(Graphics g, Rectangle bounds, Color tint)
    {
        // Alpha is 36 in dark theme and 26 otherwise, so the badge stays a faint tint of the given
        // colour.
        using var bg = new SolidBrush(Color.FromArgb(Theme.IsDark ? 36 : 26, tint));
        using var pen = new Pen(Color.FromArgb(Theme.IsDark ? 70 : 55, tint), 1f);
        g.FillEllipse(bg, bounds);
        // Width and height are reduced by one so the one-pixel outline stays inside bounds.
        g.DrawEllipse(pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
    }

    /// <summary>原粹月牙：右上交界形成内凹夹角，左弯尖端。</summary>
    static void DrawResinVector(Graphics g, Rectangle bounds, Color accent)
    {
        DrawBadgeBackground(g, bounds, accent);

        // For a 40-wide icon: pad 8, diameter 24, outer circle at (X+8, Y+7.2), cut circle at
        // (X+14.72, Y+5.2) sized 20.64.
        float pad = bounds.Width * 0.20f;
        float diameter = bounds.Width - pad * 2;
        // 裁切圆向右上偏移，与外圆交界处自然收出凹口
        var outerRect = new RectangleF(bounds.X + pad, bounds.Y + pad * 0.9f, diameter, diameter);

        using var cutPath = new GraphicsPath();
        cutPath.AddEllipse(
            bounds.X + pad + diameter * 0.28f,
            bounds.Y + pad * 0.65f,
            diameter * 0.86f,
            diameter * 0.86f);

        var previousClip = g.Save();
        // Excluding the cut circle from the clip leaves only the part of the outer circle outside
        // it, giving the crescent.
        g.SetClip(cutPath, CombineMode.Exclude);
        using (var brush = new SolidBrush(accent))
            g.FillEllipse(brush, outerRect);
        // Restoring the saved state removes the exclusion clip so later drawing is not cut.
        g.Restore(previousClip);
    }

    static void DrawHomeCoinVector(Graphics g, Rectangle bounds, Color accent)
    {
        // Coin colours are fixed; the accent only tints the badge behind the coin.
        var coinGold = Color.FromArgb(232, 184, 74);
        var coinTeal = Color.FromArgb(72, 198, 174);
        DrawBadgeBackground(g, bounds, accent);
        float pad = bounds.Width * 0.22f;
        var outer = new RectangleF(bounds.X + pad, bounds.Y + pad, bounds.Width - pad * 2, bounds.Height - pad * 2);
        using var coinBrush = new SolidBrush(coinGold);
        using var coinPen = new Pen(Color.FromArgb(255, 224, 138), 1.2f);
        g.FillEllipse(coinBrush, outer);
        g.DrawEllipse(coinPen, outer);

        float inner = outer.Width * 0.36f;
        // A square 36% of the coin width, centred on the coin; for width 40 the coin is 22.4 and
        // the square 8.064.
        var diamond = new RectangleF(outer.X + (outer.Width - inner) / 2, outer.Y + (outer.Height - inner) / 2, inner, inner);
        using var teal = new SolidBrush(coinTeal);
        using var diamondPen = new Pen(Color.FromArgb(175, 128, 36), 1f);
        g.FillRectangle(teal, diamond);
        g.DrawRectangle(diamondPen, diamond.X, diamond.Y, diamond.Width, diamond.Height);
    }

    static void DrawCommissionVector(Graphics g, Rectangle bounds)
    {
        // The accent is ignored here; badge and shape both use this fixed purple.
        var purple = Color.FromArgb(182, 108, 245);
        DrawBadgeBackground(g, bounds, purple);
        float cx = bounds.X + bounds.Width / 2f;
        float cy = bounds.Y + bounds.Height / 2f;
        // d is the centre-to-vertex distance of the diamond, 31% of the width.
        float d = bounds.Width * 0.31f;
        var pts = new[]
        {
            new PointF(cx, cy - d),
            new PointF(cx + d, cy),
            new PointF(cx, cy + d),
            new PointF(cx - d, cy)
        };

        using var fill = new SolidBrush(purple);
        using var edge = new Pen(Color.FromArgb(228, 185, 255), 1.1f);
        g.FillPolygon(fill, pts);
        g.DrawPolygon(edge, pts);

        // The minimum widths keep the exclamation stroke and dot visible on very small icons.
        using var mark = new Pen(Color.White, Math.Max(1.5f, bounds.Width * 0.08f)) { StartCap = LineCap.Round, EndCap = LineCap.Round };
        // The bar runs from 0.42d above centre to 0.10d below it; the dot sits at 0.32d below,
        // leaving a gap between them.
        g.DrawLine(mark, cx, cy - d * 0.42f, cx, cy + d * 0.10f);
        float dot = Math.Max(1f, bounds.Width * 0.045f);
        g.FillEllipse(Brushes.White, cx - dot, cy + d * 0.32f - dot, dot * 2, dot * 2);
    }

    static void DrawBossVector(Graphics g, Rectangle bounds, Color accent)
    {
        // ARGB values are compared so only the colour channels count, not how the Color was
        // created; matching TextSecondary selects grey, anything else blue.
        var tint = accent.ToArgb() == Theme.TextSecondary.ToArgb()
            ? Color.FromArgb(148, 163, 184)
            : Color.FromArgb(56, 189, 248);
        DrawBadgeBackground(g, bounds, tint);

        float cx = bounds.X + bounds.Width / 2f;
        float cy = bounds.Y + bounds.Height / 2f;
        float r = bounds.Width * 0.28f;
        // Seven points from bottom-left across three peaks to bottom-right; the middle peak is
        // highest at 0.75r above centre.
        var crown = new[]
        {
            new PointF(cx - r, cy + r * 0.55f),
            new PointF(cx - r * 1.05f, cy - r * 0.35f),
            new PointF(cx - r * 0.45f, cy + r * 0.05f),
            new PointF(cx, cy - r * 0.75f),
            new PointF(cx + r * 0.45f, cy + r * 0.05f),
            new PointF(cx + r * 1.05f, cy - r * 0.35f),
            new PointF(cx + r, cy + r * 0.55f)
        };

        using var fill = new SolidBrush(tint);
        using var gold = new SolidBrush(Color.FromArgb(250, 204, 21));
        g.FillPolygon(fill, crown);
        // The gold jewel's diameter is 0.48r, centred horizontally just below the crown's centre
        // line.
        g.FillEllipse(gold, cx - r * 0.24f, cy + r * 0.02f, r * 0.48f, r * 0.48f);
    }

    static void DrawTransformerVector(Graphics g, Rectangle bounds, Color accent)
    {
        var blue = Color.FromArgb(74, 163, 255);
        var gold = Color.FromArgb(236, 192, 92);
        // Only an accent equal to Theme.AccentGreen turns the badge green; any other accent gives
        // blue.
        var fill = accent.ToArgb() == Theme.AccentGreen.ToArgb()
            ? Theme.AccentGreen
            : blue;
        DrawBadgeBackground(g, bounds, fill);

        float cx = bounds.X + bounds.Width / 2f;
        float cy = bounds.Y + bounds.Height / 2f;
        float r = bounds.Width * 0.29f;
        var top = new PointF(cx, cy - r);
        var upperRight = new PointF(cx + r * 0.88f, cy - r * 0.45f);
        var lowerRight = new PointF(cx + r * 0.88f, cy + r * 0.50f);
        var bottom = new PointF(cx, cy + r);
        var lowerLeft = new PointF(cx - r * 0.88f, cy + r * 0.50f);
        var upperLeft = new PointF(cx - r * 0.88f, cy - r * 0.45f);
        // The shared inner vertex sits slightly below centre, so the light top face is a little
        // larger than the two lower faces.
        var center = new PointF(cx, cy + r * 0.05f);

        using var lightBlue = new SolidBrush(Color.FromArgb(135, 206, 255));
        using var baseBlue = new SolidBrush(blue);
        using var midBlue = new SolidBrush(Color.FromArgb(42, 118, 210));
        using var stroke = new Pen(gold, 1.1f);
        g.FillPolygon(lightBlue, new[] { top, upperRight, center, upperLeft });
        g.FillPolygon(baseBlue, new[] { upperLeft, center, bottom, lowerLeft });
        g.FillPolygon(midBlue, new[] { center, upperRight, lowerRight, bottom });
        // The gold outline traces the six outer points, and the three lines below mark the edges
        // between the faces.
        g.DrawPolygon(stroke, new[] { top, upperRight, lowerRight, bottom, lowerLeft, upperLeft });
        g.DrawLine(stroke, upperLeft, center);
        g.DrawLine(stroke, upperRight, center);
        g.DrawLine(stroke, center, bottom);
    }
}
