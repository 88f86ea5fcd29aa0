namespace GenshinImpactMonitor.UI;

public sealed partial class DashboardForm : Form
{
    /// <summary>
    /// The element under the mouse. ResolveHoverTarget picks it and the painters highlight it; the
    /// Tab* values are the ones TabDefinitions names.
    /// </summary>
    enum HoverTarget
    {
        None,
        Avatar,
        UidCopy,
        RefreshButton,
        SettingsButton,
        CloseButton,
        CheckInBanner,
        TabOverview,
        TabStats,
        TabAbyss,
        TabTheater,
        TabOnslaught,
        TabEventCalendar,
        StatsAbyssCell,
        StatsTheaterCell,
        StatsOnslaughtCell,
        AbyssCurrentPeriod,
        AbyssPreviousPeriod,
        TheaterCurrentPeriod,
        TheaterPreviousPeriod,
        OnslaughtCurrentPeriod,
        OnslaughtPreviousPeriod,
        EventsOngoingPeriod,
        EventsUpcomingPeriod
    }

    /// <summary>
    /// Tab indexes for SwitchTab, equal to the Index of their entries in TabDefinitions: Abyss is
    /// the Spiral Abyss tab, Theater the Imaginarium Theater tab and Onslaught the Stygian Onslaught
    /// tab.
    /// </summary>
    static class DashboardTabPage
    {
        public const int Abyss = 2;
        public const int Theater = 3;
        public const int Onslaught = 4;
    }

    /// <summary>
    /// A run of tooltip text. A null AccentColor draws in the theme's primary text colour; a set
    /// one goes through AdjustTooltipColorForTheme first.
    /// </summary>
    readonly record struct TooltipSegment(string Text, Color? AccentColor);

    sealed partial class TabScrollState
    {
        /// <summary>
        /// Returns false when the press is outside the track, so the caller tests its content next.
        /// A press level with the thumb starts a drag and captures the mouse on
        /// <paramref name="owner"/>; a press elsewhere on the track pages one viewport towards it.
        /// needsInvalidate tells whether the thumb or the offset changed.
        /// </summary>
        public bool TryHandleTrackMouseDown(Point pt, Control owner, out bool needsInvalidate)
        {
            needsInvalidate = false;
            if (MaxScroll <= 0 || !TrackRect.Contains(pt)) return false;

            // The thumb is narrower than the track, so only its vertical span is tested.
            if (pt.Y >= ThumbRect.Top && pt.Y < ThumbRect.Bottom)
            {
                IsDragging = true;
                DragStartY = pt.Y;
                DragStartScroll = Offset;
                owner.Capture = true;
                needsInvalidate = true;
                return true;
            }

            int page = Math.Max(1, ViewportRect.Height);
            int next = Math.Clamp(pt.Y < ThumbRect.Top ? Offset - page : Offset + page, 0, MaxScroll);
            needsInvalidate = next != Offset;
            Offset = next;
            return true;
        }

        /// <summary>
        /// Ends a drag, releases the mouse and repaints <paramref name="owner"/> so the thumb loses
        /// its drag colour. Does nothing when no drag is running.
        /// </summary>
        public void StopDragging(Control owner)
        {
            if (!IsDragging) return;
            IsDragging = false;
            owner.Capture = false;
            owner.Invalidate();
        }
    }
}
