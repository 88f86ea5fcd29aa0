/*
 * Draws the theater tab of the dashboard and turns clicks on it back into state changes.
 * DrawTheaterTab resets every hit rectangle, draws the current/previous period buttons, and picks
 * the season from the selected period. It precomputes the content height to size the scroll range,
 * then draws the overview metrics, acts strip, cast grid, battle records, echoes grid and
 * per-round cards inside a clipped viewport shifted by the scroll offset. It records each round
 * card's unscrolled position, which HandleTheaterMouseDown later uses to scroll to a clicked act.
 * Clicks therefore always act on the layout of the most recent paint.
 */
using System.Globalization;
using GenshinImpactMonitor.Models;
using GenshinImpactMonitor.Services;

namespace GenshinImpactMonitor.UI;

public sealed partial class DashboardForm
{
    /// <summary>
    /// Returns true when the click belongs to this tab. The checks run in a fixed order: period
    /// buttons, then the scrollbar track, then the viewport bounds, then act slots. Every rectangle
    /// comes from the last paint, and an empty one never matches.
    /// </summary>
    private bool HandleTheaterMouseDown(Point pt)
    {
        if (_theaterCurrentBtnRect.Contains(pt))
        {
            // Clicking the period that is already active changes nothing but still consumes the
            // click.
            if (_theaterPeriodIndex != 0)
            {
                _theaterPeriodIndex = 0;
                // The other season has a different content height, so the scroll position starts
                // again from the top.
                _theaterScroll.Offset = 0;
                Invalidate();
            }
            return true;
        }
        if (_theaterPrevBtnRect.Contains(pt))
        {
            if (_theaterPeriodIndex != 1)
            {
                _theaterPeriodIndex = 1;
                _theaterScroll.Offset = 0;
                Invalidate();
            }
            return true;
        }

        // The scroll helper reports whether its offset change needs a repaint. This lets a click
        // on the track avoid a redraw when nothing moved.
        if (_theaterScroll.TryHandleTrackMouseDown(pt, this, out var needsRepaint))
        {
            if (needsRepaint)
                Invalidate();
            return true;
        }

        // Clicks outside the clipped content area are passed on. This way a slot scrolled out of
        // view cannot be hit.
        if (!_theaterScroll.ViewportRect.Contains(pt))
            return false;

        for (int r = 0; r < _theaterActSlotRects.Count; r++)
        {
            if (!_theaterActSlotRects[r].IsEmpty && _theaterActSlotRects[r].Contains(pt))
            {
                _theaterSelectedRoundIndex = r;
                // Scroll to this round's detail card
                if (r < _theaterActCardContentOffsets.Count && _theaterScroll.MaxScroll > 0)
                {
                    // Stored offsets are measured from the top of the content at zero scroll, so
                    // the card lands near the top with an 8-pixel margin. For example, an offset
                    // of 600 with MaxScroll 400 clamps to 400. When nothing scrolls, only the
                    // selection changes.
                    _theaterScroll.Offset = Math.Clamp(_theaterActCardContentOffsets[r] - 8, 0, _theaterScroll.MaxScroll);
                }
                Invalidate();
                return true;
            }
        }

        return false;
    }

    private void DrawTheaterTab(Graphics g, AppConfig config, DailyNoteStatus? status,
        RoleCombatSummary? theater, GameRole activeRole, int yOffset)
    {
        // Hit-test state is cleared first, so an early return below leaves no clickable areas from
        // a previous layout.
        _theaterActSlotRects.Clear();
        _theaterActCardContentOffsets.Clear();
        _theaterCurrentBtnRect = Rectangle.Empty;
        _theaterPrevBtnRect = Rectangle.Empty;
        _theaterScroll.ViewportRect = Rectangle.Empty;
        _theaterScroll.TrackRect = Rectangle.Empty;
        _theaterScroll.ThumbRect = Rectangle.Empty;

        if (theater == null)
        {
            // With no summary there is nothing to scroll, and a stale range would leave a working
            // scrollbar behind.
            _theaterScroll.MaxScroll = 0;
            DrawEmptyCard(g, config, activeRole, yOffset);
            return;
        }

        var tabsRect = new Rectangle(16, yOffset, Width - 32, 26);
        DrawCard(g, tabsRect, null, null, 7);

        const int innerMargin = 3;
        const int innerGap = 4;
        // Both buttons share the inner width minus the gap, and the second takes whatever is left.
        // A 401-pixel strip gives 195 pixels to the first and 196 to the second.
        int btnW = (tabsRect.Width - innerMargin * 2 - innerGap) / 2;
        int btnH = tabsRect.Height - innerMargin * 2;

        _theaterCurrentBtnRect = new Rectangle(tabsRect.X + innerMargin, tabsRect.Y + innerMargin, btnW, btnH);
        _theaterPrevBtnRect = new Rectangle(_theaterCurrentBtnRect.Right + innerGap, tabsRect.Y + innerMargin, tabsRect.Width - innerMargin * 2 - btnW - innerGap, btnH);

        DrawSingleTab(g, _theaterCurrentBtnRect, L.TheaterCurrentSeason, _theaterPeriodIndex == 0, _hoveredElement == HoverTarget.TheaterCurrentPeriod, 8.5f);
        DrawSingleTab(g, _theaterPrevBtnRect, L.TheaterPreviousSeason, _theaterPeriodIndex == 1, _hoveredElement == HoverTarget.TheaterPreviousPeriod, 8.5f);

        // The 26-pixel tab strip plus a 6-pixel gap.
        yOffset += 32;

        var envisagedEchoes = theater.EnvisagedEchoes ?? new List<EnvisagedEchoInfo>();

        // Index 0 selects the current season and 1 selects the previous one, matching the two
        // buttons above.
        RoleCombatSeason? season = _theaterPeriodIndex == 0 ? theater.Current : theater.Previous;

        if (season == null)
        {
            _theaterScroll.MaxScroll = 0;
            DrawEmptyCard(g, config, activeRole, yOffset);
            if (envisagedEchoes.Count > 0)
            {
                // Echoes belong to the summary, not to a season, so they are still shown below the
                // empty card when the chosen season is missing.
                DrawEnvisagedEchoesSection(g, envisagedEchoes, yOffset + 128);
            }
            DrawFooter(g, status?.FetchedAtLocal ?? theater.FetchedAtLocal);
            return;
        }

        var rounds = season.Rounds ?? new List<TheaterRoundInfo>();
        var backups = season.BackupAvatars ?? new List<TheaterAvatarInfo>();

        // A different season resets the selection and scroll. For the same season the selection is
        // only clamped: selected 5 with 3 rounds becomes 2.
        if (_theaterLastSeasonId != season.ScheduleId)
        {
            _theaterLastSeasonId = season.ScheduleId;
            _theaterSelectedRoundIndex = 0;
            _theaterScroll.Offset = 0;
        }
        else if (rounds.Count > 0)
        {
            _theaterSelectedRoundIndex = Math.Clamp(_theaterSelectedRoundIndex, 0, rounds.Count - 1);
        }
        else
        {
            _theaterSelectedRoundIndex = 0;
        }

        int yStart = yOffset;
        int bottomReserved = 28;
        // The viewport runs from below the tabs to 28 pixels above the bottom, where the footer
        // sits. It is never shorter than 40 pixels.
        _theaterScroll.ViewportRect = new Rectangle(1, yStart, Width - 2, Math.Max(40, Height - bottomReserved - yStart));

        // Russian formatting uses its own group separator. Otherwise invariant culture renders
        // 12345 with "#,0" as "12,345".
        var culture = L.CurrentLanguage == "ru" ? CultureInfo.GetCultureInfo("ru-RU") : CultureInfo.InvariantCulture;

        // Precalculate total layout height for scrollbar
        int avatarsCount = backups.Count;
        // The cast grid has six avatars per row, each 50 pixels tall. Seven avatars make 2 rows,
        // so 8 + 100 = 108. With no avatars the card is a fixed 54 pixels for the "no records"
        // text.
        int innerAvatarRows = avatarsCount == 0 ? 1 : (int)Math.Ceiling(avatarsCount / 6.0);
        int castCardHeight = avatarsCount == 0 ? 54 : 8 + innerAvatarRows * 50;

        int echoesCount = envisagedEchoes.Count;
        // This must match the height DrawEnvisagedEchoesSection computes, or the scroll range
        // drifts from what is drawn.
        int echoRows = echoesCount == 0 ? 0 : (int)Math.Ceiling(echoesCount / 6.0);
        int echoHeight = echoesCount == 0 ? 0 : 8 + echoRows * 54;

        int totalHeight = 0;
        // These constants mirror the curY steps below. The overview is 18 + 49 + 52 = 119, the
        // acts are 18 + 52 = 70, and the records are 18 + 134 = 152. Change them together.
        totalHeight += 119; // overview header + metric rows
        totalHeight += 70;  // acts strip
        totalHeight += 18 + castCardHeight + 8; // principal cast header + card
        totalHeight += 152; // battle records
        if (echoesCount > 0) totalHeight += 18 + echoHeight + 8;
        if (rounds.Count > 0)
        {
            totalHeight += 18;
            foreach (var r in rounds)
            {
                totalHeight += MeasureTheaterActCardHeight(r) + 8;
            }
        }
        // Bottom padding below the last card.
        totalHeight += 6;

        // A total of 900 in a 500-pixel viewport gives MaxScroll 400. Clamping the offset keeps a
        // shrunken layout from being scrolled past its end.
        _theaterScroll.MaxScroll = Math.Max(0, totalHeight - _theaterScroll.ViewportRect.Height);
        _theaterScroll.Offset = Math.Clamp(_theaterScroll.Offset, 0, _theaterScroll.MaxScroll);

        // Clipping keeps scrolled content off the tabs and footer. The saved state is restored
        // before the scrollbar and footer are drawn.
        var state = g.Save();
        g.SetClip(_theaterScroll.ViewportRect);

        int curY = yStart - _theaterScroll.Offset;
        string rangeLabel = $"{season.StartLocal:dd.MM.yyyy} – {season.EndLocal:dd.MM.yyyy}";
        DrawSectionHeader(g, L.TheaterSectionOverview, curY, rangeLabel);
        curY += 18;

        // Without a run that reached at least one act, the run-dependent values show a dash.
        bool hasRun = season.HasData && season.MaxRoundId > 0;
        // Forced to at least 1, so the "x / total" labels and full-completion comparisons never
        // use zero.
        int slotTotal = Math.Max(1, season.TotalActSlots);

        string maxActStr = hasRun ? L.StatTheaterAct(season.MaxRoundId) : "—";
        string diffName = season.DifficultyId > 0 ? L.TheaterDifficultyName(season.DifficultyId) : L.TheaterBestAct;
        string starsStr = $"★ {season.StarsEarned} / {slotTotal}";
        string flowersStr = hasRun ? season.CoinNum.ToString("#,0", culture) : "—";
        string bonusStr = hasRun ? season.AvatarBonusNum.ToString() : "—";
        string borrowStr = hasRun ? season.FriendSupportCount.ToString("#,0", culture) : "—";

        // Reaching the last slot turns the act value cyan. The stars value turns gold only when
        // all are earned with a run, and amber for any partial count.
        Color actValueColor = hasRun && season.MaxRoundId >= slotTotal ? Theme.AccentCyan : hasRun ? Theme.TextPrimary : Theme.TextSecondary;
        Color starsValueColor = hasRun && season.StarsEarned >= slotTotal ? Theme.AccentGold : season.StarsEarned > 0 ? Theme.AccentAmber : Theme.TextSecondary;
        Color borrowValueColor = hasRun && season.FriendSupportCount > 0 ? Theme.AccentCyan : Theme.TextPrimary;

        // The third, arcana metric appears when any arcana count exists or the difficulty id is 5.
        if (season.TarotFinishedCount > 0 || season.TarotTotalCount > 0 || season.DifficultyId == 5)
        {
            // An unknown total falls back to at least 2. For example, 3 finished with total 0
            // shows "3 / 3" in gold, and 0 finished on difficulty 5 shows "0 / 2".
            int tarotTotal = season.TarotTotalCount > 0 ? season.TarotTotalCount : Math.Max(2, season.TarotFinishedCount);
            string tarotStr = $"✦ {season.TarotFinishedCount} / {tarotTotal}";
            Color tarotColor = season.TarotFinishedCount >= tarotTotal ? Theme.AccentGold : season.TarotFinishedCount > 0 ? Theme.AccentCyan : Theme.TextSecondary;
            DrawMetricGridRow(g, curY, 44, new (string Value, string Label, Color Color, Action<Graphics, Rectangle>? IconDrawer)[]
            {
                (maxActStr, diffName, actValueColor, null),
                (starsStr, L.TheaterStellas, starsValueColor, null),
                (tarotStr, L.TheaterArcanaChallenges, tarotColor, null)
            });
        }
        else
        {
            DrawMetricGridRow(g, curY, 44, new (string Value, string Label, Color Color, Action<Graphics, Rectangle>? IconDrawer)[]
            {
                (maxActStr, diffName, actValueColor, null),
                (starsStr, L.TheaterStellas, starsValueColor, null)
            });
        }
        // Each metric row is 44 pixels tall. The first is followed by a 5-pixel gap and the second
        // by an 8-pixel gap.
        curY += 49;

        DrawMetricGridRow(g, curY, 44, new (string Value, string Label, Color Color, Action<Graphics, Rectangle>? IconDrawer)[]
        {
            (flowersStr, L.TheaterFlowersSpent, Theme.TextPrimary, DrawFantasiaFlowerIcon),
            (bonusStr, L.TheaterSupportingCast, Theme.TextPrimary, null),
            (borrowStr, L.TheaterBorrowedByFriends, borrowValueColor, null)
        });
        curY += 52;

        // Acts header
        DrawSectionHeader(g, L.TheaterSectionActs, curY, $"{season.StarsEarned} / {slotTotal}");
        curY += 18;

        var actsRect = new Rectangle(16, curY, Width - 32, 44);
        DrawCard(g, actsRect);
        DrawTheaterActsStrip(g, actsRect, season);
        curY += 52;

        // Principal cast
        int avatarCount = backups.Count;
        // The header count stays blank when there are no avatars.
        string rosterCountLabel = avatarCount > 0 ? $"{avatarCount}" : "";
        DrawSectionHeader(g, L.TheaterSectionPrincipalCast, curY, rosterCountLabel);
        curY += 18;

        var castRect = new Rectangle(16, curY, Width - 32, castCardHeight);
        DrawCard(g, castRect);

        if (avatarCount == 0)
        {
            using var emptyBrush = new SolidBrush(Theme.TextMuted);
            g.DrawString(L.TheaterNoRecords, GetCachedFont(8.5f), emptyBrush, castRect, _sfCenter);
        }
        else
        {
            // The six columns split the card width minus 8-pixel padding on each side. Each
            // 31-pixel icon is centred in its column, with a 14-pixel label under it.
            int avatarW = (castRect.Width - 16) / 6;
            // Interpolation is switched only for the avatar images and restored after the loop.
            var oldInterp = g.InterpolationMode;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            var roleFont = GetCachedFont(6.9f, FontStyle.Bold);
            for (int i = 0; i < avatarCount; i++)
            {
                var avatar = backups[i];
                int row = i / 6;
                int col = i % 6;
                int x = castRect.X + 8 + col * avatarW;
                int rowY = castRect.Y + 5 + row * 50;
                int avatarX = x + (avatarW - 31) / 2;

                var avatarIconRect = new Rectangle(avatarX, rowY, 31, 31);
                DrawCharacterMiniAvatar(g, avatarIconRect, avatar.AvatarIconUrl, avatar.Rarity);

                // Avatar types 2 and 3 get their own short labels and accent colours. Any other
                // type shows its level, or its one-based position when the level is not positive.
                string levelStr = avatar.AvatarType switch
                {
                    2 => L.TheaterTrialShort,
                    3 => L.TheaterSupportShort,
                    _ => avatar.Level > 0 ? L.CharacterLevelShort(avatar.Level) : $"#{i + 1}",
                };
                Color levelColor = avatar.AvatarType switch
                {
                    2 => Theme.AccentAmber,
                    3 => Theme.AccentCyan,
                    _ => Theme.TextSecondary,
                };
                using var levelBrush = new SolidBrush(levelColor);
                var levelRect = new RectangleF(x, rowY + 32, avatarW, 14);
                g.DrawString(levelStr, roleFont, levelBrush, levelRect, _sfCenterEllipsis);
            }
            g.InterpolationMode = oldInterp;
        }
        curY += castCardHeight + 8;

        // Battle records
        DrawSectionHeader(g, L.TheaterSectionRecords, curY);
        curY += 18;
        var recordsRect = new Rectangle(16, curY, Width - 32, 126);
        DrawCard(g, recordsRect);
        var mergedRecords = new (string Label, AbyssAvatarRank? Rank)[]
        {
            (L.AbyssRecordStrongestStrike, season.DamageRank),
            (L.AbyssRecordMostDefeats, season.DefeatRank),
            (L.AbyssRecordMostDamageTaken, season.TakeDamageRank),
            (L.TheaterRecordFastestAct, season.FastestActRank),
        };
        // The callback overrides only row 3, the fastest act, formatting its value as seconds or a
        // dash when not positive. It returns null for every other row.
        DrawBattleRecordsList(
            g,
            recordsRect,
            mergedRecords,
            rowIdx => rowIdx == 3 && season.FastestActRank is not null
                ? season.FastestActRank.Value > 0 ? L.TheaterSecondsShort(season.FastestActRank.Value) : "—"
                : null);
        // The 126-pixel card plus an 8-pixel gap.
        curY += 134;

        // Envisaged Echoes
        if (echoesCount > 0)
        {
            // The section returns the y just below itself, including its trailing gap.
            curY = DrawEnvisagedEchoesSection(g, envisagedEchoes, curY);
        }

        // Act chronicle
        if (rounds.Count > 0)
        {
            int tarotCount = rounds.Count(r => r.IsTarot);
            // When total time is unknown, the header shows rounds played against slots plus arcana
            // rounds. For example, 8 rounds, 10 slots and 2 arcana rounds give "8 / 12".
            string chronicleMeta = season.TotalUseTimeSeconds > 0
                ? $"{L.TheaterRecordTotalTime}: {FormatTheaterTotalTime(season.TotalUseTimeSeconds)}"
                : $"{rounds.Count} / {slotTotal + tarotCount}";

            DrawSectionHeader(g, L.TheaterSectionActChronicle, curY, chronicleMeta);
            curY += 18;

            int runningArcanaIndex = 0;

            for (int i = 0; i < rounds.Count; i++)
            {
                var round = rounds[i];
                // Counts arcana rounds seen so far, so the first arcana round is passed as 1.
                if (round.IsTarot) runningArcanaIndex++;

                int cardH = MeasureTheaterActCardHeight(round);

                bool isSel = i == _theaterSelectedRoundIndex;
                var cardRect = new Rectangle(16, curY, Width - 32, cardH);

                // Adding back the scroll offset makes the stored value independent of the current
                // scroll. For example, yStart 100, curY 250 and offset 300 store 450.
                int contentOffset = (curY + _theaterScroll.Offset) - yStart;
                _theaterActCardContentOffsets.Add(contentOffset);

                // Only the selected card gets a border: gold if its medal was earned, cyan
                // otherwise.
                DrawCard(g, cardRect, border: isSel ? (round.IsGetMedal ? Theme.AccentGold : Theme.AccentCyan) : null);
                DrawFullTheaterActCard(g, cardRect, season, round, i, runningArcanaIndex);
                curY += cardH + 8;
            }
        }

        // Restored before the scrollbar so the bar is not clipped by the viewport.
        g.Restore(state);
        DrawScrollbar(g, _theaterScroll, totalHeight);
        DrawFooter(g, status?.FetchedAtLocal ?? theater.FetchedAtLocal);
    }

    /// <summary>
    /// Blank text registers nothing. Bounds are cut to the viewport when one is set, so a partly
    /// scrolled cell reacts only where visible and a fully hidden cell registers nothing.
    /// </summary>
    private void RegisterTheaterTooltip(Rectangle bounds, string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return;

        var visibleBounds = _theaterScroll.ViewportRect.IsEmpty
            ? bounds
            : Rectangle.Intersect(bounds, _theaterScroll.ViewportRect);

        if (visibleBounds.IsEmpty)
            return;

        _activeHoverTooltips.Add((visibleBounds, text));
    }

    /// <summary>
    /// Draws the header with the completed count, then a six-column grid of 54-pixel rows. Returns
    /// the y after the card plus an 8-pixel gap. Its height formula is repeated in the
    /// precalculation in DrawTheaterTab.
    /// </summary>
    private int DrawEnvisagedEchoesSection(Graphics g, List<EnvisagedEchoInfo> echoes, int curY)
    {
        int completedCount = echoes.Count(e => e.IsCompleted);
        DrawSectionHeader(g, L.TheaterSectionEnvisagedEchoes, curY, $"{completedCount} / {echoes.Count}");
        curY += 18;

        int rows = (int)Math.Ceiling(echoes.Count / 6.0);
        int cardH = 8 + rows * 54;
        var cardRect = new Rectangle(16, curY, Width - 32, cardH);
        DrawCard(g, cardRect);

        int cellW = (cardRect.Width - 16) / 6;
        var oldInterp = g.InterpolationMode;
        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
        var echoStatusFont = GetCachedFont(6.8f, FontStyle.Bold);
        // The translucent overlay dims echoes that are not completed, with an alpha and base
        // colour chosen per theme.
        using var dimBrush = new SolidBrush(Theme.IsDark ? Color.FromArgb(105, 16, 19, 26) : Color.FromArgb(115, Theme.BgMain));
        using var completedPen = new Pen(Theme.AccentGold, 1.5f);
        using var unlockedPen = new Pen(Theme.AccentCyan, 1.15f);

        for (int i = 0; i < echoes.Count; i++)
        {
            var echo = echoes[i];
            int row = i / 6;
            int col = i % 6;
            int x = cardRect.X + 8 + col * cellW;
            int rowY = cardRect.Y + 4 + row * 54;
            int avatarX = x + (cellW - 36) / 2;

            var avatarIconRect = new Rectangle(avatarX, rowY, 36, 36);
            DrawCharacterMiniAvatar(g, avatarIconRect, echo.AvatarIconUrl, echo.Rarity);

            // Completed echoes get a gold ring. The others are dimmed, and unlocked ones also get
            // a cyan ring.
            if (echo.IsCompleted)
            {
                g.DrawEllipse(completedPen, avatarIconRect);
            }
            else
            {
                g.FillEllipse(dimBrush, avatarIconRect);
                if (echo.IsUnlocked)
                {
                    g.DrawEllipse(unlockedPen, avatarIconRect);
                }
            }

            string statusStr;
            Color statusColor;
            if (echo.IsCompleted)
            {
                statusStr = "✓";
                statusColor = Theme.AccentGold;
            }
            else if (echo.IsUnlocked)
            {
                statusStr = L.TheaterEchoOpenShort;
                statusColor = Theme.AccentCyan;
            }
            else if (echo.Level > 0)
            {
                // Below level 90 the level is shown. At 90 or above the fetter value is shown
                // after a heart.
                statusStr = echo.Level < 90 ? L.CharacterLevelShort(echo.Level) : $"♥ {echo.Fetter}";
                statusColor = Theme.TextSecondary;
            }
            else
            {
                statusStr = "—";
                statusColor = Theme.TextMuted;
            }

            using var statusBrush = new SolidBrush(statusColor);
            var statusRectF = new RectangleF(x, rowY + 36 + 1, cellW, 14);
            g.DrawString(statusStr, echoStatusFont, statusBrush, statusRectF, _sfCenterEllipsis);

            string tooltip = L.TheaterEchoTooltip(echo);
            // The tooltip area covers the icon and the status line beneath it.
            RegisterTheaterTooltip(new Rectangle(x, rowY, cellW, 51), tooltip);
        }

        g.InterpolationMode = oldInterp;
        return curY + cardH + 8;
    }

    /// <summary>
    /// Looks up the icon only once: an embedded resource ending in the file name first, then the
    /// file beside the executable. Load errors are swallowed, and the drawn flower is used instead.
    /// </summary>
    private void DrawFantasiaFlowerIcon(Graphics g, Rectangle rect)
    {
        // Embedded resource or file asset: Icons/flower-icon.png.
        if (!_customFlowerIconChecked)
        {
            // Set before loading, so a missing or broken asset is not looked for again on every
            // paint.
            _customFlowerIconChecked = true;
            var asm = typeof(DashboardForm).Assembly;
            var resName = asm.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("flower-icon.png", StringComparison.OrdinalIgnoreCase));
            if (resName != null)
            {
                try
                {
                    var s = asm.GetManifestResourceStream(resName);
                    if (s != null)
                    {
                        // GDI+ needs the source stream to stay open for the image's lifetime, so
                        // the stream is kept in a field.
                        _flowerIconStream = s;
                        _customFlowerIcon = Image.FromStream(s);
                    }
                }
                catch { /* ignore */ }
            }
            if (_customFlowerIcon is null)
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Icons", "flower-icon.png");
                if (File.Exists(file))
                {
                    try
                    {
                        var bytes = File.ReadAllBytes(file);
                        // Reading the bytes into memory means the image does not hold the file
                        // open.
                        var ms = new MemoryStream(bytes);
                        _flowerIconStream = ms;
                        _customFlowerIcon = Image.FromStream(ms);
                    }
                    catch { /* ignore */ }
                }
            }
        }

        if (_customFlowerIcon is not null)
        {
            var oldInterp = g.InterpolationMode;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.DrawImage(_customFlowerIcon, rect);
            g.InterpolationMode = oldInterp;
            return;
        }

        // Fallback: drawn five-petal flower.
        float cx = rect.X + rect.Width / 2f;
        float cy = rect.Y + rect.Height / 2f;
        float radius = Math.Min(rect.Width, rect.Height) / 2f;
        using var petalBrush = new SolidBrush(Color.FromArgb(238, 108, 168));
        using var petalPen = new Pen(Color.FromArgb(195, 74, 132), 0.8f);
        for (int i = 0; i < 5; i++)
        {
            // Five petals at 72-degree steps, starting straight up at -90 degrees. Each petal sits
            // 0.44 of the radius from the centre with radius 0.42, so neighbours overlap. A
            // 0.34-radius gold disc covers the middle.
            double angle = (-90 + i * 72) * Math.PI / 180.0;
            float px = cx + (float)(Math.Cos(angle) * radius * 0.44);
            float py = cy + (float)(Math.Sin(angle) * radius * 0.44);
            float pr = radius * 0.42f;
            var petalRect = new RectangleF(px - pr, py - pr, pr * 2, pr * 2);
            g.FillEllipse(petalBrush, petalRect);
            g.DrawEllipse(petalPen, petalRect);
        }
        float cr = radius * 0.34f;
        var centerRect = new RectangleF(cx - cr, cy - cr, cr * 2, cr * 2);
        using var centerBrush = new SolidBrush(Theme.AccentGold);
        g.FillEllipse(centerBrush, centerRect);
    }

    /// <summary>
    /// The height is a 24-pixel header plus a 46-pixel base. Each non-empty list adds a 16-pixel
    /// title, up to 3, 4 or 3 rows of 18, and 4 pixels of padding. With no lists, 18 pixels are
    /// added, then 4 at the end. Five enemies and two buffs give 70 + 74 + 56 + 4 = 204.
    /// </summary>
    private static int MeasureTheaterActCardHeight(TheaterRoundInfo round)
    {
        int h = 24;
        h += 46;
        int enemies = round.Enemies?.Count ?? 0;
        int buffs = round.Buffs?.Count ?? 0;
        int choices = round.ChoiceCards?.Count ?? 0;
        if (enemies > 0) h += 16 + Math.Min(3, enemies) * 18 + 4;
        if (buffs > 0) h += 16 + Math.Min(4, buffs) * 18 + 4;
        if (choices > 0) h += 16 + Math.Min(3, choices) * 18 + 4;
        if (enemies == 0 && buffs == 0 && choices == 0) h += 18;
        return h + 4;
    }
}
