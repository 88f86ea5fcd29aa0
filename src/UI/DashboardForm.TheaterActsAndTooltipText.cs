/*
 * Draws the theater season's strip of act slots and the detail card for one act, and turns raw
 * tooltip text with color tags into wrapped, colored line segments. DrawTheaterActsStrip paints
 * one slot per act and appends each slot's rectangle to _theaterActSlotRects, reading
 * _theaterSelectedRoundIndex and _theaterHoveredActSlot to style it. DrawFullTheaterActCard
 * renders one round's avatars, enemies, boons and choice cards, and registers a tooltip rectangle
 * for each item row through RegisterTheaterTooltip. BuildWrappedTooltipLines normalizes breaks,
 * strips formatting tags, splits color spans with ParseColorTagSegments, wraps by measured width
 * and merges same-color runs. TabScrollState keeps per-tab scroll offset and drag state.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Globalization;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using GenshinImpactMonitor.Services;
using Microsoft.Web.WebView2.Core;

namespace GenshinImpactMonitor.UI;

public sealed partial class DashboardForm : Form
{
    /// <summary>
    /// Lays the card out top to bottom with a running y: a header row with label, medal star and
    /// finish time, then a divider, an avatar row, and up to three enemy, four boon and three
    /// choice-card rows of 18px each. Sections with empty lists are skipped entirely.
    /// </summary>
    void DrawFullTheaterActCard(Graphics g, Rectangle card, RoleCombatSeason season, TheaterRoundInfo round, int index, int tarotOrdinal)
    {
        // When RoundId is not positive the act number falls back to position, e.g. index 2 gives
        // act 3 and medal index 2.
        int actId = round.RoundId > 0 ? round.RoundId : index + 1;
        int medalIndex = actId - 1;
        var medals = season.ActMedals ?? new List<int>();
        // Tarot rounds use only their own flag; normal acts also count as medaled when ActMedals
        // holds a positive value at actId-1, and the bounds check makes a short or missing medal
        // list read as not medaled.
        bool got = round.IsTarot
            ? round.IsGetMedal
            : round.IsGetMedal || (medalIndex >= 0 && medalIndex < medals.Count && medals[medalIndex] > 0);

        // An arcana label prefers the round's serial number and otherwise uses the caller's
        // running tarot ordinal.
        string actLabel = round.IsTarot
            ? L.TheaterArcanaAct(round.TarotSerialNo > 0 ? round.TarotSerialNo : tarotOrdinal)
            : L.StatTheaterAct(actId);
        using var itemTitleBrush = new SolidBrush(round.IsTarot ? Theme.AccentCyan : Theme.TextPrimary);
        g.DrawString(actLabel, GetCachedFont(8.5f, FontStyle.Bold), itemTitleBrush, card.X + 10, card.Y + 5);
        // The star is drawn right after the measured title width with a 2px gap.
        float titleW = g.MeasureString(actLabel, GetCachedFont(8.5f, FontStyle.Bold)).Width;
        using var starBrush = new SolidBrush(got ? Theme.AccentGold : Theme.TextMuted);
        g.DrawString(got ? "★" : "☆", GetCachedFont(8.5f, FontStyle.Bold), starBrush, card.X + 12 + titleW, card.Y + 5);

        if (round.FinishTimeLocal.HasValue)
        {
            using var mutedBrush = new SolidBrush(Theme.TextMuted);
            string dt = round.FinishTimeLocal.Value.ToString("dd.MM HH:mm");
            g.DrawString(dt, GetCachedFont(7.4f), mutedBrush, new RectangleF(card.X + 10, card.Y + 6, card.Width - 20, 15), _sfFar);
        }

        // Content starts 24px below the card top, with the divider 2px above it.
        int y = card.Y + 24;
        using (var line = new Pen(Theme.BorderSubtle, 1))
            g.DrawLine(line, card.X + 10, y - 2, card.Right - 10, y - 2);

        // High-quality bicubic scaling is used for the small avatar and item icons; the previous
        // mode is saved so it can be restored at the end.
        var prevInterp = g.InterpolationMode;
        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
        // The width is always split into four equal columns, however many avatars exist, and each
        // 28px avatar is centered in its column; e.g. a 220px card gives 50px columns and an 11px
        // inset.
        int avatarColW = (card.Width - 20) / 4;
        var avatarLabelFont = GetCachedFont(6.8f, FontStyle.Bold);
        var avatars = round.Avatars ?? new List<TheaterAvatarInfo>();
        for (int i = 0; i < avatars.Count && i < 4; i++)
        {
            var av = avatars[i];
            int cellX = card.X + 10 + i * avatarColW;
            int cx = cellX + (avatarColW - 28) / 2;
            var slot = new Rectangle(cx, y + 2, 28, 28);
            DrawCharacterMiniAvatar(g, slot, av.AvatarIconUrl, av.Rarity);

            // AvatarType 2 and 3 show short trial and support labels instead of a level; other
            // types show the level only when it is positive, otherwise nothing.
            string levelText = av.AvatarType switch
            {
                2 => L.TheaterTrialShort,
                3 => L.TheaterSupportShort,
                _ => av.Level > 0 ? L.CharacterLevelShort(av.Level) : ""
            };
            Color levelColor = av.AvatarType switch
            {
                2 => Theme.AccentAmber,
                3 => Theme.AccentCyan,
                _ => Theme.TextSecondary
            };
            using var levelBrush = new SolidBrush(levelColor);
            var lvlRect = new RectangleF(cellX, y + 31, avatarColW, 13);
            g.DrawString(levelText, avatarLabelFont, levelBrush, lvlRect, _sfCenter);
        }

        // Skips the 28px avatar plus its 13px label line and spacing.
        y += 46;

        var enemies = round.Enemies ?? new List<TheaterEnemyInfo>();
        if (enemies.Count > 0)
        {
            DrawActSubSectionTitle(g, card.X + 10, y, L.TheaterActEnemiesHeader);
            y += 15;
            // With more than three enemies, the third row becomes a summary: its name gets "(+n)",
            // its level text is dropped and its tooltip lists it and every hidden enemy; e.g. five
            // enemies show "(+2)" and a tooltip of enemies three to five.
            int enemyVisible = Math.Min(3, enemies.Count);
            for (int i = 0; i < enemyVisible; i++)
            {
                var enemy = enemies[i];
                var rowRect = new Rectangle(card.X + 10, y, card.Width - 20, 17);
                string enemyTip = enemy.Level > 0 ? $"{enemy.Name} ({L.CharacterLevelShort(enemy.Level)})" : enemy.Name;
                if (enemies.Count > 3 && i == enemyVisible - 1)
                    enemyTip = string.Join(", ", enemies.Skip(enemyVisible - 1).Select(e => e.Level > 0 ? $"{e.Name} ({L.CharacterLevelShort(e.Level)})" : e.Name));
                RegisterTheaterTooltip(rowRect, enemyTip);
                string enemyName = enemies.Count > 3 && i == enemyVisible - 1
                    ? $"{enemy.Name} (+{enemies.Count - enemyVisible})"
                    : enemy.Name;
                string enemyLvlText = enemy.Level > 0 && (enemies.Count <= 3 || i != enemyVisible - 1)
                    ? L.CharacterLevelShort(enemy.Level)
                    : "";
                DrawActItemRow(g, rowRect, enemy.IconUrl, enemyName, enemyLvlText, Theme.TextPrimary, Theme.TextSecondary, false);
                y += 18;
            }
            y += 3;
        }

        var buffs = round.Buffs ?? new List<TheaterBoonInfo>();
        if (buffs.Count > 0)
        {
            DrawActSubSectionTitle(g, card.X + 10, y, L.TheaterActBoonsHeader);
            y += 15;
            // Boons follow the same overflow pattern with four visible rows; the summary tooltip
            // puts one boon per line and omits level suffixes, and enhanced boons draw their name
            // in gold.
            int buffVisible = Math.Min(4, buffs.Count);
            for (int i = 0; i < buffVisible; i++)
            {
                var buff = buffs[i];
                var rowRect = new Rectangle(card.X + 10, y, card.Width - 20, 17);
                string levelSuffix = buff.Level > 0 ? $" [{L.CharacterLevelShort(buff.Level)}]" : "";
                // A single boon's tooltip reads "name [level]: desc", dropping the level part when
                // it is not positive and the description when it is blank.
                string buffTip = string.IsNullOrWhiteSpace(buff.Desc)
                    ? buff.Name + levelSuffix
                    : $"{buff.Name}{levelSuffix}: {buff.Desc}";
                if (buffs.Count > 4 && i == buffVisible - 1)
                    buffTip = string.Join("\n", buffs.Skip(buffVisible - 1).Select(boon => string.IsNullOrWhiteSpace(boon.Desc) ? boon.Name : $"{boon.Name}: {boon.Desc}"));
                RegisterTheaterTooltip(rowRect, buffTip);
                string buffName = buffs.Count > 4 && i == buffVisible - 1
                    ? $"{buff.Name} (+{buffs.Count - buffVisible})"
                    : buff.Name;
                string buffLvlText = buff.Level > 0 && (buffs.Count <= 4 || i != buffVisible - 1)
                    ? L.CharacterLevelShort(buff.Level)
                    : "";
                DrawActItemRow(g, rowRect, buff.IconUrl, buffName, buffLvlText, buff.IsEnhanced ? Theme.AccentGold : Theme.TextPrimary, Theme.AccentCyan, true);
                y += 18;
            }
            y += 3;
        }

        // Choice cards allow three visible rows, never show level text, and use the same "(+n)"
        // summary with a newline-joined tooltip.
        var caches = round.ChoiceCards ?? new List<TheaterBoonInfo>();
        if (caches.Count > 0)
        {
            DrawActSubSectionTitle(g, card.X + 10, y, L.TheaterActCachesHeader);
            y += 15;
            int cacheVisible = Math.Min(3, caches.Count);
            for (int i = 0; i < cacheVisible; i++)
            {
                var cache = caches[i];
                var rowRect = new Rectangle(card.X + 10, y, card.Width - 20, 17);
                string cacheTip = string.IsNullOrWhiteSpace(cache.Desc) ? cache.Name : $"{cache.Name}: {cache.Desc}";
                if (caches.Count > 3 && i == cacheVisible - 1)
                    cacheTip = string.Join("\n", caches.Skip(cacheVisible - 1).Select(choice => string.IsNullOrWhiteSpace(choice.Desc) ? choice.Name : $"{choice.Name}: {choice.Desc}"));
                RegisterTheaterTooltip(rowRect, cacheTip);
                string cacheName = caches.Count > 3 && i == cacheVisible - 1
                    ? $"{cache.Name} (+{caches.Count - cacheVisible})"
                    : cache.Name;
                DrawActItemRow(g, rowRect, cache.IconUrl, cacheName, "", cache.IsEnhanced ? Theme.AccentGold : Theme.TextPrimary, Theme.TextSecondary, true);
                y += 18;
            }
        }

        // Restores the saved interpolation mode so later drawing on the same Graphics is
        // unaffected.
        g.InterpolationMode = prevInterp;
    }

    /// <summary>
    /// Paints a horizontal row of rounded slots, one per act, appending exactly one rectangle per
    /// slot to _theaterActSlotRects in slot order; unfilled slots add Rectangle.Empty so list
    /// positions still match round indices for hit-testing.
    /// </summary>
    void DrawTheaterActsStrip(Graphics g, Rectangle cardRect, RoleCombatSeason season)
    {
        var rounds = season.Rounds ?? new List<TheaterRoundInfo>();
        var medals = season.ActMedals ?? new List<int>();
        int tarotCount = rounds.Count(static r => r.IsTarot);
        // Slot count is the tarot rounds plus the larger of TotalActSlots and the non-tarot round
        // count, clamped to 3..14; e.g. TotalActSlots 10 with 9 rounds of which 2 are tarot gives
        // max(10,7)+2 = 12.
        int totalSlots = Math.Clamp(Math.Max(season.TotalActSlots, rounds.Count - tarotCount) + tarotCount, 3, 14);
        // At 12 or more slots the gap and both fonts shrink to fit.
        int gap = totalSlots >= 12 ? 2 : 3;
        // 8px padding on each side and the gaps are removed first; the remainder pixels go one
        // each to the first slots, e.g. width 400 with 12 slots and gap 2 leaves 362, so slots are
        // 30px and the first two get 31.
        int innerW = cardRect.Width - 16 - gap * (totalSlots - 1);
        int slotW = innerW / totalSlots;
        int rem = innerW % totalSlots;
        int slotH = cardRect.Height - 10;
        int slotY = cardRect.Y + 5;
        var labelFont = GetCachedFont(totalSlots >= 12 ? 7f : 7.8f, FontStyle.Bold);
        var starFont = GetCachedFont(totalSlots >= 12 ? 7.4f : 8.2f, FontStyle.Bold);

        int slotX = cardRect.X + 8;
        int tarotOrdinal = 0;
        for (int i = 0; i < totalSlots; i++)
        {
            int w = slotW + (i < rem ? 1 : 0);
            var sr = new Rectangle(slotX, slotY, w, slotH);
            // Slot i shows round i; slots past the end of Rounds are placeholders.
            bool filled = i < rounds.Count;
            _theaterActSlotRects.Add(filled ? sr : Rectangle.Empty);
            bool isSel = filled && i == _theaterSelectedRoundIndex;
            bool isHover = filled && i == _theaterHoveredActSlot;
            var round = filled ? rounds[i] : null;
            if (round?.IsTarot == true)
                tarotOrdinal++;
            // Subtracts the total tarot count from the slot position, e.g. with two tarot rounds
            // slot index 5 gets label 4; this numbers placeholders and picks their medal entry.
            int actLabel = i - tarotCount + 1;
            int rid = round != null && round.RoundId > 0 ? round.RoundId : actLabel;
            int medalIdx = rid - 1;
            // Rounds use the same medal rule as the detail card; placeholder slots read ActMedals
            // at actLabel-1 with a bounds check.
            bool got = round != null
                ? round.IsTarot ? round.IsGetMedal : round.IsGetMedal || (medalIdx >= 0 && medalIdx < medals.Count && medals[medalIdx] > 0)
                : actLabel - 1 >= 0 && actLabel - 1 < medals.Count && medals[actLabel - 1] > 0;
            // A slot counts as completed when it holds a round, has a medal, or the season has
            // data and its label is within MaxRoundId.
            bool completed = filled || got || (season.HasData && actLabel <= season.MaxRoundId);
            // Background priority is selection, then hover, then medal, then completed, then idle;
            // the idle color depends on the dark theme.
            Color bg = isSel
                ? Color.FromArgb(62, got ? Theme.AccentGold : Theme.AccentCyan)
                : isHover
                    ? Theme.BgCardHover
                    : got
                        ? Color.FromArgb(36, Theme.AccentGold)
                        : completed
                            ? Color.FromArgb(26, Theme.AccentCyan)
                            : (Theme.IsDark ? Theme.BgInput : Theme.BorderSubtle);
            Color border = isSel
                ? (got ? Theme.AccentGold : Theme.AccentCyan)
                : got
                    ? Color.FromArgb(175, Theme.AccentGold)
                    : completed
                        ? Color.FromArgb(145, Theme.AccentCyan)
                        : Theme.BorderSubtle;
            Color fg = got ? Theme.AccentGold : completed ? Theme.AccentCyan : Theme.TextMuted;
            using (var p = UiGraphics.RoundedRect(sr, 5))
            {
                using var slotFill = new SolidBrush(bg);
                using var slotPen = new Pen(border, isSel ? 1.6f : 1f);
                g.FillPath(slotFill, p);
                g.DrawPath(slotPen, p);
            }

            // Tarot slots read "T" plus the serial number or the running tarot ordinal; other
            // slots show the act number.
            string slotText = round != null && round.IsTarot
                ? $"T{(round.TarotSerialNo > 0 ? round.TarotSerialNo : tarotOrdinal)}"
                : rid.ToString();
            // Star for a medal, check for completed, dot otherwise.
            string medal = got ? "★" : completed ? "✓" : "·";
            using var labelBrush = new SolidBrush(fg);
            var numRect = new RectangleF(sr.X, sr.Y + 2, sr.Width, 15);
            var medalRect = new RectangleF(sr.X, sr.Y + slotH - 18, sr.Width, 15);
            g.DrawString(slotText, labelFont, labelBrush, numRect, _sfCenter);
            g.DrawString(medal, starFont, labelBrush, medalRect, _sfCenter);
            slotX += w + gap;
        }

    }

    /// <summary>
    /// Returns one segment list per rendered line. The two-character sequence backslash-n becomes a
    /// real newline before CRLF and CR are normalized, and each resulting paragraph wraps on its
    /// own, so an empty paragraph yields an empty line.
    /// </summary>
    static List<List<TooltipSegment>> BuildWrappedTooltipLines(
        Graphics g,
        Font font,
        StringFormat fmt,
        string rawText,
        int maxContentWidth)
    {
        string normalized = rawText.Replace("\\n", "\n").Replace("\r\n", "\n").Replace("\r", "\n");
        // Removes i, b, u and size tags; color tags are left for ParseColorTagSegments.
        normalized = StripHtmlTagsRegex.Replace(normalized, "");
        var lines = new List<List<TooltipSegment>>();

        foreach (var paragraph in normalized.Split('\n'))
        {
            var segments = ParseColorTagSegments(paragraph);
            var currentLine = new List<TooltipSegment>();
            float currentWidth = 0f;

            foreach (var segment in segments)
            {
                // Each token is a word with its trailing whitespace or a whitespace run, so tokens
                // rebuild the text exactly and widths include trailing spaces.
                foreach (Match token in WordTokensRegex.Matches(segment.Text))
                {
                    string tokenText = token.Value;
                    float tokenWidth = g.MeasureString(tokenText, font, PointF.Empty, fmt).Width;
                    // A break happens only when the line already has content, so a word wider than
                    // the limit sits alone on its own line; whitespace-only tokens never trigger a
                    // break and may run past the width.
                    if (currentLine.Count > 0 && currentWidth + tokenWidth > maxContentWidth && !string.IsNullOrWhiteSpace(tokenText))
                    {
                        lines.Add(MergeAdjacentSegments(currentLine));
                        currentLine = new List<TooltipSegment>();
                        currentWidth = 0f;
                        tokenText = tokenText.TrimStart();
                        tokenWidth = g.MeasureString(tokenText, font, PointF.Empty, fmt).Width;
                    }

                    // A token trimmed to nothing after a break is dropped.
                    if (tokenText.Length == 0)
                        continue;

                    currentLine.Add(new TooltipSegment(tokenText, segment.AccentColor));
                    currentWidth += tokenWidth;
                }
            }

            // The paragraph's last line is always added, even when empty, which preserves blank
            // lines.
            lines.Add(MergeAdjacentSegments(currentLine));
        }

        return lines;
    }

    /// <summary>解析 color=#RRGGBB 段落；其余字符需另用 <see cref="ResidualColorTagRegex"/> 剔除碎片。</summary>
    static List<TooltipSegment> ParseColorTagSegments(string text)
    {
        var segments = new List<TooltipSegment>();
        // cursor marks the end of the last consumed match; text between matches becomes uncolored
        // segments, and leftover color tag fragments are stripped from each piece.
        int cursor = 0;
        foreach (Match match in ColorTagRegex.Matches(text))
        {
            if (match.Index > cursor)
            {
                string before = ResidualColorTagRegex.Replace(text.Substring(cursor, match.Index - cursor), "");
                if (before.Length > 0)
                    segments.Add(new TooltipSegment(before, null));
            }

            // An unparsable hex value yields a null color, so the span renders as plain text.
            var color = ParseHexColor(match.Groups[1].Value);
            // The lazy match ends at the first closing tag, so tags nested inside are removed here
            // rather than applied.
            string content = ResidualColorTagRegex.Replace(match.Groups[2].Value, "");
            if (content.Length > 0)
                segments.Add(new TooltipSegment(content, color));

            cursor = match.Index + match.Length;
        }

        if (cursor < text.Length)
        {
            string tail = ResidualColorTagRegex.Replace(text.Substring(cursor), "");
            if (tail.Length > 0)
                segments.Add(new TooltipSegment(tail, null));
        }

        return segments;
    }

    /// <summary>
    /// Concatenates consecutive segments of equal color, with null equal to null, so each line has
    /// as few runs as possible; lists of zero or one item are returned as the same instance.
    /// </summary>
    static List<TooltipSegment> MergeAdjacentSegments(List<TooltipSegment> segments)
    {
        if (segments.Count <= 1)
            return segments;

        var merged = new List<TooltipSegment>(segments.Count) { segments[0] };
        for (int i = 1; i < segments.Count; i++)
        {
            var last = merged[^1];
            var current = segments[i];
            if (last.AccentColor == current.AccentColor)
            {
                merged[^1] = new TooltipSegment(last.Text + current.Text, last.AccentColor);
            }
            else
            {
                merged.Add(current);
            }
        }

        return merged;
    }

    /// <summary>
    /// Accepts 6 or 8 hex digits with or without '#'; only the first three pairs are read and alpha
    /// is forced to 255, so an 8-digit value's last pair is ignored, e.g. "#80FF00" gives (128,
    /// 255, 0) and a 7-digit value gives null.
    /// </summary>
    static Color? ParseHexColor(string hex)
    {
        string value = hex.Trim().TrimStart('#');
        if (value.Length != 6 && value.Length != 8)
            return null;

        if (int.TryParse(value[..2], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int r) &&
            int.TryParse(value.Substring(2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int g) &&
            int.TryParse(value.Substring(4, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int b))
        {
            return Color.FromArgb(255, r, g, b);
        }

        return null;
    }

    static Color AdjustTooltipColorForTheme(Color c)
    {
        // Luminance uses the 0.299/0.587/0.114 weighting. In the dark theme colors at 0.36 or
        // above pass through, near-black becomes TextPrimary, and others are brightened by
        // 0.55/luminance capped at 2.4, e.g. luminance 0.25 gives factor 2.2 with channels clamped
        // to 255.
        float luminance = (c.R * 0.299f + c.G * 0.587f + c.B * 0.114f) / 255f;
        if (Theme.IsDark)
        {
            if (luminance >= 0.36f)
                return c;
            if (luminance <= 0.01f)
                return Theme.TextPrimary;
            float factor = Math.Min(2.4f, 0.55f / luminance);
            return Color.FromArgb(255,
                Math.Min(255, (int)Math.Round(c.R * factor)),
                Math.Min(255, (int)Math.Round(c.G * factor)),
                Math.Min(255, (int)Math.Round(c.B * factor)));
        }

        // In the light theme colors above 0.5 are scaled down to about 0.43 luminance, e.g. white
        // becomes (110, 110, 110).
        if (luminance <= 0.5f)
            return c;
        float darkenFactor = 0.43f / luminance;
        return Color.FromArgb(255,
            (int)Math.Round(c.R * darkenFactor),
            (int)Math.Round(c.G * darkenFactor),
            (int)Math.Round(c.B * darkenFactor));
    }

    /// <summary>
    /// Returns a new typographic format on each call; NoWrap and MeasureTrailingSpaces keep
    /// measured token widths additive, leaving wrapping to BuildWrappedTooltipLines.
    /// </summary>
    static StringFormat CreateTooltipStringFormat()
    {
        var format = new StringFormat(StringFormat.GenericTypographic);
        format.FormatFlags |= StringFormatFlags.NoWrap | StringFormatFlags.MeasureTrailingSpaces;
        return format;
    }

    /// <summary>
    /// Left-aligned and vertically centered, with ellipsis trimming; no NoWrap flag is set, so the
    /// default wrapping stays on.
    /// </summary>
    private static readonly StringFormat SfNearCenterWrapEllipsis = new()
    {
        Alignment = StringAlignment.Near,
        LineAlignment = StringAlignment.Center,
        Trimming = StringTrimming.EllipsisCharacter
    };

    /// <summary>
    /// Titles are Func delegates, so the localized string is read at each call rather than captured
    /// once.
    /// </summary>
    sealed record DashboardTabDefinition(int Index, HoverTarget HoverTarget, Func<string> GetTitle);

    static readonly DashboardTabDefinition[] TabDefinitions =
    [
        new(0, HoverTarget.TabOverview, () => L.TabOverview),
        new(1, HoverTarget.TabStats, () => L.TabStatistics),
        new(2, HoverTarget.TabAbyss, () => L.TabAbyss),
        new(3, HoverTarget.TabTheater, () => L.TabTheater),
        new(4, HoverTarget.TabOnslaught, () => L.TabOnslaught),
        new(5, HoverTarget.TabEventCalendar, () => L.TabEvents),
    ];

    /// <summary>
    /// Matches opening and closing i, b, u and size tags, the size tag with an optional value,
    /// case-insensitively.
    /// </summary>
    static readonly Regex StripHtmlTagsRegex = new(
        @"</?(?:i|b|u|size(?:=[^>]*)?)>",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>
    /// The alternation ensures every character of the input belongs to some token.
    /// </summary>
    static readonly Regex WordTokensRegex = new(
        @"\S+\s*|\s+",
        RegexOptions.Compiled);

    /// <summary>
    /// Group 1 captures the '#' plus 6 to 8 hex digits, so a 7-digit value also matches and is then
    /// turned into a null color by ParseHexColor; group 2 is the lazily matched inner text.
    /// </summary>
    static readonly Regex ColorTagRegex = new(
        @"<color=(#[0-9a-fA-F]{6,8})>(.*?)</color>",
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    /// <summary>
    /// Catches any opening or closing color tag left unmatched, with or without a value.
    /// </summary>
    static readonly Regex ResidualColorTagRegex = new(
        @"</?color(?:=[^>]*)?>",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    sealed partial class TabScrollState
    {
        /// <summary>
        /// Scroll position in pixels, kept within 0..MaxScroll by both handlers.
        /// </summary>
        public int Offset;
        public int MaxScroll;
        public bool IsDragging;
        /// <summary>
        /// Mouse Y and Offset captured when a drag begins; HandleDragMove computes from these
        /// rather than from incremental moves.
        /// </summary>
        public int DragStartY;
        public int DragStartScroll;
        public Rectangle ViewportRect;
        public Rectangle TrackRect = Rectangle.Empty;
        public Rectangle ThumbRect = Rectangle.Empty;

        /// <summary>
        /// Leaves ViewportRect and the drag start values unchanged.
        /// </summary>
        public void Reset()
        {
            Offset = 0;
            MaxScroll = 0;
            IsDragging = false;
            TrackRect = Rectangle.Empty;
            ThumbRect = Rectangle.Empty;
        }

        /// <summary>
        /// A negative delta scrolls down. The step is half the wheel delta but at least 32px, e.g.
        /// a delta of 120 moves 60px. Returns true only when Offset actually changed.
        /// </summary>
        public bool HandleWheel(int delta)
        {
            if (MaxScroll <= 0) return false;
            int step = Math.Max(32, Math.Abs(delta) / 2);
            int next = delta < 0 ? Offset + step : Offset - step;
            next = Math.Clamp(next, 0, MaxScroll);
            if (next == Offset) return false;
            Offset = next;
            return true;
        }

        /// <summary>
        /// Maps mouse movement over the free track length to the scroll range, e.g. MaxScroll 600
        /// with a 300px track and 100px thumb gives 3px of scroll per pixel; Max(1, ...) avoids
        /// dividing by zero when the thumb fills the track.
        /// </summary>
        public bool HandleDragMove(int mouseY)
        {
            if (!IsDragging || MaxScroll <= 0) return false;
            int trackHeight = Math.Max(1, TrackRect.Height - ThumbRect.Height);
            int deltaY = mouseY - DragStartY;
            int next = DragStartScroll + (int)Math.Round(deltaY * ((double)MaxScroll / trackHeight));
            next = Math.Clamp(next, 0, MaxScroll);
            if (next == Offset) return false;
            Offset = next;
            return true;
        }
    }
}
