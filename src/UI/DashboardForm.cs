/*
 * Draws the Spiral Abyss tab of the dashboard and handles mouse clicks on it, as one part of the
 * form class. DrawAbyssTab runs on each paint: it clears the abyss hit-test state, draws the
 * current/previous period switch, then draws an overview, a floor grid, the most-played avatars,
 * battle records and a per-floor chronicle inside a scrollable viewport. While drawing it records
 * the button rectangles, floor slot rectangles and each floor's content offset.
 * HandleAbyssMouseDown reads these later, so clicks only hit what the last paint laid out.
 * MeasureAbyssChamberCardHeight is used both for the scroll estimate and for drawing, which keeps
 * the scroll range in step with the drawn chambers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Windows.Forms;
using GenshinImpactMonitor.Models;
using GenshinImpactMonitor.Services;

namespace GenshinImpactMonitor.UI
{
    public sealed partial class DashboardForm : Form
    {
        /// <summary>
        /// Selects which cycle DrawAbyssTab shows: 0 picks abyss.Current and 1 picks
        /// abyss.Previous.
        /// </summary>
        private int _abyssPeriodIndex = 0;
        /// <summary>
        /// Starts at -1 so the first cycle drawn counts as new, which resets the scroll and picks a
        /// default floor.
        /// </summary>
        private int _abyssLastScheduleId = -1;
        /// <summary>
        /// Rebuilt on every abyss paint and set to Rectangle.Empty first, so a click misses them
        /// when the tab shows no period switch.
        /// </summary>
        private Rectangle _abyssCurrentBtnRect;
        private Rectangle _abyssPrevBtnRect;

        /// <summary>
        /// With PreserveSig set to false, a failing HRESULT from this call is raised as an
        /// exception instead of being returned.
        /// </summary>
        [DllImport("dwmapi.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern void DwmSetWindowAttribute(IntPtr hwnd, int attribute, ref int pvAttribute, uint cbAttribute);

        [DllImport("user32.dll")]
        private static extern bool ReleaseCapture();

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        private const int DefaultWindowWidth = 480;
        /// <summary>
        /// The form holds no copies of account data; these delegates are called when data or an
        /// action is needed, so each paint reads whatever the owner currently holds.
        /// </summary>
        private readonly Func<System.Threading.Tasks.Task> _onRefreshRequested;
        private readonly Action _onSettingsRequested;
        private readonly Func<string, System.Threading.Tasks.Task> _onSwitchRoleRequested;
        private readonly Func<System.Threading.Tasks.Task<List<GameRole>>> _onDiscoverRolesRequested;
        private readonly Func<AppConfig> _getConfig;
        private readonly Func<DailyNoteStatus?> _getStatus;
        private readonly Func<AccountStats?> _getStats;
        private readonly Func<SpiralAbyssSummary?> _getAbyss;
        private readonly Func<RoleCombatSummary?> _getTheater;
        private readonly Func<HardChallengeSummary?> _getHardChallenge;
        private readonly Func<EventCalendarSummary?> _getEventCalendar;
        private readonly Func<string?> _getCheckInStatus;
        private readonly Func<string?> _getCheckInReward;
        private readonly Func<string?> _getCheckInRewardIconUrl;
        private readonly Func<System.Threading.Tasks.Task> _onClaimCheckInRequested;
        private readonly Func<bool> _canClaimCheckIn;
        private readonly Func<int> _getCheckInMissedDays;
        private readonly Func<bool> _canMakeUpCheckIn;
        private readonly Func<string?> _getCheckInTooltip;
        private readonly Action? _onSwitchAccountRequested;
        private readonly System.Windows.Forms.Timer _liveCountdownTimer;
        private readonly System.Windows.Forms.Timer _copyFeedbackTimer;
        private readonly Icon _ownedIcon;
        private readonly Action _safeInvalidateCallback;
        private string? _errorMessage;
        private bool _isLoading;
        private bool _isSelectingCharacter;
        private bool _uidCopiedRecently;
        private int _activeTab;
        /// <summary>
        /// Hit-test rectangles filled while painting and compared against mouse positions
        /// afterwards.
        /// </summary>
        private Rectangle _btnRefreshRect, _btnSettingsRect, _btnCloseRect;
        private Rectangle _avatarRect;
        private Rectangle _uidCopyRect;
        private Rectangle _checkInRect;
        /// <summary>
        /// Compared against the targets passed to DrawSingleTab and similar calls to decide which
        /// element draws in its hover style.
        /// </summary>
        private HoverTarget _hoveredElement = HoverTarget.None;
        private bool _eventsShowUpcoming;
        private Rectangle _eventsOngoingBtnRect, _eventsUpcomingBtnRect;
        private int _onslaughtPeriodIndex = 0;
        private Rectangle _onslaughtCurrentBtnRect, _onslaughtPrevBtnRect;
        /// <summary>
        /// Each shared cached image has a companion flag, so a lookup that found nothing can be
        /// told apart from one not yet tried.
        /// </summary>
        private static Bitmap? _customTemperThyselfIcon;
        private static bool _customTemperThyselfIconChecked;
        private static Bitmap? _customArchonQuestIcon;
        private static bool _customArchonQuestIconChecked;
        private Rectangle _statsAbyssCellRect, _statsTheaterCellRect, _statsOnslaughtCellRect;
        private static Stream? _flowerIconStream;
        private static Image? _customFlowerIcon;
        private static bool _customFlowerIconChecked;
        /// <summary>
        /// Theater tab state; the period index works like the abyss one, and the last season id
        /// marks when the season has changed.
        /// </summary>
        private int _theaterPeriodIndex = 0;
        private int _theaterSelectedRoundIndex = 0;
        private int _theaterLastSeasonId = -1;
        private Rectangle _theaterCurrentBtnRect;
        private Rectangle _theaterPrevBtnRect;

        /// <summary>
        /// Returns true when the click was handled on this tab. The order matters: period buttons
        /// first, then the scrollbar track, then a viewport check, and only then the floor slots
        /// inside it.
        /// </summary>
        private bool HandleAbyssMouseDown(Point pt)
        {
            if (_abyssCurrentBtnRect.Contains(pt))
            {
                // Clicking the period that is already active still consumes the click but skips
                // the repaint.
                if (_abyssPeriodIndex != 0)
                {
                    _abyssPeriodIndex = 0;
                    // The hovered slot and scroll position belong to the other cycle's layout, so
                    // both are reset before repainting.
                    _abyssHoveredFloorSlot = -1;
                    _abyssScroll.Offset = 0;
                    Invalidate();
                }
                return true;
            }

            if (_abyssPrevBtnRect.Contains(pt))
            {
                if (_abyssPeriodIndex != 1)
                {
                    _abyssPeriodIndex = 1;
                    _abyssHoveredFloorSlot = -1;
                    _abyssScroll.Offset = 0;
                    Invalidate();
                }
                return true;
            }

            // The scroll helper decides whether the point is on its track and reports through
            // outChanged whether the offset moved; a repaint is only needed in that case.
            if (_abyssScroll.TryHandleTrackMouseDown(pt, this, out bool outChanged))
            {
                if (outChanged)
                {
                    Invalidate();
                }
                return true;
            }

            // Points outside the viewport return false, so other handlers on the form can still
            // process them.
            if (!_abyssScroll.ViewportRect.Contains(pt))
            {
                return false;
            }

            // These slot rectangles and floor numbers come from the last DrawAbyssTab call.
            foreach (var (bounds, floorNumber) in _abyssFloorSlotRects)
            {
                if (!bounds.Contains(pt))
                {
                    continue;
                }

                _abyssSelectedFloorNumber = floorNumber;
                // Jumps to the floor's chronicle, keeping a 6 px margin above it. For example, an
                // offset of 620 with MaxScroll 500 gives 614, which is clamped to 500. When
                // nothing can scroll, only the selection changes.
                if (_abyssFloorContentOffsets.TryGetValue(floorNumber, out int contentOffset) && _abyssScroll.MaxScroll > 0)
                {
                    _abyssScroll.Offset = Math.Clamp(contentOffset - 6, 0, _abyssScroll.MaxScroll);
                }
                Invalidate();
                return true;
            }

            return false;
        }

        private void DrawAbyssTab(Graphics g, AppConfig config, DailyNoteStatus? status, SpiralAbyssSummary? abyss, GameRole? activeRole, int yOffset)
        {
            // Clearing everything first stops rectangles from an earlier paint or another cycle
            // from catching clicks or drawing a scrollbar.
            _abyssFloorSlotRects.Clear();
            _abyssFloorContentOffsets.Clear();
            _abyssCurrentBtnRect = Rectangle.Empty;
            _abyssPrevBtnRect = Rectangle.Empty;
            _abyssScroll.ViewportRect = Rectangle.Empty;
            _abyssScroll.TrackRect = Rectangle.Empty;
            _abyssScroll.ThumbRect = Rectangle.Empty;

            // With no abyss data at all, the footer is drawn only when a daily note status exists
            // to give it a fetch time.
            if (abyss == null)
            {
                _abyssScroll.MaxScroll = 0;
                DrawEmptyCard(g, config, activeRole, yOffset);
                if (status != null) DrawFooter(g, status.FetchedAtLocal);
                return;
            }

            // With Width 480 the bar is 448 wide, so halfW = (448 - 6 - 4) / 2 = 219 and the
            // second button gets 448 - 6 - 219 - 4 = 219; if the division leaves a remainder, the
            // second button takes it.
            Rectangle periodTabRect = new Rectangle(16, yOffset, Width - 32, 26);
            DrawCard(g, periodTabRect, null, null, 7);
            int pad = 3, gap = 4;
            int halfW = (periodTabRect.Width - (pad * 2) - gap) / 2;
            int innerH = periodTabRect.Height - (pad * 2);
            _abyssCurrentBtnRect = new Rectangle(periodTabRect.X + pad, periodTabRect.Y + pad, halfW, innerH);
            _abyssPrevBtnRect = new Rectangle(_abyssCurrentBtnRect.Right + gap, periodTabRect.Y + pad, periodTabRect.Width - (pad * 2) - halfW - gap, innerH);
            DrawSingleTab(g, _abyssCurrentBtnRect, L.AbyssCurrentPeriod, _abyssPeriodIndex == 0, _hoveredElement == HoverTarget.AbyssCurrentPeriod, 8.5f);
            DrawSingleTab(g, _abyssPrevBtnRect, L.AbyssPreviousPeriod, _abyssPeriodIndex == 1, _hoveredElement == HoverTarget.AbyssPreviousPeriod, 8.5f);
            // Moves down by the 26 px bar plus a 6 px gap.
            yOffset += 32;

            var cycle = _abyssPeriodIndex == 0 ? abyss.Current : abyss.Previous;
            if (cycle == null)
            {
                _abyssScroll.MaxScroll = 0;
                DrawEmptyCard(g, config, activeRole, yOffset);
                DrawFooter(g, status?.FetchedAtLocal ?? abyss.FetchedAtLocal);
                return;
            }

            var floors = cycle.Floors ?? new List<AbyssFloorInfo>();
            var revealRank = cycle.RevealRank ?? new List<AbyssAvatarRank>();

            // On a new schedule the scroll returns to the top and the selected floor becomes the
            // highest floor with stars or any recorded battle, or 12 if there is none.
            if (_abyssLastScheduleId != cycle.ScheduleId)
            {
                _abyssLastScheduleId = cycle.ScheduleId;
                _abyssScroll.Offset = 0;
                int bestFloor = floors
                    .Where(f => f.Stars > 0 || (f.Chambers?.Any(c => (c.Battles?.Count ?? 0) > 0) ?? false))
                    .Select(f => f.FloorIndex)
                    .DefaultIfEmpty(12)
                    .Max();
                _abyssSelectedFloorNumber = bestFloor;
            }

            // The viewport runs from below the period switch to 28 px above the bottom, where the
            // footer goes, and is never shorter than 40 px.
            int viewTop = yOffset;
            int viewBottom = Height - 28;
            _abyssScroll.ViewportRect = new Rectangle(1, viewTop, Width - 2, Math.Max(40, viewBottom - viewTop));

            // Every term below repeats a contentY step in the drawing code: each section is an 18
            // px header, then the row height plus an 8 px gap. Each floor adds a 22 px label, then
            // either a 42 px empty card or each chamber plus 6, and then 4. The final 6 adds
            // bottom margin.
            var sortedFloors = floors.OrderByDescending(f => f.FloorIndex).ToList();
            int estimatedContentHeight = 0;
            estimatedContentHeight += 18 + 46 + 8;
            estimatedContentHeight += 18 + 44 + 8;
            estimatedContentHeight += 18 + 62 + 8;
            estimatedContentHeight += 18 + 156 + 8;
            estimatedContentHeight += 18;
            foreach (var floor in sortedFloors)
            {
                estimatedContentHeight += 22;
                var chambersWithBattles = (floor.Chambers ?? new List<AbyssChamberInfo>()).Where(c => (c.Battles?.Count ?? 0) > 0).ToList();
                if (chambersWithBattles.Count == 0)
                {
                    estimatedContentHeight += 40 + 2;
                    continue;
                }
                foreach (var chamber in chambersWithBattles)
                {
                    estimatedContentHeight += MeasureAbyssChamberCardHeight(chamber) + 6;
                }
                estimatedContentHeight += 4;
            }
            estimatedContentHeight += 6;
            // For example, 1000 px of content in a 400 px viewport gives MaxScroll 600; content
            // shorter than the viewport gives 0.
            _abyssScroll.MaxScroll = Math.Max(0, estimatedContentHeight - _abyssScroll.ViewportRect.Height);
            // Keeps an old offset valid when the content is now shorter, such as after switching
            // cycles.
            _abyssScroll.Offset = Math.Clamp(_abyssScroll.Offset, 0, _abyssScroll.MaxScroll);

            // The saved state is restored before the scrollbar is drawn, so the scrollbar is not
            // cut off by the viewport clip.
            var scrollState = g.Save();
            g.SetClip(_abyssScroll.ViewportRect);

            // Content is drawn in viewport coordinates shifted up by the scroll offset; rows above
            // or below the viewport are clipped away.
            int contentY = viewTop - _abyssScroll.Offset;
            string dateRange = $"{cycle.StartLocal:dd.MM.yyyy} – {cycle.EndLocal:dd.MM.yyyy}";
            DrawSectionHeader(g, L.AbyssSectionOverview, contentY, dateRange);
            contentY += 18;
            // A cycle counts as played if it has battles, stars, or a real deepest floor; "-" and
            // blank values count as no floor.
            bool hasRunsThisPeriod = cycle.TotalBattles > 0 || cycle.TotalStars > 0 || (cycle.MaxFloor != "-" && !string.IsNullOrWhiteSpace(cycle.MaxFloor));
            string displayMaxFloor = hasRunsThisPeriod ? cycle.MaxFloor : "—";
            string starsVal = $"★ {cycle.TotalStars} / 36";
            string battlesVal = $"{cycle.TotalWins} / {cycle.TotalBattles}";
            // Only a clear of 12-3 turns cyan, and the full 36 stars turn gold.
            Color maxFloorCol = displayMaxFloor == "12-3" ? Theme.AccentCyan : Theme.TextPrimary;
            Color starsCol = cycle.TotalStars >= 36 ? Theme.AccentGold : cycle.TotalStars > 0 ? Theme.AccentAmber : Theme.TextSecondary;
            DrawMetricGridRow(g, contentY, 46, new[] {
                (displayMaxFloor, L.AbyssDeepestDescent, maxFloorCol, (Action<Graphics, Rectangle>?)null),
                (starsVal, L.AbyssStarsEarned, starsCol, (Action<Graphics, Rectangle>?)null),
                (battlesVal, L.AbyssWinsBattles, Theme.TextPrimary, (Action<Graphics, Rectangle>?)null)
            });
            contentY += 54;
            DrawSectionHeader(g, L.AbyssSectionFloors, contentY, $"★ {cycle.TotalStars} / 36");
            contentY += 18;
            var floorSlots = floors.Select(fl =>
            {
                Color col = fl.Stars >= fl.MaxStars ? Theme.AccentGold : (fl.Stars > 0 ? Theme.AccentCyan : Theme.TextMuted);
                return ($"{fl.Stars} / {fl.MaxStars}", L.AbyssFloorLabel(fl.FloorIndex), col, (Action<Graphics, Rectangle>?)null);
            }).ToArray();
            // A hovered slot takes priority over the selected floor. If the selected floor is not
            // in the list, FindIndex gives -1.
            int selectedSlotIdx = (_abyssHoveredFloorSlot >= 0)
                ? _abyssHoveredFloorSlot
                : floors.FindIndex(f => f.FloorIndex == _abyssSelectedFloorNumber);
            Rectangle[] currentFloorSlotRects = DrawMetricGridRow(g, contentY, 44, floorSlots, selectedSlotIdx);
            // Slots are stored in the order the floors arrive, not in the descending order used by
            // the chronicle, so each rectangle is paired with the floor at the same index.
            for (int i = 0; i < currentFloorSlotRects.Length && i < floors.Count; i++)
            {
                _abyssFloorSlotRects.Add((currentFloorSlotRects[i], floors[i].FloorIndex));
            }
            contentY += 52;
            DrawSectionHeader(g, L.AbyssSectionMostPlayed, contentY, null);
            contentY += 18;
            Rectangle avatarsListRect = new Rectangle(16, contentY, Width - 32, 62);
            DrawCard(g, avatarsListRect);
            if (revealRank.Count == 0)
            {
                using var emptyBrush = new SolidBrush(Theme.TextMuted);
                g.DrawString(L.AbyssNoRecords, GetCachedFont(8.5f), emptyBrush, avatarsListRect, _sfCenter);
            }
            else
            {
                // Shows at most four avatars. With a 448 px card, each slot is (448 - 16) / 4 =
                // 108 wide, and the 34 px circle starts (108 - 34) / 2 = 37 px into its slot.
                int avatarSlots = Math.Min(4, revealRank.Count);
                int slotWidth = (avatarsListRect.Width - 16) / avatarSlots;
                // High-quality scaling is used only for the small avatar icons, then the previous
                // mode is restored.
                var interpMode = g.InterpolationMode;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                Font countFont = GetCachedFont(7.5f, FontStyle.Bold);
                using var countBrush = new SolidBrush(Theme.TextSecondary);
                for (int i = 0; i < avatarSlots; i++)
                {
                    var rankItem = revealRank[i];
                    int slotX = avatarsListRect.X + 8 + (i * slotWidth);
                    int circleX = slotX + (slotWidth - 34) / 2;
                    int circleY = avatarsListRect.Y + 6;
                    Rectangle avatarRect = new Rectangle(circleX, circleY, 34, 34);
                    DrawCharacterMiniAvatar(g, avatarRect, rankItem.AvatarIconUrl, rankItem.Rarity);
                    RectangleF countLabelBounds = new RectangleF(slotX + 2, avatarsListRect.Y + 42, slotWidth - 4, 15);
                    g.DrawString(L.AbyssBattlesCount(rankItem.Value), countFont, countBrush, countLabelBounds, _sfCenter);
                }
                g.InterpolationMode = interpMode;
            }
            contentY += 70;
            DrawSectionHeader(g, L.AbyssSectionRecords, contentY, null);
            contentY += 18;
            Rectangle battleRecordsRect = new Rectangle(16, contentY, Width - 32, 156);
            DrawCard(g, battleRecordsRect);
            var recordsArr = new[]
            {
                (L.AbyssRecordStrongestStrike, cycle.DamageRank),
                (L.AbyssRecordMostDefeats, cycle.DefeatRank),
                (L.AbyssRecordMostDamageTaken, cycle.TakeDamageRank),
                (L.AbyssRecordElementalSkills, cycle.NormalSkillRank),
                (L.AbyssRecordElementalBursts, cycle.EnergySkillRank)
            };
            // The selector passes null for every record.
            DrawBattleRecordsList(g, battleRecordsRect, recordsArr, _ => null);
            contentY += 164;
            DrawSectionHeader(g, L.AbyssSectionChronicle, contentY, hasRunsThisPeriod ? displayMaxFloor : null);
            contentY += 18;

            Font abyssChronFont = GetCachedFont(8.2f, FontStyle.Bold);
            Font abyssChronEmptyFont = GetCachedFont(8.2f);
            // This brush is not in a using block because it is used across the loop; the finally
            // block disposes it even if drawing throws.
            var chronEmptyBrush = new SolidBrush(Theme.TextMuted);

            try
            {
                foreach (var floor in sortedFloors)
                {
                    // Converts to a scroll-independent content position. For example, viewTop 100,
                    // Offset 50 and contentY 430 give 380, which the click handler later uses as a
                    // scroll offset.
                    int floorStartY = contentY + _abyssScroll.Offset - viewTop;
                    _abyssFloorContentOffsets[floor.FloorIndex] = floorStartY;
                    bool hasLey = floor.LeyLineDisorders != null && floor.LeyLineDisorders.Count > 0;
                    string floorLabel = hasLey ? $"{L.AbyssFloorLabel(floor.FloorIndex)}  ⓘ" : L.AbyssFloorLabel(floor.FloorIndex);
                    Color floorStarCol = floor.Stars >= floor.MaxStars ? Theme.AccentGold : (floor.Stars > 0 ? Theme.AccentCyan : Theme.TextSecondary);

                    Rectangle floorRowRect = new Rectangle(16, contentY, Width - 32, 19);
                    using (var starFloorBrush = new SolidBrush(floorStarCol))
                    {
                        g.DrawString(floorLabel, abyssChronFont, starFloorBrush, 18, contentY + 1);
                        g.DrawString($"★ {floor.Stars} / {floor.MaxStars}", abyssChronFont, starFloorBrush, new RectangleF(18, contentY + 1, Width - 36, 17), _sfFar);
                    }
                    // Floors with ley line disorders get a marker on the label and a tooltip over
                    // the row, with each disorder on its own bulleted line.
                    if (hasLey)
                    {
                        string tip = L.AbyssLeyLineDisordersHeader + "\n• " + string.Join("\n• ", floor.LeyLineDisorders!);
                        RegisterAbyssTooltip(floorRowRect, tip);
                    }

                    contentY += 22;
                    var chambersWithBattles = (floor.Chambers ?? new List<AbyssChamberInfo>()).Where(c => (c.Battles?.Count ?? 0) > 0).ToList();
                    if (chambersWithBattles.Count == 0)
                    {
                        Rectangle emptyChamberRect = new Rectangle(16, contentY, Width - 32, 34);
                        DrawCard(g, emptyChamberRect);
                        g.DrawString(L.AbyssNoRecords, abyssChronEmptyFont, chronEmptyBrush, emptyChamberRect, _sfCenter);
                        contentY += 40 + 2;
                    }
                    else
                    {
                        // Only the selected floor's chamber cards get an accent border: gold when
                        // all its stars are earned, otherwise cyan.
                        Color? floorAccent = floor.FloorIndex == _abyssSelectedFloorNumber
                            ? (floor.Stars >= floor.MaxStars ? Theme.AccentGold : Theme.AccentCyan)
                            : (Color?)null;
                        foreach (var chamber in chambersWithBattles)
                        {
                            int chamberH = MeasureAbyssChamberCardHeight(chamber);
                            Rectangle chamberRect = new Rectangle(16, contentY, Width - 32, chamberH);
                            DrawCard(g, chamberRect, border: floorAccent);
                            DrawAbyssChamberCard(g, chamberRect, floor.FloorIndex, chamber);
                            contentY += chamberH + 6;
                        }
                        contentY += 4;
                    }
                }
                // Restored inside the try block so the clip is lifted before the scrollbar is
                // drawn against the estimated content height.
                g.Restore(scrollState);
                DrawScrollbar(g, _abyssScroll, estimatedContentHeight);
            }
            finally
            {
                chronEmptyBrush.Dispose();
            }

            DrawFooter(g, status?.FetchedAtLocal ?? abyss.FetchedAtLocal);
        }

        /// <summary>
        /// Ignores blank text. The area is cut to the viewport, so rows scrolled partly out only
        /// react where they are visible, and rows fully outside are not registered. When no
        /// viewport is set, the full bounds are used.
        /// </summary>
        private void RegisterAbyssTooltip(Rectangle bounds, string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            Rectangle clip = _abyssScroll.ViewportRect.IsEmpty
                ? bounds
                : Rectangle.Intersect(bounds, _abyssScroll.ViewportRect);
            if (!clip.IsEmpty)
            {
                _activeHoverTooltips.Add((clip, text));
            }
        }

        /// <summary>
        /// Adds a 25 px header, then for each battle 14 + 45 px plus up to three 18 px monster rows
        /// and 2 px padding, with 6 px between battles and 5 px at the bottom. For two battles with
        /// 4 and 0 monsters: 25 + 115 + 6 + 59 + 5 = 210.
        /// </summary>
        private static int MeasureAbyssChamberCardHeight(AbyssChamberInfo chamber)
        {
            int h = 25;
            var battles = chamber.Battles ?? new List<AbyssBattleInfo>();
            for (int bi = 0; bi < battles.Count; bi++)
            {
                if (bi > 0) h += 6;
                var battle = battles[bi];
                h += 14;
                h += 45;
                int monsters = battle.Monsters?.Count ?? 0;
                if (monsters > 0)
                {
                    h += Math.Min(3, monsters) * 18 + 2;
                }
            }
            h += 5;
            return h;
        }
    }
}
