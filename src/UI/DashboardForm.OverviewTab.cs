/*
 * Paints the dashboard's overview tab from one daily-note status snapshot, stacking cards from top
 * to bottom. The cards are resin, then commissions beside realm currency, then boss discounts
 * beside the transformer, then optional archon-quest and Temper Thyself cards, then expeditions,
 * and finally a footer. A local yOffset marks the top of the next card and grows by each card's
 * height plus a 10-pixel gap, so the order of the blocks decides the layout. Resin and realm
 * currency are shown as values projected by ResinCalculator.EstimateValue rather than the raw
 * fetched counts. The archon-quest and Temper Thyself cards add their rectangles and text to the
 * shared _activeHoverTooltips list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GenshinImpactMonitor.Infrastructure;
using GenshinImpactMonitor.Models;
using GenshinImpactMonitor.Services;

namespace GenshinImpactMonitor.UI
{
    public sealed partial class DashboardForm : Form
    {
        /// <summary>
        /// Draws the whole tab for the active role, starting at yOffset. The parameter is advanced
        /// locally as each card is placed, so the caller's value is untouched. A null status means
        /// nothing has been fetched yet, and only a placeholder is drawn.
        /// </summary>
        private void DrawOverviewTab(Graphics g, AppConfig config, DailyNoteStatus? status, GameRole activeRole, int yOffset)
        {
            // With no snapshot there is nothing to project, so the tab shows the empty card and a
            // footer stamped with the current local time, then returns.
            if (status == null)
            {
                DrawEmptyCard(g, config, activeRole, yOffset);
                DrawFooter(g, DateTime.Now);
                return;
            }

            // Captured once so every countdown and every "ready" test in this paint compares
            // against the same instant.
            var nowUtc = DateTime.UtcNow;
            // The constant 480.0 is passed to EstimateValue here, while realm currency passes
            // 120.0 below; the two estimates differ only in that argument.
            var realResin = ResinCalculator.EstimateValue(status.CurrentResin, status.MaxResin, status.ResinFullAtUtc, 480.0);
            
            // The card is 126 px tall; the later advance of 136 adds the 10 px gap.
            var cardResin = new Rectangle(16, yOffset, Width - 32, 126);
            DrawCard(g, cardResin);

            // Red wins at or above the cap, then amber at or above the user's notify threshold,
            // else cyan; with max 200 and threshold 160, a value of 170 gives amber and 200 gives
            // red.
            var resinColor = realResin >= status.MaxResin ? Theme.AccentRed : realResin >= config.NotifyThreshold ? Theme.AccentAmber : Theme.AccentCyan;
            GameIconService.DrawIcon(g, GameIconKind.Resin, new Rectangle(30, yOffset + 16, 36, 36), resinColor);

            // Fonts come from the form's cache and are not disposed here, unlike the brushes,
            // which are created per paint inside using blocks.
            var fontLabel = GetCachedFont(9.5f, FontStyle.Regular);
            var fontValue = GetCachedFont(21f, FontStyle.Bold);
            var fontCapacity = GetCachedFont(12f, FontStyle.Regular);

            using (var brushHeader = new SolidBrush(Theme.TextSecondary))
            using (var brushValue = new SolidBrush(Theme.TextPrimary))
            using (var brushResinColor = new SolidBrush(resinColor))
            {
                g.DrawString(L.OriginalResin, fontLabel, brushHeader, 76, yOffset + 14);
                string val = realResin.ToString();
                g.DrawString(val, fontValue, brushResinColor, 74, yOffset + 31);
                
                // The "/ max" suffix is placed from the measured width of the value string, so it
                // follows the number whatever its digit count, and sits 11 px lower in the smaller
                // font.
                float width = g.MeasureString(val, fontValue).Width;
                g.DrawString($"/ {status.MaxResin}", fontCapacity, brushValue, 74f + width - 4f, yOffset + 42);
            }

            var prgBarResin = new Rectangle(30, yOffset + 76, Width - 60, 10);
            // Math.Max(1, …) keeps a zero maximum from dividing by zero; 120 of 200 gives a fill
            // fraction of 0.6.
            DrawProgressBar(g, prgBarResin, (float)realResin / Math.Max(1, status.MaxResin), resinColor);
            
            var fontFooter = GetCachedFont(8.5f, FontStyle.Regular);
            using (var brushTimeColor = new SolidBrush(Theme.TextSecondary))
            {
                // Both footer strings share the same y; the second is right-aligned through _sfFar
                // within the 20 px band.
                if (realResin >= status.MaxResin)
                {
                    g.DrawString(L.ResinFullyReplenished, fontFooter, brushTimeColor, 30, yOffset + 96);
                    g.DrawString(L.ResinCapReached, fontFooter, brushTimeColor, new RectangleF(30, yOffset + 96, Width - 60, 20), _sfFar);
                }
                else
                {
                    var localEstimatedFull = status.ResinFullAtUtc.ToLocalTime();
                    // Clamped to zero so a full time that has already passed, while the estimate
                    // is still under the cap, shows a zero duration instead of a negative one.
                    var remainingEstimated = status.ResinFullAtUtc - nowUtc;
                    if (remainingEstimated < TimeSpan.Zero) remainingEstimated = TimeSpan.Zero;

                    // The day description uses the local calendar date, so a full time that falls
                    // after midnight is described relative to the user's day.
                    string dayDesc = ResinCalculator.FormatRelativeDay(localEstimatedFull.Date);
                    g.DrawString(L.DayAtTime(dayDesc, localEstimatedFull), fontFooter, brushTimeColor, 30, yOffset + 96);
                    g.DrawString(L.InDuration(ResinCalculator.FormatDuration(remainingEstimated)), fontFooter, brushTimeColor, new RectangleF(30, yOffset + 96, Width - 60, 20), _sfFar);
                }
            }
            yOffset += 136;

            // Dual grid items
            int innerWidth = (Width - 42) / 2; 
            
            // innerWidth is (Width − 42) / 2: the 16 px left and right margins plus a 10 px gap.
            // At Width 400 this gives 179, so the tiles span x 16–195 and 205–384.
            var cardDailyStats = new Rectangle(16, yOffset, innerWidth, 100);
            var cardHomeStats = new Rectangle(26 + innerWidth, yOffset, innerWidth, 100);
            
            // A pending Katheryne visit adds a gold border to the commissions tile and is passed
            // on to DrawCommissionsTile.
            bool needsKatheryne = status.NeedsKatheryneVisit;
            DrawCard(g, cardDailyStats, border: needsKatheryne ? Theme.AccentGold : null);
            
            bool isFinished = status.FinishedTasks >= status.TotalTasks;
            // Order of precedence: unclaimed EP first, then a Katheryne visit, then the remaining
            // count (4 total and 1 done gives 3), and otherwise the claimed message. isFinished
            // uses >=, so a finished count above the total still counts as done.
            string valueCommissions = status.HasUnclaimedEpForKatheryne 
                ? L.ClaimEpAndKatheryne 
                : needsKatheryne 
                    ? L.ClaimAtKatheryne 
                    : !isFinished ? L.CommissionsRemaining(status.TotalTasks - status.FinishedTasks) : L.RewardClaimed;
            
            // Green only when every commission is done and the extra reward has been received;
            // otherwise gold.
            DrawCommissionsTile(g, cardDailyStats, status, valueCommissions, isFinished && status.ExtraTaskRewardReceived ? Theme.AccentGreen : Theme.AccentGold, needsKatheryne);

            DrawCard(g, cardHomeStats);
            string valueCoinStr;
            string valueCoinSub;
            Color valueCoinColor;

            // A missing teapot or a non-positive cap skips the estimate, so no "x / 0" value or
            // full-time text is produced.
            if (!status.HomeCoinObtained || status.MaxHomeCoin <= 0)
            {
                valueCoinStr = L.HomeCoinNotObtained;
                valueCoinSub = L.TeapotNotObtained;
                valueCoinColor = Theme.TextSecondary;
            }
            else
            {
                var realCoin = ResinCalculator.EstimateValue(status.CurrentHomeCoin, status.MaxHomeCoin, status.HomeCoinFullAtUtc, 120.0);
                valueCoinStr = $"{realCoin} / {status.MaxHomeCoin}";
                
                // At or above the cap the tile turns amber and shows the full message instead of a
                // time.
                if (realCoin >= status.MaxHomeCoin) 
                {
                    valueCoinSub = L.CoffersFull;
                    valueCoinColor = Theme.AccentAmber;
                } 
                else 
                {
                    var localFull = status.HomeCoinFullAtUtc.ToLocalTime();
                    // forCurrencyCap: true selects FormatRelativeDay's variant for the currency
                    // cap; the same local-date rule as resin applies.
                    string dayDesc = ResinCalculator.FormatRelativeDay(localFull.Date, forCurrencyCap: true);
                    valueCoinSub = L.FullDayAtTime(dayDesc, localFull);
                    valueCoinColor = Theme.AccentCyan;
                }
            }
            DrawStatTile(g, cardHomeStats, GameIconKind.HomeCoin, L.RealmCurrency, valueCoinStr, valueCoinSub, valueCoinColor);
            // 100 px tile plus the 10 px gap.
            yOffset += 110;

            // The second row of tiles is 76 px tall and is followed by an 86 px advance.
            var cardBosses = new Rectangle(16, yOffset, innerWidth, 76);
            var cardTransformer = new Rectangle(26 + innerWidth, yOffset, innerWidth, 76);

            DrawCard(g, cardBosses);
            // The "remaining / max" value is always shown; only the subtitle and colour change
            // once no discounts remain.
            bool hasBossDiscounts = status.RemainResinDiscount > 0;
            string valueBossDiscount = $"{status.RemainResinDiscount} / {status.MaxResinDiscount}";
            string subBossDiscount = hasBossDiscounts ? L.DiscountedAttempts : L.AllUsed;
            DrawStatTile(g, cardBosses, GameIconKind.Boss, L.BossDiscounts, valueBossDiscount, subBossDiscount, hasBossDiscounts ? Theme.AccentCyan : Theme.TextSecondary);

            DrawCard(g, cardTransformer);
            string valueTransformer;
            string subTransformer;
            Color colorTransformer;

            // Checked in order: not owned, then ready (either the reached flag or the ready time
            // has passed), otherwise a countdown.
            if (!status.TransformerObtained)
            {
                valueTransformer = L.NotObtained;
                subTransformer = L.NotInInventory;
                colorTransformer = Theme.TextSecondary;
            }
            else if (status.TransformerReached || nowUtc >= status.TransformerReadyAtUtc)
            {
                valueTransformer = L.ReadyBang;
                subTransformer = L.ReadyToUse;
                colorTransformer = Theme.AccentGreen;
            }
            else
            {
                var remainingTfmr = status.TransformerReadyAtUtc - nowUtc;
                // TotalDays is truncated to whole days and paired with the Hours component (0–23),
                // so 1 day 5 h 30 m shows as (1, 5); under a day shows hours and minutes.
                valueTransformer = remainingTfmr.TotalDays >= 1
                    ? L.ShortDaysHours((int)remainingTfmr.TotalDays, remainingTfmr.Hours)
                    : L.ShortHoursMinutes(remainingTfmr.Hours, remainingTfmr.Minutes);
                subTransformer = L.Cooldown;
                colorTransformer = Theme.TextPrimary;
            }
            DrawStatTile(g, cardTransformer, GameIconKind.Transformer, L.Transformer, valueTransformer, subTransformer, colorTransformer);
            yOffset += 86;

            if (status.ArchonQuestVisible)
            {
                // A null list becomes empty, which the next lines treat as "all completed".
                var archonQuests = status.ArchonQuests ?? new List<ArchonQuestInfo>();
                // The same height sizes the card and the advance at the end of this block, so the
                // two stay in step.
                int archonCardHeight = GetArchonQuestCardHeight(status);
                var cardArchon = new Rectangle(16, yOffset, Width - 32, archonCardHeight);
                // An empty list gives a translucent green border, any open quest gives a
                // translucent cyan one, and otherwise the card has no accent border.
                bool archonAllCompleted = archonQuests.Count == 0;
                bool archonOpen = archonQuests.Any(q => q.IsOpen);
                DrawCard(g, cardArchon, border: archonAllCompleted
                    ? Color.FromArgb(110, Theme.AccentGreen)
                    : archonOpen
                        ? Color.FromArgb(120, Theme.AccentCyan)
                        : null);

                Color archonAccent = archonAllCompleted ? Theme.AccentGreen : (archonOpen ? Theme.AccentCyan : Theme.AccentAmber);
                // The icon sits 1 px lower in the completed layout.
                var archonIconRect = new Rectangle(30, yOffset + (archonAllCompleted ? 13 : 12), 28, 28);
                DrawArchonQuestIcon(g, archonIconRect, archonAccent);

                var archonTitleFont = GetCachedFont(9.2f, FontStyle.Bold);
                var archonBadgeFont = GetCachedFont(8.3f, FontStyle.Bold);
                var archonSubFont = GetCachedFont(8.3f, FontStyle.Regular);
                var archonStateFont = GetCachedFont(7.6f, FontStyle.Bold);
                if (archonAllCompleted)
                {
                    using var brushTitle = new SolidBrush(Theme.TextPrimary);
                    using var brushAccent = new SolidBrush(Theme.AccentGreen);
                    using var brushSub = new SolidBrush(Theme.TextSecondary);
                    g.DrawString(L.ArchonQuestTitle, archonTitleFont, brushTitle, 66, yOffset + 10);
                    g.DrawString(L.ArchonQuestCompletedBadge, GetCachedFont(8.5f, FontStyle.Bold), brushAccent, new RectangleF(66, yOffset + 10, Width - 96, 18), _sfFar);
                    g.DrawString(L.ArchonQuestAllCompleted, GetCachedFont(8.2f, FontStyle.Regular), brushSub, new RectangleF(66, yOffset + 28, Width - 96, 18), _sfNearCenterEllipsis);
                }
                else
                {
                    // Safe to index because this branch runs only when the list is non-empty.
                    var q = archonQuests[0];
                    // A single quest shows its own state as the badge; two or more show the count
                    // in cyan.
                    var badgeText = archonQuests.Count == 1
                        ? (q.IsOpen ? L.ArchonQuestInProgress : L.ArchonQuestNotOpen)
                        : $"{archonQuests.Count}";
                    var badgeColor = archonQuests.Count == 1
                        ? (q.IsOpen ? Theme.AccentCyan : Theme.AccentAmber)
                        : Theme.AccentCyan;
                    using var brushTitle = new SolidBrush(Theme.TextPrimary);
                    using var brushAccent = new SolidBrush(badgeColor);
                    using var brushSub = new SolidBrush(Theme.TextSecondary);
                    g.DrawString(L.ArchonQuestTitle, archonTitleFont, brushTitle, 66, yOffset + 10);
                    g.DrawString(badgeText, archonBadgeFont, brushAccent, new RectangleF(66, yOffset + 10, Width - 96, 18), _sfFar);
                    // At most two quest rows are drawn, 21 px apart starting 32 px into the card;
                    // the rest appear only in the tooltip.
                    int visibleItems = Math.Min(2, archonQuests.Count);
                    for (int i = 0; i < visibleItems; i++)
                    {
                        var quest = archonQuests[i];
                        int qy = yOffset + 32 + i * 21;
                        // Uses the chapter number alone, the title alone, or "number: title" when
                        // both are present.
                        var questText = string.IsNullOrWhiteSpace(quest.ChapterNum)
                            ? quest.ChapterTitle
                            : string.IsNullOrWhiteSpace(quest.ChapterTitle)
                                ? quest.ChapterNum
                                : $"{quest.ChapterNum}: {quest.ChapterTitle}";

                        // A lone quest gets the full text width because its state is already in
                        // the header badge.
                        if (archonQuests.Count == 1)
                        {
                            var titleBounds = new RectangleF(66, qy, Width - 96, 18);
                            g.DrawString(questText, archonSubFont, brushTitle, titleBounds, _sfNearCenterEllipsis);
                        }
                        else
                        {
                            var questBadge = quest.IsOpen ? L.ArchonQuestInProgress : L.ArchonQuestNotOpen;
                            // With several quests each row carries its own state badge; the badge
                            // width (measured text + 6) is taken from the title's space, which
                            // keeps at least 40 px.
                            int badgeWidth = (int)Math.Ceiling(g.MeasureString(questBadge, archonStateFont).Width) + 6;
                            using var brushItemState = new SolidBrush(quest.IsOpen ? Theme.AccentCyan : Theme.AccentAmber);
                            var titleBounds = new RectangleF(66, qy, Math.Max(40, Width - 96 - badgeWidth), 18);
                            // The badge's right edge ends at Width − 30, matching the right inset
                            // of the other text.
                            var badgeBounds = new RectangleF(Width - 30 - badgeWidth, qy + 1, badgeWidth, 18);
                            // The first row uses the primary colour and later rows the secondary
                            // one.
                            g.DrawString(questText, archonSubFont, i == 0 ? brushTitle : brushSub, titleBounds, _sfNearCenterEllipsis);
                            g.DrawString(questBadge, archonStateFont, brushItemState, badgeBounds, _sfFar);
                        }
                    }
                }

                // The hover tooltip covers the whole card and lists the quests, including any
                // beyond the two drawn.
                _activeHoverTooltips.Add((cardArchon, L.ArchonQuestTooltip(archonQuests)));

                yOffset += archonCardHeight + 10;
            }

            if (status.TemperThyselfVisible) {
                var cardTtt = new Rectangle(16, yOffset, Width - 32, 84);
                // The card is highlighted when a reward is waiting, or when neither today nor the
                // cycle is done and the week still needs days. Only the subtitle colour uses this
                // value.
                bool tttHighlight = status.TemperThyselfRewardAvailable
                    || (!status.TemperThyselfTodayCompleted && !status.TemperThyselfCycleCompleted
                        && status.TemperThyselfWeekDaysCompleted < status.TemperThyselfWeekDaysRequired);
                // For the border, a waiting reward (gold) beats completion (translucent green);
                // the accent below ranks completion first instead.
                DrawCard(g, cardTtt, border: status.TemperThyselfRewardAvailable
                    ? Theme.AccentGold
                    : (status.TemperThyselfTodayCompleted || status.TemperThyselfCycleCompleted
                        ? Color.FromArgb(110, Theme.AccentGreen)
                        : null));

                var tttAccent = status.TemperThyselfCycleCompleted || status.TemperThyselfTodayCompleted
                    ? Theme.AccentGreen
                    : (status.TemperThyselfRewardAvailable ? Theme.AccentGold : Theme.AccentCyan);

                var tttIconRect = new Rectangle(30, yOffset + 11, 28, 28);
                DrawTemperThyselfIcon(g, tttIconRect, tttAccent);

                // A blank URL skips the lookup. A null result from GetOrRequest draws no avatar
                // badge; _safeInvalidateCallback is handed over with the request.
                var tttTargetIcon = !string.IsNullOrWhiteSpace(status.TemperThyselfTargetAvatarIconUrl)
                    ? AvatarCacheService.GetOrRequest(status.TemperThyselfTargetAvatarIconUrl, _safeInvalidateCallback, false)
                    : null;
                if (tttTargetIcon != null) {
                    // A 14 px badge overlaps the icon's bottom-right corner and sticks out 3 px
                    // beyond it.
                    var avatarRect = new Rectangle(tttIconRect.Right - 11, tttIconRect.Bottom - 11, 14, 14);
                    var oldTttMode = g.InterpolationMode;
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    using (var path = new GraphicsPath()) {
                        path.AddEllipse(avatarRect);
                        // The previous clip is saved and restored after the avatar is clipped to a
                        // circle, and the interpolation mode is put back. The ring is drawn after
                        // the restore so it is not clipped.
                        using var oldTttClip = g.Clip;
                        g.SetClip(path);
                        g.DrawImage(tttTargetIcon, avatarRect);
                        g.Clip = oldTttClip;
                        g.InterpolationMode = oldTttMode;
                        using var pen = new Pen(tttAccent, 1.2f);
                        g.DrawEllipse(pen, avatarRect);
                    }
                }

                var tttTitleFont = GetCachedFont(9.2f, FontStyle.Bold);
                var tttBadgeFont = GetCachedFont(8.8f, FontStyle.Bold);
                using (var tttTitleBrush = new SolidBrush(Theme.TextPrimary))
                using (var tttBadgeBrush = new SolidBrush(tttAccent))
                {
                    g.DrawString(L.TemperThyselfTitle, tttTitleFont, tttTitleBrush, 66, yOffset + 15);
                    string weekBadge = L.TemperThyselfWeekProgress(status.TemperThyselfCurrentWeek, status.TemperThyselfTotalWeeks);
                    g.DrawString(weekBadge, tttBadgeFont, tttBadgeBrush, new RectangleF(66, yOffset + 15, Width - 96, 18), _sfFar);
                }

                // At least one segment is drawn, which also keeps the width division from dividing
                // by zero.
                int tttDaysTotal = Math.Max(1, status.TemperThyselfWeekDaysRequired);
                int tttBarGap = 4;
                // Segment width is (Width − 60 − 4·(n−1)) / n in integer pixels; Width 400 with 7
                // days gives (340 − 24) / 7 = 45.
                int tttBarWidth = (Width - 60 - tttBarGap * (tttDaysTotal - 1)) / tttDaysTotal;
                int tttBarY = yOffset + 45;
                int tttBarH = 7;
                for (int i = 0; i < tttDaysTotal; i++) {
                    var barRect = new Rectangle(30 + i * (tttBarWidth + tttBarGap), tttBarY, tttBarWidth, tttBarH);
                    // Completed days are gold, and all turn green once the completed count reaches
                    // the segment total; unfilled days use the input background in dark theme or
                    // the subtle border colour otherwise.
                    var barColor = i < status.TemperThyselfWeekDaysCompleted
                        ? (status.TemperThyselfWeekDaysCompleted >= tttDaysTotal ? Theme.AccentGreen : Theme.AccentGold)
                        : (Theme.IsDark ? Theme.BgInput : Theme.BorderSubtle);
                    using var barPath = UiGraphics.RoundedRect(barRect, 3);
                    using var barBrush = new SolidBrush(barColor);
                    g.FillPath(barBrush, barPath);
                }

                // Status text precedence: cycle complete, reward ready, today done, week done,
                // otherwise today pending.
                string tttStatus = status.TemperThyselfCycleCompleted
                    ? L.TemperThyselfCycleComplete
                    : status.TemperThyselfRewardAvailable
                        ? L.TemperThyselfRewardReady
                        : status.TemperThyselfTodayCompleted
                            ? L.TemperThyselfTodayDone
                            : (status.TemperThyselfWeekDaysCompleted >= status.TemperThyselfWeekDaysRequired
                                ? L.TemperThyselfWeekDone
                                : L.TemperThyselfTodayPending);

                // Gold for a waiting reward, green for any completion, amber when highlighted,
                // otherwise secondary.
                var tttSubColor = status.TemperThyselfRewardAvailable
                    ? Theme.AccentGold
                    : (status.TemperThyselfTodayCompleted || status.TemperThyselfCycleCompleted || status.TemperThyselfWeekDaysCompleted >= status.TemperThyselfWeekDaysRequired
                        ? Theme.AccentGreen
                        : (tttHighlight ? Theme.AccentAmber : Theme.TextSecondary));
                // Bold only when a reward is waiting; the same font measures the days text so its
                // reserved width matches what is drawn.
                var tttSubFont = GetCachedFont(8.2f, status.TemperThyselfRewardAvailable ? FontStyle.Bold : FontStyle.Regular);

                using (var tttSubBrush = new SolidBrush(tttSubColor))
                using (var tttDaysBrush = new SolidBrush(Theme.TextSecondary))
                {
                    string tttDaysText = L.TemperThyselfDaysProgress(status.TemperThyselfWeekDaysCompleted, status.TemperThyselfWeekDaysRequired);
                    // The days counter is right-aligned; the status text gets the remaining width
                    // minus an 8 px gap, and never less than 60 px.
                    int tttDaysWidth = (int)Math.Ceiling(g.MeasureString(tttDaysText, tttSubFont).Width) + 8;
                    g.DrawString(tttStatus, tttSubFont, tttSubBrush,
                        new RectangleF(30, yOffset + 58, Math.Max(60, Width - 60 - tttDaysWidth), 17), _sfNearCenterEllipsis);
                    g.DrawString(tttDaysText, tttSubFont, tttDaysBrush,
                        new RectangleF(30, yOffset + 59, Width - 60, 16), _sfFar);
                }

                // Null when no time remains, so the tooltip can leave out the countdown.
                string tttCountdownText = status.TemperThyselfRemainingSeconds > 0
                    ? ResinCalculator.FormatDuration(TimeSpan.FromSeconds(status.TemperThyselfRemainingSeconds))
                    : null;

                string tttTooltip = L.TemperThyselfTooltip(
                    status.TemperThyselfCurrentWeek,
                    status.TemperThyselfTotalWeeks,
                    status.TemperThyselfWeekDaysCompleted,
                    status.TemperThyselfWeekDaysRequired,
                    status.TemperThyselfTodayCompleted,
                    status.TemperThyselfRewardAvailable,
                    status.TemperThyselfCycleCompleted,
                    tttCountdownText);

                _activeHoverTooltips.Add((cardTtt, tttTooltip));

                // 84 px card plus the 10 px gap.
                yOffset += 94;
            }

            // Dispatches 
            var cardExp = new Rectangle(16, yOffset, Width - 32, 142);
            // A fixed 142 px card, tall enough for the header and five 21 px rows.
            DrawCard(g, cardExp);
            
            // A null list is treated as no expeditions.
            var expeds = status.Expeditions ?? new List<ExpeditionInfo>();
            // An expedition counts as finished by its flag or once its finish time has passed; the
            // row loop applies the same test. The count turns green only when it equals
            // MaxExpeditions exactly.
            int finishedCount = expeds.Count(e => e.IsFinished || nowUtc >= e.FinishAtUtc);
            
            var fontExpHeader = GetCachedFont(9.5f, FontStyle.Bold);
            using (var brushExpHeader = new SolidBrush(Theme.TextPrimary))
            using (var brushExpCount = new SolidBrush(finishedCount == status.MaxExpeditions ? Theme.AccentGreen : Theme.AccentCyan))
            {
                g.DrawString(L.Expeditions, fontExpHeader, brushExpHeader, 30, yOffset + 11);
                g.DrawString(L.ExpeditionsReadyCount(finishedCount, status.MaxExpeditions), fontExpHeader, brushExpCount, new RectangleF(30, yOffset + 11, Width - 60, 20), _sfFar);
            }

            var fontExpItem = GetCachedFont(8.5f, FontStyle.Regular);
            if (expeds.Count == 0)
            {
                using (var brushEmptyExp = new SolidBrush(Theme.TextMuted))
                    g.DrawString(L.NoActiveExpeditions, fontExpItem, brushEmptyExp, 30, yOffset + 40);
            }
            else
            {
                // The interpolation mode is saved before the loop and restored after it, so the
                // bicubic avatar scaling does not leak into later drawing.
                var prevMode = g.InterpolationMode;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                // At most five rows, 21 px apart from 34 px into the card; the fifth starts at
                // +118.
                for (int i = 0; i < Math.Min(5, expeds.Count); i++)
                {
                    var ex = expeds[i];
                    int cy = yOffset + 34 + i * 21;
                    bool isDone = ex.IsFinished || nowUtc >= ex.FinishAtUtc;

                    using (var statusBrush = new SolidBrush(isDone ? Theme.AccentGreen : Theme.AccentCyan))
                    {
                        g.FillEllipse(statusBrush, 31, cy + 6, 7, 7);

                        // Compact character avatar between the status dot and text
                        var expedAvatar = AvatarCacheService.GetOrRequest(ex.AvatarSideIconUrl, _safeInvalidateCallback, false);
                        // Text starts at 45 px, or at 70 px when an avatar image is available to
                        // draw at 44 px.
                        int textLeft = 45;
                        if (expedAvatar != null)
                        {
                            g.DrawImage(expedAvatar, new Rectangle(44, cy - 1, 20, 20));
                            textLeft = 70;
                        }

                        var expeditionRemaining = ex.FinishAtUtc - nowUtc;
                        // Clamped so an overdue, unflagged expedition formats a zero duration;
                        // isDone already shows it as completed.
                        if (expeditionRemaining < TimeSpan.Zero) expeditionRemaining = TimeSpan.Zero;
                        string txt = isDone ? L.Completed : ResinCalculator.FormatDuration(expeditionRemaining);

                        // Measure countdown text width so long expedition names cannot
                        // overlap it. The title gets an ellipsis inside the remaining space.
                        var txtWidth = (int)Math.Ceiling(g.MeasureString(txt, fontExpItem).Width) + 8;
                        using var brushItemIdx = new SolidBrush(Theme.TextSecondary);
                        // The index label stops before the measured time text and keeps at least
                        // 40 px; at Width 400, textLeft 70 and a 50 px time it gets 250 px.
                        var titleBounds = new RectangleF(textLeft, cy + 1, Math.Max(40, Width - 30 - textLeft - txtWidth), 18);
                        g.DrawString(L.ExpeditionIndex(i + 1), fontExpItem, brushItemIdx, titleBounds, _sfNearCenterEllipsis);
                        using var brushItemTime = new SolidBrush(isDone ? Theme.AccentGreen : Theme.TextPrimary);
                        // The time is right-aligned across the full row, so it lands in the space
                        // the title left free.
                        g.DrawString(txt, fontExpItem, brushItemTime, new RectangleF(textLeft, cy + 2, Width - 30 - textLeft, 16), _sfFar);
                    }
                }
                g.InterpolationMode = prevMode;
            }

            // The footer shows when the snapshot was fetched, not the paint time used by the
            // empty-state path.
            DrawFooter(g, status.FetchedAtLocal);
        }
    }
}
