/*
 * Draws the dashboard's shared pieces and manages the window around them. The constructor stores
 * the host's data and action callbacks, sets up a borderless, double-buffered window that is
 * hidden from the taskbar, and starts two timers. Fonts and StringFormat objects are created once,
 * reused by every drawing helper, and released in Dispose. Icons come from AvatarCacheService, and
 * RequestSafeInvalidate repaints the window on the UI thread once a loaded image is ready. Public
 * setters and tab switches call UpdateWindowHeight before Invalidate, so the window is resized for
 * the new content before it paints.
 */
using System.Drawing.Drawing2D;
using System.Globalization;
using Microsoft.Web.WebView2.WinForms;
using GenshinImpactMonitor.Models;
using GenshinImpactMonitor.Services;

namespace GenshinImpactMonitor.UI;

public sealed partial class DashboardForm : Form
{
  /// <summary>
  /// Lays out one chamber card from top to bottom, using contentY as a running cursor: a title with
  /// stars, an optional completion time, then each battle's half label, an avatar row and up to
  /// three monster rows. It draws downward from card.Y and never checks card.Height.
  /// </summary>
  void DrawAbyssChamberCard(Graphics g, Rectangle card, int floorIndex, AbyssChamberInfo chamber)
  {
    string chamberTitle = L.AbyssChamberTitle(chamber.ChamberIndex, floorIndex);
    List<AbyssBattleInfo> battles = chamber.Battles ?? [];
    Font titleFont = GetCachedFont(8.4f, FontStyle.Bold);
    using (SolidBrush titleBrush = new(Theme.TextPrimary))
    {
      using SolidBrush starBrush = new(Theme.AccentGold);
      using SolidBrush emptyStarBrush = new(Theme.TextMuted);
      g.DrawString(chamberTitle, titleFont, titleBrush, card.X + 10f, card.Y + 5f);
      // Stars begin 2px after the title's measured width, because the title itself starts at X+10.
      float starX = card.X + 12 + g.MeasureString(chamberTitle, titleFont).Width;
      // Each star advances by its typographic width plus 1.5px, but never by less than 11px.
      float starStep = Math.Max(11f, g.MeasureString("★", titleFont, PointF.Empty, _sfTypographicLeftCenter).Width + 1.5f);
      // At least three star slots are always drawn; slots past chamber.Stars are hollow. For
      // example, Stars=2 and MaxStars=0 gives ★★☆.
      int maxStars = Math.Max(3, chamber.MaxStars);
      for(int i = 0; i < maxStars; i++)
      {
        bool filled = i < chamber.Stars;
        string star = filled ? "★" : "☆";
        g.DrawString(star, titleFont, filled ? starBrush : emptyStarBrush, starX, card.Y + 5f);
        starX += starStep;
      }
    }
    // Uses the first battle that has a timestamp; when no battle has one, no date is shown.
    DateTime? completedAtLocal = battles.Select(b => b.TimestampLocal).FirstOrDefault(t => t != null);
    if (completedAtLocal is DateTime completedAt)
    {
      using SolidBrush mutedBrush = new(Theme.TextMuted);
      Font dateFont = GetCachedFont(7.3f, FontStyle.Regular);
      // _sfFar right-aligns the date inside a rectangle inset 10px on each side, so it sits on the
      // title line at the card's right edge.
      g.DrawString(completedAt.ToString("dd.MM HH:mm"), dateFont, mutedBrush, new RectangleF(card.X + 10f, card.Y + 6f, card.Width - 20f, 15f), _sfFar);
    }
    int contentY = card.Y + 25;
    using Pen separatorPen = new(Theme.BorderSubtle, 1f);
    g.DrawLine(separatorPen, card.X + 10, contentY - 2, card.Right - 10, contentY - 2);
    // Icons are scaled with nearest-neighbor sampling for this whole card; the previous mode is
    // restored at the end.
    InterpolationMode prev = g.InterpolationMode;
    g.InterpolationMode = InterpolationMode.NearestNeighbor;
    // Splits the inner width into four equal slots. For a 220px card this gives (220-20)/4 = 50px
    // per slot, and a 28px avatar is centered with a (50-28)/2 = 11px offset.
    int avatarSlotW = (card.Width - 20) / 4;
    Font smallFont = GetCachedFont(6.8f, FontStyle.Bold);
    using SolidBrush labelBrush = new(Theme.TextSecondary);
    for (int bi = 0; bi < battles.Count; bi++)
    {
      AbyssBattleInfo battle = battles[bi];
      // The separator and its 6px gap go only between battles, never above the first one.
      if (bi > 0)
      {
        g.DrawLine(separatorPen, card.X + 10, contentY + 2, card.Right - 10, contentY + 2);
        contentY += 6;
      }
      string halfLabel = L.AbyssHalfLabel(battle.HalfIndex);
      DrawActSubSectionTitle(g, card.X + 10, contentY, halfLabel);
      contentY += 14;
      List<AbyssBattleAvatarInfo> avatars = battle.Avatars ?? [];
      // Only the first four avatars are drawn; any extra ones are ignored.
      for(int i = 0; i < avatars.Count && i < 4; i++)
      {
        AbyssBattleAvatarInfo avatar = avatars[i];
        int slotX = card.X + 10 + i * avatarSlotW;
        int avatarX = slotX + (avatarSlotW - 28) / 2;
        Rectangle avatarRect = new(avatarX, contentY + 1, 28, 28);
        DrawCharacterMiniAvatar(g, avatarRect, avatar.AvatarIconUrl, avatar.Rarity);
        // A level caption is drawn only for a positive level.
        if (avatar.Level > 0)
        {
          RectangleF levelRect = new(slotX, contentY + 30, avatarSlotW, 13);
          g.DrawString(L.CharacterLevelShort(avatar.Level), smallFont, labelBrush, levelRect, _sfCenter);
        }
      }
      // Reserves 45px for the avatar row whether or not it has avatars: the avatar spans 1–29px
      // and the 13px level caption starts at +30.
      contentY += 45;
      List<AbyssMonsterInfo> monsters = battle.Monsters ?? [];
      if(monsters.Count > 0)
      {
        // Shows at most three monster rows. With more than three, the last shown row becomes a
        // summary row.
        int monstersToShow = Math.Min(3, monsters.Count);
        int overflowIndex = monstersToShow - 1;
        for(int i = 0; i < monstersToShow; i++)
        {
          AbyssMonsterInfo monster = monsters[i];
          Rectangle monsterRow = new(card.X + 10, contentY, card.Width - 20, 17);
          string monsterTooltip = monster.Level > 0 ? $"{monster.Name} ({L.CharacterLevelShort(monster.Level)})" : monster.Name;
          // On the summary row the name gains "(+n)", where n is the number of monsters not shown.
          // With 5 monsters the third row reads "Name (+2)".
          string monsterName = monsters.Count > 3 && i == overflowIndex ?
            $"{monster.Name} (+{monsters.Count - monstersToShow})" :
            monster.Name;
          if (monsters.Count > 3 && i == overflowIndex)
          {
            // The summary row's tooltip lists the third monster and every monster after it, each
            // with its level when positive.
            monsterTooltip = string.Join(", ", monsters
              .Skip(overflowIndex)
              .Select(x => x.Level > 0 ? $"{x.Name} ({L.CharacterLevelShort(x.Level)})" : x.Name));
          }
          // Each row rectangle gets its own hover text, so a name cut short by the row width can
          // still be read in full.
          RegisterAbyssTooltip(monsterRow, monsterTooltip);
          // The level column stays blank on the summary row, because its tooltip covers several
          // monsters.
          string monsterLevel = monster.Level > 0 && !(monsters.Count > 3 && i == overflowIndex) ?
            L.CharacterLevelShort(monster.Level) :
            "";
          DrawActItemRow(g, monsterRow, monster.IconUrl, monsterName, monsterLevel, Theme.TextPrimary, Theme.TextSecondary);
          contentY += 18;
        }
        // The extra 2px gap is added only when monster rows were drawn.
        contentY += 2;
      }
    }
    g.InterpolationMode = prev;
  }
  /// <summary>
  /// When true, UpdateWindowHeight moves Top by the change in height, so the window grows or
  /// shrinks upward.
  /// </summary>
  public bool HasBeenPositioned { get; set; }
  /// <summary>
  /// Holds Environment.TickCount, in milliseconds, taken at the most recent deactivation.
  /// </summary>
  public long LastDeactivatedTick { get; private set; }

  protected override void OnDeactivate(EventArgs e)
  {
    base.OnDeactivate(e);
    LastDeactivatedTick = Environment.TickCount;
    // The dashboard hides on focus loss only when the config asks for it, and stays open while a
    // character selection is in progress.
    if (_getConfig().HideDashboardOnDeactivate && Visible && !_isSelectingCharacter) Hide();
  }

  // --- Spiral Abyss state ---
  int _abyssSelectedFloorNumber = 12;
  /// <summary>
  /// -1 means no floor slot is hovered.
  /// </summary>
  int _abyssHoveredFloorSlot = -1;
  readonly TabScrollState _abyssScroll = new();
  readonly List<(Rectangle Rect, int Floor)> _abyssFloorSlotRects = [];
  readonly Dictionary<int, int> _abyssFloorContentOffsets = [];
  readonly FloatingTooltipPopup _floatingTooltip = new();
  /// <summary>
  /// Fonts are keyed by exact size and style, and each font lives until Dispose.
  /// </summary>
  readonly Dictionary<(float Size, FontStyle Style), Font> _fontCache = [];
  readonly StringFormat _sfCenter = new() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
  readonly StringFormat _sfCenterEllipsis = new() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap };
  readonly StringFormat _sfNearCenterEllipsis = new() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap };
  readonly StringFormat _sfFar = new() { Alignment = StringAlignment.Far };
  readonly StringFormat _sfFarCenter = new() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center };
  /// <summary>
  /// Built on GenericTypographic so measuring leaves out GDI+'s default padding; the star spacing
  /// above depends on this.
  /// </summary>
  readonly StringFormat _sfTypographicLeftCenter = new StringFormat(StringFormat.GenericTypographic) { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap };
  /// <summary>
  /// Empty means no floating tooltip is shown; it is cleared when the form hides or the tab
  /// changes.
  /// </summary>
  string _lastToolTipText = "";
  readonly List<(Rectangle Rect, string Text)> _activeHoverTooltips = [];
  /// <summary>
  /// Holds one rectangle per entry in TabDefinitions.
  /// </summary>
  readonly Rectangle[] _tabRects = new Rectangle[TabDefinitions.Length];
  readonly TabScrollState _eventCalendarScroll = new();
  readonly List<(Rectangle Rect, string Url)> _eventCardClickTargets = [];
  /// <summary>
  /// -1 means no event card is hovered.
  /// </summary>
  int _eventHoveredCardIndex = -1;
  readonly TabScrollState _onslaughtScroll = new();
  int _theaterHoveredActSlot = -1;
  readonly TabScrollState _theaterScroll = new();
  readonly List<Rectangle> _theaterActSlotRects = [];
  readonly List<int> _theaterActCardContentOffsets = [];

  /// <summary>
  /// The first eight callbacks are required. The rest are optional and are stored as null when the
  /// host leaves them out.
  /// </summary>
  public DashboardForm(
    Func<Task> onRefreshRequested,
    Action onSettingsRequested,
    Func<string, Task> onSwitchRoleRequested,
    Func<Task<List<GameRole>>> onDiscoverRolesRequested,
    Func<AppConfig> getConfig,
    Func<DailyNoteStatus> getStatus,
    Func<AccountStats> getStats,
    Func<string> getCheckInStatus,
    Func<Task>? onClaimCheckInRequested = null,
    Func<bool>? canClaimCheckIn = null,
    Func<string>? getCheckInReward = null,
    Func<string>? getCheckInRewardIconUrl = null,
    Func<SpiralAbyssSummary>? getAbyss = null,
    Func<RoleCombatSummary>? getTheater = null,
    Func<HardChallengeSummary>? getHardChallenge = null,
    Func<int>? getCheckInMissedDays = null,
    Func<bool>? canMakeUpCheckIn = null,
    Func<string>? getCheckInTooltip = null,
    Func<EventCalendarSummary>? getEventCalendar = null,
    Action? onSwitchAccountRequested = null)
  {
    _onRefreshRequested = onRefreshRequested;
    _onSettingsRequested = onSettingsRequested;
    _onSwitchRoleRequested = onSwitchRoleRequested;
    _onDiscoverRolesRequested = onDiscoverRolesRequested;
    _getConfig = getConfig;
    _getStatus = getStatus;
    _getStats = getStats;
    _getAbyss = getAbyss;
    _getTheater = getTheater;
    _getHardChallenge = getHardChallenge;
    _getEventCalendar = getEventCalendar;
    _getCheckInStatus = getCheckInStatus;
    _getCheckInReward = getCheckInReward;
    _getCheckInRewardIconUrl = getCheckInRewardIconUrl;
    _onClaimCheckInRequested = onClaimCheckInRequested;
    _canClaimCheckIn = canClaimCheckIn;
    _getCheckInMissedDays = getCheckInMissedDays;
    _canMakeUpCheckIn = canMakeUpCheckIn;
    _getCheckInTooltip = getCheckInTooltip;
    _onSwitchAccountRequested = onSwitchAccountRequested;
    // The method group is stored once, so every image request receives the same delegate instance.
    _safeInvalidateCallback = RequestSafeInvalidate;
    _ownedIcon = SystemIntegration.GetAppIcon();

    Text = L.AppTitle;
    Icon = _ownedIcon;
    FormBorderStyle = FormBorderStyle.None;
    StartPosition = FormStartPosition.Manual;
    // The starting height equals the overview base that UpdateWindowHeight uses when no extra
    // cards or errors are shown.
    Size = new Size(DefaultWindowWidth, 668);
    BackColor = Theme.BgMain;
    DoubleBuffered = true;
    ShowInTaskbar = false;

    // A one-shot 1.5s timer: on its first tick it stops itself, clears the copied-UID flag and
    // repaints.
    _copyFeedbackTimer = new System.Windows.Forms.Timer { Interval = 1500 };
    _copyFeedbackTimer.Tick += (_, _) =>
    {
      _copyFeedbackTimer.Stop();
      _uidCopiedRecently = false;
      Invalidate();
    };

    // Repaints once a second only while the form is visible, tab 0 is active and at least one
    // countdown is still running, so nothing is redrawn when nothing changes.
    _liveCountdownTimer = new System.Windows.Forms.Timer { Interval = 1000 };
    _liveCountdownTimer.Tick += (_, _) =>
    {
      if (Visible && _activeTab == 0 && HasActiveResourceCountdowns())
        Invalidate();
    };

    // On show, it starts the countdown timer, resizes for current data and repaints. On hide, it
    // stops the timer, drops tooltip state and clears the avatar memory cache, so images are
    // requested again on the next show.
    VisibleChanged += (_, _) =>
    {
      if (Visible)
      {
        _liveCountdownTimer.Start();
        UpdateWindowHeight();
        Invalidate();
        return;
      }
      _liveCountdownTimer.Stop();
      _lastToolTipText = "";
      _floatingTooltip.HideTooltip();
      AvatarCacheService.ClearMemoryCache();
    };
  }

  /// <summary>
  /// Returns a shared Segoe UI instance for each size and style pair. Callers must not dispose it.
  /// Sizes such as 8.4f and 8.5f are separate entries.
  /// </summary>
  Font GetCachedFont(float size, FontStyle style = FontStyle.Regular)
  {
    var key = (size, style);
    if (!_fontCache.TryGetValue(key, out Font? font))
    {
      font = new Font("Segoe UI", size, style);
      _fontCache[key] = font;
    }
    return font;
  }

  /// <summary>
  /// Image loads can finish on another thread, so the repaint is queued on the UI thread. Nothing
  /// happens if the form is disposed or its handle does not exist yet.
  /// </summary>
  void RequestSafeInvalidate()
  {
    if (IsDisposed || !IsHandleCreated) return;
    if (InvokeRequired)
    {
      try
      {
        BeginInvoke(new Action(Invalidate));
      }
      catch
      {
        // The window may be closing while an image finishes loading.
      }
      return;
    }
    Invalidate();
  }

  /// <summary>
  /// Returns true when resin is below its cap with a future full time, when an obtained transformer
  /// is not yet ready with a future ready time, or when any unfinished expedition ends in the
  /// future. A null status gives false.
  /// </summary>
  bool HasActiveResourceCountdowns()
  {
    DailyNoteStatus? status = _getStatus();
    if (status == null) return false;
    DateTime now = DateTime.UtcNow;
    if (status.CurrentResin < status.MaxResin && status.ResinFullAtUtc > now) return true;
    if (status.TransformerObtained && !status.TransformerReached && status.TransformerReadyAtUtc > now) return true;
    for (int i = 0; i < status.Expeditions.Count; i++)
    {
      ExpeditionInfo expedition = status.Expeditions[i];
      if (!expedition.IsFinished && expedition.FinishAtUtc > now) return true;
    }
    return false;
  }

  /// <summary>
  /// Owned timers, the tooltip popup, cached fonts, string formats and the icon are released only
  /// when disposing is true.
  /// </summary>
  protected override void Dispose(bool disposing)
  {
    base.Dispose(disposing);
    if (disposing)
    {
      _liveCountdownTimer.Dispose();
      _copyFeedbackTimer.Dispose();
      _floatingTooltip.Dispose();
      foreach (Font font in _fontCache.Values)
        font.Dispose();
      _fontCache.Clear();
      _sfCenter.Dispose();
      _sfCenterEllipsis.Dispose();
      _sfNearCenterEllipsis.Dispose();
      _sfFar.Dispose();
      _sfFarCenter.Dispose();
      _sfTypographicLeftCenter.Dispose();
      _ownedIcon?.Dispose();
    }
  }

  /// <summary>
  /// Any exception from the DWM call is swallowed, so the title-bar theme below is still applied.
  /// </summary>
  protected override void OnHandleCreated(EventArgs e)
  {
    base.OnHandleCreated(e);
    try
    {
      // Rounded window corners on Windows 11.
      int cornerPreference = 2;
      DwmSetWindowAttribute(Handle, 33, ref cornerPreference, sizeof(int));
    }
    catch
    {
    }
    SystemIntegration.ApplyWindowTitleBarTheme(Handle, Theme.IsDark);
  }

  /// <summary>
  /// Without a handle, the title bar is themed later by OnHandleCreated.
  /// </summary>
  public void ApplyTheme()
  {
    BackColor = Theme.BgMain;
    if (IsHandleCreated)
      SystemIntegration.ApplyWindowTitleBarTheme(Handle, Theme.IsDark);
    Invalidate();
  }

  public void RefreshView()
  {
    UpdateWindowHeight();
    Invalidate();
  }

  public void SetError(string msg)
  {
    _errorMessage = msg;
    UpdateWindowHeight();
    Invalidate();
  }

  public void ClearError()
  {
    _errorMessage = null;
    UpdateWindowHeight();
    Invalidate();
  }

  /// <summary>
  /// Repeating the same state does nothing, which avoids needless repaints. The window height is
  /// left unchanged.
  /// </summary>
  public void SetLoading(bool loading)
  {
    if (_isLoading == loading) return;
    _isLoading = loading;
    Invalidate();
  }

  /// <summary>
  /// Picks the height by tab: 630 for tab 1, 740 for tabs 2–5, and otherwise 668 plus the archon
  /// card height +10 when shown, plus 94 for the temper card. An error adds 46. For example, the
  /// overview with the temper card and an error gives 668+94+46 = 808.
  /// </summary>
  void UpdateWindowHeight()
  {
    DailyNoteStatus? status = _getStatus();
    int archonExtra = status?.ArchonQuestVisible == true ? GetArchonQuestCardHeight(status) + 10 : 0;
    int temperExtra = status?.TemperThyselfVisible == true ? 94 : 0;
    int overviewHeight = 668 + archonExtra + temperExtra;
    int baseHeight = _activeTab switch
    {
      1 => 630,
      >= 2 and <= 5 => 740,
      _ => overviewHeight
    };
    int targetHeight = string.IsNullOrEmpty(_errorMessage) ? baseHeight : baseHeight + 46;
    if (Height == targetHeight) return;
    int delta = targetHeight - Height;
    Height = targetHeight;
    // Keeps the bottom edge in place by shifting Top by the change in height, clamped so the
    // window never goes above 0.
    if (HasBeenPositioned)
      Top = Math.Max(0, Top - delta);
  }

  /// <summary>
  /// Selecting the current tab does nothing. Otherwise it resets the event hover, hides any tooltip
  /// left from the old tab, and resizes before repainting.
  /// </summary>
  void SwitchTab(int tabIndex)
  {
    if (_activeTab == tabIndex) return;
    _activeTab = tabIndex;
    _eventHoveredCardIndex = -1;
    if (!string.IsNullOrEmpty(_lastToolTipText))
    {
      _lastToolTipText = "";
      _floatingTooltip.HideTooltip();
    }
    UpdateWindowHeight();
    Invalidate();
  }

  /// <summary>
  /// Returns without updating TrackRect or ThumbRect when there is nothing to scroll.
  /// </summary>
  void DrawScrollbar(Graphics g, TabScrollState scroll, int totalContentH)
  {
    if (scroll.MaxScroll <= 0) return;
    int trackX = Width - 7;
    int trackY = scroll.ViewportRect.Y + 4;
    int trackH = Math.Max(20, scroll.ViewportRect.Height - 8);
    // The stored track rectangle is 10px wide and starts 4px left of the 4px bar that is drawn.
    scroll.TrackRect = new Rectangle(trackX - 4, trackY, 10, trackH);
    double ratio = (double)scroll.ViewportRect.Height / Math.Max(1, totalContentH);
    // Thumb height is the track length scaled by the viewport-to-content ratio, kept between 24px
    // and the full track. A 600px viewport over 1200px of content gives a 592px track and a 296px
    // thumb.
    int thumbH = Math.Clamp((int)Math.Round(trackH * ratio), 24, trackH);
    int maxThumbY = Math.Max(1, trackH - thumbH);
    // The thumb's position is Offset/MaxScroll of the free track length; maxThumbY is at least 1,
    // so it is never zero.
    int thumbY = trackY + (int)Math.Round(scroll.Offset / (double)scroll.MaxScroll * maxThumbY);
    scroll.ThumbRect = new Rectangle(trackX, thumbY, 4, thumbH);
    using SolidBrush track = new(Color.FromArgb(40, Theme.TextMuted));
    using var trackPath = UiGraphics.RoundedRect(new Rectangle(trackX, trackY, 4, trackH), 2);
    g.FillPath(track, trackPath);
    using SolidBrush thumb = new(scroll.IsDragging ? Theme.AccentGold : Color.FromArgb(145, Theme.TextSecondary));
    using var thumbPath = UiGraphics.RoundedRect(scroll.ThumbRect, 2);
    g.FillPath(thumb, thumbPath);
  }

  /// <summary>
  /// An active tab gets a gold-tinted fill, an outline and bold text; a hovered tab gets only the
  /// hover fill. Text is centered and cut with an ellipsis.
  /// </summary>
  void DrawSingleTab(Graphics g, Rectangle rect, string text, bool isActive, bool isHovered, float fontSize = 8.5f)
  {
    if (isActive)
    {
      using var p = UiGraphics.RoundedRect(rect, 6);
      using SolidBrush b = new(Color.FromArgb(36, Theme.AccentGold));
      using Pen pen = new(Theme.AccentGold, 1f);
      g.FillPath(b, p);
      g.DrawPath(pen, p);
    }
    else if (isHovered)
    {
      using var p = UiGraphics.RoundedRect(rect, 6);
      using SolidBrush b = new(Theme.BgCardHover);
      g.FillPath(b, p);
    }

    Font f = GetCachedFont(fontSize, isActive ? FontStyle.Bold : FontStyle.Regular);
    using SolidBrush tb = new(isActive ? Theme.AccentGold : isHovered ? Theme.TextPrimary : Theme.TextSecondary);
    g.DrawString(text, f, tb, rect, _sfCenterEllipsis);
  }

  /// <summary>
  /// The rounded backdrop is always drawn. darkIconBackdrop changes its colors only under the light
  /// theme.
  /// </summary>
  void DrawEnemyMiniIcon(Graphics g, Rectangle rect, string? iconUrl = null, bool darkIconBackdrop = false)
  {
    Color fillTop = darkIconBackdrop
      ? (Theme.IsDark ? Theme.BgInput : Color.FromArgb(46, 52, 66))
      : (Theme.IsDark ? Theme.BgInput : Theme.BorderSubtle);
    Color borderColor = darkIconBackdrop && !Theme.IsDark
      ? Color.FromArgb(74, 82, 100)
      : Theme.BorderSubtle;
    using (GraphicsPath path = UiGraphics.RoundedRect(rect, 4))
    {
      using SolidBrush fill = new(fillTop);
      using Pen border = new(borderColor, 1f);
      g.FillPath(fill, path);
      g.DrawPath(border, path);
    }
    if (string.IsNullOrWhiteSpace(iconUrl)) return;
    // When no image is cached yet, only the backdrop remains; the callback passed here lets a
    // later load repaint the form.
    Image? avatar = AvatarCacheService.GetOrRequest(iconUrl, _safeInvalidateCallback, false);
    if (avatar == null) return;
    var state = g.Save();
    using GraphicsPath clipPath = UiGraphics.RoundedRect(rect, 4);
    g.SetClip(clipPath, CombineMode.Intersect);
    g.DrawImage(avatar, rect);
    g.Restore(state);
  }

  /// <summary>
  /// Draws one 30px row per record, starting 3px below the card top, with a separator between rows.
  /// The value sits on the right, and the label takes whatever width is left.
  /// </summary>
  void DrawBattleRecordsList(Graphics g, Rectangle recordsCard, (string Name, AbyssAvatarRank? Rank)[] recordRows, Func<int, string?> customValueFormatter)
  {
    InterpolationMode prevMode = g.InterpolationMode;
    g.InterpolationMode = InterpolationMode.NearestNeighbor;

    // Russian uses ru-RU digit grouping; every other language uses invariant grouping, so 12345
    // becomes "12,345".
    CultureInfo ci = L.CurrentLanguage == "ru" ? CultureInfo.GetCultureInfo("ru-RU") : CultureInfo.InvariantCulture;
    Font nameFont = GetCachedFont(8.2f, FontStyle.Regular);
    Font valueFont = GetCachedFont(8.5f, FontStyle.Bold);
    using SolidBrush nameBrush = new(Theme.TextSecondary);
    using SolidBrush valueBrush = new(Theme.TextPrimary);
    using SolidBrush missingBrush = new(Theme.TextMuted);
    using Pen separatorPen = new(Theme.BorderSubtle, 1f);

    const int rowH = 30;
    for (int i = 0; i < recordRows.Length; i++)
    {
      int rowY = recordsCard.Y + 3 + i * rowH;
      if (i > 0)
        g.DrawLine(separatorPen, recordsCard.X + 12, rowY, recordsCard.Right - 12, rowY);

      var (label, rank) = recordRows[i];
      int textStartX = recordsCard.X + 12;

      // An avatar is drawn, and the text shifted right of it, when the rank has an icon URL or a
      // positive avatar id.
      if (rank != null && (!string.IsNullOrWhiteSpace(rank.AvatarIconUrl) || rank.AvatarId > 0))
      {
        Rectangle avatarRect = new(recordsCard.X + 12, rowY + 4, 22, 22);
        DrawCharacterMiniAvatar(g, avatarRect, rank.AvatarIconUrl, rank.Rarity);
        textStartX = avatarRect.Right + 8;
      }

      // A non-null result from the formatter overrides the rank value for that row index. Without
      // a rank the value is "—".
      string value = customValueFormatter(i)
                     ?? (rank != null ? rank.Value.ToString("#,0", ci) : "—");
      int valueWidth = (int)Math.Ceiling(g.MeasureString(value, valueFont).Width) + 8;

      RectangleF nameRect = new(textStartX, rowY, recordsCard.Right - 12 - valueWidth - textStartX, rowH);
      RectangleF valueRect = new(recordsCard.Right - 12 - valueWidth, rowY, valueWidth, rowH);

      g.DrawString(label, nameFont, nameBrush, nameRect, _sfNearCenterEllipsis);
      // The value is muted when there is no rank or it is the dash placeholder.
      g.DrawString(value, valueFont, rank != null && value != "—" ? valueBrush : missingBrush, valueRect, _sfFarCenter);
    }

    g.InterpolationMode = prevMode;
  }
  /// <summary>
  /// Zero or negative time gives "—". Otherwise it splits into minutes and seconds, so 125 becomes
  /// 2 and 5.
  /// </summary>
  static string FormatTheaterTotalTime(int totalSeconds)
  {
    if (totalSeconds <= 0) return "—";
    int m = totalSeconds / 60;
    int s = totalSeconds % 60;
    return L.TheaterMinutesSecondsShort(m, s);
  }

  /// <summary>
  /// The circle is tinted warm for rarity 5 or higher and purple otherwise. When an image is cached
  /// it is drawn inside an elliptical clip, and the border is drawn last so it covers the image's
  /// edge.
  /// </summary>
  void DrawCharacterMiniAvatar(Graphics g, Rectangle rect, string? iconUrl, int rarity)
  {
    using (SolidBrush bg = new(rarity >= 5 ? Color.FromArgb(55, 196, 134, 62) : Color.FromArgb(55, 132, 98, 178)))
      g.FillEllipse(bg, rect);

    if (!string.IsNullOrWhiteSpace(iconUrl))
    {
      Image? avatar = AvatarCacheService.GetOrRequest(iconUrl, _safeInvalidateCallback, false);
      if (avatar != null)
      {
        var state = g.Save();
        var prevPixelOffsetMode = g.PixelOffsetMode;
        g.PixelOffsetMode = PixelOffsetMode.HighQuality;
        using GraphicsPath clip = new();
        clip.AddEllipse(rect);
        g.SetClip(clip, CombineMode.Intersect);
        DrawImageAspectFill(g, avatar, rect, 0.18f);
        g.PixelOffsetMode = prevPixelOffsetMode;
        g.Restore(state);
      }
    }

    using Pen border = new(Theme.BorderSubtle, 1f);
    g.DrawEllipse(border, rect);
  }
}
