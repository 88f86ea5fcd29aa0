/*
 * Paints the dashboard's header, check-in banner and tab strip, and routes mouse wheel, move,
 * leave and button events to hover states, scrollers and actions. Each paint pass stores the hit
 * rectangles it drew in fields: the header buttons, avatar, UID area, check-in banner, tabs and
 * per-tab controls. The mouse handlers then test the pointer against that last layout, so painting
 * must have run before any hit test can match. Hover state lives in _hoveredElement and the three
 * slot indices, and tooltip zones that paint adds to _activeHoverTooltips are matched by
 * SyncHoverTooltipAt. A click runs through a fixed priority chain, and a press on empty space in
 * the top 96 pixels starts a window drag.
 */
using GenshinImpactMonitor.Models;
using GenshinImpactMonitor.Services;
using System.Drawing.Drawing2D;

namespace GenshinImpactMonitor.UI;

public sealed partial class DashboardForm : Form
{
    // ── 公共绘制模块

    private void DrawHeaderAndProfile(Graphics g, GameRole activeRole)
    {
        // 顶部标题
        using (var titlePaintBrush = new SolidBrush(Theme.AccentGold))
        {
            // The title is only drawn and records no hit rectangle, so a press on it falls through
            // to the window-drag branch of OnMouseDown.
            g.DrawString("GENSHIN IMPACT MONITOR", GetCachedFont(9.5f, FontStyle.Bold), titlePaintBrush, 16, 13);
        }

        // 右上角关闭 / 设置 / 刷新三个按钮（关闭在最右）
        _btnCloseRect = new Rectangle(Width - 42, 10, 26, 26);
        // The three buttons are 26px squares at a 30px pitch from the right edge. On a 400px-wide
        // form close spans x 358–383, settings 328–353 and refresh 298–323. They are rebuilt on
        // every paint, so a resize takes effect in hit tests only after the next repaint.
        _btnSettingsRect = new Rectangle(Width - 72, 10, 26, 26);
        _btnRefreshRect = new Rectangle(Width - 102, 10, 26, 26);
        // The highlight follows _hoveredElement, which ResolveHoverTarget sets on mouse move.
        // While _isLoading is set the refresh glyph becomes an ellipsis, but the button stays
        // clickable.
        DrawHeaderButton(g, _btnRefreshRect, _isLoading ? "…" : "↻",
            _hoveredElement == HoverTarget.RefreshButton, false);
        DrawHeaderButton(g, _btnSettingsRect, "⚙",
            _hoveredElement == HoverTarget.SettingsButton, false);
        DrawHeaderButton(g, _btnCloseRect, "✕",
            _hoveredElement == HoverTarget.CloseButton, true);

        // 角色头像（点击打开角色选择）
        _avatarRect = new Rectangle(16, 42, 48, 48);
        // The form's invalidate callback is handed to the shared avatar helper, as it is to the
        // reward-icon request in the banner below.
        CharacterSelectForm.DrawCircularAvatar(g, _avatarRect, activeRole, _safeInvalidateCallback);
        if (_hoveredElement == HoverTarget.Avatar)
        {
            // The gold ring overlays the avatar only while the pointer resolves to the avatar
            // target.
            using var gp = new Pen(Theme.AccentGold, 2);
            g.DrawEllipse(gp, _avatarRect);
        }

        // 角色头像右下角圆形切换按钮（带双向箭头）——常态半透明边框、悬浮时边框高亮
        var switchBtnRect = new Rectangle(_avatarRect.Right - 17, _avatarRect.Bottom - 17, 18, 18);
        // The 18px badge sits at the avatar's bottom-right corner. With the avatar at 16..64 ×
        // 42..90 it spans 47..65 × 73..91, so it lies almost wholly inside _avatarRect. Clicks on
        // it therefore open the selector through the avatar hit test. Its border brightens with
        // the avatar's hover state, not its own.
        using (var btnBrush = new SolidBrush(Color.FromArgb(225, 22, 26, 34)))
        using (var btnBorderPen = new Pen(_hoveredElement == HoverTarget.Avatar ? Theme.AccentGold : Color.FromArgb(140, 255, 255, 255), 1))
        {
            g.FillEllipse(btnBrush, switchBtnRect);
            g.DrawEllipse(btnBorderPen, switchBtnRect);
            DrawSwapArrows(g, switchBtnRect, Color.White);
        }

        // 用户典型展示：角色名 + 等级胶囊【— 区服 │ UID + 复制图标】
        var name = string.IsNullOrWhiteSpace(activeRole.Nickname) ? "Traveler" : activeRole.Nickname;
        var nameFont = GetCachedFont(11.5f, FontStyle.Bold);
        using (var textPaintBrush = new SolidBrush(Theme.TextPrimary))
        {
            g.DrawString(name, nameFont, textPaintBrush, 74, 44);
            if (activeRole.Level > 0)
            {
                // The level pill appears only for a positive level. Its width is the measured
                // label plus 12px, and it is placed 6px after the measured name. Math.Min keeps
                // its right edge 16px inside the form: at width 400 with a 40px pill, x is at most
                // 344 even if the name is longer.
                var nameWidth = g.MeasureString(name, nameFont).Width;
                var lvLabel = L.LevelShort(activeRole.Level);
                var lvFont = GetCachedFont(8f, FontStyle.Bold);
                var lvW = (int)Math.Ceiling(g.MeasureString(lvLabel, lvFont).Width) + 12;
                var lvX = Math.Min(Width - lvW - 16, 74 + (int)Math.Ceiling(nameWidth) + 6);
                var lvRect = new Rectangle(lvX, 47, lvW, 18);
                using var lvPath = UiGraphics.RoundedRect(lvRect, 4);
                // The dark theme uses a fixed bronze fill; the light theme uses the accent gold.
                using var lvBrush = new SolidBrush(Theme.IsDark ? Color.FromArgb(166, 128, 68) : Theme.AccentGold);
                g.FillPath(lvBrush, lvPath);
                g.DrawString(lvLabel, lvFont, Brushes.White, lvRect, _sfCenter);
            }
        }

        // " Server" is appended unless the region already contains that word in any case. For
        // example, "Asia" becomes "Asia Server", while "America server" is left unchanged.
        var subText = activeRole.RegionName.Contains("Server", StringComparison.OrdinalIgnoreCase)
            ? activeRole.RegionName
            : $"{activeRole.RegionName} Server";
        var subFont = GetCachedFont(8.5f, FontStyle.Regular);
        using (var subBrush = new SolidBrush(Theme.TextSecondary))
        using (var dividerPen = new Pen(Theme.BorderSubtle, 1))
        {
            g.DrawString(subText, subFont, subBrush, 74, 70);
            // Every x position from here on chains from measured text widths. The divider sits 7px
            // after the region text and the UID 8px after the divider, so the layout follows the
            // length of localized strings.
            var subWidth = (int)Math.Ceiling(g.MeasureString(subText, subFont).Width);
            var divX = 74 + subWidth + 7;
            g.DrawLine(dividerPen, divX, 72, divX, 84);

            var uidBaseX = divX + 8;
            // There are three states: a blank UID shows "UID —", a recent copy shows the localized
            // copied label with a tick, and otherwise the text is "UID" followed directly by the
            // value.
            var uidText = string.IsNullOrWhiteSpace(activeRole.Uid)
                ? "UID —"
                : _uidCopiedRecently ? $"{L.ProfileUidCopied} ✓" : $"UID{activeRole.Uid}";
            // Copied green takes precedence over hover cyan.
            var uidColor = _uidCopiedRecently
                ? Theme.AccentGreen
                : _hoveredElement == HoverTarget.UidCopy ? Theme.AccentCyan : Theme.TextSecondary;
            using var uidBrush = new SolidBrush(uidColor);
            g.DrawString(uidText, subFont, uidBrush, uidBaseX, 70);
            var uidWidth = (int)Math.Ceiling(g.MeasureString(uidText, subFont).Width);
            var copyX = uidBaseX + uidWidth + 4;

            // 绘制复制 Uid 图标（复制完成后隐藏，由文字中的勾选提示反馈）
            if (!string.IsNullOrWhiteSpace(activeRole.Uid) && !_uidCopiedRecently)
            {
                DrawCopyIcon(g, new Rectangle(copyX, 71, 13, 13), uidColor);
                // With the icon shown, the hit area spans the text, the 4px gap and the 13px icon,
                // plus padding (width uidWidth + 22). Otherwise it covers only the text plus 6px.
                // The rectangle is set even for a blank UID; the click handler then returns early
                // because the configured UID is empty.
                _uidCopyRect = new Rectangle(uidBaseX - 2, 68, uidWidth + 22, 19);
            }
            else
            {
                _uidCopyRect = new Rectangle(uidBaseX - 2, 68, uidWidth + 6, 19);
            }
        }
    }

    private void DrawCheckInBanner(Graphics g)
    {
        // Only the status delegate is called unconditionally. The other sources are optional and
        // default to null, 0 or false.
        var status = _getCheckInStatus();
        var reward = _getCheckInReward?.Invoke();
        var rewardIconUrl = _getCheckInRewardIconUrl?.Invoke();
        var missedDays = _getCheckInMissedDays?.Invoke() ?? 0;
        var canMakeUp = _canMakeUpCheckIn?.Invoke() ?? false;
        var canClaim = _canClaimCheckIn?.Invoke() ?? false;

        var bannerRect = new Rectangle(16, 96, Width - 32, 24);
        // When nothing can be claimed, _checkInRect is Empty, so hover and click tests skip the
        // banner. The tooltip zone below still uses the full banner rectangle in either case.
        _checkInRect = canClaim ? bannerRect : Rectangle.Empty;

        var tooltip = _getCheckInTooltip?.Invoke();
        if (!string.IsNullOrWhiteSpace(tooltip))
        {
            // Tooltip zones are added here during paint, and SyncHoverTooltipAt reads them back on
            // mouse move.
            _activeHoverTooltips.Add((bannerRect, tooltip));
        }

        // A claimable banner gets a 40-alpha gold fill and a gold border; otherwise it uses the
        // card background and the subtle border.
        using (var path = UiGraphics.RoundedRect(bannerRect, 6))
        using (var fillBrush = new SolidBrush(canClaim ? Color.FromArgb(40, Theme.AccentGold) : Theme.BgCard))
        using (var borderPen = new Pen(canClaim ? Theme.AccentGold : Theme.BorderSubtle, 1))
        {
            g.FillPath(fillBrush, path);
            g.DrawPath(borderPen, path);
        }

        var bannerText = L.DashboardCheckInStatus(status, reward, missedDays, canMakeUp);

        // 若有奖励图标，则绘制图标并在其后绘制文本
        var img = string.IsNullOrWhiteSpace(rewardIconUrl) ? null :
            AvatarCacheService.GetOrRequest(rewardIconUrl ?? string.Empty, _safeInvalidateCallback);

        var textFont = GetCachedFont(8.5f, canClaim ? FontStyle.Bold : FontStyle.Regular);
        using (var textPaintBrush = new SolidBrush(canClaim ? Theme.AccentGold : Theme.TextSecondary))
        {
            if (img != null)
            {
                // The icon and text are centred as one group: 18px icon plus 6px gap (24) plus the
                // text, capped at the banner width minus 16. For a 368px banner with 200px of text
                // the group is 224px, so it starts at X + 72. The icon's y is offset by (24 − 18)
                // / 2 = 3.
                var maxTextWidth = bannerRect.Width - 16;
                var textWidth = (int)Math.Ceiling(g.MeasureString(bannerText, textFont).Width);
                var totalIconTextWidth = Math.Min(maxTextWidth, 24 + textWidth);
                var startX = bannerRect.X + Math.Max(8, (bannerRect.Width - totalIconTextWidth) / 2);

                // The interpolation mode is saved and restored so later drawing keeps whatever
                // mode was set before.
                var oldMode = g.InterpolationMode;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(img, new Rectangle(startX, bannerRect.Y + ((bannerRect.Height - 18) / 2), 18, 18));
                g.InterpolationMode = oldMode;

                var textX = startX + 18 + 6;
                // The text fills the space from after the icon to 8px before the right edge, and
                // the ellipsis format truncates anything longer.
                var textRectF = new RectangleF(textX, bannerRect.Y, bannerRect.Right - 8 - textX, bannerRect.Height);
                g.DrawString(bannerText, textFont, textPaintBrush, textRectF, _sfNearCenterEllipsis);
            }
            else
            {
                var textRectF = new RectangleF(bannerRect.X + 8, bannerRect.Y, bannerRect.Width - 16, bannerRect.Height);
                g.DrawString(bannerText, textFont, textPaintBrush, textRectF, _sfCenterEllipsis);
            }
        }
    }

    private void DrawTabSwitcher(Graphics g)
    {
        var tabPanelRect = new Rectangle(16, 126, Width - 32, 32);
        DrawCard(g, tabPanelRect, null, null, 8);

        var tabCount = TabDefinitions.Length;
        var pad = 3;
        var gap = tabCount >= 8 ? 2 : 3; // >=8 个 tab 时缩小间距，提升整体显示紧凑度
        var totalWidth = tabPanelRect.Width - pad * 2 - gap * (tabCount - 1);
        // For example, a 368px panel with 8 tabs uses a gap of 2, so totalWidth = 368 − 6 − 14 =
        // 348. That gives baseW 43 and remainder 4, so the first four tabs are 44px and the rest
        // 43px, ending exactly pad pixels before the panel's right edge.
        var baseW = totalWidth / tabCount;
        var remainder = totalWidth % tabCount;
        var innerH = tabPanelRect.Height - pad * 2;

        // tab 较多时减小字号以确保文字能完整显示
        var tabFontSize = tabCount > 7 ? 7.2f : tabCount > 6 ? 7.6f : 8.1f;

        // The font steps down as tabs are added: 8.1pt for up to six tabs, 7.6pt for seven and
        // 7.2pt for eight or more.
        var currentX = tabPanelRect.X + pad;
        for (var i = 0; i < tabCount; i++)
        {
            // 余下的像素给左侧几个 tab 各多分配 1px，右边界正好填满
            var thisW = baseW + (i < remainder ? 1 : 0);
            var rect = new Rectangle(currentX, tabPanelRect.Y + pad, thisW, innerH);
            // _tabRects is written by position i and must hold at least TabDefinitions.Length
            // entries; the hover and click handlers read it back by the same index. The active
            // state compares against def.Index, not against i.
            _tabRects[i] = rect;
            var def = TabDefinitions[i];
            DrawSingleTab(g, rect, def.GetTitle(), _activeTab == def.Index, _hoveredElement == def.HoverTarget,
                tabFontSize);
            currentX += thisW + gap;
        }
    }

    // ── 悬浮、滚轮和点击坐标路由 ─────────────────────────────────
    protected override void OnMouseWheel(MouseEventArgs e)
    {
        // The wheel only goes to the active tab's scroller, with tab index 5 using the
        // event-calendar scroller. HandleWheel's result decides whether to repaint.
        base.OnMouseWheel(e);
        var handled = _activeTab switch
        {
            DashboardTabPage.Abyss => _abyssScroll.HandleWheel(e.Delta),
            DashboardTabPage.Theater => _theaterScroll.HandleWheel(e.Delta),
            DashboardTabPage.Onslaught => _onslaughtScroll.HandleWheel(e.Delta),
            5 => _eventCalendarScroll.HandleWheel(e.Delta),
            _ => false
        };

        if (handled)
        {
            Invalidate();
        }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        // All four scrollers are released, not only the active one, so a drag ends on the next
        // mouse-up whichever tab is shown.
        _abyssScroll.StopDragging(this);
        _theaterScroll.StopDragging(this);
        _onslaughtScroll.StopDragging(this);
        _eventCalendarScroll.StopDragging(this);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);

        // 拖拽滚动条导致偏移变化时直接重绘，跳过悬浮判定
        if ((_activeTab == DashboardTabPage.Abyss && _abyssScroll.HandleDragMove(e.Y)) ||
            (_activeTab == DashboardTabPage.Theater && _theaterScroll.HandleDragMove(e.Y)) ||
            (_activeTab == DashboardTabPage.Onslaught && _onslaughtScroll.HandleDragMove(e.Y)) ||
            (_activeTab == 5 && _eventCalendarScroll.HandleDragMove(e.Y)))
        {
            // The repaint comes before any hover resolution, so hover state stays frozen while the
            // thumb is dragged.
            Invalidate();
            return;
        }

        // 若滚动条正在拖拽中，但偏移没有变化，提前返回，避免不必要的刷新
        if (_abyssScroll.IsDragging || _theaterScroll.IsDragging ||
            _onslaughtScroll.IsDragging || _eventCalendarScroll.IsDragging)
        {
            return;
        }

        var lastHovered = _hoveredElement;
        _hoveredElement = ResolveHoverTarget(e.Location);
        // This runs on every move that gets past the drag checks, and it also refreshes the
        // floating tooltip.
        var scrollContentHoverChanged = UpdateScrollTabHoverState(e.Location);

        // The hand cursor shows over any top-level target and over any hovered floor, act or event
        // slot.
        var isInteractive = _hoveredElement != HoverTarget.None ||
                            _theaterHoveredActSlot >= 0 ||
                            _abyssHoveredFloorSlot >= 0 ||
                            _eventHoveredCardIndex >= 0;

        Cursor = isInteractive ? Cursors.Hand : Cursors.Default;
        // A repaint happens only when some hover state actually changed, so plain movement inside
        // one target costs nothing.
        if (lastHovered != _hoveredElement || scrollContentHoverChanged)
        {
            Invalidate();
        }
    }

    /// <summary>按「顶层按钮 → 页签 → 当前激活页签」的优先级解析鼠标命中目标，落空则视为 <see cref="HoverTarget.None"/>。</summary>
    private HoverTarget ResolveHoverTarget(Point pt)
    {
        if (_btnRefreshRect.Contains(pt))
        {
            return HoverTarget.RefreshButton;
        }

        if (_btnSettingsRect.Contains(pt))
        {
            return HoverTarget.SettingsButton;
        }

        if (_btnCloseRect.Contains(pt))
        {
            return HoverTarget.CloseButton;
        }

        if (_avatarRect.Contains(pt))
        {
            return HoverTarget.Avatar;
        }

        if (_uidCopyRect.Contains(pt))
        {
            return HoverTarget.UidCopy;
        }

        // Banner hover is possible only when the banner is claimable, matching the click rule.
        if (_checkInRect != Rectangle.Empty && _checkInRect.Contains(pt))
        {
            return HoverTarget.CheckInBanner;
        }

        for (var i = 0; i < TabDefinitions.Length; i++)
        {
            if (_tabRects[i].Contains(pt))
            {
                return TabDefinitions[i].HoverTarget;
            }
        }

        // Targets inside the page are checked only for the active tab. Tab index 1 tests the three
        // statistics cells, and tab index 5 tests the events period buttons.
        switch (_activeTab)
        {
            case 1:
                if (_statsAbyssCellRect != Rectangle.Empty && _statsAbyssCellRect.Contains(pt))
                {
                    return HoverTarget.StatsAbyssCell;
                }

                if (_statsTheaterCellRect != Rectangle.Empty && _statsTheaterCellRect.Contains(pt))
                {
                    return HoverTarget.StatsTheaterCell;
                }

                if (_statsOnslaughtCellRect != Rectangle.Empty && _statsOnslaughtCellRect.Contains(pt))
                {
                    return HoverTarget.StatsOnslaughtCell;
                }

                break;
            case DashboardTabPage.Abyss:
                if (_abyssCurrentBtnRect.Contains(pt))
                {
                    return HoverTarget.AbyssCurrentPeriod;
                }

                if (_abyssPrevBtnRect.Contains(pt))
                {
                    return HoverTarget.AbyssPreviousPeriod;
                }

                break;
            case DashboardTabPage.Theater:
                if (_theaterCurrentBtnRect.Contains(pt))
                {
                    return HoverTarget.TheaterCurrentPeriod;
                }

                if (_theaterPrevBtnRect.Contains(pt))
                {
                    return HoverTarget.TheaterPreviousPeriod;
                }

                break;
            case DashboardTabPage.Onslaught:
                if (_onslaughtCurrentBtnRect.Contains(pt))
                {
                    return HoverTarget.OnslaughtCurrentPeriod;
                }

                if (_onslaughtPrevBtnRect.Contains(pt))
                {
                    return HoverTarget.OnslaughtPreviousPeriod;
                }

                break;
            case 5:
                if (_eventsOngoingBtnRect.Contains(pt))
                {
                    return HoverTarget.EventsOngoingPeriod;
                }

                if (_eventsUpcomingBtnRect.Contains(pt))
                {
                    return HoverTarget.EventsUpcomingPeriod;
                }

                break;
        }

        return HoverTarget.None;
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        base.OnMouseLeave(e);
        // The flag gathers all four resets so a single Invalidate covers them.
        var changed = false;

        if (_hoveredElement != HoverTarget.None)
        {
            _hoveredElement = HoverTarget.None;
            changed = true;
        }

        if (_theaterHoveredActSlot != -1)
        {
            _theaterHoveredActSlot = -1;
            changed = true;
        }

        if (_abyssHoveredFloorSlot != -1)
        {
            _abyssHoveredFloorSlot = -1;
            changed = true;
        }

        if (_eventHoveredCardIndex != -1)
        {
            _eventHoveredCardIndex = -1;
            changed = true;
        }

        // 鼠标离开看板时一并隐藏悬浮提示浮层
        if (!string.IsNullOrEmpty(_lastToolTipText))
        {
            // Clearing the cached text keeps SyncHoverTooltipAt in step: returning to the same
            // zone differs from "" and shows the tooltip again.
            _lastToolTipText = "";
            _floatingTooltip.HideTooltip();
        }

        Cursor = Cursors.Default;
        if (changed)
        {
            Invalidate();
        }
    }

    /// <summary>
    /// Only the left button acts. The order is header buttons, avatar, UID, check-in, tabs,
    /// active-tab handlers, then window drag, and each branch returns so one press triggers at most
    /// one action.
    /// </summary>
    protected override async void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        if (e.Button != MouseButtons.Left)
        {
            return;
        }

        if (_btnRefreshRect.Contains(e.Location))
        {
            // Refresh and check-in are awaited, so this handler completes after the host's task
            // does while the form keeps processing messages.
            await _onRefreshRequested();
            return;
        }

        if (_btnSettingsRect.Contains(e.Location))
        {
            _onSettingsRequested();
            return;
        }

        if (_btnCloseRect.Contains(e.Location))
        {
            Hide();
            return;
        }

        if (_avatarRect.Contains(e.Location))
        {
            await OpenCharacterSelectorAsync();
            return;
        }

        if (_uidCopyRect.Contains(e.Location))
        {
            CopyActiveUidToClipboard();
            return;
        }

        // A check-in click needs both a claimable banner and a non-null claim delegate.
        if (_checkInRect != Rectangle.Empty && _checkInRect.Contains(e.Location) && _onClaimCheckInRequested != null)
        {
            await _onClaimCheckInRequested();
            return;
        }

        // 顶部栏页签切换
        for (var i = 0; i < TabDefinitions.Length; i++)
        {
            if (_tabRects[i].Contains(e.Location))
            {
                // The tab is switched by its definition's Index, the same value painting compares
                // with _activeTab.
                SwitchTab(TabDefinitions[i].Index);
                return;
            }
        }

        // 统计页：周期卡片区跳转
        if (_activeTab == 1 && HandleStatisticsMouseDown(e.Location))
        {
            return;
        }

        // 深渊螺旋周期切换按钮 / 滚动条简便处理
        if (_activeTab == DashboardTabPage.Abyss && HandleAbyssMouseDown(e.Location))
        {
            return;
        }

        // 幻想真境剧诗周期切换按钮 / 滚动条简便处理
        if (_activeTab == DashboardTabPage.Theater && HandleTheaterMouseDown(e.Location))
        {
            return;
        }

        // 幽境危战周期切换按钮 / 滚动条简便处理
        if (_activeTab == DashboardTabPage.Onslaught && HandleOnslaughtMouseDown(e.Location))
        {
            return;
        }

        // 活动日历分类按钮 / 卡片点击处理
        if (_activeTab == 5 && HandleEventCalendarMouseDown(e.Location))
        {
            return;
        }

        // 支持在顶部栏空白区域拖动窗口（WM_NCLBUTTONDOWN / HTCAPTION）
        if (e.Y <= 96)
        {
            // The mouse capture taken on button-down is released first so the system can run the
            // window move. The drag zone is everything at or above y 96, where the banner starts.
            ReleaseCapture();
            SendMessage(Handle, 161, (IntPtr)2, IntPtr.Zero);
        }
    }

    // ── 公共悬浮和条目滚动状态辅助函数 ───────────────────────────────

    /// <summary>
    /// 根据当前鼠标位置刷新深渊楼层行、剧诗幕次行与活动日历卡片的悬浮状态，并同步悬浮提示。
    /// 返回是否有任意滚动内容命中状态发生改变（用于触发重绘）。
    /// </summary>
    private bool UpdateScrollTabHoverState(Point pt)
    {
        // Previous values are kept for the change test, then all three indices are reset. Only the
        // active tab's viewport is searched, so switching tabs clears every other slot hover.
        var previousTheaterActSlot = _theaterHoveredActSlot;
        var previousAbyssFloorSlot = _abyssHoveredFloorSlot;
        var previousEventCardIndex = _eventHoveredCardIndex;

        _theaterHoveredActSlot = -1;
        _abyssHoveredFloorSlot = -1;
        _eventHoveredCardIndex = -1;

        if (_activeTab == DashboardTabPage.Abyss && _abyssScroll.ViewportRect.Contains(pt))
        {
            for (var i = 0; i < _abyssFloorSlotRects.Count; i++)
            {
                // Floor rows are searched in order and the first match wins.
                var (rect, _) = _abyssFloorSlotRects[i];
                if (rect.Contains(pt))
                {
                    _abyssHoveredFloorSlot = i;
                    break;
                }
            }
        }
        else if (_activeTab == DashboardTabPage.Theater && _theaterScroll.ViewportRect.Contains(pt))
        {
            for (var i = 0; i < _theaterActSlotRects.Count; i++)
            {
                // Empty act rectangles are skipped and never count as hovered.
                if (!_theaterActSlotRects[i].IsEmpty && _theaterActSlotRects[i].Contains(pt))
                {
                    _theaterHoveredActSlot = i;
                    break;
                }
            }
        }
        else if (_activeTab == 5 && _eventCalendarScroll.ViewportRect.Contains(pt))
        {
            // 反向遍历：后登记的目标位于上层，悬停时优先命中
            for (var i = _eventCardClickTargets.Count - 1; i >= 0; i--)
            {
                var (rect, _) = _eventCardClickTargets[i];
                if (rect.Contains(pt))
                {
                    _eventHoveredCardIndex = i;
                    break;
                }
            }
        }

        // 同步更新悬浮提示浮层内容（浮层为独立窗口，不受宿主裁剪区域限制，无需重绘整个看板）
        SyncHoverTooltipAt(pt);

        // The tooltip is synced above whether or not these indices changed, since tooltip zones
        // are independent of slot hover.
        return
            previousTheaterActSlot != _theaterHoveredActSlot ||
            previousAbyssFloorSlot != _abyssHoveredFloorSlot ||
            previousEventCardIndex != _eventHoveredCardIndex;
    }

    /// <summary>
    /// 根据鼠标位置同步刷新悬浮提示浮层的显示内容：命中悬浮文本区域时显示并定位浮层，
    /// 否则隐藏。仅在提示内容发生变化时操作浮层，避免重复定位/重绘。
    /// </summary>
    private void SyncHoverTooltipAt(Point pt)
    {
        // Zones are checked in the order paint added them, and the first match wins.
        var hoveredText = "";
        // Outside the client area, or while hidden (Mono still hands the hidden form a queued mouse
        // move), no zone matches, so the tooltip hides.
        if (Visible && ClientRectangle.Contains(pt))
        {
            foreach (var (zone, text) in _activeHoverTooltips)
            {
                if (zone.Contains(pt))
                {
                    hoveredText = text;
                    break;
                }
            }
        }

        // When the text is unchanged nothing happens, so the floating tooltip is not repositioned
        // on every move.
        if (hoveredText == _lastToolTipText)
        {
            return;
        }

        _lastToolTipText = hoveredText;

        if (string.IsNullOrEmpty(hoveredText))
        {
            _floatingTooltip.HideTooltip();
        }
        else
        {
            _floatingTooltip.ShowTooltip(this, hoveredText);
        }
    }

    // ── 角色切换 ─────────────────────────────────

    private void CopyActiveUidToClipboard()
    {
        // The UID is taken from config and trimmed. An empty value returns without any feedback.
        var uid = _getConfig().Uid.Trim();
        if (string.IsNullOrEmpty(uid))
        {
            return;
        }

        try
        {
            // The arguments keep the text on the clipboard after the application exits, and retry
            // up to three times 50 ms apart if the clipboard is busy.
            Clipboard.SetDataObject(uid, true, 3, 50);
            _uidCopiedRecently = true;
            // Stopping before starting restarts the timer, so the feedback period counts from the
            // latest copy.
            _copyFeedbackTimer.Stop();
            _copyFeedbackTimer.Start();
            Invalidate();
        }
        catch
        {
            // 写入剪贴板失败时静默忽略
        }
    }

    /// <summary>打开角色选择面板并在用户确认新角色后通知宿主切换当前角色。</summary>
    private async Task OpenCharacterSelectorAsync()
    {
        // This guard blocks a second selector, since OnMouseDown is async void and another avatar
        // click can arrive while a role switch is being awaited.
        if (_isSelectingCharacter)
        {
            return;
        }

        _isSelectingCharacter = true;
        var currentConfig = _getConfig();

        // 弹出角色面板前暂时取消自身置顶，由面板沿用原置顶状态。
        var wasTopMost = TopMost;
        // The dashboard drops out of top-most so the dialog is not hidden behind it; the dialog
        // takes over the old top-most setting instead.
        if (wasTopMost)
        {
            TopMost = false;
        }

        try
        {
            using var dialog = new CharacterSelectForm(currentConfig, _onDiscoverRolesRequested);
            dialog.TopMost = wasTopMost;
            // Cancelling or returning a blank UID leaves the current role unchanged. Switch account
            // hands over to the host's sign-out and sign-in flow.
            if (dialog.ShowDialog(this) != DialogResult.OK || string.IsNullOrWhiteSpace(dialog.SelectedUid))
            {
                // A switch-account request is honoured only on this no-selection path.
                if (dialog.SwitchAccountRequested) _onSwitchAccountRequested?.Invoke();
                return;
            }

            // Selecting the UID that is already configured, after trimming, triggers no switch.
            if (dialog.SelectedUid != currentConfig.Uid.Trim())
            {
                await _onSwitchRoleRequested(dialog.SelectedUid);
            }
        }
        finally
        {
            // The guard is cleared in finally, so a switch that throws still allows the selector
            // to be reopened.
            _isSelectingCharacter = false;
            // The form can be disposed while the role switch is awaited. In that case TopMost is
            // not restored. The focus is taken back, as Mono gives it to no window when the dialog
            // closes, and the mouse wheel goes to the focused one.
            if (!IsDisposed)
            {
                TopMost = wasTopMost;
                Focus();
            }
        }
    }

    // ── 幽境危战交互处理 ────────────────────────────────────────────────

    /// <summary>
    /// 幽境危战 Tab 的鼠标处理：周期切换按钮（当期 / 回退）与滚动条命中测试。
    /// 返回 <see langword="true"/> 表示命中后应直接返回；周期切换会重置滚动偏移。
    /// </summary>
    private bool HandleOnslaughtMouseDown(Point pt)
    {
        // 周期切换
        if (_onslaughtCurrentBtnRect.Contains(pt))
        {
            // Period index 0 is the current period and 1 the previous one. Clicking the period
            // already shown does nothing but still consumes the click. A change resets the scroll
            // offset to the top.
            if (_onslaughtPeriodIndex != 0)
            {
                _onslaughtPeriodIndex = 0;
                _onslaughtScroll.Offset = 0;
                Invalidate();
            }
            return true;
        }
        if (_onslaughtPrevBtnRect.Contains(pt))
        {
            if (_onslaughtPeriodIndex != 1)
            {
                _onslaughtPeriodIndex = 1;
                _onslaughtScroll.Offset = 0;
                Invalidate();
            }
            return true;
        }

        // 滚动条轨道命中处理
        if (_onslaughtScroll.TryHandleTrackMouseDown(pt, this, out var redraw))
        {
            if (redraw)
            {
                Invalidate();
            }
            return true;
        }

        return false;
    }
}
