/*
 * Paints the dashboard's commissions tile with its four attendance bars, generic stat tiles, two
 * quest icons, and the statistics tab. The quest icons are loaded once from an embedded resource
 * or a file beside the program, copied into premultiplied-alpha bitmaps, and cached in static
 * fields guarded by "checked" flags; a drawn shape stands in when no image loads. While painting,
 * the statistics tab stores the rectangles of its three clickable cells, and
 * HandleStatisticsMouseDown hit-tests clicks against them, so those clicks only work after a paint
 * has stored them. Layout moves down by adding to a running yOffset after each header and row.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GenshinImpactMonitor.Models;
using GenshinImpactMonitor.Services;

namespace GenshinImpactMonitor.UI;

public sealed partial class DashboardForm : Form
{
    /// <summary>
    /// Draws the shared stat tile first, then overlays a row of four attendance bars at Y+76 with
    /// the encounter-points text to their right.
    /// </summary>
    private void DrawCommissionsTile(Graphics g, Rectangle rect, DailyNoteStatus status, string sub, Color valueColor, bool highlightSub = false)
    {
        // With unclaimed attendance, the count splits into finished plus unclaimed slots; for
        // example, 3 finished, 1 slot and 4 total gives "3+1 / 4".
        var value = status.HasUnclaimedEpForKatheryne
            ? $"{status.FinishedTasks}+{status.UnclaimedAttendanceSlots} / {status.TotalTasks}"
            : $"{status.FinishedTasks} / {status.TotalTasks}";
        DrawStatTile(g, rect, GameIconKind.Commission, L.Commissions, value, sub, valueColor, highlightSub);

        // Null lists become empty, so the per-bar lookups below fall back to 0 progress and an
        // empty status.
        var progress = status.AttendanceProgress ?? [];
        var statuses = status.AttendanceStatuses ?? [];
        // The bars are skipped only when all three agree there is nothing to show: not visible, no
        // progress entries and no stored attendance.
        if (!status.AttendanceVisible && progress.Count == 0 && string.IsNullOrWhiteSpace(status.StoredAttendance))
        {
            return;
        }

        var barY = rect.Y + 76;
        var barWidth = 18;
        var barHeight = 7;
        var gap = 3;
        // Bar i starts at X+12+i*21, so the fourth bar ends at X+12+63+18 = X+93.
        for (var i = 0; i < 4; i++)
        {
            var barRect = new Rectangle(
                rect.X + 12 + i * (barWidth + gap),
                barY,
                barWidth,
                barHeight);
            using var path = UiGraphics.RoundedRect(barRect, 2);
            using var backBrush = new SolidBrush(Theme.IsDark ? Theme.BgInput : Theme.BorderSubtle);
            g.FillPath(backBrush, path);

            // Progress is clamped to 0..2000, and a bar with no entry counts as 0.
            var percent = i < progress.Count ? Math.Clamp(progress[i], 0, 2000) : 0;
            var state = i < statuses.Count ? statuses[i] : "";
            var claimed = state == "TaskRewardStatusTaken";
            // A Taken or Finished status, or progress at 2000, fills the bar; otherwise, for
            // example, 1000 gives 0.5, a 9 px fill.
            var ratio = claimed || state == "TaskRewardStatusFinished" || percent >= 2000
                ? 1f
                : percent / 2000f;
            // A bar with zero ratio keeps only its background track.
            if (ratio <= 0f)
            {
                continue;
            }

            var barColor = claimed ? Theme.AccentGreen : Theme.AccentGold;
            // The 3 px minimum keeps tiny progress visible; for example, 50 gives 18*0.025 = 0.45,
            // which rounds to 0 and is raised to 3.
            var fillWidth = Math.Max(3, (int)Math.Round(barRect.Width * ratio));
            using var fillPath = UiGraphics.RoundedRect(new Rectangle(barRect.X, barRect.Y, fillWidth, barRect.Height), 2);
            using var brush = new SolidBrush(barColor);
            g.FillPath(brush, fillPath);
        }

        // A blank stored value is shown as "0".
        var pointsText = L.EncounterPointsShort(string.IsNullOrWhiteSpace(status.StoredAttendance)
            ? "0"
            : status.StoredAttendance);
        var smallFont = GetCachedFont(8f, FontStyle.Bold);
        using var accentBrush = new SolidBrush(Theme.AccentCyan);
        // 12+4*21+4 = X+100, which places the text 7 px past the last bar's right edge.
        var rightX = rect.X + 12 + 4 * (barWidth + gap) + 4;
        // The box starts at Y+73 with height 15 so the text lines up with the bars at Y+76..83,
        // and it stops 10 px before the tile's right edge.
        var textRect = new RectangleF(rightX, rect.Y + 73, rect.Right - 10 - rightX, 15);
        g.DrawString(pointsText, smallFont, accentBrush, textRect, _sfFar);
    }

    /// <summary>
    /// Lays out a title line, a 24 px icon tinted with valueColor, the value to the icon's right,
    /// and a sub line; highlightSub makes the sub line bold and gold. The brushes are disposed
    /// here, but the cached fonts are not.
    /// </summary>
    private void DrawStatTile(Graphics g, Rectangle rect, GameIconKind iconKind, string title, string value, string sub, Color valueColor, bool highlightSub = false)
    {
        var titleFont = GetCachedFont(8.5f, FontStyle.Regular);
        var valFont = GetCachedFont(12f, FontStyle.Bold);
        var subFont = GetCachedFont(8f, highlightSub ? FontStyle.Bold : FontStyle.Regular);
        using var titleBrush = new SolidBrush(Theme.TextSecondary);
        using var valBrush = new SolidBrush(valueColor);
        using var subBrush = new SolidBrush(highlightSub ? Theme.AccentGold : Theme.TextMuted);
        g.DrawString(title, titleFont, titleBrush, new RectangleF(rect.X + 12, rect.Y + 8, rect.Width - 22, 17), _sfNearCenterEllipsis);
        GameIconService.DrawIcon(g, iconKind, new Rectangle(rect.X + 12, rect.Y + 27, 24, 24), valueColor);
        g.DrawString(value, valFont, valBrush, new RectangleF(rect.X + 42, rect.Y + 26, rect.Width - 52, 24), _sfNearCenterEllipsis);
        g.DrawString(sub, subFont, subBrush, new RectangleF(rect.X + 12, rect.Y + 54, rect.Width - 22, 16), _sfNearCenterEllipsis);
    }

    /// <summary>
    /// Tries each name in turn: first an embedded resource whose name ends with it
    /// (case-insensitive), then an Icons subfolder, then the base directory. The first image that
    /// loads is returned, a failed load moves on to the next candidate, and null means nothing
    /// loaded.
    /// </summary>
    private static Bitmap? LoadPreMultipliedIcon(params string[] fileNames)
    {
        var asm = typeof(DashboardForm).Assembly;
        var manifest = asm.GetManifestResourceNames();

        foreach (var fileName in fileNames)
        {
            // A blank name is skipped because EndsWith with an empty string would match the first
            // resource.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                continue;
            }

            var resName = manifest.FirstOrDefault(n => n.EndsWith(fileName, StringComparison.OrdinalIgnoreCase));
            if (resName is not null)
            {
                try
                {
                    using var stream = asm.GetManifestResourceStream(resName);
                    if (stream is not null)
                    {
                        using var original = new Bitmap(stream);
                        // The image is copied into a new bitmap, so the stream and source bitmap
                        // can be disposed while the copy is returned.
                        return CreatePreMultipliedBitmap(original);
                    }
                }
                catch
                {
                }
            }

            foreach (var path in new[]
            {
                Path.Combine(AppContext.BaseDirectory, "Icons", fileName),
                Path.Combine(AppContext.BaseDirectory, fileName)
            })
            {
                if (File.Exists(path))
                {
                    try
                    {
                        using var original = new Bitmap(path);
                        return CreatePreMultipliedBitmap(original);
                    }
                    catch
                    {
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Produces a Format32bppPArgb copy of the same size and resolution.
    /// </summary>
    private static Bitmap CreatePreMultipliedBitmap(Bitmap source)
    {
        var res = new Bitmap(source.Width, source.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
        res.SetResolution(source.HorizontalResolution, source.VerticalResolution);
        using (var graphics = Graphics.FromImage(res))
        {
            // SourceCopy writes the source pixels, alpha included, instead of blending them over
            // the new bitmap's transparent background.
            graphics.CompositingMode = CompositingMode.SourceCopy;
            graphics.DrawImage(source, 0, 0, source.Width, source.Height);
        }
        return res;
    }

    private static void DrawArchonQuestIcon(Graphics g, Rectangle rect, Color accent)
    {
        // The flag is set before loading, so a failed load leaves the icon null without being
        // retried on each paint.
        if (!_customArchonQuestIconChecked)
        {
            _customArchonQuestIconChecked = true;
            _customArchonQuestIcon = LoadPreMultipliedIcon("Archon_Quest.png");
        }

        if (_customArchonQuestIcon is not null)
        {
            // The previous interpolation mode is restored so later drawing on the same Graphics is
            // unaffected.
            var oldMode = g.InterpolationMode;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.DrawImage(_customArchonQuestIcon, rect);
            g.InterpolationMode = oldMode;
            return;
        }

        // In the fallback, a faint circle (alpha 34) with an accent border holds a diamond whose
        // radius is 0.32 of the width; a 24 px rect gives r = 7.68 and a half-width of about 6.
        using var fill = new SolidBrush(Color.FromArgb(34, accent));
        using var border = new Pen(accent, 1.5f);
        g.FillEllipse(fill, rect);
        g.DrawEllipse(border, rect);

        var cx = rect.X + rect.Width / 2f;
        var cy = rect.Y + rect.Height / 2f;
        var r = rect.Width * 0.32f;
        var points = new PointF[]
        {
            new(cx, cy - r),
            new(cx + r * 0.78f, cy),
            new(cx, cy + r),
            new(cx - r * 0.78f, cy)
        };
        using var brush = new SolidBrush(accent);
        g.FillPolygon(brush, points);
    }

    private static void DrawTemperThyselfIcon(Graphics g, Rectangle rect, Color accent)
    {
        if (!_customTemperThyselfIconChecked)
        {
            _customTemperThyselfIconChecked = true;
            // Two spellings are tried in order, the first with a space before "_Journey".
            _customTemperThyselfIcon = LoadPreMultipliedIcon(
                "To_Temper_Thyself_and _Journey_Far.png",
                "To_Temper_Thyself_and_Journey_Far.png");
        }

        if (_customTemperThyselfIcon is not null)
        {
            var oldMode = g.InterpolationMode;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.DrawImage(_customTemperThyselfIcon, rect);
            g.InterpolationMode = oldMode;
            return;
        }

        using var fill = new SolidBrush(Color.FromArgb(34, accent));
        using var border = new Pen(accent, 1.5f);
        g.FillEllipse(fill, rect);
        g.DrawEllipse(border, rect);

        var cx = rect.X + rect.Width / 2f;
        var cy = rect.Y + rect.Height / 2f;
        var radius = rect.Width * 0.34f;
        var starPoints = new PointF[8];
        // The eight vertices alternate between the outer radius and 0.38 of it, starting straight
        // up and stepping 45°, which forms a four-pointed star.
        for (var i = 0; i < 8; i++)
        {
            var angle = -Math.PI / 2 + i * Math.PI / 4;
            var pointRadius = i % 2 == 0 ? radius : radius * 0.38f;
            starPoints[i] = new PointF(
                cx + (float)(Math.Cos(angle) * pointRadius),
                cy + (float)(Math.Sin(angle) * pointRadius));
        }

        using var brush = new SolidBrush(accent);
        g.FillPolygon(brush, starPoints);
    }

    /// <summary>
    /// Returns true when a click lands on a stored cell and switches the tab; the rectangles stay
    /// Rectangle.Empty until the statistics tab has drawn them.
    /// </summary>
    private bool HandleStatisticsMouseDown(Point pt)
    {
        if (_statsAbyssCellRect != Rectangle.Empty && _statsAbyssCellRect.Contains(pt))
        {
            SwitchTab(DashboardTabPage.Abyss);
            return true;
        }
        if (_statsTheaterCellRect != Rectangle.Empty && _statsTheaterCellRect.Contains(pt))
        {
            SwitchTab(DashboardTabPage.Theater);
            return true;
        }
        if (_statsOnslaughtCellRect != Rectangle.Empty && _statsOnslaughtCellRect.Contains(pt))
        {
            SwitchTab(DashboardTabPage.Onslaught);
            return true;
        }
        return false;
    }

    private void DrawStatisticsTab(Graphics g, AppConfig config, DailyNoteStatus? status, AccountStats? stats, GameRole? activeRole, int yOffset)
    {
        // Without stats only the empty card is drawn, and the stored cell rectangles keep their
        // earlier values.
        if (stats == null)
        {
            DrawEmptyCard(g, config, activeRole, yOffset);
            return;
        }

        // Section 1: Overview
        DrawSectionHeader(g, L.StatSectionOverview, yOffset);
        yOffset += 18;
        DrawMetricGridRow(g, yOffset, 46,
        [
            (stats.ActiveDays.ToString(), L.StatActiveDays, Theme.TextPrimary, null),
            (stats.Achievements.ToString(), L.StatAchievements, Theme.TextPrimary, null),
            (stats.Characters.ToString(), L.StatCharacters, Theme.TextPrimary, null),
            (stats.MaxFriendshipCharacters.ToString(), L.StatMaxFriendship, Theme.TextPrimary, null)
        ]);
        // Each step is the row height plus a gap; here 46 + 6 = 52.
        yOffset += 52;

        // A round of 0 or less shows a dash.
        var activeTheater = stats.RoleCombatRound > 0 ? L.StatTheaterAct(stats.RoleCombatRound) : "—";
        var hardChallengeSummary = _getHardChallenge?.Invoke();
        // Uses the single-player record when it has data; otherwise it falls back to multiplayer,
        // which may be null.
        var hardChallengeData = hardChallengeSummary?.Current?.Single?.HasData == true
            ? hardChallengeSummary.Current.Single
            : hardChallengeSummary?.Current?.Multiplayer;
        // A positive difficulty from stats wins; otherwise the summary's value is used, or 0 when
        // there is none.
        var displayDifficulty = stats.HardChallengeDifficulty > 0
            ? stats.HardChallengeDifficulty
            : hardChallengeData?.Difficulty ?? 0;
        var hardDisplay = FormatHardChallengeDifficulty(displayDifficulty);
        // The hover target becomes a cell index for highlighting, and -1 highlights none.
        var hoveredCellIndex = _hoveredElement switch
        {
            HoverTarget.StatsAbyssCell => 0,
            HoverTarget.StatsTheaterCell => 1,
            HoverTarget.StatsOnslaughtCell => 2,
            _ => -1
        };
        // The tuple order (abyss, theater, onslaught) must match the hover indices above and the
        // stored rectangles below. Abyss "12-3" turns cyan, theater round 10+ turns gold,
        // onslaught difficulty 5+ gold and 3+ cyan.
        var cells = DrawMetricGridRow(g, yOffset, 46,
        [
            (stats.SpiralAbyss, L.StatSpiralAbyss + " ▸",
                stats.SpiralAbyss == "12-3" ? Theme.AccentCyan : Theme.TextPrimary, null),
            (activeTheater, L.StatImaginariumTheater + " ▸",
                stats.RoleCombatRound >= 10 ? Theme.AccentGold : stats.RoleCombatRound > 0 ? Theme.AccentCyan : Theme.TextPrimary, null),
            (hardDisplay, L.StatStygianOnslaught + " ▸",
                displayDifficulty >= 5 ? Theme.AccentGold : displayDifficulty >= 3 ? Theme.AccentCyan : Theme.TextPrimary, null)
        ],
            highlightedIndex: hoveredCellIndex);
        // A rectangle is replaced only when that cell was returned; otherwise the earlier value
        // stays.
        if (cells.Length > 0)
        {
            _statsAbyssCellRect = cells[0];
        }
        if (cells.Length > 1)
        {
            _statsTheaterCellRect = cells[1];
        }
        if (cells.Length > 2)
        {
            _statsOnslaughtCellRect = cells[2];
        }
        yOffset += 56;

        // Section 2: Exploration
        DrawSectionHeader(g, L.StatSectionExploration, yOffset);
        yOffset += 18;
        DrawMetricGridRow(g, yOffset, 44,
        [
            (stats.Waypoints.ToString(), L.StatWaypoints, Theme.TextPrimary, null),
            (stats.Domains.ToString(), L.StatDomains, Theme.TextPrimary, null)
        ]);
        yOffset += 54;

        // Section 3: Oculi
        DrawSectionHeader(g, L.StatSectionOculi, yOffset);
        yOffset += 18;
        // Each count turns green at its own threshold.
        DrawMetricGridRow(g, yOffset, 44,
        [
            (stats.Anemoculi.ToString(), L.StatAnemoculi, stats.Anemoculi >= 66 ? Theme.AccentGreen : Theme.TextPrimary, null),
            (stats.Geoculi.ToString(), L.StatGeoculi, stats.Geoculi >= 131 ? Theme.AccentGreen : Theme.TextPrimary, null),
            (stats.Electroculi.ToString(), L.StatElectroculi, stats.Electroculi >= 181 ? Theme.AccentGreen : Theme.TextPrimary, null),
            (stats.Dendroculi.ToString(), L.StatDendroculi, stats.Dendroculi >= 271 ? Theme.AccentGreen : Theme.TextPrimary, null)
        ]);
        yOffset += 50;
        // Cryoculi has no threshold and always uses the primary text color.
        DrawMetricGridRow(g, yOffset, 44,
        [
            (stats.Hydroculi.ToString(), L.StatHydroculi, stats.Hydroculi >= 271 ? Theme.AccentGreen : Theme.TextPrimary, null),
            (stats.Pyroculi.ToString(), L.StatPyroculi, stats.Pyroculi >= 271 ? Theme.AccentGreen : Theme.TextPrimary, null),
            (stats.Moonoculi.ToString(), L.StatMoonoculi, stats.Moonoculi >= 271 ? Theme.AccentGreen : Theme.TextPrimary, null),
            (stats.Cryoculi.ToString(), L.StatCryoculi, Theme.TextPrimary, null)
        ]);
        yOffset += 54;

        // Section 4: Chests
        DrawSectionHeader(g, L.StatSectionChests, yOffset, L.StatChestsTotal(stats.TotalChests));
        yOffset += 18;
        DrawMetricGridRow(g, yOffset, 46,
        [
            (stats.LuxuriousChests.ToString(), L.StatLuxuriousChests, Theme.AccentGold, null),
            (stats.PreciousChests.ToString(), L.StatPreciousChests, Theme.AccentAmber, null),
            (stats.ExquisiteChests.ToString(), L.StatExquisiteChests, Theme.AccentCyan, null)
        ]);
        yOffset += 52;
        DrawMetricGridRow(g, yOffset, 46,
        [
            (stats.CommonChests.ToString(), L.StatCommonChests, Theme.TextPrimary, null),
            (stats.MagicChests.ToString(), L.StatRemarkableChests, Theme.AccentGreen, null)
        ]);

        // The footer time comes from the daily note when one exists and from the stats otherwise.
        DrawFooter(g, status?.FetchedAtLocal ?? stats.FetchedAtLocal);
    }
}
