/*
 * Runs the tray side of the monitor: a NotifyIcon with a drawn badge and context menu, a dashboard
 * form, and login, character-select, promo-code and settings dialogs, all on one UI thread. Three
 * WinForms timers pace the work: the API timer calls FetchResinAsync then RunCheckInAsync, the UI
 * timer re-renders from the last daily note every 15 s, and a one-shot timer restarts polling 6 s
 * after the machine resumes. Fetched data goes into per-UID caches and the _last* fields, which
 * RecalculateAndRender turns into badge, tooltip, menu text and alerts. Each async path snapshots
 * the cookie and drops its result if the cookie changed or exit began while it awaited. Busy flags
 * with pending flags let at most one follow-up fetch or forced check-in queue up.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using GenshinImpactMonitor.Models;
using GenshinImpactMonitor.Services;
using GenshinImpactMonitor.Infrastructure;
using Microsoft.Win32;
using Microsoft.Toolkit.Uwp.Notifications;

namespace GenshinImpactMonitor.UI
{
    /// <summary>
    /// An ApplicationContext, so the message loop runs without a main form and ends when
    /// ExitApplication calls Application.Exit; Dispose leads into the same one-time
    /// CleanupResources.
    /// </summary>
    public sealed class TrayMonitorContext : ApplicationContext
    {
        /// <summary>
        /// Captured in the constructor and again on the first Application.Idle, when the message
        /// loop is running. RunOnUiThread posts to it from other threads; while it is null, actions
        /// run inline.
        /// </summary>
        private SynchronizationContext? _uiContext;
        private readonly NotifyIcon _trayIcon;
        private readonly ContextMenuStrip _trayMenu;
        /// <summary>
        /// Both fonts belong to this class and are disposed in CleanupResources after the menu that
        /// uses them has been disposed.
        /// </summary>
        private readonly Font _trayMenuFont;
        private readonly Font _trayBoldMenuFont;
        private readonly ToolStripMenuItem _openGuiItem;
        private readonly ToolStripMenuItem _statusItem;
        /// <summary>
        /// Disabled items that act as read-only status lines; RecalculateAndRender,
        /// ClearAccountSession, ApplyCurrentLanguage and OpenSettings rewrite their text.
        /// </summary>
        private readonly ToolStripMenuItem _extraItem;
        private readonly ToolStripMenuItem _homeCoinItem;
        private readonly ToolStripMenuItem _transformerItem;
        /// <summary>
        /// Its Click handler is attached only while CanInteractWithCheckIn is true;
        /// UpdateCheckInMenuText detaches and re-attaches it on each update.
        /// </summary>
        private readonly ToolStripMenuItem _checkInMenuItem;
        /// <summary>
        /// Rebuilt from _config.Roles by RebuildTrayServersSubmenu: one item per role with the
        /// active UID checked, then a role-discovery entry.
        /// </summary>
        private readonly ToolStripMenuItem _serversMenuItem;
        private readonly ToolStripMenuItem _copyUidItem;
        private readonly ToolStripMenuItem _themeMenuItem;
        private readonly ToolStripMenuItem _themeSystemItem;
        private readonly ToolStripMenuItem _themeDarkItem;
        private readonly ToolStripMenuItem _themeLightItem;
        private readonly ToolStripMenuItem _langMenuItem;
        private readonly ToolStripMenuItem _refreshItem;
        private readonly ToolStripMenuItem _quickLoginItem;
        private readonly ToolStripMenuItem _promoCodeItem;
        private readonly ToolStripMenuItem _settingsItem;
        private readonly ToolStripMenuItem _autoStartItem;
        private readonly ToolStripMenuItem _aboutItem;
        private readonly ToolStripMenuItem _exitItem;
        private readonly HoYoLabApiClient _apiClient;
        private readonly DailyCheckInService _checkInService;
        /// <summary>
        /// Drives network polling; its interval is the configured minutes (at least 3) after a
        /// success, and 60000 ms after a connection error.
        /// </summary>
        private readonly System.Windows.Forms.Timer _apiTimer;
        /// <summary>
        /// Re-renders estimates from the cached daily note without any network call;
        /// UpdateUiTimerInterval decides when it runs.
        /// </summary>
        private readonly System.Windows.Forms.Timer _uiTimer;
        /// <summary>
        /// One-shot delay after a resume event; its tick stops itself, then restarts polling.
        /// </summary>
        private readonly System.Windows.Forms.Timer _resumeDelayTimer;
        /// <summary>
        /// Created once and hidden rather than closed; methods check IsDisposed before touching it
        /// because CleanupResources disposes it.
        /// </summary>
        private readonly DashboardForm _dashboard;
        /// <summary>
        /// These three hold the open window, if any, so a second request brings it forward instead
        /// of opening another; each is set back to null when its window closes.
        /// </summary>
        private WelcomeLoginForm? _welcomeLoginForm;
        private PromoCodeForm? _promoCodeForm;
        private GenshinImpactMonitor.UI.SettingsForm? _settingsForm;

        /// <summary>
        /// Replaced as a whole when settings are saved with OK, so every method reads it through
        /// this field and no method keeps its own reference.
        /// </summary>
        private AppConfig _config;
        /// <summary>
        /// Daily note of the active UID. Null means there is nothing to estimate: the UI timer
        /// stops and the menu and badge show placeholders.
        /// </summary>
        private DailyNoteStatus? _lastStatus;
        private AccountStats? _lastStats;
        private SpiralAbyssSummary? _lastAbyss;
        private RoleCombatSummary? _lastTheater;
        private HardChallengeSummary? _lastHardChallenge;
        private EventCalendarSummary? _lastEventCalendar;
        /// <summary>
        /// Decides which resource alerts each render raises; reset whenever the active account or
        /// UID changes, so alert state does not carry across characters.
        /// </summary>
        private readonly NotificationTracker _notificationTracker = new NotificationTracker();
        /// <summary>
        /// These caches are keyed by trimmed UID, so switching characters can show earlier data at
        /// once; logout, a new login and a changed cookie clear them all.
        /// </summary>
        private readonly Dictionary<string, DailyNoteStatus> _statusCache = new Dictionary<string, DailyNoteStatus>();
        private readonly Dictionary<string, AccountStats> _statsCache = new Dictionary<string, AccountStats>();
        private readonly Dictionary<string, SpiralAbyssSummary> _abyssCache = new Dictionary<string, SpiralAbyssSummary>();
        private readonly Dictionary<string, RoleCombatSummary> _theaterCache = new Dictionary<string, RoleCombatSummary>();
        private readonly Dictionary<string, HardChallengeSummary> _hardChallengeCache = new Dictionary<string, HardChallengeSummary>();
        private readonly Dictionary<string, EventCalendarSummary> _eventCalendarCache = new Dictionary<string, EventCalendarSummary>();
        /// <summary>
        /// Time of the last role-info fetch per UID that returned at least one summary;
        /// FetchResinAsync runs the five role-info requests again when this is missing or 30
        /// minutes old.
        /// </summary>
        private readonly Dictionary<string, DateTime> _statsFetchedAtUtc = new Dictionary<string, DateTime>();
        /// <summary>
        /// The last drawn badge text, colour and dot; SetTrayBadge compares against them to skip
        /// redraws, and RefreshFallbackOrActiveBadge redraws from them.
        /// </summary>
        private bool _lastBadgeHasDot = false;
        /// <summary>
        /// Native handle of the current badge icon, kept so it can be released once a newer icon
        /// replaces it or on cleanup.
        /// </summary>
        private nint _currentIconHandle = IntPtr.Zero;
        private string _lastBadgeText = "";
        private Color _lastBadgeColor = Color.Empty;
        /// <summary>
        /// _lastBadgeTaskbarDark is the taskbar darkness at the time the badge was drawn;
        /// _isTaskbarDark is the current value, so a taskbar theme change alone forces a redraw.
        /// </summary>
        private bool _lastBadgeTaskbarDark = true;
        private bool _isTaskbarDark = true;
        /// <summary>
        /// Last text given to the tray icon, after truncation, so SetTrayTooltip can skip identical
        /// assignments.
        /// </summary>
        private string _lastTrayTooltip = "";

        /// <summary>
        /// Date key of the day the check-in fields describe; RunCheckInAsync skips the network when
        /// it equals today's key and today is already Success.
        /// </summary>
        private string? _checkInDateKey;
        /// <summary>
        /// The check-in fields below change together through ApplyCheckInState; the error path and
        /// session resets set them back to defaults.
        /// </summary>
        private CheckInVisualState _checkInState = CheckInVisualState.Waiting;
        private int _checkInDays = 0;
        private int _checkInMissedDays = 0;
        private bool _checkInCanMakeUp = false;
        private string? _checkInReward = null;
        private string? _checkInRewardIconUrl = null;
        private string? _checkInError;
        /// <summary>
        /// Milliseconds from Environment.TickCount, written when the dashboard deactivates and
        /// read by ToggleDashboard.
        /// </summary>
        private long _lastDashboardDeactivatedTick;

        /// <summary>
        /// Asks the next welcome login window to clear the stored browser session; set on logout
        /// and cleared once a new cookie is accepted.
        /// </summary>
        private bool _pendingClearSession;
        /// <summary>
        /// Busy guards: FetchResinAsync runs one call at a time, and RunCheckInAsync and
        /// RunMakeUpCheckInAsync share _isCheckingIn.
        /// </summary>
        private bool _isFetching;
        private bool _isCheckingIn;
        /// <summary>
        /// _isSuspended pauses all timer work between suspend and resume; _isExiting makes handlers
        /// and posted actions return early once teardown starts.
        /// </summary>
        private bool _isSuspended;
        private bool _isExiting;
        private bool _resourcesCleanedUp;
        /// <summary>
        /// Requests arriving during a busy fetch or check-in are merged here: many calls become one
        /// re-run whose balloon and force options are the OR of all callers.
        /// </summary>
        private bool _pendingResinRefetch;
        private bool _pendingResinShowBalloon;
        private bool _pendingResinForceRefresh;
        private bool _pendingForceCheckIn;

        /// <summary>
        /// Lets ToggleDashboard tell whether the dashboard really is the foreground window when
        /// Form.ActiveForm alone does not show it.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern nint GetForegroundWindow();

        /// <summary>
        /// Asks for confirmation, then clears the session and opens the welcome window. TopMost is
        /// dropped while the MessageBox is up so the prompt is not hidden behind the dashboard, and
        /// the finally block restores it even if the box throws.
        /// </summary>
        private void LogoutFromTray()
        {
            var dashboardTopMost = _dashboard.TopMost;
            if (dashboardTopMost)
            {
                _dashboard.TopMost = false;
            }

            DialogResult confirmResult;
            try
            {
                confirmResult = MessageBox.Show(L.LogoutConfirmText, L.LogoutConfirmTitle,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            }
            finally
            {
                if (!_dashboard.IsDisposed)
                {
                    _dashboard.TopMost = dashboardTopMost;
                }
            }

            // Anything but Yes, including closing the box, leaves the session as it is.
            if (confirmResult != DialogResult.Yes)
            {
                return;
            }

            // After the clear the cookie is empty, so UpdateUiTimerInterval stops the 15 s render
            // timer; the welcome window is asked to clear the browser session on its next start.
            ClearAccountSession();
            _pendingClearSession = true;
            _dashboard.Hide();
            UpdateUiTimerInterval();
            ShowWelcomeLoginWindow(clearSessionOnNextLogin: true);
        }

        /// <summary>
        /// Wipes credentials and persisted account data, every cache and all check-in state, then
        /// puts the tray into its missing-credentials look. The config is saved before anything
        /// else, so the file no longer holds the cookie.
        /// </summary>
        private void ClearAccountSession()
        {
            _config.Cookie = "";
            _config.Uid = "";
            _config.Roles = new List<GameRole>();
            _config.LastCheckInDate = "";
            _config.Save();
            _pendingClearSession = true;
            // Started without awaiting; the rest of the method goes on at once with the local
            // state.
            HoYoLabLoginForm.ClearSessionDataAsync();
            // Pending flags are dropped so the finally block of a fetch or check-in still running
            // for the old account does not queue a re-run.
            _pendingResinRefetch = false;
            _pendingResinShowBalloon = false;
            _pendingResinForceRefresh = false;
            _pendingForceCheckIn = false;

            _statusCache.Clear();
            _statsCache.Clear();
            _abyssCache.Clear();
            _theaterCache.Clear();
            _hardChallengeCache.Clear();
            _eventCalendarCache.Clear();
            _statsFetchedAtUtc.Clear();
            _lastStatus = null;
            _lastStats = null;
            _lastAbyss = null;
            _lastTheater = null;
            _lastHardChallenge = null;
            _lastEventCalendar = null;
            _checkInDateKey = null;
            _checkInState = CheckInVisualState.Waiting;
            _checkInDays = 0;
            _checkInMissedDays = 0;
            _checkInCanMakeUp = false;
            _checkInReward = null;
            _checkInRewardIconUrl = null;
            _checkInError = null;
            // Alert tracking is reset with an empty UID because no account is active.
            _notificationTracker.ResetForUid("");

            // With the cookie empty and _lastStatus null, this stops the UI timer.
            UpdateUiTimerInterval();
            UpdateAuthMenuItem();
            UpdateCheckInMenuText();
            RebuildTrayServersSubmenu();
            _copyUidItem.Enabled = false;
            // The red "!" badge marks missing credentials, as FetchResinAsync and
            // OnApplicationIdle also use.
            SetTrayBadge("!", Theme.AccentRed);
            _statusItem.Text = L.TrayMissingCredsMenu;
            _extraItem.ForeColor = Theme.TextPrimary;
            _extraItem.Text = L.TrayExtraEmpty;
            _homeCoinItem.Text = L.TrayHomeCoinEmpty;
            _transformerItem.Text = L.TrayTransformerEmpty;
            SetTrayTooltip(L.TrayMissingCredsTooltip);

            if (!_dashboard.IsDisposed)
            {
                _dashboard.ClearError();
                _dashboard.RefreshView();
            }

            AvatarCacheService.ClearMemoryCache();
        }

        /// <summary>
        /// Opens the welcome login window, or brings forward the one already open; only one lives
        /// at a time. The clear-session request is OR-ed into _pendingClearSession, so once asked
        /// for it stays set until a login completes.
        /// </summary>
        private void ShowWelcomeLoginWindow(bool clearSessionOnNextLogin)
        {
            if (_isExiting)
            {
                return;
            }

            _pendingClearSession |= clearSessionOnNextLogin;

            // A reused window's ClearSessionOnStart can only gain the request here, never lose it.
            if (_welcomeLoginForm != null && !_welcomeLoginForm.IsDisposed)
            {
                _welcomeLoginForm.ClearSessionOnStart |= _pendingClearSession;
                if (_welcomeLoginForm.WindowState == FormWindowState.Minimized)
                {
                    _welcomeLoginForm.WindowState = FormWindowState.Normal;
                }

                _welcomeLoginForm.Show();
                _welcomeLoginForm.BringToFront();
                _welcomeLoginForm.Activate();
                return;
            }

            var loginForm = new WelcomeLoginForm(_pendingClearSession);
            _welcomeLoginForm = loginForm;
            // Result and cookie are read before Dispose. The field is cleared only if it still
            // points at this form, so a newer window opened meanwhile is kept.
            loginForm.FormClosed += async (_, _) =>
            {
                var shouldContinueLogin = loginForm.DialogResult == DialogResult.OK
                    && !string.IsNullOrWhiteSpace(loginForm.CapturedCookie);
                var capturedCookie = loginForm.CapturedCookie;

                if (_welcomeLoginForm == loginForm)
                {
                    _welcomeLoginForm = null;
                }

                loginForm.Dispose();

                // Cancelled, an empty cookie, or exit in progress: nothing more happens and the
                // tray stays logged out.
                if (!shouldContinueLogin || _isExiting)
                {
                    return;
                }

                await CompleteLoginWithCookieAsync(capturedCookie);
            };
            loginForm.Show();
            loginForm.BringToFront();
            loginForm.Activate();
        }

        /// <summary>
        /// Stores the new cookie, wipes every account field, then discovers roles. One role: it
        /// becomes active, the dashboard opens, the daily note is fetched with a summary
        /// notification and check-in runs. Several roles: the character picker comes first. None:
        /// the no-characters look and the picker, which can lead on to SwitchAccount.
        /// </summary>
        private async Task CompleteLoginWithCookieAsync(string cookie)
        {
            _pendingClearSession = false;
            _config.Cookie = cookie;
            _config.Uid = "";
            _config.Roles = new List<GameRole>();
            _config.LastCheckInDate = "";
            _config.Save();

            _statusCache.Clear();
            _statsCache.Clear();
            _abyssCache.Clear();
            _theaterCache.Clear();
            _hardChallengeCache.Clear();
            _eventCalendarCache.Clear();
            _statsFetchedAtUtc.Clear();
            _lastStatus = null;
            _lastStats = null;
            _lastAbyss = null;
            _lastTheater = null;
            _lastHardChallenge = null;
            _lastEventCalendar = null;
            _checkInDateKey = null;
            _checkInState = CheckInVisualState.Waiting;
            _checkInDays = 0;
            _checkInMissedDays = 0;
            _checkInCanMakeUp = false;
            _checkInReward = null;
            _checkInRewardIconUrl = null;
            _checkInError = null;
            UpdateCheckInMenuText();
            _dashboard.ClearError();
            UpdateAuthMenuItem();

            // The cookie is compared after each await; if a logout or another login replaced it
            // meanwhile, this run stops so it cannot overwrite the newer account's state.
            var roles = await DiscoverRolesAsync(false);
            if (_isExiting || _config.Cookie != cookie)
            {
                return;
            }

            // With no roles the dashboard still opens, behind the picker dialog; check-in runs
            // only if the dialog left a UID set.
            if (roles.Count == 0)
            {
                ShowNoCharactersState();
                ToggleDashboard(true);
                await ShowCharacterSelectDialogAsync();
                if (!_isExiting && !string.IsNullOrWhiteSpace(_config.Uid))
                {
                    await RunCheckInAsync(false);
                }
                return;
            }

            // Picking is needed only with more than one role, because DiscoverRolesAsync already
            // made a single role active.
            if (roles.Count > 1)
            {
                await ShowCharacterSelectDialogAsync();
            }

            if (_isExiting || _config.Cookie != cookie)
            {
                return;
            }

            // Alert tracking restarts for the chosen UID before the first fetch of this login.
            _notificationTracker.ResetForUid(_config.Uid);
            ToggleDashboard(true);
            // The first fetch after login passes showBalloon true, so the user gets a summary
            // notification.
            await FetchResinAsync(true);
            await RunCheckInAsync(false);
        }

        /// <summary>
        /// Amber "0" badge for an account without characters; RefreshFallbackOrActiveBadge draws
        /// the same badge when Roles is empty.
        /// </summary>
        private void ShowNoCharactersState()
        {
            SetTrayBadge("0", Theme.AccentAmber);
            _statusItem.Text = L.NoCharactersOnAccount;
            SetTrayTooltip(L.AppTitle + ": " + L.NoCharactersOnAccount);
            if (!_dashboard.IsDisposed)
            {
                _dashboard.ClearError();
                _dashboard.RefreshView();
            }
        }

        /// <summary>
        /// Shows the character picker modally, owned by the dashboard when it is visible and
        /// centred on screen otherwise. The dialog gets a callback that re-runs role discovery. OK
        /// with a UID switches role; otherwise, if the user asked to switch account or the account
        /// has no roles, SwitchAccount runs.
        /// </summary>
        private async Task ShowCharacterSelectDialogAsync()
        {
            if (_isExiting || _dashboard.IsDisposed)
            {
                return;
            }

            var dashboardTopMost = _dashboard.TopMost;
            if (dashboardTopMost)
            {
                _dashboard.TopMost = false;
            }

            try
            {
                // The using declaration disposes the dialog when the try block ends, after any
                // awaited switch below.
                using var dialog = new CharacterSelectForm(_config, async () => await DiscoverRolesAsync(false));
                dialog.TopMost = false;

                DialogResult result;
                if (_dashboard.Visible)
                {
                    result = dialog.ShowDialog(_dashboard);
                }
                else
                {
                    dialog.StartPosition = FormStartPosition.CenterScreen;
                    result = dialog.ShowDialog();
                }

                if (result == DialogResult.OK && !string.IsNullOrWhiteSpace(dialog.SelectedUid))
                {
                    // A visible dashboard goes through SwitchRoleAsync, which also fetches; a
                    // hidden one only has the UID saved and the server menu rebuilt.
                    if (_dashboard.Visible)
                    {
                        await SwitchRoleAsync(dialog.SelectedUid);
                    }
                    else
                    {
                        _config.Uid = dialog.SelectedUid.Trim();
                        _config.Save();
                        RebuildTrayServersSubmenu();
                    }
                    return;
                }

                // Cancelling with roles present leaves things as they are.
                if ((dialog.SwitchAccountRequested || !dialog.HasRoles) && !_isExiting)
                {
                    SwitchAccount();
                }
            }
            finally
            {
                if (!_dashboard.IsDisposed)
                {
                    _dashboard.TopMost = dashboardTopMost;
                }
            }
        }

        /// <summary>Signs out and shows the welcome window, where another account signs in.</summary>
        private void SwitchAccount()
        {
            // The same steps as a confirmed logout from the tray, without the confirmation prompt.
            if (_isExiting) return;
            ClearAccountSession();
            _pendingClearSession = true;
            _dashboard.Hide();
            UpdateUiTimerInterval();
            ShowWelcomeLoginWindow(clearSessionOnNextLogin: true);
        }

        /// <summary>
        /// True when clicking has something to do: claim an unclaimed day, retry after an error, or
        /// recover missed days when the service said make-up is possible. Waiting and a plain
        /// Success give false, which disables the menu item.
        /// </summary>
        private bool CanInteractWithCheckIn =>
            _checkInState == CheckInVisualState.Unclaimed ||
            _checkInState == CheckInVisualState.Error ||
            (_checkInState == CheckInVisualState.Success && _checkInMissedDays > 0 && _checkInCanMakeUp);

        /// <summary>
        /// Loads the config and applies theme and language before any control is built, so controls
        /// get their colours and text at creation. It then builds the dashboard with callbacks into
        /// this class, the tray menu and icon, hooks system events and timers, and leaves startup
        /// network work to the first Application.Idle.
        /// </summary>
        public TrayMonitorContext()
        {
            _config = AppConfig.Load();
            Theme.Apply(_config.ThemeMode);
            Program.ApplyPreferredAppMode(Theme.IsDark);
            L.Apply(_config.LanguageMode);
            _isTaskbarDark = SystemIntegration.IsTaskbarDarkMode();
            // Subscribing can throw where the notification platform is unavailable; the app goes
            // on without toast activation.
            try
            {
                ToastNotificationManagerCompat.OnActivated += OnToastNotificationActivated;
            }
            catch
            {
                // Windows notifications are best-effort.
            }
            _apiClient = new HoYoLabApiClient();
            _checkInService = new DailyCheckInService();
            // The dashboard gets delegates rather than data: each getter reads the current field
            // when called, so it always sees the latest state. The first delegate is its refresh
            // action: force a full data refresh, then re-read check-in info without claiming.
            _dashboard = new DashboardForm(
                async () =>
                {
                    await FetchResinAsync(false, forceRefresh: true);
                    await RunCheckInAsync(false, forceRefreshInfo: true);
                },
                () => OpenSettings(openedFromDashboard: true),
                async (newUid) => await SwitchRoleAsync(newUid),
                async () => await DiscoverRolesAsync(true),
                () => _config,
                () => _lastStatus,
                () => _lastStats,
                GetCheckInShortStatus,
                async () =>
                {
                    // Same choice as OnCheckInMenuClick: recover missed days when make-up is
                    // offered, else force a claim of today.
                    if (_checkInState == CheckInVisualState.Success && _checkInMissedDays > 0 && _checkInCanMakeUp)
                    {
                        await RunMakeUpCheckInAsync();
                    }
                    else
                    {
                        await RunCheckInAsync(true, false);
                    }
                },
                () => CanInteractWithCheckIn,
                () => _checkInReward,
                () => _checkInRewardIconUrl,
                () => _lastAbyss,
                () => _lastTheater,
                () => _lastHardChallenge,
                () => _checkInMissedDays,
                () => _checkInCanMakeUp,
                BuildCheckInTooltip,
                () => _lastEventCalendar,
                SwitchAccount);

            // Ticks since boot, read by ToggleDashboard to ignore a tray click that arrives right
            // after the dashboard lost focus.
            _dashboard.Deactivate += (_, _) =>
            {
                _lastDashboardDeactivatedTick = Environment.TickCount;
            };

            // On every show the view is recomputed, so time-based estimates are current even if
            // the UI timer was stopped.
            _dashboard.VisibleChanged += (_, _) =>
            {
                UpdateUiTimerInterval();
                if (_dashboard.Visible)
                {
                    RecalculateAndRender();
                }
            };

            // May still be null here; OnApplicationIdle captures it again once the loop runs.
            _uiContext = SynchronizationContext.Current;

            _trayMenuFont = new Font("Segoe UI", 9F);
            _trayBoldMenuFont = new Font("Segoe UI", 9F, FontStyle.Bold);
            // The dashboard entry is bold; the other items use the regular menu font set on the
            // strip.
            _openGuiItem = new ToolStripMenuItem(L.TrayOpenDashboard, null, (_, _) => ToggleDashboard(true)) { Font = _trayBoldMenuFont };
            _statusItem = new ToolStripMenuItem(L.TrayResinLoading) { Enabled = false };
            _extraItem = new ToolStripMenuItem(L.TrayExtraEmpty) { Enabled = false };
            _homeCoinItem = new ToolStripMenuItem(L.TrayHomeCoinEmpty) { Enabled = false };
            _transformerItem = new ToolStripMenuItem(L.TrayTransformerEmpty) { Enabled = false };
            _checkInMenuItem = new ToolStripMenuItem(L.TrayCheckInChecking) { Enabled = false };
            _serversMenuItem = new ToolStripMenuItem(L.TrayServerSubmenu);
            // Each submenu handler may shift the whole tray menu left before its submenu opens, so
            // the submenu fits on the screen.
            _serversMenuItem.DropDownOpening += OnSubmenuDropDownOpening;
            _copyUidItem = new ToolStripMenuItem(L.TrayCopyUid, null, (_, _) => CopyCurrentUidToClipboard());
            _themeMenuItem = new ToolStripMenuItem(L.TrayThemeSubmenu);
            _themeMenuItem.DropDownOpening += OnSubmenuDropDownOpening;
            _themeSystemItem = new ToolStripMenuItem(L.ThemeSystem, null, (_, _) => SetThemeMode("System"));
            _themeDarkItem = new ToolStripMenuItem(L.ThemeDark, null, (_, _) => SetThemeMode("Dark"));
            _themeLightItem = new ToolStripMenuItem(L.ThemeLight, null, (_, _) => SetThemeMode("Light"));
            _themeMenuItem.DropDownItems.AddRange(new ToolStripItem[] { _themeSystemItem, _themeDarkItem, _themeLightItem });
            _langMenuItem = new ToolStripMenuItem(L.TrayLangSubmenu);
            _langMenuItem.DropDownOpening += OnSubmenuDropDownOpening;
            // Turns on the check margin so the checked language shows a tick next to its flag
            // image.
            if (_langMenuItem.DropDown is ToolStripDropDownMenu trayLanguageMenu)
            {
                trayLanguageMenu.ShowCheckMargin = true;
            }
            // Refresh now forces the role-info fetch and shows a summary notification, then
            // re-reads check-in info from the server.
            _refreshItem = new ToolStripMenuItem(L.TrayRefreshNow, null, async (_, _) =>
            {
                await FetchResinAsync(true, true);
                await RunCheckInAsync(false, true);
            });
            // The same item logs in or out depending on whether a cookie is stored;
            // UpdateAuthMenuItem keeps its text in step.
            _quickLoginItem = new ToolStripMenuItem(L.TrayLogin, null, (_, _) =>
            {
                if (string.IsNullOrWhiteSpace(_config.Cookie))
                {
                    ShowWelcomeLoginWindow(_pendingClearSession);
                    return;
                }

                LogoutFromTray();
            });
            _promoCodeItem = new ToolStripMenuItem(L.SettingsPromoCodeButton, null, (_, _) => OpenPromoCodeDialog());
            // Settings opens on tab 0; the About item opens the same form on tab 3.
            _settingsItem = new ToolStripMenuItem(L.TraySettings, null, (_, _) => OpenSettings(false, 0));
            // The toggle returns the new state; the Opening handler reads it again each time in
            // case it changed outside the app.
            _autoStartItem = new ToolStripMenuItem(L.TrayAutoStart, null, (_, _) =>
            {
                _autoStartItem.Checked = SystemIntegration.ToggleAutoStart();
            }) { Checked = SystemIntegration.IsAutoStartEnabled() };
            _aboutItem = new ToolStripMenuItem(L.SettingsTabAbout, null, (_, _) => OpenSettings(false, 3));
            _exitItem = new ToolStripMenuItem(L.TrayExit, null, (_, _) => ExitApplication());

            _trayMenu = new ContextMenuStrip { Renderer = new ThemedMenuRenderer(), BackColor = Theme.BgCard, ForeColor = Theme.TextPrimary, Font = _trayMenuFont };
            // Enabled and checked states are recomputed each time the menu opens, so they match
            // the current cookie, UID and check-in state even after changes made in other windows.
            _trayMenu.Opening += (_, _) =>
            {
                _checkInMenuItem.Enabled = CanInteractWithCheckIn;
                _copyUidItem.Enabled = !string.IsNullOrWhiteSpace(_config.Uid);
                _promoCodeItem.Enabled = !string.IsNullOrWhiteSpace(_config.Cookie);
                _autoStartItem.Checked = SystemIntegration.IsAutoStartEnabled();
            };
            // Runs after the menu has its final bounds, which EnsureTrayMenuLeavesRoomForSubmenus
            // needs to measure.
            _trayMenu.Opened += (_, _) => EnsureTrayMenuLeavesRoomForSubmenus();

            _trayMenu.Items.AddRange(new ToolStripItem[]
            {
                _openGuiItem,
                new ToolStripSeparator(),
                _statusItem, _extraItem, _homeCoinItem, _transformerItem,
                _checkInMenuItem,
                new ToolStripSeparator(),
                _serversMenuItem,
                _copyUidItem,
                _themeMenuItem,
                _langMenuItem,
                _refreshItem,
                _promoCodeItem,
                _settingsItem,
                _autoStartItem,
                _aboutItem,
                new ToolStripSeparator(),
                _quickLoginItem,
                _exitItem
            });

            // Initial menu state from the loaded config; the badge and status lines follow once
            // the icon exists.
            UpdateAuthMenuItem();
            UpdateThemeMenuChecks();
            RebuildTrayLanguageSubmenu();
            UpdateCheckInMenuText();
            RebuildTrayServersSubmenu();

            // The icon is shown before it has an image; SetTrayBadge below gives it one.
            _trayIcon = new NotifyIcon
            {
                ContextMenuStrip = _trayMenu,
                Visible = true
            };
            SetTrayTooltip(L.AppTitle);
            // Left click either refreshes with a summary notification or toggles the dashboard, by
            // the TrayLeftClickAction setting; right click opens the context menu.
            _trayIcon.MouseClick += (_, e) =>
            {
                if (e.Button == MouseButtons.Left)
                {
                    if (_config.TrayLeftClickAction == "Refresh")
                    {
                        _ = FetchResinAsync(true, true);
                    }
                    else
                    {
                        ToggleDashboard(false);
                    }
                }
            };

            // These static events keep a reference to this instance, which is why CleanupResources
            // unsubscribes both.
            SystemEvents.UserPreferenceChanged += OnSystemPreferenceChanged;
            SystemEvents.PowerModeChanged += OnPowerModeChanged;

            // The "?" badge stays until credentials are checked or data arrives; OpenSettings uses
            // the same badge when the new UID has no cached status.
            SetTrayBadge("?", Color.FromArgb(70, 130, 180));

            // Polling never drops below 3 minutes. A setting of 1 gives 180000 ms, and 10 gives
            // 600000 ms. The same formula is used again on resume, after a successful fetch and
            // after saving settings.
            _apiTimer = new System.Windows.Forms.Timer { Interval = Math.Max(3, _config.PollIntervalMinutes) * 60000 };
            // Ticks while suspended or exiting do nothing; otherwise a silent fetch and then an
            // unforced check-in.
            _apiTimer.Tick += async (_, _) =>
            {
                if (_isSuspended || _isExiting)
                {
                    return;
                }

                await FetchResinAsync(false);
                await RunCheckInAsync(false);
            };
            // Stops itself on its first tick, clears the suspended flag, restores the polling
            // interval, restarts the API timer and fetches once.
            _resumeDelayTimer = new System.Windows.Forms.Timer { Interval = 6000 };
            _resumeDelayTimer.Tick += async (_, _) =>
            {
                _resumeDelayTimer.Stop();
                if (_isExiting)
                {
                    return;
                }

                _isSuspended = false;
                _apiTimer.Interval = Math.Max(3, _config.PollIntervalMinutes) * 60000;
                _apiTimer.Start();
                await FetchResinAsync(false);
                await RunCheckInAsync(false);
            };
            // Renders only when a daily note exists, so the estimate moves forward between network
            // polls.
            _uiTimer = new System.Windows.Forms.Timer { Interval = 15000 };
            _uiTimer.Tick += (_, _) =>
            {
                if (!_isSuspended && !_isExiting && _lastStatus != null)
                {
                    RecalculateAndRender();
                }
            };

            // No fetch is made here; OnApplicationIdle runs once when the message loop first goes
            // idle and starts the startup work.
            _apiTimer.Start();
            UpdateUiTimerInterval();
            Application.Idle += OnApplicationIdle;
        }

        /// <summary>
        /// Asks the avatar cache to download the active role's avatar again. The callback goes
        /// through RunOnUiThread before it touches the dashboard; an empty cookie or an empty
        /// avatar URL does nothing.
        /// </summary>
        private void RefreshActiveRoleAvatar()
        {
            if (_isExiting || string.IsNullOrWhiteSpace(_config.Cookie))
            {
                return;
            }

            var role = _config.GetActiveRole();
            if (string.IsNullOrWhiteSpace(role.AvatarUrl))
            {
                return;
            }

            AvatarCacheService.RefreshAvatarNow(role.AvatarUrl, () =>
            {
                RunOnUiThread(() =>
                {
                    if (!_isExiting && !_dashboard.IsDisposed && _dashboard.Visible)
                    {
                        _dashboard.Invalidate();
                    }
                });
            });
        }

        /// <summary>
        /// Keeps the 15 s render timer running only while there is something to estimate: not
        /// suspended, logged in and with a daily note loaded. Dashboard visibility plays no part.
        /// The null check covers any call before the constructor has created the timer.
        /// </summary>
        private void UpdateUiTimerInterval()
        {
            if (_uiTimer == null || _isExiting)
            {
                return;
            }

            if (_isSuspended || string.IsNullOrWhiteSpace(_config.Cookie) || _lastStatus == null)
            {
                _uiTimer.Stop();
                return;
            }

            if (_uiTimer.Interval != 15000)
            {
                _uiTimer.Interval = 15000;
            }

            if (!_uiTimer.Enabled)
            {
                _uiTimer.Start();
            }
        }

        // PERF: skip no-op tray tooltip reassignments.
        private void SetTrayTooltip(string text)
        {
            // NotifyIcon.Text throws when given text past its length limit, so the text is cut to
            // 60 characters first, and the cut text is what gets compared and stored.
            var t = TruncateTooltip(text);
            if (_lastTrayTooltip == t) return;
            _lastTrayTooltip = t;
            _trayIcon.Text = t;
        }

        /// <summary>
        /// Clicking any toast opens the dashboard; the handler goes through RunOnUiThread before it
        /// touches forms.
        /// </summary>
        private void OnToastNotificationActivated(ToastNotificationActivatedEventArgsCompat e)
        {
            RunOnUiThread(() =>
            {
                if (_isExiting)
                {
                    return;
                }

                ToggleDashboard(forceShow: true);
            });
        }

        /// <summary>
        /// Tries a Windows notification first and falls back to a 4.5 s balloon on the tray icon
        /// when that call reports failure. The tag names the kind of notification, such as
        /// "checkin", "refresh" or "roles".
        /// </summary>
        private void ShowNotification(string title, string message, ToolTipIcon fallbackIcon = ToolTipIcon.Info, string? tag = null)
        {
            if (_isExiting)
            {
                return;
            }

            if (!SystemIntegration.ShowWindowsNotification(title, message, tag, null))
            {
                _trayIcon.ShowBalloonTip(4500, title, message, fallbackIcon);
            }
        }

        /// <summary>
        /// Runs the action inline when no context was captured or the caller is already on it;
        /// otherwise posts it and returns before it runs. _isExiting is checked again inside the
        /// post because exit may begin between posting and running.
        /// </summary>
        private void RunOnUiThread(Action action)
        {
            if (_isExiting)
            {
                return;
            }

            if (_uiContext != null && SynchronizationContext.Current != _uiContext)
            {
                _uiContext.Post(_ =>
                {
                    if (!_isExiting)
                    {
                        action();
                    }
                }, null);
                return;
            }

            action();
        }

        /// <summary>
        /// Suspend stops all three timers and marks the context suspended, so tick handlers and
        /// UpdateUiTimerInterval do nothing. Resume lets the UI timer start at once, while API
        /// polling waits for the resume delay timer.
        /// </summary>
        private void OnPowerModeChanged(object? sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode == PowerModes.Suspend)
            {
                RunOnUiThread(() =>
                {
                    _isSuspended = true;
                    _resumeDelayTimer.Stop();
                    _apiTimer.Stop();
                    _uiTimer.Stop();
                });
                return;
            }

            if (e.Mode == PowerModes.Resume)
            {
                RunOnUiThread(() =>
                {
                    // Cleared here so the UI timer can start right away; the delay timer's tick
                    // clears it again.
                    _isSuspended = false;
                    // Refresh taskbar darkness state on every resume to catch
                    // theme changes that may have been missed while the session was asleep.
                    _isTaskbarDark = SystemIntegration.IsTaskbarDarkMode();
                    if (_config.ThemeMode == "System")
                    {
                        ApplyCurrentTheme();
                    }
                    // Stop then Start restarts the 6 s countdown, so several resume events in a
                    // row still give a single delayed fetch.
                    _apiTimer.Stop();
                    UpdateUiTimerInterval();
                    _resumeDelayTimer.Stop();
                    _resumeDelayTimer.Start();
                });
            }
        }

        /// <summary>
        /// Only General and Locale changes are handled. Taskbar darkness is read again; in System
        /// theme mode the whole theme is applied again, which also redraws the badge, otherwise the
        /// badge is redrawn only if taskbar darkness flipped. System language mode is applied again
        /// with onlyIfChanged, so unrelated changes do nothing.
        /// </summary>
        private void OnSystemPreferenceChanged(object? sender, UserPreferenceChangedEventArgs e)
        {
            if (e.Category == UserPreferenceCategory.General || e.Category == UserPreferenceCategory.Locale)
            {
                RunOnUiThread(() =>
                {
                    var newTaskbarDark = SystemIntegration.IsTaskbarDarkMode();
                    var taskbarDarkChanged = newTaskbarDark != _isTaskbarDark;
                    _isTaskbarDark = newTaskbarDark;

                    if (_config.ThemeMode == "System")
                    {
                        ApplyCurrentTheme();
                    }
                    else if (taskbarDarkChanged)
                    {
                        RefreshFallbackOrActiveBadge();
                    }

                    if (_config.LanguageMode == "System")
                    {
                        ApplyCurrentLanguage(true);
                    }
                });
            }
        }

        /// <summary>
        /// Runs once, whether reached from ExitApplication or Dispose. _isExiting is set first so
        /// that handlers and posted actions during teardown return early. Order: unhook events,
        /// stop and dispose timers, dispose forms, then the tray icon, menu, fonts and native
        /// handle, and last the API and check-in services.
        /// </summary>
        private void CleanupResources()
        {
            if (_resourcesCleanedUp)
            {
                return;
            }

            _resourcesCleanedUp = true;
            _isExiting = true;

            try
            {
                ToastNotificationManagerCompat.OnActivated -= OnToastNotificationActivated;
            }
            catch
            {
                // Windows notifications may be unavailable in unpackaged desktop apps.
            }

            SystemEvents.UserPreferenceChanged -= OnSystemPreferenceChanged;
            SystemEvents.PowerModeChanged -= OnPowerModeChanged;
            _resumeDelayTimer.Stop();
            _resumeDelayTimer.Dispose();

            _apiTimer.Stop();
            _apiTimer.Dispose();
            _uiTimer.Stop();
            _uiTimer.Dispose();
            _welcomeLoginForm?.Dispose();

            if (!_dashboard.IsDisposed)
            {
                _dashboard.Dispose();
            }

            // The icon is hidden and detached before it is disposed, so the NotifyIcon never holds
            // a destroyed Icon.
            var oldIcon = _trayIcon.Icon;
            _trayIcon.Visible = false;
            _trayIcon.Icon = null;
            oldIcon?.Dispose();
            _trayIcon.Dispose();
            _trayMenu.Dispose();
            _trayBoldMenuFont.Dispose();
            _trayMenuFont.Dispose();
            // The native handle of the last badge is released separately from the managed Icon.
            SystemIntegration.ReleaseIconHandle(_currentIconHandle);
            _currentIconHandle = IntPtr.Zero;
            AvatarCacheService.ClearMemoryCache();

            _apiClient.Dispose();
            _checkInService.Dispose();
        }

        private void ExitApplication()
        {
            // Cleanup runs before Application.Exit, so later Dispose calls find
            // _resourcesCleanedUp set and return.
            CleanupResources();
            Application.Exit();
        }

        protected override void Dispose(bool disposing)
        {
            // Managed teardown only when called from Dispose(), not from a finalizer.
            if (disposing)
            {
                CleanupResources();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Startup path when a cookie is stored: refreshes roles, then fetches and checks in with
        /// forceRefreshInfo so check-in state is read from the server once. With no roles the
        /// picker is shown only on a manual launch; an auto-start launch stays quiet in the tray.
        /// </summary>
        private async Task InitializeStartupAsync()
        {
            var roles = await DiscoverRolesAsync(false);
            if (_isExiting) return;

            if (roles.Count == 0)
            {
                ShowNoCharactersState();
                if (!Program.IsAutoStartLaunch)
                {
                    await ShowCharacterSelectDialogAsync();
                    if (!_isExiting && !string.IsNullOrWhiteSpace(_config.Uid))
                    {
                        await RunCheckInAsync(false, forceRefreshInfo: true);
                    }
                }
                return;
            }

            await FetchResinAsync(false);
            await RunCheckInAsync(false, forceRefreshInfo: true);
        }

        /// <summary>
        /// Waiting is the state before any check-in result is known and after resets; the others
        /// come from RunCheckInAsync and RunMakeUpCheckInAsync.
        /// </summary>
        private enum CheckInVisualState
        {
            Waiting,
            Unclaimed,
            Success,
            Error
        }

        /// <summary>
        /// Reads the check-in state and claims today's reward when forceClaim or the AutoCheckIn
        /// setting asks. While another check-in runs, a forced request is remembered and run once
        /// from the finally block; unforced ones are dropped. After today is claimed, missed days
        /// are recovered when claiming is allowed and the service says make-up is possible.
        /// </summary>
        private async Task RunCheckInAsync(bool forceClaim, bool forceRefreshInfo = false)
        {
            var cookieSnapshot = _config.Cookie;
            if (_isExiting || string.IsNullOrWhiteSpace(cookieSnapshot))
            {
                return;
            }
            if (_isCheckingIn)
            {
                if (forceClaim) _pendingForceCheckIn = true;
                return;
            }

            var todayKey = DailyCheckInService.GetHoyolabDateKey();
            var shouldClaim = forceClaim || _config.AutoCheckIn;
            // Example: auto check-in on, today claimed, 2 missed days and canMakeUp true: the call
            // goes ahead to try recovery. The same with canMakeUp false: it returns without a
            // request. A forced call or forceRefreshInfo always goes ahead.
            if (!forceClaim && !forceRefreshInfo && _checkInDateKey == todayKey && _checkInState == CheckInVisualState.Success && (!shouldClaim || !_checkInCanMakeUp))
            {
                return;
            }

            _isCheckingIn = true;
            try
            {
                // The cookie snapshot is checked again after the await; a logout or new login
                // meanwhile makes this result be dropped.
                var result = await _checkInService.CheckAndClaimAsync(cookieSnapshot, shouldClaim);
                if (_isExiting || _config.Cookie != cookieSnapshot)
                {
                    return;
                }

                if (result.IsSuccess)
                {
                    // The service's own date key is preferred; today's local key is the fallback
                    // when it returns none.
                    var resolvedDateKey = string.IsNullOrWhiteSpace(result.TodayDateKey) ? todayKey : result.TodayDateKey;
                    var days = result.TotalSignDays;
                    var missed = result.MissedDays;
                    var canMakeUp = result.CanMakeUpNow;
                    var reward = result.RewardSummary;
                    var rewardIcon = result.RewardIconUrl;
                    var visualState = result.IsClaimed ? CheckInVisualState.Success : CheckInVisualState.Unclaimed;

                    if (result.IsClaimed)
                    {
                        // LastCheckInDate is written only when it changes, so polling does not
                        // save the config on every tick.
                        if (_config.LastCheckInDate != resolvedDateKey)
                        {
                            _config.LastCheckInDate = resolvedDateKey;
                            _config.Save();
                        }

                        // Notifies when this call just claimed, or when the user forced a claim on
                        // a day already claimed, with the "already" wording.
                        if (result.ClaimedJustNow || forceClaim)
                        {
                            var rewardSuffix = !string.IsNullOrWhiteSpace(reward) ? $" ({reward})" : "";
                            var title = result.ClaimedJustNow ? L.BalloonCheckInClaimedTitle : L.BalloonCheckInAlreadyTitle;
                            var body = result.ClaimedJustNow
                                ? L.BalloonCheckInClaimedBody(days, rewardSuffix)
                                : L.BalloonCheckInAlreadyBody(days, rewardSuffix);
                            ShowNotification(title, body, ToolTipIcon.Info, tag: "checkin");
                        }

                        if (shouldClaim && missed > 0 && canMakeUp)
                        {
                            var makeUpResult = await _checkInService.RecoverMissedDaysAsync(cookieSnapshot);
                            if (_isExiting || _config.Cookie != cookieSnapshot)
                            {
                                return;
                            }

                            // Recovered days replace the counts; reward text and icon change only
                            // when the make-up result has them. A reached limit with nothing
                            // recovered turns make-up off, so the menu stops offering it.
                            if (makeUpResult.IsSuccess && makeUpResult.RecoveredDays > 0)
                            {
                                days = makeUpResult.TotalSignDays;
                                missed = makeUpResult.RemainingMissedDays;
                                canMakeUp = makeUpResult.CanMakeUpMore;
                                if (!string.IsNullOrWhiteSpace(makeUpResult.RewardSummary))
                                {
                                    reward = makeUpResult.RewardSummary;
                                }
                                if (!string.IsNullOrWhiteSpace(makeUpResult.RewardIconUrl))
                                {
                                    rewardIcon = makeUpResult.RewardIconUrl;
                                }

                                var rewardSuffix = !string.IsNullOrWhiteSpace(makeUpResult.RewardSummary)
                                    ? $" ({makeUpResult.RewardSummary})"
                                    : "";
                                ShowNotification(
                                    L.BalloonCheckInMakeUpTitle,
                                    L.BalloonCheckInMakeUpBody(days, rewardSuffix, missed),
                                    ToolTipIcon.Info,
                                    tag: "makeup");
                            }
                            else if (makeUpResult.LimitReached)
                            {
                                canMakeUp = false;
                            }
                        }
                    }

                    // Both Unclaimed and Success go through ApplyCheckInState, which also clears
                    // any earlier error.
                    ApplyCheckInState(visualState, days, missed, canMakeUp, reward, rewardIcon, resolvedDateKey);
                    return;
                }

                // A failure clears the date key, so the next unforced call does not skip, and
                // clears make-up; the Error state alone keeps the item clickable.
                _checkInDateKey = null;
                _checkInState = CheckInVisualState.Error;
                _checkInMissedDays = 0;
                _checkInCanMakeUp = false;
                _checkInError = result.ErrorMessage;
                UpdateCheckInMenuText();

                // Only user-forced claims report failures; polling failures change the menu and
                // dashboard silently.
                if (forceClaim && !string.IsNullOrWhiteSpace(result.ErrorMessage))
                {
                    ShowNotification(L.BalloonCheckInErrorTitle, result.ErrorMessage, ToolTipIcon.Warning, tag: "checkin");
                }

                if (_dashboard.Visible && !_dashboard.IsDisposed)
                {
                    _dashboard.RefreshView();
                }
            }
            finally
            {
                // The queued forced claim starts without awaiting after _isCheckingIn is cleared,
                // so it is not deferred again, and only while a cookie is still stored.
                _isCheckingIn = false;
                if (_pendingForceCheckIn)
                {
                    _pendingForceCheckIn = false;
                    if (!_isExiting && !string.IsNullOrWhiteSpace(_config.Cookie))
                    {
                        _ = RunCheckInAsync(true);
                    }
                }
            }
        }

        /// <summary>
        /// Recovers missed days on an explicit click. Unlike RunCheckInAsync, a call while busy is
        /// dropped rather than queued. Recovered days apply as Success for today; otherwise the
        /// state is kept, or Waiting becomes Success, and counts come from the result where it has
        /// them.
        /// </summary>
        private async Task RunMakeUpCheckInAsync()
        {
            var cookieSnapshot = _config.Cookie;
            if (_isExiting || _isCheckingIn || string.IsNullOrWhiteSpace(cookieSnapshot))
            {
                return;
            }

            var todayKey = DailyCheckInService.GetHoyolabDateKey();

            _isCheckingIn = true;
            try
            {
                var makeUpResult = await _checkInService.RecoverMissedDaysAsync(cookieSnapshot);
                if (_isExiting || _config.Cookie != cookieSnapshot)
                {
                    return;
                }

                if (makeUpResult.IsSuccess && makeUpResult.RecoveredDays > 0)
                {
                    var reward = !string.IsNullOrWhiteSpace(makeUpResult.RewardSummary)
                        ? makeUpResult.RewardSummary
                        : _checkInReward;
                    var rewardIcon = !string.IsNullOrWhiteSpace(makeUpResult.RewardIconUrl)
                        ? makeUpResult.RewardIconUrl
                        : _checkInRewardIconUrl;
                    // Reward text and icon fall back to the current ones when the make-up result
                    // brings none.
                    ApplyCheckInState(
                        CheckInVisualState.Success,
                        makeUpResult.TotalSignDays,
                        makeUpResult.RemainingMissedDays,
                        makeUpResult.CanMakeUpMore,
                        reward,
                        rewardIcon,
                        todayKey);

                    var rewardSuffix = !string.IsNullOrWhiteSpace(makeUpResult.RewardSummary)
                        ? $" ({makeUpResult.RewardSummary})"
                        : "";
                    ShowNotification(
                        L.BalloonCheckInMakeUpTitle,
                        L.BalloonCheckInMakeUpBody(makeUpResult.TotalSignDays, rewardSuffix, makeUpResult.RemainingMissedDays),
                        ToolTipIcon.Info,
                        tag: "makeup");
                }
                else
                {
                    // Total days fall back to the current count when the result reports 0; missed
                    // days and canMakeUp always come from the result.
                    ApplyCheckInState(
                        _checkInState == CheckInVisualState.Waiting ? CheckInVisualState.Success : _checkInState,
                        makeUpResult.TotalSignDays > 0 ? makeUpResult.TotalSignDays : _checkInDays,
                        makeUpResult.RemainingMissedDays,
                        makeUpResult.CanMakeUpMore,
                        _checkInReward,
                        _checkInRewardIconUrl,
                        todayKey);

                    // Set after ApplyCheckInState because that call clears the error; the menu
                    // text was already rebuilt by then.
                    if (!string.IsNullOrWhiteSpace(makeUpResult.ErrorMessage))
                    {
                        _checkInError = makeUpResult.ErrorMessage;
                    }

                    // A reached limit gets its own notification; any other failure with a message
                    // shows that message as a warning.
                    if (makeUpResult.LimitReached)
                    {
                        ShowNotification(
                            L.BalloonCheckInMakeUpLimitTitle,
                            L.BalloonCheckInMakeUpLimitBody,
                            ToolTipIcon.Info,
                            tag: "makeup");
                    }
                    else if (!string.IsNullOrWhiteSpace(makeUpResult.ErrorMessage))
                    {
                        ShowNotification(
                            L.BalloonCheckInErrorTitle,
                            makeUpResult.ErrorMessage,
                            ToolTipIcon.Warning,
                            tag: "makeup");
                    }
                }
            }
            finally
            {
                _isCheckingIn = false;
                if (_pendingForceCheckIn)
                {
                    _pendingForceCheckIn = false;
                    if (!_isExiting && !string.IsNullOrWhiteSpace(_config.Cookie))
                    {
                        _ = RunCheckInAsync(true);
                    }
                }
            }
        }

        /// <summary>
        /// Writes every check-in field together and clears the error, then refreshes the menu item
        /// and the dashboard if it is visible; every path that ends in a known check-in result
        /// comes through here.
        /// </summary>
        private void ApplyCheckInState(
            CheckInVisualState visualState,
            int totalSignDays,
            int missedDays,
            bool canMakeUp,
            string? rewardSummary,
            string? rewardIconUrl,
            string dateKey)
        {
            _checkInDateKey = dateKey;
            _checkInState = visualState;
            _checkInDays = totalSignDays;
            _checkInMissedDays = missedDays;
            _checkInCanMakeUp = canMakeUp;
            _checkInReward = rewardSummary;
            _checkInRewardIconUrl = rewardIconUrl;
            _checkInError = null;
            UpdateCheckInMenuText();
            if (_dashboard.Visible && !_dashboard.IsDisposed)
            {
                _dashboard.RefreshView();
            }
        }

        /// <summary>
        /// Makes the UID active and saves it, updates the server menu and avatar, shows whatever is
        /// cached for that UID at once, then fetches fresh data. Role-info fields without a cache
        /// entry stay null until the fetch fills them. Blank input does nothing.
        /// </summary>
        private async Task SwitchRoleAsync(string newUid)
        {
            if (_isExiting) return;
            newUid = newUid.Trim();
            if (string.IsNullOrEmpty(newUid)) return;

            _config.Uid = newUid;
            _config.Save();
            RebuildTrayServersSubmenu();
            RefreshActiveRoleAvatar();

            _lastStats = _statsCache.TryGetValue(newUid, out var cachedStats) ? cachedStats : null;
            _lastAbyss = _abyssCache.TryGetValue(newUid, out var cachedAbyss) ? cachedAbyss : null;
            _lastTheater = _theaterCache.TryGetValue(newUid, out var cachedTheater) ? cachedTheater : null;
            _lastHardChallenge = _hardChallengeCache.TryGetValue(newUid, out var cachedHardChallenge) ? cachedHardChallenge : null;
            _lastEventCalendar = _eventCalendarCache.TryGetValue(newUid, out var cachedEventCalendar) ? cachedEventCalendar : null;

            // With a cached daily note the tray renders from it at once; without one the dashboard
            // shows its empty view and the UI timer stops until the fetch returns.
            if (_statusCache.TryGetValue(newUid, out var cachedStatus))
            {
                _lastStatus = cachedStatus;
                UpdateUiTimerInterval();
                _dashboard.ClearError();
                RecalculateAndRender();
            }
            else
            {
                _lastStatus = null;
                UpdateUiTimerInterval();
                _dashboard.ClearError();
                _dashboard.RefreshView();
            }

            await FetchResinAsync(false);
        }

        /// <summary>
        /// Updates a stored role's avatar from a fresh URL in the account stats. A changed URL
        /// invalidates the old cached image, saves the new one and downloads it; an unchanged URL
        /// is downloaded again only when forceServerCheck is set. An unknown UID or empty URL does
        /// nothing.
        /// </summary>
        private void SyncRoleAvatarFromServer(string uid, string? freshAvatarUrl, bool forceServerCheck)
        {
            if (string.IsNullOrWhiteSpace(uid) || string.IsNullOrWhiteSpace(freshAvatarUrl))
            {
                return;
            }

            var trimmed = freshAvatarUrl.Trim();
            var role = _config.Roles.FirstOrDefault(r => string.Equals(r.Uid?.Trim(), uid, StringComparison.Ordinal));
            if (role == null)
            {
                return;
            }

            var oldUrl = role.AvatarUrl?.Trim() ?? "";
            var urlChanged = !string.Equals(oldUrl, trimmed, StringComparison.Ordinal);
            if (urlChanged)
            {
                if (!string.IsNullOrEmpty(oldUrl))
                {
                    AvatarCacheService.Invalidate(oldUrl);
                }

                role.AvatarUrl = trimmed;
                _config.Save();
            }

            if (urlChanged || forceServerCheck)
            {
                AvatarCacheService.RefreshAvatarNow(trimmed, () =>
                {
                    if (!_isExiting && !_dashboard.IsDisposed && _dashboard.Visible)
                    {
                        _dashboard.RefreshView();
                    }
                });
            }
        }

        /// <summary>
        /// Runs once per config, on the first successful daily note of the active UID. Example: max
        /// 2400 gives threshold 2400; max 300 is raised to 500; max 3000 is cut to 2400. Not
        /// obtained or a max of 0 gives threshold 500 with notifications off.
        /// </summary>
        private void ApplyInitialHomeCoinDefaultsIfNeeded(DailyNoteStatus status)
        {
            if (_config.HomeCoinDefaultsInitialized)
            {
                return;
            }

            if (status.HomeCoinObtained && status.MaxHomeCoin > 0)
            {
                _config.HomeCoinThreshold = Math.Clamp(status.MaxHomeCoin, 500, 2400);
                _config.NotifyHomeCoin = true;
            }
            else
            {
                _config.HomeCoinThreshold = 500;
                _config.NotifyHomeCoin = false;
            }

            _config.HomeCoinDefaultsInitialized = true;
            _config.Save();
        }

        /// <summary>
        /// Fetches the account's roles by cookie and replaces _config.Roles, keeping the active UID
        /// if it is still there, else choosing the first. Every path returns a copy of the stored
        /// roles; on exit, missing or changed cookie, or an exception, that list is unchanged.
        /// Notifications appear only when notifyUser is set.
        /// </summary>
        public async Task<List<GameRole>> DiscoverRolesAsync(bool notifyUser)
        {
            var cookieSnapshot = _config.Cookie;
            if (_isExiting || string.IsNullOrWhiteSpace(cookieSnapshot))
            {
                return _config.Roles.ToList();
            }
            try
            {
                // Built before the request so avatars whose URL changed can be invalidated.
                // Duplicate trimmed UIDs make ToDictionary throw, which ends in the catch below.
                var oldAvatarByUid = _config.Roles
                    .Where(r => !string.IsNullOrWhiteSpace(r.Uid))
                    .ToDictionary(r => r.Uid.Trim(), r => r.AvatarUrl?.Trim() ?? "", StringComparer.Ordinal);

                // A null response counts as an account with no roles.
                var roles = await _apiClient.GetRolesByCookieAsync(cookieSnapshot)
                    ?? new List<GameRole>();

                if (_isExiting || _config.Cookie != cookieSnapshot)
                {
                    return _config.Roles.ToList();
                }

                // Each returned role's avatar is downloaded again, and an old cached image is
                // invalidated when that UID's URL changed.
                foreach (var role in roles)
                {
                    var uid = role.Uid?.Trim() ?? "";
                    var newUrl = role.AvatarUrl?.Trim() ?? "";
                    if (oldAvatarByUid.TryGetValue(uid, out var oldUrl) && !string.IsNullOrEmpty(oldUrl) &&
                        !string.Equals(oldUrl, newUrl, StringComparison.Ordinal))
                    {
                        AvatarCacheService.Invalidate(oldUrl);
                    }

                    if (!string.IsNullOrEmpty(newUrl))
                    {
                        AvatarCacheService.RefreshAvatarNow(newUrl, () =>
                        {
                            if (!_isExiting && !_dashboard.IsDisposed && _dashboard.Visible)
                            {
                                _dashboard.RefreshView();
                            }
                        });
                    }
                }

                _config.Roles = roles.ToList();
                if (roles.Count > 0)
                {
                    // If the current UID, trimmed, matches no new role, including an empty UID,
                    // the first role becomes active.
                    if (roles.All(r => r.Uid != _config.Uid.Trim()))
                    {
                        _config.Uid = roles[0].Uid;
                    }
                    _config.Save();
                    RebuildTrayServersSubmenu();
                    if (!_dashboard.IsDisposed)
                    {
                        _dashboard.RefreshView();
                    }

                    if (notifyUser)
                    {
                        ShowNotification(
                            L.BalloonRolesUpdatedTitle,
                            L.BalloonRolesUpdatedBody(roles.Count, string.Join(", ", roles.Select(r => r.RegionName))),
                            ToolTipIcon.Info,
                            tag: "roles");
                    }
                }
                else
                {
                    // No roles: the active UID is cleared, which FetchResinAsync and
                    // ShowNoCharactersState both rely on.
                    _config.Uid = "";
                    _config.Save();
                    RebuildTrayServersSubmenu();
                    ShowNoCharactersState();
                    if (notifyUser)
                    {
                        ShowNotification(L.BalloonRolesSearchTitle, L.NoCharactersOnAccount, ToolTipIcon.Warning, tag: "roles");
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are swallowed; polling paths call with notifyUser false and stay silent.
                if (notifyUser && !_isExiting)
                {
                    ShowNotification(L.BalloonRolesErrorTitle, ex.Message, ToolTipIcon.Warning, tag: "roles");
                }
            }

            return _config.Roles.ToList();
        }

        /// <summary>
        /// Fetches the daily note for the active role, plus five role-info summaries when forced or
        /// when that UID's last fetch is at least 30 minutes old. Results go into the caches under
        /// the UID captured at the start; the _last* fields and tray change only while that UID is
        /// still active, so switching characters mid-fetch does not show another character's data.
        /// </summary>
        private async Task FetchResinAsync(bool showBalloon, bool forceRefresh = false)
        {
            if (_isExiting) return;

            // A call during a fetch is merged into the pending flags and run once from the finally
            // block.
            if (_isFetching)
            {
                _pendingResinRefetch = true;
                _pendingResinShowBalloon |= showBalloon;
                _pendingResinForceRefresh |= forceRefresh;
                return;
            }

            var cookieSnapshot = _config.Cookie;
            if (string.IsNullOrWhiteSpace(cookieSnapshot))
            {
                SetTrayBadge("!", Theme.AccentRed);
                _statusItem.Text = L.TrayMissingCredsMenu;
                SetTrayTooltip(L.TrayMissingCredsTooltip);
                if (!_dashboard.IsDisposed)
                {
                    _dashboard.SetError(L.TrayMissingCredsError);
                }
                return;
            }

            // A cookie without a UID triggers role discovery first; if it still yields no UID, the
            // no-characters state is shown and nothing is fetched.
            if (string.IsNullOrWhiteSpace(_config.Uid))
            {
                await DiscoverRolesAsync(false);
                if (_isExiting || _config.Cookie != cookieSnapshot)
                {
                    return;
                }
                if (string.IsNullOrWhiteSpace(_config.Uid))
                {
                    ShowNoCharactersState();
                    return;
                }
            }

            var activeRole = _config.GetActiveRole();
            var targetUid = activeRole.Uid.Trim();

            // The loading indicator is turned off in finally, on every exit path after this point.
            _isFetching = true;
            if (!_dashboard.IsDisposed)
            {
                _dashboard.SetLoading(true);
            }
            try
            {
                var hasCachedRoleInfo = _statsFetchedAtUtc.TryGetValue(targetUid, out var fetchedAtUtc);
                // Example: last role-info fetch at 10:00 UTC; at 10:29 only the daily note is
                // requested, at 10:30 all six.
                var shouldFetchRoleInfo = forceRefresh || !hasCachedRoleInfo || (DateTime.UtcNow - fetchedAtUtc).TotalMinutes >= 30;

                // All six requests start before any await, so they run concurrently. These five
                // are either all started or all null, which the null check below relies on.
                var statsTask = shouldFetchRoleInfo
                    ? _apiClient.GetAccountStatsAsync(cookieSnapshot, activeRole)
                    : null;
                var abyssTask = shouldFetchRoleInfo
                    ? _apiClient.GetSpiralAbyssSummaryAsync(cookieSnapshot, activeRole)
                    : null;
                var theaterTask = shouldFetchRoleInfo
                    ? _apiClient.GetRoleCombatSummaryAsync(cookieSnapshot, activeRole)
                    : null;
                var hardChallengeTask = shouldFetchRoleInfo
                    ? _apiClient.GetHardChallengeSummaryAsync(cookieSnapshot, activeRole)
                    : null;
                var eventCalendarTask = shouldFetchRoleInfo
                    ? _apiClient.GetEventCalendarSummaryAsync(cookieSnapshot, activeRole, false)
                    : null;
                var resultTask = _apiClient.GetDailyNoteAsync(cookieSnapshot, activeRole);

                // The daily note is awaited first while the role-info requests keep running.
                var result = await resultTask;

                if (statsTask != null && abyssTask != null && theaterTask != null && hardChallengeTask != null && eventCalendarTask != null)
                {
                    // If any of these tasks throws, the exception leaves this method after the
                    // finally block has run.
                    await Task.WhenAll(statsTask, abyssTask, theaterTask, hardChallengeTask, eventCalendarTask);

                    if (_isExiting || _config.Cookie != cookieSnapshot)
                    {
                        return;
                    }

                    var freshStats = await statsTask;
                    var freshAbyss = await abyssTask;
                    var freshTheater = await theaterTask;
                    var freshHardChallenge = await hardChallengeTask;
                    var freshEventCalendar = await eventCalendarTask;

                    // The timestamp is set when at least one summary came back, so a total failure
                    // tries again on the next call while a partial success waits 30 minutes.
                    if (freshStats != null || freshAbyss != null || freshTheater != null || freshHardChallenge != null || freshEventCalendar != null)
                    {
                        _statsFetchedAtUtc[targetUid] = DateTime.UtcNow;
                    }

                    if (freshStats != null)
                    {
                        _statsCache[targetUid] = freshStats;
                        SyncRoleAvatarFromServer(targetUid, freshStats.AvatarUrl, forceServerCheck: forceRefresh);
                        // Each summary always updates its cache, but the visible field only while
                        // the fetched UID is still active.
                        if (_config.Uid.Trim() == targetUid)
                        {
                            _lastStats = freshStats;
                        }
                    }

                    if (freshAbyss != null)
                    {
                        _abyssCache[targetUid] = freshAbyss;
                        if (_config.Uid.Trim() == targetUid)
                        {
                            _lastAbyss = freshAbyss;
                        }
                    }

                    if (freshTheater != null)
                    {
                        _theaterCache[targetUid] = freshTheater;
                        if (_config.Uid.Trim() == targetUid)
                        {
                            _lastTheater = freshTheater;
                        }
                    }

                    if (freshHardChallenge != null)
                    {
                        _hardChallengeCache[targetUid] = freshHardChallenge;
                        if (_config.Uid.Trim() == targetUid)
                        {
                            _lastHardChallenge = freshHardChallenge;
                        }
                    }

                    if (freshEventCalendar != null)
                    {
                        _eventCalendarCache[targetUid] = freshEventCalendar;
                        if (_config.Uid.Trim() == targetUid)
                        {
                            _lastEventCalendar = freshEventCalendar;
                        }
                    }

                    if (_config.Uid.Trim() == targetUid && !_dashboard.IsDisposed)
                    {
                        _dashboard.RefreshView();
                    }
                }

                // Checked again because the role-info branch may have been skipped, and the daily
                // note result must not land after logout.
                if (_isExiting || _config.Cookie != cookieSnapshot)
                {
                    return;
                }

                // A failure with a Retcode shows a red "!" as an API error. A failure without one
                // shows a grey "?" as a connection error and shortens polling to 60 s. The normal
                // interval comes back only after a success.
                if (!result.IsSuccess || result.Status == null)
                {
                    // Errors for a UID that is no longer active are dropped without a trace.
                    if (_config.Uid.Trim() == targetUid)
                    {
                        var msg = result.ErrorMessage ?? L.ApiErrorFallback;
                        // A failure with a Retcode shows a red "!"; without one it shows "?" in
                        // the connection-error colour.
                        SetTrayBadge(result.Retcode.HasValue ? "!" : "?",
                            result.Retcode.HasValue ? Theme.AccentRed : Color.FromArgb(120, 120, 120));
                        _statusItem.Text = msg;
                        SetTrayTooltip(result.Retcode.HasValue ? L.TrayApiErrorTooltip(result.Retcode.Value) : L.TrayConnErrorTooltip);
                        if (!_dashboard.IsDisposed)
                        {
                            _dashboard.SetError(msg);
                        }
                        if (!result.Retcode.HasValue)
                        {
                            _apiTimer.Interval = 60000;
                        }

                        if (showBalloon)
                        {
                            ShowNotification(L.AppTitle, msg, ToolTipIcon.Warning, tag: "refresh");
                        }
                    }
                    return;
                }

                // Success restores the configured interval after any 60 s error interval; the
                // status is cached for its UID even if the user switched away.
                _apiTimer.Interval = Math.Max(3, _config.PollIntervalMinutes) * 60000;
                var status = result.Status;
                _statusCache[targetUid] = status;

                if (_config.Uid.Trim() == targetUid)
                {
                    // Defaults are applied before rendering so the notification tracker already
                    // sees the initialised home coin settings.
                    ApplyInitialHomeCoinDefaultsIfNeeded(status);
                    _lastStatus = status;
                    UpdateUiTimerInterval();
                    if (!_dashboard.IsDisposed)
                    {
                        _dashboard.ClearError();
                    }
                    RecalculateAndRender();
                }

                if (showBalloon && _config.Uid.Trim() == targetUid)
                {
                    var nowUtc = DateTime.UtcNow;
                    // An expedition counts as finished when flagged so or when its finish time has
                    // passed, the same rule RecalculateAndRender uses.
                    var finishedExp = (status.Expeditions ?? new List<ExpeditionInfo>()).Count(e => e.IsFinished || nowUtc >= e.FinishAtUtc);
                    var fullLocal = status.ResinFullAtUtc.ToLocalTime();
                    var relDayStr = ResinCalculator.FormatRelativeDay(fullLocal.Date, showYearInDate: true);
                    // At or above max the notification says fully replenished; otherwise it gives
                    // the local day and time of full resin.
                    var fullText = status.CurrentResin >= status.MaxResin ? L.ResinFullyReplenished : L.DayAtTime(relDayStr, fullLocal);

                    ShowNotification(
                        $"[{activeRole.RegionName}] {L.OriginalResin}: {status.CurrentResin} / {status.MaxResin}",
                        L.BalloonRefreshSummary(fullText, status.FinishedTasks, status.TotalTasks, finishedExp, status.MaxExpeditions),
                        ToolTipIcon.Info,
                        tag: "refresh");
                }
            }
            finally
            {
                _isFetching = false;
                if (!_isExiting && !_dashboard.IsDisposed)
                {
                    _dashboard.SetLoading(false);
                }

                // Pending options are copied and cleared before the re-run starts, so requests
                // arriving during it queue a new round; nothing runs after exit or logout.
                if (_pendingResinRefetch)
                {
                    var showBalloonNext = _pendingResinShowBalloon;
                    var forceNext = _pendingResinForceRefresh;
                    _pendingResinRefetch = false;
                    _pendingResinShowBalloon = false;
                    _pendingResinForceRefresh = false;
                    if (!_isExiting && !string.IsNullOrWhiteSpace(_config.Cookie))
                    {
                        _ = FetchResinAsync(showBalloonNext, forceNext);
                    }
                }
            }
        }

        private void SetThemeMode(string mode)
        {
            // The mode is saved before it is applied, so a restart keeps the choice.
            _config.ThemeMode = mode;
            _config.Save();
            ApplyCurrentTheme();
        }

        private void SetLanguageMode(string mode)
        {
            _config.LanguageMode = mode;
            _config.Save();
            ApplyCurrentLanguage();
        }

        /// <summary>
        /// Copies the active UID and confirms with a notification; a blank UID does nothing, and a
        /// failing clipboard skips the notification.
        /// </summary>
        private void CopyCurrentUidToClipboard()
        {
            var uid = _config.Uid.Trim();
            if (string.IsNullOrEmpty(uid))
            {
                return;
            }

            try
            {
                Clipboard.SetText(uid);
                ShowNotification(L.AppTitle, L.TrayUidCopiedBody(uid), ToolTipIcon.Info, tag: "copy_uid");
            }
            catch
            {
                // Clipboard access can fail in remote sessions or when another process locks it.
            }
        }

        /// <summary>
        /// After the menu opens, moves it left so the widest submenu fits to its right within the
        /// working area. Example: working area right 1920, widest submenu 268, menu right 1900 and
        /// width 200 give limit 1652 and left 1452. The menu never moves past the working area's
        /// left edge.
        /// </summary>
        private void EnsureTrayMenuLeavesRoomForSubmenus()
        {
            if (_trayMenu.IsDisposed || !_trayMenu.Visible)
            {
                return;
            }

            var workingArea = Screen.FromRectangle(_trayMenu.Bounds).WorkingArea;
            var submenuWidth = GetMaxSubmenuWidth();
            var rightLimit = workingArea.Right - submenuWidth;
            if (_trayMenu.Right > rightLimit)
            {
                var left = Math.Max(workingArea.Left, rightLimit - _trayMenu.Width);
                if (left != _trayMenu.Left)
                {
                    _trayMenu.Left = left;
                }
            }
        }

        /// <summary>
        /// Same shift as EnsureTrayMenuLeavesRoomForSubmenus, but measured for the one submenu
        /// about to open, with 8 px of padding; a submenu without items does nothing.
        /// </summary>
        private void OnSubmenuDropDownOpening(object? sender, EventArgs e)
        {
            if (sender is not ToolStripDropDownItem item || !item.HasDropDownItems)
            {
                return;
            }

            var preferredWidth = item.DropDown.GetPreferredSize(Size.Empty).Width + 8;
            var monitor = Screen.FromRectangle(_trayMenu.Bounds).WorkingArea;
            var rightLimit = monitor.Right - preferredWidth;
            if (_trayMenu.Right > rightLimit)
            {
                var left = Math.Max(monitor.Left, rightLimit - _trayMenu.Width);
                if (left != _trayMenu.Left)
                {
                    _trayMenu.Left = left;
                }
            }
        }

        /// <summary>
        /// Returns the widest submenu's preferred width plus 8, or 260 when no submenu has items.
        /// </summary>
        private int GetMaxSubmenuWidth()
        {
            var max = 0;
            foreach (ToolStripItem item in _trayMenu.Items)
            {
                if (item is ToolStripDropDownItem dd && dd.HasDropDownItems)
                {
                    var w = dd.DropDown.GetPreferredSize(Size.Empty).Width;
                    if (w > max) max = w;
                }
            }
            return max <= 0 ? 260 : max + 8;
        }

        /// <summary>
        /// Applies the theme to global state, then to the theme checks, language items and menu
        /// colours. Without a status the badge is redrawn by fallback rules; with one,
        /// RecalculateAndRender redraws everything. An open welcome window and the dashboard apply
        /// the theme last.
        /// </summary>
        private void ApplyCurrentTheme()
        {
            Theme.Apply(_config.ThemeMode);
            Program.ApplyPreferredAppMode(Theme.IsDark);
            UpdateThemeMenuChecks();
            RebuildTrayLanguageSubmenu();
            _trayMenu.BackColor = Theme.BgCard;
            _trayMenu.ForeColor = Theme.TextPrimary;
            _trayMenu.Invalidate();
            if (_lastStatus == null)
            {
                _extraItem.ForeColor = Theme.TextPrimary;
                RefreshFallbackOrActiveBadge();
            }
            else
            {
                RecalculateAndRender();
            }
            if (_welcomeLoginForm != null && !_welcomeLoginForm.IsDisposed)
            {
                _welcomeLoginForm.ApplyThemeAndLanguage();
            }
            if (!_dashboard.IsDisposed)
            {
                _dashboard.ApplyTheme();
            }
        }

        /// <summary>
        /// Chooses the badge when no daily note exists: "!" without a cookie, "0" with no roles,
        /// otherwise the last badge drawn again. A last badge with empty text leaves the icon as it
        /// is.
        /// </summary>
        private void RefreshFallbackOrActiveBadge()
        {
            if (_lastStatus != null)
            {
                RecalculateAndRender();
                return;
            }

            if (string.IsNullOrWhiteSpace(_config.Cookie))
            {
                SetTrayBadge("!", Theme.AccentRed);
            }
            else if (_config.Roles.Count == 0)
            {
                SetTrayBadge("0", Theme.AccentAmber);
            }
            else if (!string.IsNullOrEmpty(_lastBadgeText))
            {
                SetTrayBadge(_lastBadgeText, _lastBadgeColor, _lastBadgeHasDot);
            }
        }

        /// <summary>
        /// Rewrites all static menu text after L.Apply. With onlyIfChanged, used for system events,
        /// nothing happens unless the language or API language code changed. Check-in info is read
        /// again whenever logged in; a changed API language also clears role-info timestamps and
        /// forces a refetch so cached summaries come again in that language.
        /// </summary>
        private void ApplyCurrentLanguage(bool onlyIfChanged = false)
        {
            var previousLanguage = L.CurrentLanguage;
            var previousApiLanguage = L.ApiLangCode;
            L.Apply(_config.LanguageMode);

            if (onlyIfChanged &&
                previousLanguage == L.CurrentLanguage &&
                string.Equals(previousApiLanguage, L.ApiLangCode, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            _openGuiItem.Text = L.TrayOpenDashboard;
            _serversMenuItem.Text = L.TrayServerSubmenu;
            _copyUidItem.Text = L.TrayCopyUid;
            _themeMenuItem.Text = L.TrayThemeSubmenu;
            _themeSystemItem.Text = L.ThemeSystem;
            _themeDarkItem.Text = L.ThemeDark;
            _themeLightItem.Text = L.ThemeLight;
            _langMenuItem.Text = L.TrayLangSubmenu;
            _refreshItem.Text = L.TrayRefreshNow;
            UpdateAuthMenuItem();
            _promoCodeItem.Text = L.SettingsPromoCodeButton;
            _settingsItem.Text = L.TraySettings;
            _autoStartItem.Text = L.TrayAutoStart;
            _aboutItem.Text = L.SettingsTabAbout;
            _exitItem.Text = L.TrayExit;
            RebuildTrayLanguageSubmenu();
            UpdateCheckInMenuText();
            RebuildTrayServersSubmenu();

            if (!string.IsNullOrWhiteSpace(_config.Cookie))
            {
                _ = RunCheckInAsync(false, forceRefreshInfo: true);

                if (!string.Equals(previousApiLanguage, L.ApiLangCode, StringComparison.OrdinalIgnoreCase))
                {
                    _statsFetchedAtUtc.Clear();
                    _ = FetchResinAsync(false, forceRefresh: true);
                }
            }

            // Without a daily note the status lines fall back to text chosen from the cookie and
            // role count.
            if (_lastStatus == null)
            {
                if (string.IsNullOrWhiteSpace(_config.Cookie))
                {
                    _statusItem.Text = L.TrayMissingCredsMenu;
                }
                else if (_config.Roles.Count == 0)
                {
                    _statusItem.Text = L.NoCharactersOnAccount;
                }
                else
                {
                    _statusItem.Text = L.TrayResinLoading;
                }
                _extraItem.ForeColor = Theme.TextPrimary;
                _extraItem.Text = L.TrayExtraEmpty;
                _homeCoinItem.Text = L.TrayHomeCoinEmpty;
                _transformerItem.Text = L.TrayTransformerEmpty;
            }
            else
            {
                RecalculateAndRender();
            }
            if (_welcomeLoginForm != null && !_welcomeLoginForm.IsDisposed)
            {
                _welcomeLoginForm.ApplyThemeAndLanguage();
            }
            if (!_dashboard.IsDisposed)
            {
                _dashboard.RefreshView();
            }
        }

        /// <summary>
        /// Keeps the login/logout item text and the promo-code item in step with whether a cookie
        /// is stored.
        /// </summary>
        private void UpdateAuthMenuItem()
        {
            var loggedIn = !string.IsNullOrWhiteSpace(_config.Cookie);
            _quickLoginItem.Text = loggedIn ? L.TrayLogout : L.TrayLogin;
            _promoCodeItem.Enabled = loggedIn;
        }

        private void UpdateThemeMenuChecks()
        {
            _themeSystemItem.Checked = _config.ThemeMode == "System";
            _themeDarkItem.Checked = _config.ThemeMode == "Dark";
            _themeLightItem.Checked = _config.ThemeMode == "Light";
        }

        /// <summary>
        /// Disposes the old items and builds System plus one item per supported language, each
        /// checked by a case-insensitive match with LanguageMode. Each click lambda captures its
        /// own code.
        /// </summary>
        private void RebuildTrayLanguageSubmenu()
        {
            while (_langMenuItem.DropDownItems.Count > 0)
            {
                var oldItem = _langMenuItem.DropDownItems[0];
                _langMenuItem.DropDownItems.RemoveAt(0);
                oldItem.Dispose();
            }

            var systemItem = new ToolStripMenuItem(L.LangSystem, LanguageFlagIcons.GetIcon("System"), (_, _) => SetLanguageMode("System"))
            {
                Checked = string.Equals(_config.LanguageMode, "System", StringComparison.OrdinalIgnoreCase)
            };
            // ImageScaling None keeps the flag icons at their own size.
            systemItem.ImageScaling = ToolStripItemImageScaling.None;
            _langMenuItem.DropDownItems.Add(systemItem);

            foreach (var lang in L.SupportedLanguages)
            {
                var code = lang.Code;
                var item = new ToolStripMenuItem(lang.NativeName, LanguageFlagIcons.GetIcon(code), (_, _) => SetLanguageMode(code))
                {
                    Checked = string.Equals(_config.LanguageMode, code, StringComparison.OrdinalIgnoreCase)
                };
                item.ImageScaling = ToolStripItemImageScaling.None;
                _langMenuItem.DropDownItems.Add(item);
            }
        }

        /// <summary>
        /// Short check-in text shared by the dashboard and the tray menu; Success with 0 days uses
        /// a wording without a count.
        /// </summary>
        private string GetCheckInShortStatus()
        {
            return _checkInState switch
            {
                CheckInVisualState.Unclaimed => L.CheckInUnclaimedShort,
                CheckInVisualState.Error => L.CheckInErrorShort,
                CheckInVisualState.Success => _checkInDays > 0 ? L.CheckInDayDone(_checkInDays) : L.CheckInDoneNoDays,
                _ => L.CheckInWaiting
            };
        }

        /// <summary>
        /// Error gives the stored message or the short error text; Waiting gives null, meaning no
        /// tooltip; the other states build the text from the counts.
        /// </summary>
        private string? BuildCheckInTooltip()
        {
            if (_checkInState == CheckInVisualState.Error)
            {
                return string.IsNullOrWhiteSpace(_checkInError) ? L.CheckInErrorShort : _checkInError;
            }

            if (_checkInState == CheckInVisualState.Waiting)
            {
                return null;
            }

            return L.CheckInTooltip(_checkInDays,
                _checkInState == CheckInVisualState.Success,
                _checkInReward,
                _checkInMissedDays,
                _checkInCanMakeUp);
        }

        /// <summary>
        /// Recovers missed days when make-up is offered; otherwise forces a claim of today.
        /// </summary>
        private void OnCheckInMenuClick(object? sender, EventArgs e)
        {
            if (!CanInteractWithCheckIn)
            {
                return;
            }

            if (_checkInState == CheckInVisualState.Success && _checkInMissedDays > 0 && _checkInCanMakeUp)
            {
                _ = RunMakeUpCheckInAsync();
                return;
            }

            _ = RunCheckInAsync(forceClaim: true, forceRefreshInfo: false);
        }

        /// <summary>
        /// Removing then adding keeps at most one subscription, since removing a handler that is
        /// not attached does nothing. Example: Unclaimed with reward text and 2 missed days gives
        /// the unclaimed text, the reward in parentheses and the missed-days suffix.
        /// </summary>
        private void UpdateCheckInMenuText()
        {
            var canTrigger = CanInteractWithCheckIn;
            _checkInMenuItem.Click -= OnCheckInMenuClick;
            if (canTrigger)
            {
                _checkInMenuItem.Click += OnCheckInMenuClick;
            }

            var rewardSuffix = !string.IsNullOrWhiteSpace(_checkInReward) ? $" ({_checkInReward})" : "";
            _checkInMenuItem.Enabled = canTrigger;
            _checkInMenuItem.Text = _checkInState switch
            {
                CheckInVisualState.Unclaimed => _checkInMissedDays > 0
                    ? L.TrayCheckInUnclaimedMenu + rewardSuffix + L.DashboardCheckInUnclaimedMissedSuffix(_checkInMissedDays)
                    : L.TrayCheckInUnclaimedMenu + rewardSuffix,
                CheckInVisualState.Error => L.TrayCheckInErrorMenu,
                CheckInVisualState.Success => _checkInMissedDays > 0 && _checkInCanMakeUp
                    ? L.TrayCheckInMakeUpMenu(GetCheckInShortStatus(), _checkInMissedDays)
                    : _checkInMissedDays > 0
                        ? L.TrayCheckInMissedMenu(GetCheckInShortStatus(), rewardSuffix, _checkInMissedDays)
                        : L.TrayCheckInStatusMenu(GetCheckInShortStatus(), rewardSuffix),
                _ => L.TrayCheckInChecking
            };
        }

        /// <summary>
        /// Disposes the old items and lists every role with the active UID checked, then a
        /// separator if there are roles, then role discovery. Logged out, the submenu and copy-UID
        /// item are disabled and nothing is listed.
        /// </summary>
        private void RebuildTrayServersSubmenu()
        {
            while (_serversMenuItem.DropDownItems.Count > 0)
            {
                var oldItem = _serversMenuItem.DropDownItems[0];
                _serversMenuItem.DropDownItems.RemoveAt(0);
                oldItem.Dispose();
            }

            var loggedIn = !string.IsNullOrWhiteSpace(_config.Cookie);
            _serversMenuItem.Enabled = loggedIn;
            if (!loggedIn)
            {
                _copyUidItem.Enabled = false;
                return;
            }

            _config.EnsureActiveRoleInList();
            var roles = _config.Roles.ToArray();
            var activeUid = _config.Uid.Trim();

            for (int i = 0; i < roles.Length; i++)
            {
                var r = roles[i];
                // Each lambda captures its own role, so a click switches to the role it shows.
                var item = new ToolStripMenuItem(r.MenuLabel, null, async (_, _) => await SwitchRoleAsync(r.Uid))
                {
                    Checked = r.Uid == activeUid
                };
                _serversMenuItem.DropDownItems.Add(item);
            }

            if (roles.Length > 0)
            {
                _serversMenuItem.DropDownItems.Add(new ToolStripSeparator());
            }

            _serversMenuItem.DropDownItems.Add(new ToolStripMenuItem(L.MenuDiscoverRoles, null, async (_, _) => await DiscoverRolesAsync(true)));
            _copyUidItem.Enabled = !string.IsNullOrWhiteSpace(activeUid);
        }

        /// <summary>
        /// Turns the last daily note into the badge, tooltip, menu lines and alerts, estimating
        /// resin and home coin from their full-at times. The event dot shows for an unclaimed or
        /// recoverable check-in, NeedsKatheryneVisit, any finished expedition, or a ready
        /// transformer. Returns at once without a status or during exit.
        /// </summary>
        private void RecalculateAndRender()
        {
            if (_lastStatus == null || _isExiting) return;
            var nowUtc = DateTime.UtcNow;

            var activeRole = _config.GetActiveRole();
            var max = _lastStatus.MaxResin;
            var current = ResinCalculator.EstimateValue(_lastStatus.CurrentResin, max, _lastStatus.ResinFullAtUtc, 8 * 60);
            var coin = ResinCalculator.EstimateValue(_lastStatus.CurrentHomeCoin, _lastStatus.MaxHomeCoin, _lastStatus.HomeCoinFullAtUtc, 120);
            var katheryneMinReached = _lastStatus.NeedsKatheryneVisit; 
            var finishedExp = (_lastStatus.Expeditions ?? new List<ExpeditionInfo>()).Count(e => e.IsFinished || nowUtc >= e.FinishAtUtc);
            var transformerReady = _lastStatus.TransformerObtained && (_lastStatus.TransformerReached || nowUtc >= _lastStatus.TransformerReadyAtUtc);
            var hasEventDot = _checkInState == CheckInVisualState.Unclaimed
                              || (_checkInState == CheckInVisualState.Success && _checkInMissedDays > 0 && _checkInCanMakeUp)
                              || katheryneMinReached
                              || finishedExp > 0
                              || transformerReady;

            // Example with max 200 and NotifyThreshold 180: 200 gives AccentRed, 185 AccentAmber,
            // 100 AccentBlue.
            var resinBadgeColor = current >= max ? Theme.AccentRed
                                : current >= _config.NotifyThreshold ? Theme.AccentAmber
                                : Theme.AccentBlue;

            // Unknown badge modes fall to the resin badge; "None" clears the badge to the plain
            // app icon.
            switch (_config.TrayBadgeMode)
            {
                case "HomeCoin":
                    if (!_lastStatus.HomeCoinObtained || _lastStatus.MaxHomeCoin <= 0)
                    {
                        SetTrayBadge("—", Color.FromArgb(120, 120, 120), hasEventDot);
                    }
                    else
                    {
                        SetTrayBadge(
                            FormatCompactBadgeNumber(coin),
                            coin >= _lastStatus.MaxHomeCoin ? Theme.AccentAmber : Theme.AccentBlue,
                            hasEventDot);
                    }
                    break;

                case "Commissions":
                    var commissionsDone = _lastStatus.FinishedTasks >= _lastStatus.TotalTasks;
                    var taskDone = commissionsDone && _lastStatus.ExtraTaskRewardReceived;
                    // Example: 3 of 4 done with 1 unclaimed attendance slot shows 4/4; 2 done with
                    // 3 slots shows min(4, 5) = 4/4. The colour turns AccentGreen only when all
                    // tasks are done and the extra reward was received.
                    var claimableFor4th = _lastStatus.HasUnclaimedEpForKatheryne
                        ? Math.Min(_lastStatus.TotalTasks, _lastStatus.FinishedTasks + _lastStatus.UnclaimedAttendanceSlots)
                        : _lastStatus.FinishedTasks;

                    SetTrayBadge(
                        $"{claimableFor4th}/{_lastStatus.TotalTasks}",
                        taskDone ? Theme.AccentGreen : Theme.AccentGold,
                        hasEventDot);
                    break;

                case "None":
                    SetTrayBadge("", Color.Empty);
                    break;

                case "Resin":
                default:
                    SetTrayBadge(current.ToString(), resinBadgeColor, hasEventDot);
                    break;
            }

            var katheryneTooltipSuffix = katheryneMinReached ? L.TrayKatheryneTooltipSuffix : "";

            // The tooltip holds either the detailed text or the app title with current/max, by
            // TrayShowTooltipDetails, and the Katheryne suffix is added in both cases.
            if (current >= max)
            {
                _statusItem.Text = L.TrayResinFullMenu(activeRole.RegionName, max);
                SetTrayTooltip((_config.TrayShowTooltipDetails ? L.TrayResinFullTooltip(activeRole.RegionName, max) : $"{L.AppTitle} — {current}/{max}") + katheryneTooltipSuffix);
            }
            else
            {
                var diffRes = _lastStatus.ResinFullAtUtc - nowUtc;
                var fullLocal = _lastStatus.ResinFullAtUtc.ToLocalTime();
                var timeStr = ResinCalculator.FormatDuration(diffRes, false);
                var relDayStr = ResinCalculator.FormatRelativeDay(fullLocal.Date, showYearInDate: true);

                _statusItem.Text = L.TrayResinStatusMenu(activeRole.RegionName, current, max, relDayStr, fullLocal, timeStr);
                SetTrayTooltip((_config.TrayShowTooltipDetails ? L.TrayResinStatusTooltip(activeRole.RegionName, current, max, relDayStr, fullLocal) : $"{L.AppTitle} — {current}/{max}") + katheryneTooltipSuffix);
            }

            var dailyAttendanceProgress = _lastStatus.AttendanceProgress ?? new List<int>();
            // Attendance counts as present today when it is flagged visible, has progress entries,
            // or has a stored value.
            var attendanceToday = _lastStatus.AttendanceVisible || dailyAttendanceProgress.Count > 0 || !string.IsNullOrWhiteSpace(_lastStatus.StoredAttendance);

            if (_lastStatus.HasUnclaimedEpForKatheryne)
            {
                _extraItem.ForeColor = Theme.AccentGold;
                _extraItem.Text = L.TrayExtraLineEpKatheryne(
                    _lastStatus.FinishedTasks,
                    _lastStatus.UnclaimedAttendanceSlots,
                    _lastStatus.TotalTasks,
                    finishedExp,
                    _lastStatus.MaxExpeditions);
            }
            else if (katheryneMinReached)
            {
                _extraItem.ForeColor = Theme.AccentGold;
                _extraItem.Text = L.TrayExtraLineKatheryne(
                    _lastStatus.FinishedTasks,
                    _lastStatus.TotalTasks,
                    finishedExp,
                    _lastStatus.MaxExpeditions);
            }
            else
            {
                _extraItem.ForeColor = Theme.TextPrimary;
                if (attendanceToday)
                {
                    // When DailyAttendanceCount is 0, claimed slots are counted from progress
                    // entries at or above 2000. A blank stored value shows as "0", as in "2/4, 0".
                    var claimed = _lastStatus.DailyAttendanceCount > 0
                        ? _lastStatus.DailyAttendanceCount
                        : dailyAttendanceProgress.Count(p => p >= 2000);
                    var stored = string.IsNullOrWhiteSpace(_lastStatus.StoredAttendance) ? "0" : _lastStatus.StoredAttendance!;
                    var attLine = $"{claimed}/4, {stored}";

                    _extraItem.Text = L.TrayExtraLineWithEp(
                        _lastStatus.FinishedTasks,
                        _lastStatus.TotalTasks,
                        attLine,
                        finishedExp,
                        _lastStatus.MaxExpeditions);
                }
                else
                {
                    _extraItem.Text = L.TrayExtraLine(
                        _lastStatus.FinishedTasks,
                        _lastStatus.TotalTasks,
                        finishedExp,
                        _lastStatus.MaxExpeditions);
                }
            }

            if (!_lastStatus.HomeCoinObtained || _lastStatus.MaxHomeCoin <= 0)
            {
                _homeCoinItem.Text = L.TrayHomeCoinNotObtained;
            }
            else if (coin >= _lastStatus.MaxHomeCoin)
            {
                _homeCoinItem.Text = L.TrayHomeCoinFull(_lastStatus.MaxHomeCoin);
            }
            else
            {
                var coinFullLocal = _lastStatus.HomeCoinFullAtUtc.ToLocalTime();
                var coinTime = ResinCalculator.FormatDuration(_lastStatus.HomeCoinFullAtUtc - nowUtc, false);
                var coinRelDay = ResinCalculator.FormatRelativeDay(coinFullLocal.Date, showYearInDate: true);
                _homeCoinItem.Text = L.TrayHomeCoinStatus(coin, _lastStatus.MaxHomeCoin, coinRelDay, coinFullLocal, coinTime);
            }

            if (!_lastStatus.TransformerObtained)
            {
                _transformerItem.Text = L.TrayTransformerNotObtained;
            }
            else if (transformerReady)
            {
                _transformerItem.Text = L.TrayTransformerReady;
            }
            else
            {
                var diff = _lastStatus.TransformerReadyAtUtc - nowUtc;
                // Example: 1 day 5 h 30 min left uses the days/hours form (1, 5); 5 h 30 min uses
                // the hours/minutes form (5, 30).
                string shortTime = diff.TotalDays >= 1 ? L.ShortDaysHours((int)diff.TotalDays, diff.Hours) : L.ShortHoursMinutes(diff.Hours, diff.Minutes);
                _transformerItem.Text = L.TrayTransformerCooldown(shortTime);
            }

            // Each render asks the tracker for alerts; one alert becomes its own notification,
            // several are merged into one bulleted notification titled with the region.
            var alerts = _notificationTracker.Evaluate(_lastStatus, _config, activeRole.RegionName);
            if (alerts.Count == 1)
            {
                ShowNotification(alerts[0].Title, alerts[0].Message, ToolTipIcon.Info, tag: "resource_alert");
            }
            else if (alerts.Count > 1)
            {
                var body = string.Join("\n", alerts.Select(a => "• " + a.Message));
                ShowNotification(L.BalloonMultiAlertTitle(activeRole.RegionName), body, ToolTipIcon.Info, tag: "resource_alert");
            }
        }

        /// <summary>
        /// Draws a badge icon only when text, colour, dot or taskbar darkness differ from the last
        /// draw. Empty text switches to the plain app icon and releases the badge's native handle.
        /// Nothing changes during exit.
        /// </summary>
        private void SetTrayBadge(string text, Color accentColor, bool hasEventDot = false)
        {
            if (_isExiting)
            {
                return;
            }

            // PERF: re-render only when resin/accent/dot/taskbar theme actually changes.
            var isDarkNow = _isTaskbarDark;
            if (string.IsNullOrEmpty(text))
            {
                if (_lastBadgeText == "" && _lastBadgeColor == Color.Empty) return;
                _lastBadgeText = "";
                _lastBadgeColor = Color.Empty;
                _lastBadgeHasDot = false;
                _lastBadgeTaskbarDark = isDarkNow;
                // Assign the new icon first, then dispose the old one, so the
                // NotifyIcon never points at a destroyed Icon.
                var oldIconEmpty = _trayIcon.Icon;
                _trayIcon.Icon = SystemIntegration.GetAppIcon();
                oldIconEmpty?.Dispose();
                SystemIntegration.ReleaseIconHandle(_currentIconHandle);
                _currentIconHandle = IntPtr.Zero;
                return;
            }

            if (_lastBadgeText == text && _lastBadgeColor == accentColor && _lastBadgeHasDot == hasEventDot && _lastBadgeTaskbarDark == isDarkNow) return;
            _lastBadgeText = text;
            _lastBadgeColor = accentColor;
            _lastBadgeHasDot = hasEventDot;
            _lastBadgeTaskbarDark = isDarkNow;
            // The old handle is released only after the new icon is assigned, and the new handle
            // is kept for the next replacement.
            var (newIcon, newHandle) = SystemIntegration.CreateTrayBadgeIcon(text, accentColor, hasEventDot);
            var oldIcon = _trayIcon.Icon;
            _trayIcon.Icon = newIcon;
            oldIcon?.Dispose();
            SystemIntegration.ReleaseIconHandle(_currentIconHandle);
            _currentIconHandle = newHandle;
        }

        /// <summary>
        /// Numbers from 1000 up are cut down, not rounded, to one decimal with a "k": 999 gives
        /// "999", 1234 gives "1.2k", 2099 gives "2k".
        /// </summary>
        private static string FormatCompactBadgeNumber(int value)
        {
            if (value < 1000)
            {
                return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            var compactValue = Math.Floor(value / 100.0) / 10.0;
            return compactValue.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture) + "k";
        }

        /// <summary>
        /// Keeps the first 60 characters; shorter text is returned as it is.
        /// </summary>
        private static string TruncateTooltip(string s) => s.Length > 60 ? s[..60] : s;

        /// <summary>
        /// Handles tray clicks: no cookie opens the login window, forceShow always shows. A hidden
        /// dashboard is shown unless hide-on-deactivate is on and it lost focus under 250 ms ago,
        /// so the click that took focus away does not reopen it. A visible, restored one is hidden,
        /// or only brought forward when hide-on-deactivate is on and it is not in front.
        /// </summary>
        private void ToggleDashboard(bool forceShow)
        {
            if (_isExiting || _dashboard.IsDisposed) return;

            if (string.IsNullOrWhiteSpace(_config.Cookie))
            {
                ShowWelcomeLoginWindow(_pendingClearSession);
                return;
            }

            if (forceShow)
            {
                ShowAndFocusDashboard();
                return;
            }

            if (!_dashboard.Visible)
            {
                if (_config.HideDashboardOnDeactivate
                    && Environment.TickCount - _lastDashboardDeactivatedTick < 250L)
                {
                    return;
                }

                ShowAndFocusDashboard();
                return;
            }

            // A minimized dashboard counts as not shown, so the click restores it instead of
            // hiding it.
            if (_dashboard.WindowState == FormWindowState.Minimized)
            {
                ShowAndFocusDashboard();
                return;
            }

            if (!_config.HideDashboardOnDeactivate)
            {
                _dashboard.Hide();
                UpdateUiTimerInterval();
            }
            else
            {
                // With hide-on-deactivate, a visible dashboard that is not in front is brought
                // forward instead of being hidden. Where user32 is missing, ActiveForm alone decides.
                var dashboardHasFocus = Form.ActiveForm == _dashboard;
                try { dashboardHasFocus |= GetForegroundWindow() == _dashboard.Handle; } catch { }
                if (dashboardHasFocus)
                {
                    _dashboard.Hide();
                    UpdateUiTimerInterval();
                }
                else
                {
                    ShowAndFocusDashboard();
                }
            }
        }

        /// <summary>
        /// Applies the TopMost setting, places the dashboard bottom-right 16 px inside the working
        /// area of the cursor's screen the first time, restores it from minimized, refreshes the
        /// view before showing, then focuses it.
        /// </summary>
        private void ShowAndFocusDashboard()
        {
            if (_isExiting || _dashboard.IsDisposed) return;

            _dashboard.TopMost = _config.TopMostDashboard;

            if (!_dashboard.HasBeenPositioned)
            {
                // Falls back to the primary screen, then to a fixed rectangle when no screen is
                // found.
                var workArea = Screen.FromPoint(Cursor.Position)?.WorkingArea
                    ?? Screen.PrimaryScreen?.WorkingArea
                    ?? new Rectangle(0, 0, 1920, 1080);
                _dashboard.Location = new Point(
                    workArea.Right - _dashboard.Width - 16,
                    workArea.Bottom - _dashboard.Height - 16);
                _dashboard.HasBeenPositioned = true;
            }

            if (_dashboard.WindowState == FormWindowState.Minimized)
            {
                _dashboard.WindowState = FormWindowState.Normal;
            }

            _dashboard.RefreshView();

            _dashboard.Show();
            UpdateUiTimerInterval();
            _dashboard.BringToFront();
            _dashboard.Activate();
        }

        /// <summary>
        /// Opens the promo-code dialog modally, or brings an open one forward; a missing cookie,
        /// exit or a disposed dashboard does nothing. While the modal loop runs, the field points
        /// at the form so a second menu click reaches it. Exceptions from the dialog are swallowed,
        /// and finally clears the field and restores the dashboard's TopMost.
        /// </summary>
        private void OpenPromoCodeDialog()
        {
            if (_isExiting || _dashboard.IsDisposed || string.IsNullOrWhiteSpace(_config.Cookie))
            {
                return;
            }

            if (_promoCodeForm != null && !_promoCodeForm.IsDisposed)
            {
                if (_promoCodeForm.WindowState == FormWindowState.Minimized)
                {
                    _promoCodeForm.WindowState = FormWindowState.Normal;
                }

                _promoCodeForm.BringToFront();
                _promoCodeForm.Activate();
                return;
            }

            var dashboardTopMost = _dashboard.TopMost;
            if (dashboardTopMost)
            {
                _dashboard.TopMost = false;
            }

            try
            {
                // The active role is made sure of before the role list and UID are passed to the
                // dialog.
                _config.EnsureActiveRoleInList();
                using var form = new PromoCodeForm(
                    _apiClient,
                    _config.Cookie,
                    _config.Roles,
                    _config.Uid);

                _promoCodeForm = form;
                form.TopMost = false;
                if (_dashboard.Visible)
                {
                    form.StartPosition = FormStartPosition.CenterParent;
                    form.ShowDialog(_dashboard);
                }
                else
                {
                    form.StartPosition = FormStartPosition.CenterScreen;
                    form.ShowDialog();
                }
            }
            catch (Exception)
            {
                // Intentionally silent: modal errors should not crash the tray app.
            }
            finally
            {
                _promoCodeForm = null;
                if (!_isExiting && !_dashboard.IsDisposed)
                {
                    _dashboard.TopMost = dashboardTopMost;
                }
            }
        }

        /// <summary>
        /// Opens settings modally or brings the open form forward on the asked tab. Changes apply
        /// only on OK, when the config is replaced by ResultConfig. A changed cookie clears every
        /// cache and forces the refresh; a changed cookie or UID resets alert tracking and swaps in
        /// cached data. Logout from settings ends in the welcome window.
        /// </summary>
        private async void OpenSettings(bool openedFromDashboard = false, int initialTab = 0)
        {
            if (_isExiting || _dashboard.IsDisposed)
            {
                return;
            }

            if (_settingsForm != null && !_settingsForm.IsDisposed)
            {
                _settingsForm.SelectTab(initialTab);
                if (_settingsForm.WindowState == FormWindowState.Minimized)
                {
                    _settingsForm.WindowState = FormWindowState.Normal;
                }
                _settingsForm.BringToFront();
                _settingsForm.Activate();
                return;
            }

            // The dashboard is hidden while settings are open and shown again afterwards only when
            // settings were opened from it.
            if (_dashboard.Visible)
            {
                _dashboard.Hide();
                UpdateUiTimerInterval();
            }

            var wasTopMost = _dashboard.TopMost;
            if (wasTopMost)
            {
                _dashboard.TopMost = false;
            }

            var shouldRestoreDashboard = openedFromDashboard;

            try
            {
                // The theme is applied again before the form is built so it opens in current
                // colours.
                Theme.Apply(_config.ThemeMode);
                Program.ApplyPreferredAppMode(Theme.IsDark);

                using var form = new SettingsForm(_config, _apiClient, initialTab);
                _settingsForm = form;
                var result = form.ShowDialog();
                if (_isExiting)
                {
                    return;
                }

                if (form.LogoutRequested)
                {
                    shouldRestoreDashboard = false;
                    ClearAccountSession();
                    _pendingClearSession = true;
                    _dashboard.Hide();
                    UpdateUiTimerInterval();
                    ShowWelcomeLoginWindow(clearSessionOnNextLogin: true);
                    return;
                }

                if (result == DialogResult.OK)
                {
                    var oldUid = _config.Uid.Trim();
                    var cookieChanged = !string.Equals(_config.Cookie, form.ResultConfig.Cookie, StringComparison.Ordinal);

                    _config = form.ResultConfig;
                    _config.Save();
                    // wasTopMost takes the new setting, so the finally block restores the saved
                    // choice rather than the old one.
                    wasTopMost = _config.TopMostDashboard;

                    if (cookieChanged)
                    {
                        _statusCache.Clear();
                        _statsCache.Clear();
                        _abyssCache.Clear();
                        _theaterCache.Clear();
                        _hardChallengeCache.Clear();
                        _eventCalendarCache.Clear();
                        _statsFetchedAtUtc.Clear();
                    }

                    var newUid = _config.Uid.Trim();
                    var activeCacheChanged = cookieChanged || !string.Equals(oldUid, newUid, StringComparison.Ordinal);

                    // Cached data for the new UID shows at once; without a cached daily note the
                    // tray returns to its loading look.
                    if (activeCacheChanged)
                    {
                        _notificationTracker.ResetForUid(newUid);

                        _lastStats = !string.IsNullOrEmpty(newUid) && _statsCache.TryGetValue(newUid, out var stats) 
                            ? stats : null;
                        _lastAbyss = !string.IsNullOrEmpty(newUid) && _abyssCache.TryGetValue(newUid, out var abyss)
                            ? abyss : null;
                        _lastTheater = !string.IsNullOrEmpty(newUid) && _theaterCache.TryGetValue(newUid, out var theater)
                            ? theater : null;
                        _lastHardChallenge = !string.IsNullOrEmpty(newUid) && _hardChallengeCache.TryGetValue(newUid, out var hardChallenge)
                            ? hardChallenge : null;
                        _lastEventCalendar = !string.IsNullOrEmpty(newUid) && _eventCalendarCache.TryGetValue(newUid, out var eventCalendar)
                            ? eventCalendar : null;

                        if (!string.IsNullOrEmpty(newUid) && _statusCache.TryGetValue(newUid, out var cachedStatus))
                        {
                            _lastStatus = cachedStatus;
                        }
                        else
                        {
                            _lastStatus = null;
                            SetTrayBadge("?", Color.FromArgb(70, 130, 180));
                            _statusItem.Text = L.TrayResinLoading;
                            _extraItem.ForeColor = Theme.TextPrimary;
                            _extraItem.Text = L.TrayExtraEmpty;
                            _homeCoinItem.Text = L.TrayHomeCoinEmpty;
                            _transformerItem.Text = L.TrayTransformerEmpty;
                            SetTrayTooltip(L.AppTitle);
                        }
                    }

                    ApplyCurrentTheme();
                    ApplyCurrentLanguage();
                    RebuildTrayServersSubmenu();

                    _apiTimer.Interval = Math.Max(3, _config.PollIntervalMinutes) * 60000;

                    // A cookie without a UID needs role discovery, which also picks an active
                    // role; otherwise a changed UID or cookie only refreshes the avatar.
                    if (string.IsNullOrWhiteSpace(_config.Uid) && !string.IsNullOrWhiteSpace(_config.Cookie))
                    {
                        await DiscoverRolesAsync(false);
                    }
                    else if (activeCacheChanged)
                    {
                        RefreshActiveRoleAvatar();
                    }

                    UpdateUiTimerInterval();
                    _dashboard.ClearError();
                    if (_lastStatus != null)
                    {
                        RecalculateAndRender();
                    }
                    else if (!_dashboard.IsDisposed)
                    {
                        _dashboard.RefreshView();
                    }

                    if (shouldRestoreDashboard && !string.IsNullOrWhiteSpace(_config.Cookie))
                    {
                        ShowAndFocusDashboard();
                        // Cleared so the finally block does not show the dashboard a second time.
                        shouldRestoreDashboard = false;
                    }

                    // Forced refresh and check-in reread happen only when the cookie changed;
                    // otherwise normal caching rules apply.
                    await FetchResinAsync(false, forceRefresh: cookieChanged);
                    await RunCheckInAsync(false, forceRefreshInfo: cookieChanged);
                }
            }
            catch (Exception)
            {
                // Intentionally silent: settings errors should not crash the tray app.
            }
            finally
            {
                // The field is cleared on every exit path; the dashboard comes back here when an
                // early return or exception skipped the restore above.
                _settingsForm = null;
                if (!_isExiting && !_dashboard.IsDisposed)
                {
                    _dashboard.TopMost = wasTopMost;
                    if (shouldRestoreDashboard && !string.IsNullOrWhiteSpace(_config.Cookie))
                    {
                        ShowAndFocusDashboard();
                    }
                }
            }
        }

        /// <summary>
        /// Runs once: it unsubscribes itself first. It captures the UI context again, then either
        /// shows the missing-credentials state with the welcome window, or opens the dashboard,
        /// refreshes the avatar and starts InitializeStartupAsync; an auto-start launch opens no
        /// window in either case.
        /// </summary>
        private void OnApplicationIdle(object? sender, EventArgs e)
        {
            Application.Idle -= OnApplicationIdle;
            if (_isExiting) return;

            _uiContext = SynchronizationContext.Current;

            if (string.IsNullOrWhiteSpace(_config.Cookie))
            {
                SetTrayBadge("!", Theme.AccentRed);
                _statusItem.Text = L.TrayMissingCredsMenu;
                SetTrayTooltip(L.TrayMissingCredsTooltip);
                if (!Program.IsAutoStartLaunch)
                {
                    ShowWelcomeLoginWindow(false);
                }
            }
            else
            {
                if (!Program.IsAutoStartLaunch)
                {
                    ToggleDashboard(true);
                }
                RefreshActiveRoleAvatar();
                _ = InitializeStartupAsync();
            }
        }
    }
}
