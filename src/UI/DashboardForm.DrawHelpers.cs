/*
 * Draws the dashboard's reusable visual parts: cropped images, item rows, rounded cards, progress
 * bars, evenly split metric tiles, title-bar buttons and small vector icons. It also paints the
 * event calendar tab and handles its clicks. The paint pass and the mouse handler share form
 * fields: the two period button rectangles, the card click-target list, the hovered card index and
 * the calendar scroll state. Each paint of the calendar tab clears these and rebuilds them. So a
 * mouse-down can only hit what the most recent paint laid out, and a tab switch resets the scroll
 * and then calls Invalidate to trigger the next paint.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Windows.Forms;
using Microsoft.Toolkit.Uwp.Notifications;
using Microsoft.Win32;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using GenshinImpactMonitor.Models;
using GenshinImpactMonitor.Services;

namespace GenshinImpactMonitor.UI;

public sealed partial class DashboardForm : Form
{
    // ─── 卡牌绘制辅助 ────────────────────────────────────────────────

    /// <summary>
    /// 按图片比例裁切绘制,保证源图填充背景板时不非等比拉伸。
    /// verticalAlign 控制竖向裁切时纵向截取位置（0=顶部,0.5=中心,1=底部）:
    /// 角色头像构图偏上，默认取 0.18 以便脸部靠近背景板更显眼；对速度小怪等
    /// 构图偏下的图标可以调低。
    /// </summary>
    private static void DrawImageAspectFill(Graphics g, Image img, RectangleF destRect, float verticalAlign = 0.18f)
    {
        // An image with no width or height is skipped, because it cannot yield an aspect ratio or
        // a source rectangle.
        if (img.Width <= 0 || img.Height <= 0) return;
        float srcAspect = (float)img.Width / img.Height;
        float dstAspect = destRect.Width / destRect.Height;
        RectangleF srcRect;
        // A wider source keeps its full height and takes a centered horizontal slice. For example,
        // a 200x100 image drawn into a 100x100 box gives newW 100 and x 50, so the source
        // rectangle is (50,0,100,100).
        if (srcAspect > dstAspect)
        {
            float newW = img.Height * dstAspect;
            float x = (img.Width - newW) / 2f;
            srcRect = new RectangleF(x, 0, newW, img.Height);
        }
        else if (srcAspect < dstAspect)
        {
            // A taller source keeps its full width, and verticalAlign places the slice. For
            // example, a 100x200 image drawn into a 100x100 box gives newH 100 and y =
            // (200-100)*0.18 = 18, so the crop starts near the top. The clamp keeps the slice
            // inside the image.
            float newH = img.Width / dstAspect;
            float y = (img.Height - newH) * Math.Clamp(verticalAlign, 0f, 1f);
            srcRect = new RectangleF(0, y, img.Width, newH);
        }
        else
        {
            srcRect = new RectangleF(0, 0, img.Width, img.Height);
        }

        // Drawing with a source rectangle in pixel units crops without distortion, because the
        // source and destination rectangles have the same aspect ratio.
        g.DrawImage(img, destRect, srcRect, GraphicsUnit.Pixel);
    }

    private void DrawActSubSectionTitle(Graphics g, int x, int y, string title)
    {
        var font = GetCachedFont(7f, FontStyle.Bold);
        using var brush = new SolidBrush(Theme.TextMuted);
        g.DrawString(title.ToUpperInvariant(), font, brush, x, y);
    }

    private void DrawActItemRow(Graphics g, Rectangle rowRect, string iconUrl, string name, string rightTag, Color textColor, Color tagColor, bool darkIconBackdrop = false)
    {
        // The icon is a fixed 15x15 square, set 1 px below the row top, and the name starts 5 px
        // to its right.
        Rectangle iconRect = new Rectangle(rowRect.X, rowRect.Y + 1, 15, 15);
        DrawEnemyMiniIcon(g, iconRect, iconUrl, darkIconBackdrop);

        var nameFont = GetCachedFont(7.4f, FontStyle.Regular);
        var tagFont = GetCachedFont(7f, FontStyle.Bold);
        using var nameBrush = new SolidBrush(textColor);
        using var tagBrush = new SolidBrush(tagColor);

        // The tag width is the measured text width plus 4 px padding. An empty or null tag gives
        // zero width, so the name gets the extra space and no tag is drawn.
        int tagWidth = string.IsNullOrEmpty(rightTag) ? 0 : (int)Math.Ceiling(g.MeasureString(rightTag, tagFont).Width) + 4;
        // The name width is what remains after subtracting 22 px and the tag width. It never drops
        // below 20 px, so a very long tag cannot collapse the name entirely. The ellipsis format
        // trims names that still don't fit.
        RectangleF nameRect = new RectangleF(iconRect.Right + 5, rowRect.Y, Math.Max(20, rowRect.Width - 22 - tagWidth), rowRect.Height);
        g.DrawString(name, nameFont, nameBrush, nameRect, _sfNearCenterEllipsis);
        if (tagWidth > 0)
        {
            // The tag is right-aligned against the row's right edge, in the space that was
            // reserved out of the name width.
            RectangleF tagRect = new RectangleF(rowRect.Right - tagWidth, rowRect.Y, tagWidth, rowRect.Height);
            g.DrawString(rightTag, tagFont, tagBrush, tagRect, _sfFarCenter);
        }
    }

    // ─── 空状态卡 ────────────────────────────────────────────────────
    private void DrawEmptyCard(Graphics g, AppConfig config, GameRole activeRole, int yOffset)
    {
        Rectangle empty = new Rectangle(16, yOffset, Width - 32, 120);
        DrawCard(g, empty);
        using var muted = new SolidBrush(Theme.TextSecondary);
        // A load in progress takes priority. When a cookie is set but the account lists no roles,
        // the message says there are no characters. Every other case shows the generic no-data
        // text.
        string text = _isLoading
            ? L.DashboardLoading(activeRole.RegionName)
            : !string.IsNullOrWhiteSpace(config.Cookie) && config.Roles.Count == 0
                ? L.NoCharactersOnAccount
                : L.DashboardNoData;
        g.DrawString(text, GetCachedFont(10f, FontStyle.Regular), muted, empty, _sfCenter);
    }

    // ─── 页脚 ────────────────────────────────────────────────────────
    private void DrawFooter(Graphics g, DateTime fetchedAtLocal)
    {
        var footerFont = GetCachedFont(8f, FontStyle.Regular);
        using var footerBrush = new SolidBrush(Theme.TextMuted);
        // The update time sits on the left and the minimize hint is right-aligned on the same
        // baseline, 22 px above the bottom. Long texts may meet in the middle.
        g.DrawString(L.FooterUpdated(fetchedAtLocal), footerFont, footerBrush,
            16, Height - 22);
        g.DrawString(L.FooterMinimizeHint, footerFont, footerBrush,
            new RectangleF(16, Height - 22, Width - 32, 16), _sfFar);
    }

    // ─── 分组小节标题 ────────────────────────────────────────────────
    private void DrawSectionHeader(Graphics g, string title, int y, string rightText = null)
    {
        var font = GetCachedFont(7.5f, FontStyle.Bold);
        using var brush = new SolidBrush(Theme.TextMuted);
        g.DrawString(title.ToUpperInvariant(), font, brush, 18, y);
        if (!string.IsNullOrWhiteSpace(rightText))
        {
            // The optional right-hand text, such as an item count, is right-aligned within the
            // same 18 px side margins as the title.
            g.DrawString(rightText, font, brush,
                new RectangleF(18, y, Width - 36, 15), _sfFar);
        }
    }

    // ─── 方形网格指标块（一行均分布局） ──────────────────────────────
    private Rectangle[] DrawMetricGridRow(
        Graphics g, int y, int height,
        (string Value, string Sub, Color ValueColor, Action<Graphics, Rectangle> IconDraw)[] items,
        int highlightedIndex = -1)
    {
        int count = items.Length;
        // With no items, nothing is drawn and an empty array is returned, which also avoids
        // dividing by zero below.
        if (count == 0) return Array.Empty<Rectangle>();

        Rectangle[] rects = new Rectangle[count];
        int totalW = Width - 32;
        int gap = 6;
        int totalGap = gap * (count - 1);
        // Any width left over after integer division goes one pixel at a time to the first cells,
        // so the row exactly fills Width-32. For example, with Width 400 and three items: totalW
        // 368, gaps 12, cellW 118, remainder 2, giving cells of 119, 119 and 118.
        int cellW = (totalW - totalGap) / count;
        int remainder = (totalW - totalGap) % count;

        // Rows with four or more cells use a smaller value font, because each cell is narrower.
        var valueFont = GetCachedFont(count >= 4 ? 10.5f : 11.5f, FontStyle.Bold);
        var subFont = GetCachedFont(7.5f, FontStyle.Regular);
        using var subBrush = new SolidBrush(Theme.TextSecondary);

        int curX = 16;
        for (int i = 0; i < count; i++)
        {
            int cw = cellW + (i < remainder ? 1 : 0);
            Rectangle cell = new Rectangle(curX, y, cw, height);
            // The returned rectangles match the drawn cells in order, so the caller can hit-test
            // them later.
            rects[i] = cell;
            // The highlighted cell gets the hover fill and a gold border. The other cells pass
            // null, so DrawCard falls back to its theme defaults.
            bool hot = i == highlightedIndex;
            DrawCard(g, cell,
                hot ? Theme.BgCardHover : null,
                hot ? Theme.AccentGold : null,
                8);

            var item = items[i];
            using var valueBrush = new SolidBrush(item.ValueColor);
            RectangleF valueRect = new RectangleF(cell.X + 3, cell.Y + 5, cell.Width - 6, 20);
            RectangleF subRect = new RectangleF(cell.X + 3, cell.Y + height - 19, cell.Width - 6, 15);
            // An icon is drawn only when a draw delegate is given and the value is not the "—"
            // placeholder. Placeholder values are simply centered.
            if (item.IconDraw != null && item.Value != "—")
            {
                float textW = g.MeasureString(item.Value, valueFont, 1000, _sfTypographicLeftCenter).Width;
                // The icon and text are centered together as one unit: a 15 px icon, a 3 px gap,
                // then the measured text. The unit is capped at the cell's value width, so a long
                // value pins it to the left edge instead of overflowing.
                float lockupW = Math.Min(valueRect.Width, 18f + textW);
                float lockupX = valueRect.X + Math.Max(0f, (valueRect.Width - lockupW) / 2f);
                // The icon is centered vertically within the 20 px value band and nudged down 1
                // px.
                Rectangle iconRect = new Rectangle(
                    (int)Math.Round(lockupX),
                    (int)Math.Round(valueRect.Y + (valueRect.Height - 15f) / 2f + 1f),
                    15,
                    15);
                item.IconDraw(g, iconRect);
                // The text starts right after the icon and its gap, and is always at least 10 px
                // wide.
                RectangleF textRect = new RectangleF(
                    lockupX + 15f + 3f,
                    valueRect.Y,
                    Math.Max(10f, valueRect.Right - (lockupX + 15f + 3f)),
                    valueRect.Height);
                g.DrawString(item.Value, valueFont, valueBrush, textRect, _sfTypographicLeftCenter);
            }
            else
            {
                g.DrawString(item.Value, valueFont, valueBrush, valueRect, _sfCenterEllipsis);
            }
            g.DrawString(item.Sub, subFont, subBrush, subRect, _sfCenterEllipsis);

            // The next cell starts after this cell's actual width (which may include a remainder
            // pixel) plus the 6 px gap.
            curX += cw + gap;
        }
        return rects;
    }

    /// <summary>难度 1~6 级 → 罗马数字；更高级别回退为十进制，无效值显示"—"。</summary>
    private static string FormatHardChallengeDifficulty(int difficulty)
    {
        return difficulty switch
        {
            1 => "I",
            2 => "II",
            3 => "III",
            4 => "IV",
            5 => "V",
            6 => "VI",
            > 6 => difficulty.ToString(),
            _ => "—",
        };
    }

    // 两条横向箭头（上方向右、下方向左），表示"切换"
    private static void DrawSwapArrows(Graphics g, Rectangle rect, Color color)
    {
        using Pen p = new Pen(color, 1.3f) { StartCap = System.Drawing.Drawing2D.LineCap.Round, EndCap = System.Drawing.Drawing2D.LineCap.Round };
        // Each arrow is an 8 px line, 2 px above or below center. Its short head stroke comes back
        // 2 px in from the tip, at the outer side.
        int cx = rect.X + rect.Width / 2;
        int cy = rect.Y + rect.Height / 2;
        g.DrawLine(p, cx - 4, cy - 2, cx + 4, cy - 2);
        g.DrawLine(p, cx + 2, cy - 4, cx + 4, cy - 2);
        g.DrawLine(p, cx - 4, cy + 2, cx + 4, cy + 2);
        g.DrawLine(p, cx - 2, cy + 4, cx - 4, cy + 2);
    }

    // 复制按钮图标(双方形叠放)
    private static void DrawCopyIcon(Graphics g, Rectangle rect, Color color)
    {
        using Pen p = new Pen(color, 1.2f);
        // The back square is drawn first. The front square is then filled with the main background
        // before its outline is drawn, which hides the part of the back square it overlaps.
        g.DrawRectangle(p, rect.X + 4, rect.Y + 1, 7, 7);
        Rectangle r2 = new Rectangle(rect.X + 1, rect.Y + 4, 7, 7);
        using (SolidBrush backing = new SolidBrush(Theme.BgMain))
        {
            g.FillRectangle(backing, r2);
            g.DrawRectangle(p, r2);
        }
    }

    // ─── 标题栏按钮 ──────────────────────────────────────────────────
    private void DrawHeaderButton(Graphics g, Rectangle rect, string glyph, bool hovered, bool isClose = false)
    {
        // Hovering the close button turns it red with a white glyph. Other buttons get the hover
        // card color. Buttons that are not hovered share the plain card look.
        Color bg = hovered
            ? (isClose ? Theme.AccentRed : Theme.BgCardHover)
            : Theme.BgCard;
        Color edge = hovered && isClose ? Theme.AccentRed : Theme.BorderSubtle;
        Color textColor = hovered ? (isClose ? Color.White : Theme.TextPrimary) : Theme.TextSecondary;

        using GraphicsPath path = UiGraphics.RoundedRect(rect, 7);
        using SolidBrush b = new SolidBrush(bg);
        using Pen pen = new Pen(edge, 1f);
        g.FillPath(b, path);
        g.DrawPath(pen, path);

        Font glyphFont = GetCachedFont(9.5f, FontStyle.Bold);
        using SolidBrush textBrush = new SolidBrush(textColor);
        g.DrawString(glyph, glyphFont, textBrush, rect, _sfCenter);
    }

    // ─── 卡片绘制：背景 + 可选边框 ────────────────────────────────────
    private static void DrawCard(Graphics g, Rectangle rect, Color? fill = null, Color? border = null, int cornerRadius = 11)
    {
        using GraphicsPath path = UiGraphics.RoundedRect(rect, cornerRadius);
        using SolidBrush brush = new SolidBrush(fill ?? Theme.BgCard);
        using Pen pen = new Pen(border ?? Theme.BorderSubtle, 1f);
        // The fill is drawn before the border, so the 1 px outline stays visible on top.
        g.FillPath(brush, path);
        g.DrawPath(pen, path);
    }

    // ─── 进度条 ──────────────────────────────────────────────────────
    private static void DrawProgressBar(Graphics g, Rectangle rect, float ratio, Color fillColor)
    {
        // Out-of-range ratios are clamped, so values below 0 or above 1 show an empty or full bar
        // instead of spilling outside the track.
        ratio = Math.Clamp(ratio, 0f, 1f);
        using GraphicsPath trackPath = UiGraphics.RoundedRect(rect, rect.Height / 2);
        using SolidBrush trackBrush = new SolidBrush(Theme.IsDark ? Theme.BgInput : Theme.BorderSubtle);
        g.FillPath(trackBrush, trackPath);

        int fillWidth = (int)Math.Round(rect.Width * ratio);
        // The fill is drawn only once it is at least as wide as the bar is tall, matching the
        // corner radius of half the height. For example, a bar 100 px wide and 6 px tall at ratio
        // 0.04 gives 4 px of fill, so only the track shows.
        if (fillWidth >= rect.Height)
        {
            using GraphicsPath fillPath = UiGraphics.RoundedRect(new Rectangle(rect.X, rect.Y, fillWidth, rect.Height), rect.Height / 2);
            using SolidBrush fillBrush = new SolidBrush(fillColor);
            g.FillPath(fillBrush, fillPath);
        }
    }

    private bool HandleEventCalendarMouseDown(Point pt)
    {
        // Clicking the tab that is already active still counts as handled, but changes nothing and
        // does not repaint. Switching tabs clears the hovered card and resets the scroll, so the
        // new list starts at its top.
        if (_eventsOngoingBtnRect.Contains(pt))
        {
            if (_eventsShowUpcoming)
            {
                _eventsShowUpcoming = false;
                _eventHoveredCardIndex = -1;
                _eventCalendarScroll.Reset();
                Invalidate();
            }
            return true;
        }
        if (_eventsUpcomingBtnRect.Contains(pt))
        {
            if (!_eventsShowUpcoming)
            {
                _eventsShowUpcoming = true;
                _eventHoveredCardIndex = -1;
                _eventCalendarScroll.Reset();
                Invalidate();
            }
            return true;
        }
        // Clicks on the scrollbar track come next. They take precedence over cards that may lie
        // underneath.
        if (_eventCalendarScroll.TryHandleTrackMouseDown(pt, this, out bool needsInvalidate))
        {
            if (needsInvalidate) Invalidate();
            return true;
        }
        // Targets are checked from last to first, so where rectangles overlap, the one added last
        // wins. A hit opens that target's URL.
        for (int i = _eventCardClickTargets.Count - 1; i >= 0; i--)
        {
            var (rect, url) = _eventCardClickTargets[i];
            if (!rect.Contains(pt)) continue;
            OpenExternalBrowserUrl(url);
            return true;
        }
        // False tells the caller the point was not consumed by the calendar, so it can handle the
        // click elsewhere.
        return false;
    }

    private static void OpenExternalBrowserUrl(string url)
    {
        if (string.IsNullOrWhiteSpace(url)) return;
        // Only absolute http or https URLs are opened, after trimming whitespace. Anything else is
        // ignored silently.
        if (!Uri.TryCreate(url.Trim(), UriKind.Absolute, out Uri uri)
            || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
        {
            return;
        }

        try
        {
            // UseShellExecute lets the system open the URL with its default handler. Any exception
            // from the launch is caught, so a failed launch never reaches the UI thread.
            Process.Start(new ProcessStartInfo { FileName = uri.AbsoluteUri, UseShellExecute = true });
        }
        catch (Exception)
        {
        }
    }

    // ─── 日历 Tab ───────────────────────────────────────────────────

    private void DrawEventCalendarTab(Graphics g, AppConfig config, DailyNoteStatus status, EventCalendarSummary calendar, GameRole activeRole, int yOffset)
    {
        // The click targets and tab rectangles are reset before anything is drawn. A paint that
        // returns early therefore leaves no stale hit areas behind.
        _eventCardClickTargets.Clear();
        _eventsOngoingBtnRect = Rectangle.Empty;
        _eventsUpcomingBtnRect = Rectangle.Empty;
        // The current time is read once, so every card in this paint is measured against the same
        // moment.
        DateTime localNow = DateTime.Now;

        if (calendar == null)
        {
            _eventHoveredCardIndex = -1;
            DrawEmptyCard(g, config, activeRole, yOffset);
            DrawFooter(g, status?.FetchedAtLocal ?? localNow);
            return;
        }

        List<EventBannerInfo> banners = calendar.Banners ?? new List<EventBannerInfo>();
        List<CalendarEventInfo> events = calendar.Events ?? new List<CalendarEventInfo>();
        // Both totals count across all items whatever tab is active, so each tab label shows its
        // own count.
        int ongoingTotal = banners.Count(b => !b.IsUpcoming) + events.Count(e => !e.IsUpcoming);
        int upcomingTotal = banners.Count(b => b.IsUpcoming) + events.Count(e => e.IsUpcoming);

        Rectangle tabRect = new Rectangle(16, yOffset, Width - 32, 28);
        DrawCard(g, tabRect, cornerRadius: 8);
        int innerPad = 3;
        int innerH = tabRect.Height - innerPad * 2;
        // The two buttons split the inner width evenly, with a 2 px gap and 3 px padding. For
        // example, Width 400 gives a 368 px strip, with halfW 180 and an upcoming button that is
        // also 180 px wide.
        int halfW = (tabRect.Width - 8) / 2;
        _eventsOngoingBtnRect = new Rectangle(tabRect.X + innerPad, tabRect.Y + innerPad, halfW, innerH);
        _eventsUpcomingBtnRect = new Rectangle(_eventsOngoingBtnRect.Right + 2, tabRect.Y + innerPad, tabRect.Right - innerPad - (_eventsOngoingBtnRect.Right + 2), innerH);
        DrawSingleTab(g, _eventsOngoingBtnRect, L.EventsOngoingTab(ongoingTotal), !_eventsShowUpcoming, _hoveredElement == HoverTarget.EventsOngoingPeriod, 8f);
        DrawSingleTab(g, _eventsUpcomingBtnRect, L.EventsUpcomingTab(upcomingTotal), _eventsShowUpcoming, _hoveredElement == HoverTarget.EventsUpcomingPeriod, 8f);

        int contentTop = yOffset + 36;
        int footerReserved = Height - 28;
        // The viewport runs from just below the tabs down to 28 px above the form bottom. It is
        // never less than 40 px tall, even in a very short window.
        _eventCalendarScroll.ViewportRect = new Rectangle(0, contentTop, Width, Math.Max(40, footerReserved - contentTop));

        bool showUp = _eventsShowUpcoming;
        List<EventBannerInfo> visBanners = banners.Where(b => b.IsUpcoming == showUp).ToList();
        List<CalendarEventInfo> visEvents = events.Where(e => e.IsUpcoming == showUp).ToList();

        // Clipping to the viewport keeps scrolled cards from drawing over the tabs or the footer.
        // The saved state is restored afterwards, so the scrollbar and footer draw without the
        // clip.
        GraphicsState innerSave = g.Save();
        g.SetClip(_eventCalendarScroll.ViewportRect);
        // Content is drawn starting at the top minus the scroll offset, so scrolling moves every
        // card together.
        int innerY = contentTop - _eventCalendarScroll.Offset;
        int rightWidth = Width - 32;

        if (visBanners.Count == 0 && visEvents.Count == 0)
        {
            Rectangle emptyC = new Rectangle(16, innerY, rightWidth, 96);
            DrawCard(g, emptyC);
            using var emptyBrush = new SolidBrush(Theme.TextSecondary);
            g.DrawString(showUp ? L.EventsNoUpcoming : L.EventsNoOngoing, GetCachedFont(9f, FontStyle.Regular), emptyBrush, emptyC, _sfCenter);
            // The empty card advances the layout by 104 px: its 96 px height plus an 8 px gap.
            innerY += 104;
        }
        else
        {
            if (visBanners.Count > 0)
            {
                DrawSectionHeader(g, L.EventsSectionBanners, innerY, visBanners.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
                innerY += 18;
                foreach (var banner in visBanners)
                {
                    // Each card returns the height it used. That height plus 8 px moves the next
                    // card down.
                    int used = DrawEventBannerCard(g, banner, 16, innerY, rightWidth, localNow);
                    innerY += used + 8;
                }
                innerY += 2;
            }

            if (visEvents.Count > 0)
            {
                DrawSectionHeader(g, L.EventsSectionList, innerY, visEvents.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
                innerY += 18;
                foreach (var evt in visEvents)
                {
                    int used = DrawCalendarEventCard(g, evt, 16, innerY, rightWidth, localNow);
                    innerY += used + 8;
                }
            }
        }

        // Adding the offset back cancels the scroll shift, so innerHeight is the full content
        // height whatever the scroll position.
        int innerHeight = innerY + _eventCalendarScroll.Offset - contentTop;
        // The maximum scroll is the amount by which the content exceeds the viewport. The offset
        // is pulled back when a shorter list or a taller window makes the old offset too large.
        _eventCalendarScroll.MaxScroll = Math.Max(0, innerHeight - _eventCalendarScroll.ViewportRect.Height);
        if (_eventCalendarScroll.Offset > _eventCalendarScroll.MaxScroll)
            _eventCalendarScroll.Offset = _eventCalendarScroll.MaxScroll;

        g.Restore(innerSave);
        DrawScrollbar(g, _eventCalendarScroll, innerHeight);

        DrawFooter(g, calendar.FetchedAtLocal);
    }
}
