/*
 * Draws the Onslaught tab of the dashboard and supplies the layout and tooltip helpers it uses. A
 * two-button switch selects the current or previous season, and one mode's data is chosen from
 * that season. The total content height is computed first, so the shared _onslaughtScroll state
 * can clamp its offset before anything is drawn. The overview metrics and one card per boss are
 * then painted inside a clip set to the viewport. Boss cards register hover tooltips trimmed to
 * that viewport, and MeasureOnslaughtBossCardHeight must stay in step with the boss card layout.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using GenshinImpactMonitor.Models;
using GenshinImpactMonitor.Services;

namespace GenshinImpactMonitor.UI;

public sealed partial class DashboardForm
{
    private void DrawOnslaughtTab(Graphics g, AppConfig config, DailyNoteStatus? status, HardChallengeSummary? onslaught, GameRole activeRole, int yOffset)
    {
        // Clearing the rectangles means that on an early return RegisterOnslaughtTooltip sees an
        // empty viewport, so it does no clipping instead of using a viewport left over from an
        // earlier paint.
        _onslaughtScroll.ViewportRect = Rectangle.Empty;
        _onslaughtScroll.TrackRect = Rectangle.Empty;
        _onslaughtScroll.ThumbRect = Rectangle.Empty;
        if (onslaught is null)
        {
            // With no data there is nothing to scroll, so the range is zeroed and the clamp
            // further down cannot keep an old offset.
            _onslaughtScroll.MaxScroll = 0;
            DrawEmptyCard(g, config, activeRole, yOffset);
            return;
        }

        var switchBounds = new Rectangle(16, yOffset, Width - 32, 26);
        DrawCard(g, switchBounds, null, null, 7);
        const int outerPadding = 3;
        const int gap = 4;
        // Any odd pixel goes to the second button. With a width of 369: halfWidth = (369 - 6 - 4)
        // / 2 = 179, and the previous-period button gets 369 - 6 - 179 - 4 = 180.
        var halfWidth = (switchBounds.Width - outerPadding * 2 - gap) / 2;
        var innerHeight = switchBounds.Height - outerPadding * 2;
        // The button rectangles are kept in fields rather than locals, so they outlive this paint
        // call.
        _onslaughtCurrentBtnRect = new Rectangle(switchBounds.X + outerPadding, switchBounds.Y + outerPadding, halfWidth, innerHeight);
        _onslaughtPrevBtnRect = new Rectangle(_onslaughtCurrentBtnRect.Right + gap, switchBounds.Y + outerPadding, switchBounds.Width - outerPadding * 2 - halfWidth - gap, innerHeight);
        DrawSingleTab(g, _onslaughtCurrentBtnRect, L.OnslaughtCurrentPeriod, _onslaughtPeriodIndex == 0, _hoveredElement == HoverTarget.OnslaughtCurrentPeriod, 8.5f);
        DrawSingleTab(g, _onslaughtPrevBtnRect, L.OnslaughtPreviousPeriod, _onslaughtPeriodIndex == 1, _hoveredElement == HoverTarget.OnslaughtPreviousPeriod, 8.5f);
        yOffset += 32;

        // Index 0 selects the current season, and any other value selects the previous one.
        var season = _onslaughtPeriodIndex == 0 ? onslaught.Current : onslaught.Previous;
        if (season is null)
        {
            _onslaughtScroll.MaxScroll = 0;
            DrawEmptyCard(g, config, activeRole, yOffset);
            DrawFooter(g, status?.FetchedAtLocal ?? onslaught.FetchedAtLocal);
            return;
        }

        // Preference order: single mode with data, then multiplayer with data, then whichever mode
        // object is non-null, single first. If single has no data but multiplayer does,
        // multiplayer is used.
        var modeData = season.Single is { HasData: true } single
            ? single
            : season.Multiplayer is { HasData: true } multi
                ? multi
                : season.Single ?? season.Multiplayer;
        // This is true only when multiplayer was picked because single has no data and multiplayer
        // has. It adds the co-op suffix to the section name.
        bool isCoop = season.Single is not { HasData: true } && season.Multiplayer is { HasData: true };
        var bosses = modeData?.Challenges ?? [];

        var viewTop = yOffset;
        // The bottom 28 px stay outside the viewport, and the viewport is never shorter than 40
        // px.
        var viewBottom = Height - 28;
        _onslaughtScroll.ViewportRect = new Rectangle(1, viewTop, Width - 2, Math.Max(40, viewBottom - viewTop));

        // 92 is the sum of the fixed rows drawn below: header 18, metric row 56 and bosses header
        // 18. The empty case adds 56, and each boss adds its card plus an 8 px gap. For two
        // bosses, one with best avatars: 92 + 110 + 86 + 4 = 292. With a 250 px viewport,
        // MaxScroll is 42.
        int contentHeight = 92;
        if (bosses.Count == 0)
            contentHeight += 56;
        else
            foreach (var b in bosses)
                contentHeight += MeasureOnslaughtBossCardHeight(b) + 8;
        contentHeight += 4;
        _onslaughtScroll.MaxScroll = Math.Max(0, contentHeight - _onslaughtScroll.ViewportRect.Height);
        // Clamping keeps the offset valid when the content shrinks, for example after switching to
        // a season with fewer bosses.
        _onslaughtScroll.Offset = Math.Clamp(_onslaughtScroll.Offset, 0, _onslaughtScroll.MaxScroll);

        // The graphics state is saved and restored before the scrollbar and footer, so only the
        // scrolled content is clipped.
        var oldClip = g.Save();
        g.SetClip(_onslaughtScroll.ViewportRect);
        // Content starts above the viewport by the scroll offset, and the clip hides whatever is
        // scrolled out.
        int y = viewTop - _onslaughtScroll.Offset;
        var periodLine = $"{season.StartLocal:dd.MM.yyyy} – {season.EndLocal:dd.MM.yyyy}";
        var sectionName = string.IsNullOrWhiteSpace(season.Name)
            ? L.OnslaughtSectionOverview
            : (isCoop ? season.Name + " (" + L.OnslaughtCoopMode + ")" : season.Name);
        DrawSectionHeader(g, sectionName, y, periodLine);
        y += 18;
        var diff = modeData?.Difficulty ?? 0;
        var bestSec = modeData?.BestSecond ?? 0;
        var diffBig = FormatHardChallengeDifficulty(diff);
        var diffLabel = diff > 0 ? L.OnslaughtDifficultyName(diff) : L.OnslaughtDifficulty;
        var totalTime = bestSec > 0 ? FormatTheaterTotalTime(bestSec) : "—";
        // The denominator is fixed at 3. A dash is shown unless the chosen mode reports data.
        var clearedCount = modeData?.HasData == true ? $"{bosses.Count} / 3" : "—";
        // Difficulty 5 or higher is gold, 3 to 4 is cyan, and anything lower uses the primary text
        // colour.
        var diffColor = diff >= 5 ? Theme.AccentGold : (diff >= 3 ? Theme.AccentCyan : Theme.TextPrimary);
        var clearColor = bosses.Count >= 3 ? Theme.AccentGreen : Theme.TextPrimary;
        DrawMetricGridRow(g, y, 46, [
            (diffBig, diffLabel, diffColor, null),
            (totalTime, L.OnslaughtTotalTime, Theme.TextPrimary, null),
            (clearedCount, L.OnslaughtStagesCleared, clearColor, null)
        ]);
        // The metric row is 46 px tall, and the 56 px step leaves a 10 px gap. This must match the
        // 92 used in contentHeight.
        y += 56;

        DrawSectionHeader(g, L.OnslaughtSectionBosses, y, null);
        y += 18;
        if (bosses.Count == 0)
        {
            var emptyRect = new Rectangle(16, y, Width - 32, 48);
            DrawCard(g, emptyRect, null, null, 9);
            using var txt = new SolidBrush(Theme.TextMuted);
            g.DrawString(
                L.OnslaughtNoRecords,
                GetCachedFont(8.5f),
                txt,
                emptyRect,
                _sfCenter);
        }
        else
        {
            foreach (var boss in bosses)
            {
                var cardH = MeasureOnslaughtBossCardHeight(boss);
                var card = new Rectangle(16, y, Width - 32, cardH);
                DrawCard(g, card, null, null, 9);
                DrawOnslaughtBossCard(g, card, boss);
                // The step here must equal the per-boss amount added to contentHeight, or the
                // scroll range will not match what is drawn.
                y += cardH + 8;
            }
        }
        g.Restore(oldClip);
        DrawScrollbar(g, _onslaughtScroll, contentHeight);
        // The fetch time from status is preferred, and the onslaught summary's own time is the
        // fallback.
        DrawFooter(g, status?.FetchedAtLocal ?? onslaught.FetchedAtLocal);
    }

    private void RegisterOnslaughtTooltip(Rectangle bounds, string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return;
        // With a viewport set, hover regions only count where they are visible, and cards scrolled
        // fully out of view register nothing. An empty viewport means no clipping is applied.
        var visibleBounds = _onslaughtScroll.ViewportRect.IsEmpty
            ? bounds
            : Rectangle.Intersect(bounds, _onslaughtScroll.ViewportRect);
        if (!visibleBounds.IsEmpty)
            _activeHoverTooltips.Add((visibleBounds, text));
    }

    /// <summary>
    /// Returns 78 for a card without best-avatar stats and 102 with them. The team block ends near
    /// 72 and the stats row adds 21 px, so these numbers must move with the layout in
    /// DrawOnslaughtBossCard.
    /// </summary>
    private static int MeasureOnslaughtBossCardHeight(HardChallengeStageInfo boss)
    {
        var baseH = 74;
        if ((boss.BestAvatars?.Count ?? 0) > 0)
            baseH += 24;
        return baseH + 4;
    }

    private void DrawOnslaughtBossCard(Graphics g, Rectangle card, HardChallengeStageInfo boss)
    {
        // The culture only affects digit grouping of the stat values. Under the invariant culture,
        // 1234567 prints as "1,234,567".
        var numFmt = L.CurrentLanguage == "ru"
            ? CultureInfo.GetCultureInfo("ru-RU")
            : CultureInfo.InvariantCulture;
        var timeText = boss.Second > 0
            ? L.OnslaughtSecondsShort(boss.Second)
            : "—";
        // A marker is appended to the name, and a tooltip is built, only when the monster has at
        // least one description line.
        var hasTooltip = boss.Monster?.Descriptions is { Count: > 0 };
        var bossNameText = hasTooltip ? boss.Name + "  ⓘ" : boss.Name;
        string? bossInfoTooltip = hasTooltip
            ? $"{boss.Monster!.Name} ({L.CharacterLevelShort(boss.Monster.Level)})\n{string.Join("\n", boss.Monster.Descriptions!)}"
            : null;
        var bossFont = GetCachedFont(8.3f, FontStyle.Bold);
        var timeFont = GetCachedFont(8.2f, FontStyle.Bold);
        using (var title = new SolidBrush(Theme.TextPrimary))
        using (var time = new SolidBrush(Theme.AccentGold))
        {
            // The time text is measured first, with 8 px of padding, so the title gets the
            // remaining width and is cut with an ellipsis instead of overlapping the time.
            var timeWidth = (int)Math.Ceiling(g.MeasureString(timeText, timeFont).Width) + 8;
            var titleRect = new RectangleF(
                card.X + 10,
                card.Y + 4,
                card.Width - 20 - timeWidth,
                18);
            var timeRect = new RectangleF(
                card.Right - 10 - timeWidth,
                card.Y + 4,
                timeWidth,
                18);
            g.DrawString(bossNameText, bossFont, title, titleRect, _sfNearCenterEllipsis);
            g.DrawString(timeText, timeFont, time, timeRect, _sfFarCenter);
            if (bossInfoTooltip is not null)
                RegisterOnslaughtTooltip(new Rectangle(card.X + 8, card.Y + 3, card.Width - 16, 20), bossInfoTooltip);
        }

        var teamLineY = card.Y + 25;
        using (var pen = new Pen(Theme.BorderSubtle, 1f))
            g.DrawLine(pen, card.X + 10, teamLineY - 2, card.Right - 10, teamLineY - 2);
        // The previous interpolation mode is restored at the end, so the high-quality scaling used
        // for icons does not carry over to later drawing.
        var oldInterpolationMode = g.InterpolationMode;
        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
        var bossIconBounds = new Rectangle(card.X + 10, teamLineY + 4, 36, 36);
        DrawEnemyMiniIcon(g, bossIconBounds, boss.Monster?.IconUrl ?? "");
        if (bossInfoTooltip is not null)
            RegisterOnslaughtTooltip(bossIconBounds, bossInfoTooltip);
        const int teamIconSize = 28;
        const int teamLabelHeight = 13;
        const int teamBlockHeight = teamIconSize + 2 + teamLabelHeight;
        var teamStartX = bossIconBounds.Right + 8;
        var availableWidth = card.Right - 10 - teamStartX;
        // The team area is split into four equal slots. For 300 px available, each slot is 75 px
        // and the 28 px icon is centred at offset (75 - 28) / 2 = 23.
        var slotWidth = availableWidth / 4;
        var teamLabelFont = GetCachedFont(6.7f, FontStyle.Bold);
        var team = boss.Team ?? [];
        using (var slotSecondary = new SolidBrush(Theme.TextSecondary))
        {
            // At most four team members are drawn, and any further entries are ignored.
            for (int i = 0; i < team.Count && i < 4; i++)
            {
                var slot = team[i];
                var slotLeft = teamStartX + i * slotWidth;
                var iconX = slotLeft + (slotWidth - teamIconSize) / 2;
                var iconBounds = new Rectangle(iconX, teamLineY + 2, teamIconSize, teamIconSize);
                DrawCharacterMiniAvatar(g, iconBounds, slot.AvatarIconUrl, slot.Rarity);
                var textRect = new RectangleF(slotLeft, teamLineY + 31, slotWidth, teamLabelHeight);
                // The label drops the level when it is 0, while the tooltip below always shows it.
                var charMeta = slot.Level > 0
                    ? $"{L.CharacterLevelShort(slot.Level)} • C{slot.Rank}"
                    : $"C{slot.Rank}";
                g.DrawString(charMeta, teamLabelFont, slotSecondary, textRect, _sfCenter);
                var charTooltip = string.IsNullOrWhiteSpace(slot.Name)
                    ? $"{L.CharacterLevelShort(slot.Level)} • C{slot.Rank}"
                    : $"{slot.Name} ({L.CharacterLevelShort(slot.Level)}, C{slot.Rank})";
                RegisterOnslaughtTooltip(new Rectangle(slotLeft, teamLineY + 1, slotWidth, teamBlockHeight), charTooltip);
            }
        }
        // This moves the line below the team block: icon at +2, labels at +31 with a height of 13,
        // ending at +44.
        teamLineY += 47;

        var bestAvatars = boss.BestAvatars ?? [];
        if (bestAvatars.Count > 0)
        {
            using var statsPen = new Pen(Theme.BorderSubtle, 1f);
            g.DrawLine(statsPen, card.X + 10, teamLineY, card.Right - 10, teamLineY);
            teamLineY += 3;

            // The stats row has two halves, so at most two best-avatar entries are shown.
            var statSlotWidth = (card.Width - 20) / 2;
            const int statIconSize = 16;
            const int statRowHeight = 18;
            const int statIconTextGap = 4;
            const int statRightPad = 2;
            var statLabelFont = GetCachedFont(7.1f, FontStyle.Bold);
            using var statTextSecondary = new SolidBrush(Theme.TextSecondary);
            using var statHighlight = new SolidBrush(Theme.AccentCyan);
            for (int i = 0; i < Math.Min(2, bestAvatars.Count); i++)
            {
                var stat = bestAvatars[i];
                var slotLeft = card.X + 10 + i * statSlotWidth;
                var iconBounds = new Rectangle(slotLeft, teamLineY + 1, statIconSize, statIconSize);
                DrawCharacterMiniAvatar(g, iconBounds, stat.AvatarIconUrl, stat.Rarity);
                // Type 1 gets the highest-DPS label and any other type gets the strongest-strike
                // label. Only type 2 is highlighted in cyan.
                var label = (stat.Type == 1 ? L.OnslaughtHighestDps : L.OnslaughtStrongestStrike)
                            + ": "
                            + stat.Dps.ToString("#,0", numFmt);
                var rect = new RectangleF(
                    iconBounds.Right + statIconTextGap,
                    teamLineY,
                    statSlotWidth - statIconSize - statIconTextGap - statRightPad,
                    statRowHeight);
                g.DrawString(label, statLabelFont, stat.Type == 2 ? statHighlight : statTextSecondary, rect, _sfNearCenterEllipsis);
            }
        }
        g.InterpolationMode = oldInterpolationMode;
    }

    /// <summary>
    /// The height depends on the quest count: 0 when the card is hidden, 54 with no quests, 64 with
    /// one, and 84 with two or more.
    /// </summary>
    private static int GetArchonQuestCardHeight(DailyNoteStatus status)
    {
        if (!status.ArchonQuestVisible) return 0;
        var count = status.ArchonQuests?.Count ?? 0;
        if (count == 0) return 54;
        if (count == 1) return 64;
        return 84;
    }
}
