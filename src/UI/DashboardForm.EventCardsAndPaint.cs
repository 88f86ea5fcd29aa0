/*
 * Paints the dashboard form and the event-calendar cards drawn inside its scrollable calendar
 * view. OnPaint fetches its data once per frame and clears the per-frame hover tooltip list and
 * stats cell rectangles. It then draws the frame, header, check-in banner, tab switcher and an
 * optional error banner, and hands the remaining area to one tab drawer chosen by _activeTab. The
 * banner and event card methods draw one card at a given position and return its height so the
 * caller can stack cards. While drawing, they append tooltips clipped to the scroll viewport into
 * _activeHoverTooltips and clickable regions into _eventCardClickTargets, and the hover outline
 * depends on the position of each region in that list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using GenshinImpactMonitor.Models;
using GenshinImpactMonitor.Services;
using System.Runtime.Versioning;

namespace GenshinImpactMonitor.UI;

public sealed partial class DashboardForm : Form
{
    /// <summary>Карточка баннера: точная дата на полях интерфейса, название и состав в основном блоке.</summary>
    private int DrawEventBannerCard(Graphics g, EventBannerInfo banner, int x, int y, int width, DateTime nowLocal)
    {
        // The card height is fixed at 88 and returned at the end. Chips start at y+44 and are 36
        // tall, so they end at y+80 and stay inside the card.
        var rect = new Rectangle(x, y, width, 88);
        DrawCard(g, rect);

        // Any pool kind other than Weapon or Chronicled gets the gold stripe.
        var stripe = banner.Kind switch
        {
            BannerPoolKind.Weapon => Theme.AccentAmber,
            BannerPoolKind.Chronicled => Theme.AccentPurple,
            _ => Theme.AccentGold
        };
        // The stripe is 3px wide and 70 tall starting 9px down, which leaves the same 9px gap at
        // the bottom of the 88px card.
        var accentRect = new Rectangle(x + 1, y + 9, 3, 70);
        using (var accentBrush = new SolidBrush(stripe))
        using (var ap = UiGraphics.RoundedRect(accentRect, 2))
            g.FillPath(accentBrush, ap);

        // Banners always pass isFinished as false, so this badge can show upcoming, permanent,
        // time-left or ended, but never the completed state.
        var (timeLabel, timeAccent) = FormatEventTimeBadge(banner.StartLocal, banner.EndLocal, banner.IsUpcoming, false, nowLocal);
        var badgeFont = GetCachedFont(7.3f, FontStyle.Bold);
        // The badge is the measured text width plus 12 padding, anchored 10px from the right edge.
        // For example, text 60 wide gives badgeW 72 and a left edge at x+width-82.
        var badgeW = (int)Math.Ceiling(g.MeasureString(timeLabel, badgeFont).Width) + 12;
        const int badgeH = 18;
        var badgeRect = new Rectangle(x + width - badgeW - 10, y + 8, badgeW, badgeH);
        // The fill alpha is 38 on the dark theme and 24 on the light one, and the outline uses
        // alpha 100 of the same accent.
        using (var badgeBrush = new SolidBrush(Color.FromArgb(Theme.IsDark ? 38 : 24, timeAccent)))
        using (var badgePen = new Pen(Color.FromArgb(100, timeAccent), 1f))
        using (var bp = UiGraphics.RoundedRect(badgeRect, 5))
        {
            g.FillPath(badgeBrush, bp);
            g.DrawPath(badgePen, bp);
        }

        using (var bt = new SolidBrush(timeAccent))
            g.DrawString(timeLabel, badgeFont, bt, badgeRect, _sfCenter);

        var typeLabel = banner.Kind switch
        {
            BannerPoolKind.Weapon => L.EventsBannerWeapon,
            BannerPoolKind.Chronicled => L.EventsBannerChronicled,
            _ => L.EventsBannerCharacter
        };

        // A blank banner name falls back to the localized pool-type label, and a non-blank version
        // is appended in parentheses.
        string title = string.IsNullOrWhiteSpace(banner.Name) ? typeLabel : banner.Name;
        string titleLine = string.IsNullOrWhiteSpace(banner.Version) ? title : title + " (" + banner.Version + ")";
        using (var nameBrush = new SolidBrush(Theme.TextPrimary))
        {
            // The title box runs from x+12 to 4px before the badge. A 40px minimum keeps it usable
            // on very narrow cards, even if it then overlaps the badge.
            var nameRect = new RectangleF(x + 12, y + 7, Math.Max(40, badgeRect.Left - (x + 16)), 19);
            g.DrawString(titleLine, GetCachedFont(8.5f, FontStyle.Bold), nameBrush, nameRect, _sfNearCenterEllipsis);
        }

        var dateLine = FormatEventDateRange(banner.StartLocal, banner.EndLocal);
        if (!string.IsNullOrEmpty(dateLine))
        {
            using var dateBrush = new SolidBrush(Theme.TextSecondary);
            g.DrawString(dateLine, GetCachedFont(7.3f, FontStyle.Regular), dateBrush, x + 12, y + 26);
        }

        // A null item list is treated as empty, which selects the banner-image fallback below.
        var chipItems = banner.Items ?? new List<EventBannerItemInfo>();
        if (chipItems.Count > 0)
        {
            const int chipSize = 36;
            const int chipGap = 6;
            var cx = x + 12;
            var cy = y + 44;
            foreach (var item in chipItems)
            {
                // Chips step 42px (36 + 6 gap), and drawing stops at the first chip that would
                // cross the 10px right margin. With width 300, chips start at offsets 12 to 222,
                // so six fit; later items get neither a chip nor a tooltip.
                if (cx + chipSize > x + width - 10)
                    break;
                var chipRect = new Rectangle(cx, cy, chipSize, chipSize);
                DrawBannerItemChip(g, item, chipRect);
                if (!string.IsNullOrWhiteSpace(item.Name))
                {
                    // Rarity is clamped to 1..5, so the star string is never empty and never
                    // longer than five.
                    var stars = new string('★', Math.Clamp(item.Rarity, 1, 5));
                    RegisterEventCalendarTooltip(chipRect, item.Name + " (" + stars + ")");
                }
                cx += chipSize + chipGap;
            }
        }
        else
        {
            // Fallback: картинка баннера, если состав не загружен
            int textX = x + 12;
            int iconY = y + 44;
            const int iconSize = 36;
            if (!string.IsNullOrWhiteSpace(banner.BannerImageUrl))
            {
                int iw = 76;
                var iconRect = new Rectangle(textX, iconY, iw, iconSize);
                // A null image result means nothing is available yet, in which case the enemy mini
                // icon is drawn in the same 76×36 box.
                var bannerImg = AvatarCacheService.GetOrRequest(banner.BannerImageUrl, _safeInvalidateCallback, false);
                if (bannerImg is not null)
                {
                    // The state is saved before clipping so that Restore drops the rounded clip
                    // before the border is drawn. Otherwise the border's outer half would be
                    // clipped away.
                    var saveState = g.Save();
                    using (var clipPath = UiGraphics.RoundedRect(iconRect, 6))
                    {
                        g.SetClip(clipPath, CombineMode.Replace);
                        DrawImageAspectFill(g, bannerImg, iconRect, 0.35f);
                        g.Restore(saveState);
                        using var borderPen = new Pen(Theme.BorderSubtle, 1f);
                        using var borderPath = UiGraphics.RoundedRect(iconRect, 6);
                        g.DrawPath(borderPen, borderPath);
                    }
                }
                else
                {
                    DrawEnemyMiniIcon(g, iconRect);
                }

                // The subtitle text shifts right of the image only when an image URL exists;
                // otherwise it starts at x+12.
                textX = iconRect.Right + 8;
            }

            // A blank subtitle falls back to the pool-type label.
            string subLine = !string.IsNullOrWhiteSpace(banner.Subtitle) ? banner.Subtitle! : typeLabel;
            using var subBrush = new SolidBrush(Theme.TextSecondary);
            g.DrawString(subLine, GetCachedFont(7.6f, FontStyle.Regular), subBrush,
                new RectangleF(textX, iconY, x + width - 10 - textX, iconSize), SfNearCenterWrapEllipsis);
        }

        // Подсказка в одном кадре с прокруткой — иначе активная подсказка уезжает и пропадает
        string tooltip = titleLine;
        // The card-wide tooltip combines the title line, the date range and the subtitle, skipping
        // whichever parts are empty.
        if (!string.IsNullOrEmpty(dateLine))
            tooltip += "\n" + dateLine;
        if (!string.IsNullOrWhiteSpace(banner.Subtitle))
            tooltip += "\n" + banner.Subtitle;
        RegisterEventCalendarTooltip(rect, tooltip);

        // Only the part of the card visible in the scroll viewport becomes clickable. A card
        // scrolled fully out of view gets no click target, and so it can never receive the hover
        // outline.
        var banClip = Rectangle.Intersect(rect, _eventCalendarScroll.ViewportRect);
        if (!banClip.IsEmpty && !string.IsNullOrWhiteSpace(banner.TargetUrl))
        {
            // The index is the list count before Add, so it equals this card's position in the
            // list. The hover outline matches only if cards are added in the same order each frame
            // as when _eventHoveredCardIndex was recorded.
            int idx = _eventCardClickTargets.Count;
            _eventCardClickTargets.Add((banClip, banner.TargetUrl!));
            if (_eventHoveredCardIndex == idx)
            {
                using var outline = new Pen(Theme.AccentGold, 1.2f);
                using var outlinePath = UiGraphics.RoundedRect(rect, 10);
                g.DrawPath(outline, outlinePath);
            }
        }

        return 88;
    }

    private void DrawBannerItemChip(Graphics g, EventBannerItemInfo item, Rectangle rect)
    {
        // Rarity 5 and above gets a brown-to-gold gradient and gold edge. Lower rarities get a
        // purple gradient whose shades differ between dark and light themes.
        var ringFrom = item.Rarity >= 5 ? Color.FromArgb(156, 104, 48) : (Theme.IsDark ? Color.FromArgb(104, 78, 148) : Color.FromArgb(94, 68, 138));
        var ringTo = item.Rarity >= 5 ? Color.FromArgb(214, 158, 72) : (Theme.IsDark ? Color.FromArgb(148, 114, 198) : Color.FromArgb(128, 94, 178));
        var edge = item.Rarity >= 5 ? Theme.AccentGold : Theme.AccentPurple;

        using (var ring = new LinearGradientBrush(rect, ringFrom, ringTo, LinearGradientMode.ForwardDiagonal))
        using (var ringPath = UiGraphics.RoundedRect(rect, 6))
            g.FillPath(ring, ringPath);

        var icon = !string.IsNullOrWhiteSpace(item.IconUrl)
            ? AvatarCacheService.GetOrRequest(item.IconUrl!, _safeInvalidateCallback, false)
            : null;
        // When the icon is missing or not yet available, the rarity number with a star is drawn
        // over the gradient instead.
        if (icon is not null)
        {
            var state = g.Save();
            using (var clipPath = UiGraphics.RoundedRect(rect, 6))
            {
                g.SetClip(clipPath, CombineMode.Replace);
                DrawImageAspectFill(g, icon, rect, 0.18f);
                // The clip is restored before the edge is stroked, so the rounded border is drawn
                // in full over the icon.
                g.Restore(state);
            }
        }
        else
        {
            g.DrawString($"{item.Rarity}★", GetCachedFont(7.2f, FontStyle.Bold), Brushes.White, rect, _sfCenter);
        }

        using var edgePen = new Pen(edge, 1.1f);
        using var edgePath = UiGraphics.RoundedRect(rect, 6);
        g.DrawPath(edgePen, edgePath);
    }

    private int DrawCalendarEventCard(Graphics g, CalendarEventInfo ev, int x, int y, int width, DateTime nowLocal)
    {
        var rewards = ev.Rewards ?? new List<EventRewardInfo>();
        bool hasRewards = rewards.Count > 0;
        bool hasExtra = !string.IsNullOrWhiteSpace(ev.ExtraProgressText);
        // Card height is 84 when rewards exist, 64 when only extra progress text exists, and 54
        // otherwise; the same value is returned at the end.
        int height = hasRewards ? 84 : hasExtra ? 64 : 54;
        var rect = new Rectangle(x, y, width, height);
        DrawCard(g, rect);

        var icon = !string.IsNullOrWhiteSpace(ev.IconUrl)
            ? AvatarCacheService.GetOrRequest(ev.IconUrl!, _safeInvalidateCallback, false)
            : null;
        // Баннер шире квадратной иконки — зона 72×36 со Fill + клип RoundedRect (иначе углы квадратные).
        bool iconWide = !string.IsNullOrWhiteSpace(ev.IconUrl) && (icon is null || icon.Width > icon.Height * 1.25);
        int iconBox = iconWide ? 72 : 36;
        var iconRect = new Rectangle(x + 10, y + 9, iconBox, 36);
        if (icon is not null)
        {
            var st = g.Save();
            // The previous interpolation mode is kept so high-quality bicubic scaling applies only
            // to this icon.
            var interp = g.InterpolationMode;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            using (var clipPath = UiGraphics.RoundedRect(iconRect, 6))
            {
                g.SetClip(clipPath, CombineMode.Replace);
                DrawImageAspectFill(g, icon, iconRect, 0.45f);
                g.InterpolationMode = interp;
                g.Restore(st);
                using var borderPen = new Pen(Theme.BorderSubtle, 1f);
                using var borderPath = UiGraphics.RoundedRect(iconRect, 6);
                g.DrawPath(borderPen, borderPath);
            }
        }
        else
        {
            DrawEnemyMiniIcon(g, iconRect);
            // The star glyph is added only when there is no icon URL at all. An icon that is only
            // still loading shows just the mini icon.
            if (string.IsNullOrWhiteSpace(ev.IconUrl))
            {
                using var fb = new SolidBrush(Theme.AccentGold);
                g.DrawString("✦", GetCachedFont(11f, FontStyle.Bold), fb, iconRect, _sfCenter);
            }
        }

        var (timeLabel, timeAccent) = FormatEventTimeBadge(ev.StartLocal, ev.EndLocal, ev.IsUpcoming, ev.IsFinished, nowLocal);
        var badgeFont = GetCachedFont(7.2f, FontStyle.Bold);
        var badgeW = (int)Math.Ceiling(g.MeasureString(timeLabel, badgeFont).Width) + 11;
        const int badgeH = 18;
        var badgeRect = new Rectangle(x + width - badgeW - 10, y + 8, badgeW, badgeH);
        using (var badgeBrush = new SolidBrush(Color.FromArgb(Theme.IsDark ? 38 : 24, timeAccent)))
        using (var badgePen = new Pen(Color.FromArgb(100, timeAccent), 1f))
        using (var bp = UiGraphics.RoundedRect(badgeRect, 5))
        {
            g.FillPath(badgeBrush, bp);
            g.DrawPath(badgePen, bp);
        }

        using (var bt = new SolidBrush(timeAccent))
            g.DrawString(timeLabel, badgeFont, bt, badgeRect, _sfCenter);

        int textX = iconRect.Right + 9;
        // Text width spans from 9px right of the icon to 6px before the badge, with a 40px
        // minimum.
        int textW = Math.Max(40, badgeRect.Left - textX - 6);
        using (var nameBrush = new SolidBrush(ev.IsFinished ? Theme.TextSecondary : Theme.TextPrimary))
        {
            var nameRect = new RectangleF(textX, y + 7, textW, 19);
            g.DrawString(ev.Name, GetCachedFont(8.4f, FontStyle.Bold), nameBrush, nameRect, _sfNearCenterEllipsis);
        }

        var dateLine = FormatEventDateRange(ev.StartLocal, ev.EndLocal);
        // The meta line is the date range, the extra progress text, or both joined with a bullet.
        // When extra text is present the line is drawn in gold.
        string metaLine = hasExtra
            ? string.IsNullOrEmpty(dateLine) ? ev.ExtraProgressText! : $"{dateLine}  •  {ev.ExtraProgressText}"
            : dateLine;
        if (!string.IsNullOrEmpty(metaLine))
        {
            using var metaBrush = new SolidBrush(hasExtra ? Theme.AccentGold : Theme.TextSecondary);
            g.DrawString(metaLine, GetCachedFont(7.3f, FontStyle.Regular), metaBrush,
                new RectangleF(textX, y + 26, width - (textX - x) - 10, 15), _sfNearCenterEllipsis);
        }

        if (hasRewards)
        {
            int rx = textX;
            int ry = y + 47;
            int iconHost = 26;
            var rewardFont = GetCachedFont(7.3f, FontStyle.Bold);
            using var textBrush = new SolidBrush(Theme.TextPrimary);
            using var giftBrush = new SolidBrush(Theme.AccentGold);
            foreach (var r in rewards)
            {
                // A count appears only when positive; otherwise the chip is just the icon box.
                string countStr = r.Count > 0 ? $"×{r.Count}" : "";
                int countW = string.IsNullOrEmpty(countStr)
                    ? 0
                    : (int)Math.Ceiling(g.MeasureString(countStr, rewardFont).Width) + 4;
                // Chip width is 24 for the 22px icon with its 2px inset, plus the count width and
                // 4. For example, "×10" measuring 14 gives countW 18 and chipW 46. Chips step by
                // chipW+5 and stop at the first one crossing the right margin.
                int chipW = 24 + countW + 4;
                if (rx + chipW > x + width - 10)
                    break;

                var chip = new Rectangle(rx, ry, chipW, iconHost);
                using (var chipBrush = new SolidBrush(Theme.IsDark ? Theme.BgInput : Theme.BorderSubtle))
                using (var chipPen = new Pen(Theme.BorderSubtle, 1f))
                using (var cp = UiGraphics.RoundedRect(chip, 5))
                {
                    g.FillPath(chipBrush, cp);
                    g.DrawPath(chipPen, cp);
                }

                var rewardIconRect = new Rectangle(rx + 2, ry + 2, 22, 22);
                // Reward icons are drawn unclipped at 22×22. A missing or not-yet-available image
                // is replaced by a gold glyph.
                var rewardIcon = !string.IsNullOrWhiteSpace(r.IconUrl) ? AvatarCacheService.GetOrRequest(r.IconUrl!, _safeInvalidateCallback, false) : null;
                if (rewardIcon is not null)
                    g.DrawImage(rewardIcon, rewardIconRect);
                else
                    g.DrawString("◈", rewardFont, giftBrush, rewardIconRect, _sfCenter);

                if (!string.IsNullOrEmpty(countStr))
                {
                    g.DrawString(countStr, rewardFont, textBrush,
                        new RectangleF(rewardIconRect.Right + 2, ry, countW, iconHost), _sfNearCenterEllipsis);
                }

                // A reward tooltip is registered only for named rewards, and includes the count
                // when positive.
                if (!string.IsNullOrWhiteSpace(r.Name))
                {
                    var tip = r.Count > 0 ? $"{r.Name} ×{r.Count}" : r.Name;
                    RegisterEventCalendarTooltip(chip, tip!);
                }

                rx += chipW + 5;
            }
        }

        // Подсказка в одном кадре с прокруткой — иначе активная подсказка уезжает и пропадает
        string tooltip = ev.Name;
        if (!string.IsNullOrEmpty(dateLine))
            tooltip += "\n" + dateLine;
        if (!string.IsNullOrWhiteSpace(ev.Description))
            tooltip += "\n" + ev.Description;
        RegisterEventCalendarTooltip(rect, tooltip);

        // This is the same visible-part click and hover rule as for banners, but the hover outline
        // here is blue instead of gold.
        var evClip = Rectangle.Intersect(rect, _eventCalendarScroll.ViewportRect);
        if (!evClip.IsEmpty && !string.IsNullOrWhiteSpace(ev.TargetUrl))
        {
            int idx = _eventCardClickTargets.Count;
            _eventCardClickTargets.Add((evClip, ev.TargetUrl!));
            if (_eventHoveredCardIndex == idx)
            {
                using var outline = new Pen(Theme.AccentBlue, 1.2f);
                using var outlinePath = UiGraphics.RoundedRect(rect, 10);
                g.DrawPath(outline, outlinePath);
            }
        }

        return height;
    }

    private void RegisterEventCalendarTooltip(Rectangle bounds, string text)
    {
        // Blank texts are dropped. The hit area is cut to the scroll viewport so a tooltip never
        // triggers over a part of a card that is scrolled out of view.
        if (string.IsNullOrWhiteSpace(text)) return;
        var clip = Rectangle.Intersect(bounds, _eventCalendarScroll.ViewportRect);
        if (!clip.IsEmpty)
            _activeHoverTooltips.Add((clip, text));
    }

    private static (string label, Color color) FormatEventTimeBadge(
        DateTime startLocal,
        DateTime endLocal,
        bool isUpcoming,
        bool isFinished,
        DateTime nowLocal)
    {
        // The checks run in a fixed order: finished, then upcoming with a future start, then no
        // real end date, then time remaining, else ended. An upcoming event whose start has
        // already passed falls through to the end-date checks.
        if (isFinished)
            return (L.EventsCompletedBadge, Theme.AccentGreen);
        if (isUpcoming && startLocal > nowLocal)
            return (L.EventsStartsIn(FormatEventCompactCountdown(startLocal - nowLocal)), Theme.AccentPurple);
        // An end date within the first year after DateTime.MinValue is treated as unset, and the
        // event is shown as permanent.
        if (endLocal <= DateTime.MinValue.AddYears(1))
            return (L.EventsPermanent, Theme.AccentGreen);
        if (endLocal > nowLocal)
        {
            var left = endLocal - nowLocal;
            string cd = FormatEventCompactCountdown(left);
            // Under 24 hours left is red, under 3 days is amber, and anything longer is blue; for
            // example, 2 days 5 hours is amber.
            Color color = left.TotalHours < 24 ? Theme.AccentRed
                : left.TotalDays < 3 ? Theme.AccentAmber
                : Theme.AccentBlue;
            return (L.EventsTimeLeft(cd), color);
        }

        return (L.EventsEnded, Theme.TextSecondary);
    }

    private static string FormatEventCompactCountdown(TimeSpan ts)
    {
        // A non-positive span is shown as a zero duration. Spans of at least a day show whole days
        // and hours, so 1d 5h 30m becomes (1, 5). Spans of at least an hour show hours and
        // minutes, and anything shorter uses the general duration format.
        if (ts.TotalSeconds <= 0)
            return L.Duration(TimeSpan.Zero);
        if (ts.TotalDays >= 1)
            return L.ShortDaysHours((int)ts.TotalDays, ts.Hours);
        if (ts.TotalHours >= 1)
            return L.ShortHoursMinutes(ts.Hours, ts.Minutes);
        return L.Duration(ts);
    }

    private static string FormatEventDateRange(DateTime startLocal, DateTime endLocal)
    {
        // The same near-MinValue rule marks each date as missing. Dates use invariant-culture
        // dd.MM HH:mm, and a range with one missing end is shown open with an arrow.
        bool hasStart = startLocal > DateTime.MinValue.AddYears(1);
        bool hasEnd = endLocal > DateTime.MinValue.AddYears(1);
        if (hasStart && hasEnd)
            return startLocal.ToString("dd.MM HH:mm", System.Globalization.CultureInfo.InvariantCulture) + " — " + endLocal.ToString("dd.MM HH:mm", System.Globalization.CultureInfo.InvariantCulture);
        if (hasEnd)
            return "→ " + endLocal.ToString("dd.MM HH:mm", System.Globalization.CultureInfo.InvariantCulture);
        if (hasStart)
            return startLocal.ToString("dd.MM HH:mm", System.Globalization.CultureInfo.InvariantCulture) + " →";
        return "";
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        var g = e.Graphics;
        g.SmoothingMode = SmoothingMode.AntiAlias;
        g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

        // Data providers are read once per paint. The optional providers may be null, and their
        // summaries are then null for the tab drawers.
        var config = _getConfig();
        var status = _getStatus();
        var stats = _getStats();
        var abyssSummary = _getAbyss?.Invoke();
        var theaterSummary = _getTheater?.Invoke();
        var hardChallengeSummary = _getHardChallenge?.Invoke();
        var eventCalendar = _getEventCalendar?.Invoke();
        var activeRole = config.GetActiveRole();

        // 1. Рамка
        using (var borderPen = new Pen(Theme.BorderSubtle, 1f))
            g.DrawRectangle(borderPen, 0, 0, Width - 1, Height - 1);

        // These rectangles are reset every frame so that only values set during this frame's
        // drawing remain.
        _statsAbyssCellRect = Rectangle.Empty;
        _statsTheaterCellRect = Rectangle.Empty;
        _statsOnslaughtCellRect = Rectangle.Empty;
        // The list is cleared before any drawing because the card and tooltip methods append to it
        // during this frame.
        _activeHoverTooltips.Clear();

        // 2. Заголовок и профиль
        DrawHeaderAndProfile(g, activeRole);

        // 3. Чек-ин
        DrawCheckInBanner(g);

        // 4. Переключатель вкладок
        DrawTabSwitcher(g);

        // Tab content starts at y=164 below the header and tabs. The error banner is 38 tall, and
        // it pushes content down by 46 including an 8px gap.
        int panelY = 164;

        // 5. Баннер ошибок
        if (!string.IsNullOrEmpty(_errorMessage))
        {
            var errRect = new Rectangle(16, panelY, Width - 32, 38);
            DrawCard(g, errRect, Theme.ErrorBg, Theme.AccentRed, 11);
            using var errBrush = new SolidBrush(Theme.ErrorText);
            g.DrawString(_errorMessage, GetCachedFont(8.5f, FontStyle.Regular), errBrush, new RectangleF(26, panelY + 5, Width - 52, 30));
            panelY += 46;
        }

        // 6. Маршрутизация контента
        switch (_activeTab)
        {
            // Tabs 0 and 1 are matched by number and the rest by enum value. The default branch
            // draws the event calendar for any other value.
            case 0:
                DrawOverviewTab(g, config, status, activeRole, panelY);
                break;
            case 1:
                DrawStatisticsTab(g, config, status, stats, activeRole, panelY);
                break;
            case DashboardTabPage.Abyss:
                DrawAbyssTab(g, config, status, abyssSummary, activeRole, panelY);
                break;
            case DashboardTabPage.Theater:
                DrawTheaterTab(g, config, status, theaterSummary, activeRole, panelY);
                break;
            case DashboardTabPage.Onslaught:
                DrawOnslaughtTab(g, config, status, hardChallengeSummary, activeRole, panelY);
                break;
            default:
                DrawEventCalendarTab(g, config, status, eventCalendar, activeRole, panelY);
                break;
        }

        // The tooltip list was just rebuilt, so hover state is re-synced at the current cursor.
        // This runs only when the form is visible and has a handle, because PointToClient needs
        // one.
        if (Visible && IsHandleCreated)
        {
            var mouseInForm = PointToClient(Cursor.Position);
            if (ClientRectangle.Contains(mouseInForm))
                SyncHoverTooltipAt(mouseInForm);
        }
    }
}
