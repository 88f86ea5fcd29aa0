/*
 * Lets the user edit the app configuration in a dialog split into four pages: general (role,
 * theme, language, auto check-in, authentication and promo codes), notifications, tray and window
 * behaviour, and an about card. The constructor normalizes the incoming config, builds every page
 * and its controls from it, and shows the page chosen by initialTab; the sidebar buttons switch
 * pages through SwitchTab. Save reads every control back into a new AppConfig in ResultConfig,
 * Cancel leaves the incoming object there, and a confirmed logout sets LogoutRequested and closes
 * with Abort. The role list is a working copy that role discovery can replace before saving, and
 * fonts created along the way are tracked and released in Dispose.
 */
using System.Drawing.Drawing2D;
using GenshinImpactMonitor.Models;
using GenshinImpactMonitor.Services;

namespace GenshinImpactMonitor.UI
{
    /// <summary>設定を4タブに分類した設定画面。</summary>
    public sealed class SettingsForm : Form
    {
        /// <summary>
        /// Icon fetched once in the constructor and used as the form icon; Dispose releases it
        /// together with the tracked fonts.
        /// </summary>
        private readonly Icon _ownedIcon;

        /// <summary>
        /// Sidebar buttons for pages 0 to 3 in this order; SwitchTab restyles them so only the one
        /// matching the visible page looks active.
        /// </summary>
        private readonly Button _navGeneral;
        private readonly Button _navNotifications;
        private readonly Button _navTray;
        private readonly Button _navAbout;

        /// <summary>
        /// Page panels share one bounds rectangle, so they overlap exactly and SwitchTab shows one
        /// of them by toggling Visible.
        /// </summary>
        private readonly Panel _pageGeneral;
        private readonly Panel _pageNotifications;
        private readonly Panel _pageTray;
        private readonly Panel _pageAbout;

        private readonly Button _btnSave;
        private readonly Button _btnCancel;

        /// <summary>
        /// Client passed in by the caller; used for role discovery and handed on to the promo code
        /// dialog.
        /// </summary>
        private readonly HoYoLabApiClient _apiClient;
        /// <summary>
        /// Cookie captured when the dialog opens. Nothing here edits it: SaveConfig copies it
        /// unchanged, and an empty or whitespace value disables logout, promo codes and role
        /// discovery.
        /// </summary>
        private readonly string _currentCookie;
        /// <summary>
        /// Working role list. It starts as a copy of the config's roles, is replaced wholesale by a
        /// successful discovery, and reaches the saved config only through SaveConfig; cancelling
        /// discards it.
        /// </summary>
        private List<GameRole> _roles;

        /// <summary>
        /// Assigned by the Build*Tab methods, which the constructor runs before anything reads
        /// these fields; the null-forgiving initializers only cover the gap until then.
        /// </summary>
        private ComboBox _roleCombo = null!;
        private Button _btnDiscover = null!;
        private ComboBox _themeCombo = null!;
        private ComboBox _langCombo = null!;
        private CheckBox _autoCheckInBox = null!;
        private Panel _authCard = null!;
        private Label _lblAuthStatus = null!;
        private Button _btnLogout = null!;
        private Button _btnPromoCode = null!;

        private CheckBox _notifyResinBox = null!;
        private NumericUpDown _thresholdBox = null!;
        private Label _lblResinUnit = null!;
        private CheckBox _notifyResinMultipleBox = null!;
        private ComboBox _resinMultipleCombo = null!;
        private Label _lblMultipleUnit = null!;
        private CheckBox _notifyExpBox = null!;
        private CheckBox _notifyTransBox = null!;
        private CheckBox _notifyCoinBox = null!;
        private ComboBox _coinThresholdCombo = null!;
        private Label _lblCoinUnit = null!;

        private ComboBox _trayBadgeCombo = null!;
        private ComboBox _trayClickCombo = null!;
        private CheckBox _trayTooltipDetailsBox = null!;
        private CheckBox _hideOnDeactivateBox = null!;
        private CheckBox _topMostBox = null!;
        private CheckBox _autoStartBox = null!;
        /// <summary>
        /// Auto-start state read from the system while building the tray page; SaveConfig compares
        /// the checkbox against it so the system setting is written only when the user changed it.
        /// </summary>
        private bool _initialAutoStart;

        /// <summary>
        /// Config handed back to the caller. Until Save is clicked it is the normalized object
        /// passed to the constructor; SaveConfig replaces it with a newly built one.
        /// </summary>
        public AppConfig ResultConfig { get; private set; }
        /// <summary>
        /// Set only when logout is confirmed; the dialog then closes with DialogResult.Abort and
        /// ResultConfig left as it was.
        /// </summary>
        public bool LogoutRequested { get; private set; }

        private readonly List<Font> _ownedFonts = [];

        /// <summary>
        /// Registers a font created for this form so Dispose can release it, and returns it so the
        /// call can sit inline in an initializer. A font shared by several controls, such as the
        /// nav font, is registered once and so disposed once.
        /// </summary>
        private Font TrackFont(Font font) { _ownedFonts.Add(font); return font; }

        public SettingsForm(AppConfig current, HoYoLabApiClient apiClient, int initialTab = 0)
        {
            // ダイアログを開いた瞬間の設定から編集を始める (キャンセル時は不要だが、
            // 'タイマー終了→保存' 時に失われていた UID・Cookie・チェックイン状態を確実に引き継ぐ)。
            current.Normalize();
            // Cancel and logout return this same object, so the caller receives the normalized
            // incoming config when nothing is saved.
            ResultConfig = current;
            _apiClient = apiClient;
            _currentCookie = current.Cookie;
            // 破棄可能なリストとしてクローン。キャンセル時はここが捨てられ、保存時にだけ反映される。
            _roles = current.Roles.ToList();
            _ownedIcon = SystemIntegration.GetAppIcon();

            // Layout is suspended while the whole control tree is built and resumed once, with a
            // full pass, at the end of the constructor.
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Dpi;
            DoubleBuffered = true;
            Text = L.SettingsTitle;
            Icon = _ownedIcon;
            // Fixed 760 by 364 client area: sidebar and pages fill the top 309 pixels, OnPaint
            // draws a divider at y 310, and the Save and Cancel buttons sit in the strip from 322
            // to 352.
            ClientSize = new Size(760, 364);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            TopMost = false;
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Theme.BgMain;
            ForeColor = Theme.TextPrimary;
            Font = TrackFont(new Font("Segoe UI", 9.5f));
            // The window starts fully transparent; OnShown sets Opacity back to 1 after laying out
            // and repainting, so the form is not seen half drawn.
            Opacity = 0;

            BufferedPanel sidebar = new()
            {
                Left = 0,
                Top = 0,
                Width = 186,
                Height = 309,
                BackColor = Theme.BgCard
            };

            Font navFont = TrackFont(new Font("Segoe UI", 9f, FontStyle.Bold));
            // Buttons are 36 pixels tall and placed 42 apart (14, 56, 98, 140), leaving a 6 pixel
            // gap between them.
            _navGeneral = CreateNavButton(L.SettingsTabGeneral, 14, navFont);
            _navNotifications = CreateNavButton(L.SettingsTabNotifications, 56, navFont);
            _navTray = CreateNavButton(L.SettingsTabTray, 98, navFont);
            _navAbout = CreateNavButton(L.SettingsTabAbout, 140, navFont);

            // Each button maps to a fixed page index; the order here must match the index checks
            // in SwitchTab.
            _navGeneral.Click += (_, _) => SwitchTab(0);
            _navNotifications.Click += (_, _) => SwitchTab(1);
            _navTray.Click += (_, _) => SwitchTab(2);
            _navAbout.Click += (_, _) => SwitchTab(3);

            sidebar.Controls.AddRange([_navGeneral, _navNotifications, _navTray, _navAbout]);

            // Pages start at x 194, just right of the 186 pixel sidebar, and end at y 306, above
            // the divider at 310.
            Rectangle pageBounds = new(194, 8, 554, 298);
            _pageGeneral = new BufferedPanel { Bounds = pageBounds, BackColor = Theme.BgMain };
            _pageNotifications = new BufferedPanel { Bounds = pageBounds, BackColor = Theme.BgMain, Visible = false };
            _pageTray = new BufferedPanel { Bounds = pageBounds, BackColor = Theme.BgMain, Visible = false };
            _pageAbout = new BufferedPanel { Bounds = pageBounds, BackColor = Theme.BgMain, Visible = false };

            // Each builder reads the incoming config to seed its controls and assigns the fields
            // SaveConfig later reads, so all four must run before the form is shown or saved.
            BuildGeneralTab(current);
            BuildNotificationsTab(current);
            BuildTrayTab(current);
            BuildAboutTab(current);

            // Save sits 216 pixels from the right edge and Cancel 112: with widths of 96 that puts
            // Save at 544 to 640 and Cancel at 648 to 744, an 8 pixel gap and a 16 pixel right
            // margin.
            _btnSave = new Button
            {
                Text = L.SettingsSave,
                Left = ClientSize.Width - 216,
                Top = 322,
                Width = 96,
                Height = 30,
                FlatStyle = FlatStyle.Flat,
                BackColor = Theme.AccentGold,
                ForeColor = Color.FromArgb(20, 24, 32),
                Font = TrackFont(new Font("Segoe UI", 9f, FontStyle.Bold)),
                Cursor = Cursors.Hand,
                DialogResult = DialogResult.OK
            };
            _btnSave.FlatAppearance.BorderSize = 0;
            _btnSave.FlatAppearance.MouseOverBackColor = ControlPaint.Light(Theme.AccentGold, 0.12f);

            _btnCancel = new Button
            {
                Text = L.SettingsCancel,
                Left = ClientSize.Width - 112,
                Top = 322,
                Width = 96,
                Height = 30,
                FlatStyle = FlatStyle.Flat,
                BackColor = Theme.BgCard,
                ForeColor = Theme.TextPrimary,
                Font = TrackFont(new Font("Segoe UI", 9f)),
                Cursor = Cursors.Hand,
                DialogResult = DialogResult.Cancel
            };
            _btnCancel.FlatAppearance.BorderColor = Theme.BorderSubtle;
            _btnCancel.FlatAppearance.MouseOverBackColor = Theme.BgCardHover;

            // Together with the button's DialogResult.OK, this handler builds ResultConfig from
            // the controls before the caller reads it.
            _btnSave.Click += (_, _) => SaveConfig(current);

            Controls.AddRange([sidebar, _pageGeneral, _pageNotifications, _pageTray, _pageAbout, _btnSave, _btnCancel]);
            // Enter triggers Save and Escape triggers Cancel; Cancel has no handler, so
            // ResultConfig stays the incoming config.
            AcceptButton = _btnSave;
            CancelButton = _btnCancel;

            // The requested start page is clamped to 0..3, so an initialTab of 7 opens the about
            // page and -1 opens the general page.
            SwitchTab(Math.Clamp(initialTab, 0, 3));
            ResumeLayout(true);
        }

        /// <summary>指定したページへ切り替える。</summary>
        public void SelectTab(int index) => SwitchTab(Math.Clamp(index, 0, 3));

        protected override void Dispose(bool disposing)
        {
            // Fonts and the icon are released after the base disposal, so the controls that
            // reference them are torn down first; clearing the list keeps a second call from
            // disposing the fonts again.
            base.Dispose(disposing);
            if (disposing)
            {
                foreach (Font font in _ownedFonts)
                    font.Dispose();
                _ownedFonts.Clear();
                _ownedIcon?.Dispose();
            }
        }

        /// <summary>
        /// Reads every control back into a fresh AppConfig rather than editing the incoming one.
        /// Combo selections fall back to fixed codes when nothing is selected, and fields without a
        /// control on this form are copied from previousConfig.
        /// </summary>
        private void SaveConfig(AppConfig previousConfig)
        {
            // An empty string when no role is selected, for example when the role list is empty.
            string uid = ExtractUidFromCombo();
            string themeCode = (_themeCombo.SelectedItem as OptionItem)?.Code ?? "System";
            string langCode = (_langCombo.SelectedItem as OptionItem)?.Code ?? "System";
            string trayBadge = (_trayBadgeCombo.SelectedItem as OptionItem)?.Code ?? "Resin";
            string trayClick = (_trayClickCombo.SelectedItem as OptionItem)?.Code ?? "Toggle";

            // 自動起動の設定が変わったときだけ反映する
            if (_autoStartBox.Checked != _initialAutoStart)
                SystemIntegration.SetAutoStartEnabled(_autoStartBox.Checked);

            // A step or coin code that fails to parse falls back to 40 or 2400. Top-most is forced
            // off whenever hide-on-deactivate is checked, the same rule the tray page applies to
            // its checkboxes. The cookie comes from the snapshot taken at construction and the
            // roles from the working list.
            AppConfig result = new()
            {
                Uid = uid,
                Cookie = _currentCookie,
                ThemeMode = themeCode,
                LanguageMode = langCode,
                AutoCheckIn = _autoCheckInBox.Checked,
                NotifyResin = _notifyResinBox.Checked,
                NotifyThreshold = ReadSafeInt(_thresholdBox),
                NotifyResinMultiple = _notifyResinMultipleBox.Checked,
                ResinMultipleStep =
                    int.TryParse((_resinMultipleCombo.SelectedItem as OptionItem)?.Code, out int step) ? step : 40,
                NotifyExpeditions = _notifyExpBox.Checked,
                NotifyTransformer = _notifyTransBox.Checked,
                NotifyHomeCoin = _notifyCoinBox.Checked,
                HomeCoinThreshold = int.TryParse((_coinThresholdCombo.SelectedItem as OptionItem)?.Code, out int coin) ? coin : 2400,
                HomeCoinDefaultsInitialized = true,
                TrayBadgeMode = trayBadge,
                TrayLeftClickAction = trayClick,
                TrayShowTooltipDetails = _trayTooltipDetailsBox.Checked,
                HideDashboardOnDeactivate = _hideOnDeactivateBox.Checked,
                TopMostDashboard = !_hideOnDeactivateBox.Checked && _topMostBox.Checked,
                PollIntervalMinutes = previousConfig.PollIntervalMinutes,
                LastCheckInDate = previousConfig.LastCheckInDate,
                Roles = _roles
            };

            // Normalize runs on the new object before it is exposed, as it did on the incoming one
            // in the constructor.
            result.Normalize();
            ResultConfig = result;
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Clears the whole form surface with the main background colour instead of the default
        /// background painting.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) => e.Graphics.Clear(Theme.BgMain);

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using Pen borderPen = new(Theme.BorderSubtle, 1f);
            // Horizontal rule at y 310 separating the sidebar and pages from the Save and Cancel
            // strip below.
            e.Graphics.DrawLine(borderPen, 0, 310, ClientSize.Width, 310);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The title bar theme is applied to the window handle, so it runs here, where a handle
            // exists, and again whenever the handle is recreated.
            SystemIntegration.ApplyWindowTitleBarTheme(Handle, Theme.IsDark);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Layout, repaint and combo chrome refresh run while the form is still transparent;
            // the finally restores Opacity even if one of them throws, so the dialog cannot stay
            // invisible.
            try
            {
                PerformLayout();
                Refresh();
                RefreshComboBoxesChrome(this);
            }
            finally { Opacity = 1; }
        }

        /// <summary>
        /// Walks the control tree depth first and calls RefreshChrome on each ThemedComboBox; it
        /// does not look inside a combo box's own children.
        /// </summary>
        private static void RefreshComboBoxesChrome(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                if (child is ThemedComboBox combo)
                    combo.RefreshChrome();
                else if (child.HasChildren)
                    RefreshComboBoxesChrome(child);
            }
        }

        /// <summary>
        /// Shows the page at index, hides the other three, and styles the matching nav button as
        /// active. Callers clamp the index to 0..3; an index outside that range would leave every
        /// page hidden and no button active.
        /// </summary>
        private void SwitchTab(int index)
        {
            _pageGeneral.Visible = index == 0;
            _pageNotifications.Visible = index == 1;
            _pageTray.Visible = index == 2;
            _pageAbout.Visible = index == 3;

            StyleNavButton(_navGeneral, index == 0);
            StyleNavButton(_navNotifications, index == 1);
            StyleNavButton(_navTray, index == 2);
            StyleNavButton(_navAbout, index == 3);
        }

        /// <summary>
        /// The two leading spaces indent the left-aligned text from the button edge; the mouse-over
        /// colour equals the active background, so hovering previews the selected look.
        /// </summary>
        private static Button CreateNavButton(string text, int top, Font font) => new()
        {
            Text = "  " + text,
            Left = 10,
            Top = top,
            Width = 166,
            Height = 36,
            FlatStyle = FlatStyle.Flat,
            TextAlign = ContentAlignment.MiddleLeft,
            Font = font,
            Cursor = Cursors.Hand,
            FlatAppearance = { BorderSize = 0, MouseOverBackColor = Theme.BgCardHover }
        };

        private static void StyleNavButton(Button btn, bool active)
        {
            // Active buttons get the hover background and gold text, inactive ones the card
            // background and secondary text.
            btn.BackColor = active ? Theme.BgCardHover : Theme.BgCard;
            btn.ForeColor = active ? Theme.AccentGold : Theme.TextSecondary;
        }

        // -----------------------------------------------------------------------
        // 全般タブ (UID選択 + テーマ + 言語 + 自動チェックイン + ログアウト + 引き換えコード)
        // -----------------------------------------------------------------------
        private void BuildGeneralTab(AppConfig current)
        {
            // Rows on this page are 34 pixels apart from y 10; inner leaves an 8 pixel margin at
            // the right edge of the 554 pixel page, so it is 546.
            int inner = _pageGeneral.Width - 8;

            // 2 列レイアウト: 注釈ラベル列は文章の計測幅を下回らせない。
            int labelColumn = Math.Max(135,
                Math.Max(MeasureLabelWidth(L.SettingsServerUid, Font, 10),
                    Math.Max(MeasureLabelWidth(L.SettingsTheme, Font, 10), MeasureLabelWidth(L.SettingsLanguage, Font, 10))));
            // labelColumn is the widest of the three labels plus 10, never below 135, and
            // right-hand controls start after it with 8 pixel margins on both sides. With 135 and
            // an 84 pixel Find button, rightX is 151, the role combo spans 151 to 454 and the
            // button 462 to 546.
            int rightX = 8 + labelColumn + 8;
            // The Find button is its measured text plus 24, at least 84 wide.
            int btnDiscoverWidth = Math.Max(84, MeasureLabelWidth(L.SettingsFind, Font, 24));

            Label lblRole = new()
            {
                Text = L.SettingsServerUid,
                Left = 8,
                Top = 10,
                Width = labelColumn,
                Height = 24,
                TextAlign = ContentAlignment.MiddleLeft,
                ForeColor = Theme.TextSecondary
            };

            _roleCombo = new ThemedComboBox
            {
                Left = rightX,
                Top = 10,
                Width = inner - rightX - btnDiscoverWidth - 8,
                Font = TrackFont(new Font("Segoe UI", 9f))
            };

            _btnDiscover = new Button
            {
                Text = L.SettingsFind,
                Left = inner - btnDiscoverWidth,
                Top = 9,
                Width = btnDiscoverWidth,
                Height = 26,
                FlatStyle = FlatStyle.Flat,
                BackColor = Theme.BgCard,
                ForeColor = Theme.AccentGold,
                Cursor = Cursors.Hand
            };
            _btnDiscover.FlatAppearance.BorderColor = Theme.BorderSubtle;
            _btnDiscover.FlatAppearance.MouseOverBackColor = Theme.BgCardHover;

            // The async lambda awaits DiscoverRolesAsync, which catches errors from the lookup
            // itself.
            _btnDiscover.Click += async (_, _) => await DiscoverRolesAsync();

            // Fills the role combo from the working list and selects the saved UID, or the first
            // role when that UID is not in the list.
            PopulateRolesCombo(current.Uid);

            Label lblTheme = new()
            {
                Text = L.SettingsTheme,
                Left = 8,
                Top = 44,
                Width = labelColumn,
                Height = 24,
                TextAlign = ContentAlignment.MiddleLeft,
                ForeColor = Theme.TextSecondary
            };

            _themeCombo = new ThemedComboBox
            {
                Left = rightX,
                Top = 44,
                Width = inner - rightX
            };
            _themeCombo.Items.AddRange([
                new OptionItem("System", L.ThemeSystem),
                new OptionItem("Dark", L.ThemeDark),
                new OptionItem("Light", L.ThemeLight)
            ]);
            // Unknown or missing theme codes select System at index 0.
            _themeCombo.SelectedIndex = current.ThemeMode
                switch { "Dark" => 1, "Light" => 2, _ => 0 };

            Label lblLang = new()
            {
                Text = L.SettingsLanguage,
                Left = 8,
                Top = 78,
                Width = labelColumn,
                Height = 24,
                TextAlign = ContentAlignment.MiddleLeft,
                ForeColor = Theme.TextSecondary
            };

            _langCombo = new ThemedComboBox
            {
                Left = rightX,
                Top = 78,
                Width = inner - rightX
            };
            // The System entry is added first, at index 0, which also stays selected when the
            // saved language matches no supported code.
            _langCombo.Items.Add(new OptionItem("System", L.LangSystem, LanguageFlagIcons.GetIcon("System")));
            int langSel = 0;
            foreach (LanguageInfo lang in L.SupportedLanguages)
            {
                int itemIndex = _langCombo.Items.Add(new OptionItem(lang.Code, lang.NativeName, LanguageFlagIcons.GetIcon(lang.Code)));
                // The comparison ignores case; the index returned by Items.Add is remembered for
                // the final selection.
                if (string.Equals(lang.Code, current.LanguageMode, StringComparison.OrdinalIgnoreCase))
                    langSel = itemIndex;
            }
            _langCombo.SelectedIndex = langSel;

            _autoCheckInBox = new ThemedCheckBox
            {
                Text = L.SettingsAutoCheckIn,
                Left = 8,
                Top = 116,
                Width = inner - 8,
                Height = 24,
                Checked = current.AutoCheckIn
            };

            // --- Authentication Card ---
            int cardInner = inner - 8;
            // The card is 8 narrower than the page's inner width and holds the header, status text
            // and logout button; its Paint handler draws a 1 pixel border along the edges.
            _authCard = new BufferedPanel
            {
                Left = 8,
                Top = 154,
                Width = cardInner,
                Height = 56,
                BackColor = Theme.BgCard
            };
            _authCard.Paint += (_, e) =>
            {
                using Pen borderPen = new(Theme.BorderSubtle, 1f);
                // Width - 1 and Height - 1 keep the right and bottom border lines inside the
                // client area.
                e.Graphics.DrawRectangle(borderPen, 0, 0, _authCard.Width - 1, _authCard.Height - 1);
            };

            Font btnFont = TrackFont(new Font("Segoe UI", 9f, FontStyle.Bold));
            // Logout width is its measured text plus 32, at least 200. The button sits 12 pixels
            // from the card's right edge and both labels end 8 pixels before it: with a 538 wide
            // card and a 200 wide button, the button spans 326 to 526 and the labels 12 to 318.
            int logoutWidth = Math.Max(200, MeasureLabelWidth(L.LogoutButton, btnFont, 32));
            Label lblAuthHeader = new()
            {
                Text = L.SettingsAuthHeader,
                Left = 12,
                Top = 7,
                Width = cardInner - logoutWidth - 32,
                Height = 18,
                Font = TrackFont(new Font("Segoe UI", 8.5f)),
                ForeColor = Theme.TextSecondary
            };

            // The cookie's presence decides the whole card's state: status colour, and whether
            // logout and promo codes are enabled.
            bool hasCookie = !string.IsNullOrWhiteSpace(_currentCookie);
            GameRole activeRole = current.GetActiveRole();
            // Three cases: no cookie gives the not-connected text; a cookie with a blank
            // active-role nickname gives the generic connected text; otherwise the nickname and
            // region name are shown.
            string authText = !hasCookie
                ? "○ " + L.SettingsAuthNotConnected
                : string.IsNullOrWhiteSpace(activeRole.Nickname)
                    ? "● " + L.SettingsAuthConnected
                    : $"● {activeRole.Nickname} ({activeRole.RegionName})";

            // AutoEllipsis shortens a long nickname and region with an ellipsis instead of running
            // under the logout button.
            _lblAuthStatus = new Label
            {
                Text = authText,
                Left = 12,
                Top = 26,
                Width = cardInner - logoutWidth - 32,
                Height = 20,
                AutoEllipsis = true,
                Font = TrackFont(new Font("Segoe UI", 9.5f, FontStyle.Bold)),
                ForeColor = hasCookie ? Theme.AccentGreen : Theme.AccentAmber
            };

            _btnLogout = new Button
            {
                Text = L.LogoutButton,
                Left = cardInner - logoutWidth - 12,
                Top = 13,
                Width = logoutWidth,
                Height = 30,
                FlatStyle = FlatStyle.Flat,
                BackColor = Theme.BgMain,
                ForeColor = hasCookie ? Theme.AccentRed : Theme.TextMuted,
                Font = btnFont,
                Cursor = hasCookie ? Cursors.Hand : Cursors.Default,
                Enabled = hasCookie
            };
            _btnLogout.FlatAppearance.BorderColor = hasCookie ? Theme.AccentRed : Theme.BorderSubtle;
            // Hover colour is the red accent at low alpha, a little stronger on the dark theme (45
            // against 25).
            _btnLogout.FlatAppearance.MouseOverBackColor = Color.FromArgb(Theme.IsDark ? 45 : 25, Theme.AccentRed);
            // While the button is disabled, this paints over the system's disabled rendering with
            // the page background, a subtle border and muted centred text; an enabled button keeps
            // the default painting. NoPrefix stops an ampersand in the text from becoming a
            // mnemonic underline.
            _btnLogout.Paint += (_, e) =>
            {
                if (_btnLogout.Enabled)
                    return;

                using SolidBrush disabledFill = new(Theme.BgMain);
                using Pen disabledBorderPen = new(Theme.BorderSubtle, 1f);
                e.Graphics.FillRectangle(disabledFill, _btnLogout.ClientRectangle);
                e.Graphics.DrawRectangle(disabledBorderPen, 0, 0, _btnLogout.Width - 1, _btnLogout.Height - 1);
                TextRenderer.DrawText(
                    e.Graphics,
                    _btnLogout.Text,
                    _btnLogout.Font,
                    _btnLogout.ClientRectangle,
                    Theme.TextMuted,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix
                );
            };

            // After Yes in the confirmation box, the form records the request and closes with
            // Abort without touching ResultConfig, so the caller can tell logout apart from Save
            // and Cancel; answering No leaves the dialog open.
            _btnLogout.Click += (_, _) =>
            {
                if (MessageBox.Show(
                    L.LogoutConfirmText,
                    L.LogoutConfirmTitle,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question
                ) == DialogResult.Yes)
                {
                    LogoutRequested = true;
                    DialogResult = DialogResult.Abort;
                    Close();
                }
            };

            _authCard.Controls.AddRange([lblAuthHeader, _lblAuthStatus, _btnLogout]);

            Font promoBtnFont = TrackFont(new Font("Segoe UI", 9f, FontStyle.Bold));
            // Same sizing rule as logout: measured text plus 32, at least 200.
            int promoButtonWidth = Math.Max(200, MeasureLabelWidth(L.SettingsPromoCodeButton, promoBtnFont, 32));
            _btnPromoCode = new Button
            {
                Text = L.SettingsPromoCodeButton,
                Left = 8,
                Top = 222,
                Width = promoButtonWidth,
                Height = 32,
                FlatStyle = FlatStyle.Flat,
                BackColor = Theme.BgCard,
                ForeColor = hasCookie ? Theme.AccentGold : Theme.TextMuted,
                Font = promoBtnFont,
                Cursor = hasCookie ? Cursors.Hand : Cursors.Default,
                Enabled = hasCookie
            };
            _btnPromoCode.FlatAppearance.BorderColor = hasCookie ? Theme.AccentGold : Theme.BorderSubtle;
            _btnPromoCode.FlatAppearance.MouseOverBackColor = Theme.BgCardHover;
            // Same disabled rendering as the logout button, but filled with the card colour to
            // match this button's own background.
            _btnPromoCode.Paint += (_, e) =>
            {
                if (_btnPromoCode.Enabled)
                    return;

                using SolidBrush disabledFill = new(Theme.BgCard);
                using Pen disabledBorderPen = new(Theme.BorderSubtle, 1f);
                e.Graphics.FillRectangle(disabledFill, _btnPromoCode.ClientRectangle);
                e.Graphics.DrawRectangle(disabledBorderPen, 0, 0, _btnPromoCode.Width - 1, _btnPromoCode.Height - 1);
                TextRenderer.DrawText(
                    e.Graphics,
                    _btnPromoCode.Text,
                    _btnPromoCode.Font,
                    _btnPromoCode.ClientRectangle,
                    Theme.TextMuted,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix
                );
            };

            _btnPromoCode.Click += (_, _) =>
            {
                // Guards on the same cookie condition that disables the button.
                if (string.IsNullOrWhiteSpace(_currentCookie)) return;
                using PromoCodeForm promoCodeForm = new(_apiClient, _currentCookie, _roles, ExtractUidFromCombo()) { TopMost = false };
                // Shown as a dialog owned by this form with the working role list and the
                // currently selected UID, so roles discovered but not yet saved are already
                // offered; the using declaration disposes it once ShowDialog returns.
                promoCodeForm.ShowDialog(this);
            };

            _pageGeneral.Controls.AddRange([
                lblRole, _roleCombo, _btnDiscover,
                lblTheme, _themeCombo,
                lblLang, _langCombo,
                _autoCheckInBox,
                _authCard,
                _btnPromoCode
            ]);
        }

        /// <summary>
        /// Wraps a role for the combo: ToString supplies both the displayed text and the text
        /// measured for the drop-down width.
        /// </summary>
        private sealed class RoleComboItem(GameRole role)
        {
            public GameRole Role { get; } = role;
            public override string ToString() => Role.MenuLabel;
        }

        /// <summary>
        /// Refreshes the working role list from the API with the snapshot cookie. Does nothing
        /// without a cookie or after disposal; the Find button is disabled and shows "..." during
        /// the call, which also blocks a second click.
        /// </summary>
        private async Task DiscoverRolesAsync()
        {
            if (string.IsNullOrWhiteSpace(_currentCookie) || IsDisposed) return;

            _btnDiscover.Enabled = false;
            _btnDiscover.Text = "...";

            try
            {
                // ConfigureAwait(true) resumes on the UI thread, which the control updates after
                // the await need; the form may have been closed meanwhile, hence the disposal
                // check.
                List<GameRole> discovered = await _apiClient.GetRolesByCookieAsync(_currentCookie).ConfigureAwait(true);
                if (IsDisposed) return;

                // An empty result keeps the existing list instead of clearing it. Otherwise the
                // current selection is kept if its UID is among the new roles, else the first
                // discovered role is selected.
                if (discovered.Count > 0)
                {
                    _roles = discovered;
                    string currentSelected = ExtractUidFromCombo();
                    PopulateRolesCombo(discovered.Any(r => r.Uid == currentSelected) ? currentSelected : discovered[0].Uid);
                }
            }
            catch
            {
                // 取得に失敗した場合は既存の一覧をそのまま維持する。
            }
            finally
            {
                // The button is restored only while both form and button still exist, since the
                // form can be closed during the await.
                if (!IsDisposed && !_btnDiscover.IsDisposed)
                {
                    _btnDiscover.Text = L.SettingsFind;
                    _btnDiscover.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds the role items from _roles and selects selectedUid. The drop-down grows to the
        /// widest label plus 28 pixels but never below the combo's own width.
        /// </summary>
        private void PopulateRolesCombo(string selectedUid)
        {
            _roleCombo.Items.Clear();
            int dropWidth = _roleCombo.Width;
            foreach (GameRole role in _roles)
            {
                RoleComboItem item = new(role);
                _roleCombo.Items.Add(item);
                int w = TextRenderer.MeasureText(item.ToString(), _roleCombo.Font).Width + 28;
                if (w > dropWidth) dropWidth = w;
            }
            _roleCombo.DropDownWidth = dropWidth;

            // Only the target UID is trimmed before comparing; role UIDs are compared as stored.
            RoleComboItem? match = _roleCombo.Items.Cast<RoleComboItem>()
                .FirstOrDefault(i => i.Role.Uid == selectedUid.Trim());

            // No match falls back to the first role; with no roles nothing is selected, and
            // ExtractUidFromCombo then returns an empty string.
            if (match is not null)
            {
                _roleCombo.SelectedItem = match;
            }
            else if (_roleCombo.Items.Count > 0)
            {
                _roleCombo.SelectedIndex = 0;
            }
        }

        private string ExtractUidFromCombo()
        {
            if (_roleCombo.SelectedItem is RoleComboItem item)
                return item.Role.Uid;

            return ""; // 未選択状態を許可し、誤った既定UIDを打ち込まない
        }

        // -----------------------------------------------------------------------
        // 通知タブ
        // -----------------------------------------------------------------------
        private void BuildNotificationsTab(AppConfig current)
        {
            // Each row is checkbox, then input, then unit label, placed left to right with 6 pixel
            // gaps, at about 36 pixel steps from y 14.
            int inner = _pageNotifications.Width - 8;

            bool defaultResinMultiple = current.NotifyResinMultiple;
            // The two resin options are exclusive and the multiple option wins: a config with both
            // set opens with only the multiple option checked, and the CheckedChanged handlers
            // keep them exclusive afterwards.
            bool defaultResin = current.NotifyResin && !defaultResinMultiple;

            // 行1: 樹脂(指定値) <しきい値入力> 以上で通知
            _lblResinUnit = new Label
            {
                Text = L.SettingsResinUnit,
                Font = Font,
                AutoSize = true,
                Top = 16,
                ForeColor = Theme.TextSecondary
            };
            // Width cap for row 1: inner width minus the left margin, the 56 pixel threshold box,
            // the unit label and 14 for the gaps, at least 140. With inner 546 and a 30 pixel unit
            // label the cap is 438; MeasureCheckBoxWidth then shrinks it to the text.
            int notifyResinWidth = Math.Max(140, inner - 8 - 56 - _lblResinUnit.PreferredWidth - 14);
            _notifyResinBox = new ThemedCheckBox
            {
                Text = L.SettingsNotifyResin,
                Left = 8,
                Top = 14,
                Width = MeasureCheckBoxWidth(L.SettingsNotifyResin, Font, notifyResinWidth),
                Height = 24,
                Checked = defaultResin
            };
            // The threshold box accepts 1 to 200; an out-of-range saved value is clamped, so 250
            // becomes 200.
            _thresholdBox = CreateBoundedNumeric(_notifyResinBox.Right + 6, 13, 56, 1, 200, current.NotifyThreshold);
            // Positions follow the checkbox's measured right edge, so the row stays packed
            // whatever width the localized text has.
            _lblResinUnit.Left = _thresholdBox.Right + 6;

            // 行2: 樹脂 [20/40/60] ごとに通知
            _lblMultipleUnit = new Label
            {
                Text = L.SettingsResinUnit,
                Font = Font,
                AutoSize = true,
                Top = 52,
                ForeColor = Theme.TextSecondary
            };
            _resinMultipleCombo = new ThemedComboBox { Top = 48 };
            _resinMultipleCombo.Items.AddRange([new OptionItem("20", "20"), new OptionItem("40", "40"), new OptionItem("60", "60")]);
            // Sized to the widest option plus chrome, at least 74 wide.
            _resinMultipleCombo.Width = MeasureComboBoxWidth(_resinMultipleCombo, Font, 74);
            int resinMultipleWidth = Math.Max(180, inner - 8 - _resinMultipleCombo.Width - _lblMultipleUnit.PreferredWidth - 14);
            _notifyResinMultipleBox = new ThemedCheckBox
            {
                Text = L.SettingsNotifyResinMultiple,
                Left = 8,
                Top = 50,
                Width = MeasureCheckBoxWidth(L.SettingsNotifyResinMultiple, Font, resinMultipleWidth),
                Height = 24,
                Checked = defaultResinMultiple
            };
            _resinMultipleCombo.Left = _notifyResinMultipleBox.Right + 6;
            // Only 20 and 60 map to their own items; any other saved step, including 40, selects
            // the 40 item.
            _resinMultipleCombo.SelectedIndex = current.ResinMultipleStep switch { 20 => 0, 60 => 2, _ => 1 };
            _lblMultipleUnit.Left = _resinMultipleCombo.Right + 6;

            // 行3以降: 探索派遣完了・参量物質変化器の通知
            _notifyExpBox = new ThemedCheckBox
            {
                Text = L.SettingsNotifyExp,
                Left = 8,
                Top = 88,
                Width = MeasureCheckBoxWidth(L.SettingsNotifyExp, Font, inner - 8),
                Height = 24,
                Checked = current.NotifyExpeditions
            };
            _notifyTransBox = new ThemedCheckBox
            {
                Text = L.SettingsNotifyTrans,
                Left = 8,
                Top = 124,
                Width = MeasureCheckBoxWidth(L.SettingsNotifyTrans, Font, inner - 8),
                Height = 24,
                Checked = current.NotifyTransformer
            };

            // ホームのコイン(洞天宝銭)のしきい値で通知。プリセット 500..2400 のうち
            // 現在の設定値を必ず候補に含め、ドロップダウンが保存時に値をねじ曲げないようにする。
            _lblCoinUnit = new Label
            {
                Text = L.SettingsCoinUnit,
                Font = Font,
                AutoSize = true,
                Top = 162,
                ForeColor = Theme.TextSecondary
            };
            _coinThresholdCombo = new ThemedComboBox { Top = 158 };
            // The sorted set keeps presets ascending and ignores a duplicate. A saved 1800 is
            // inserted, giving 500, 1000, 1500, 1800, 2000, 2400 with index 3 selected; a saved
            // 3000 is outside the range and not added, so no item matches and index 0, the 500
            // item, stays selected.
            SortedSet<int> coinChoices = [500, 1000, 1500, 2000, 2400];
            if (current.HomeCoinThreshold is >= 500 and <= 2400)
                coinChoices.Add(current.HomeCoinThreshold);
            int selectedCoinIdx = 0, addedCoinCount = 0;
            // addedCoinCount tracks the position each value takes in the combo, since the set
            // enumerates in ascending order.
            foreach (int choice in coinChoices)
            {
                string code = choice.ToString();
                _coinThresholdCombo.Items.Add(new OptionItem(code, code));
                if (choice == current.HomeCoinThreshold)
                    selectedCoinIdx = addedCoinCount;
                addedCoinCount++;
            }
            _coinThresholdCombo.Width = MeasureComboBoxWidth(_coinThresholdCombo, Font, 86);
            int notifyCoinWidth = Math.Max(140, inner - 8 - _coinThresholdCombo.Width - _lblCoinUnit.PreferredWidth - 14);
            _notifyCoinBox = new ThemedCheckBox
            {
                Text = L.SettingsNotifyCoin,
                Left = 8,
                Top = 160,
                Width = MeasureCheckBoxWidth(L.SettingsNotifyCoin, Font, notifyCoinWidth),
                Height = 24,
                Checked = current.NotifyHomeCoin
            };
            _coinThresholdCombo.Left = _notifyCoinBox.Right + 6;
            _coinThresholdCombo.SelectedIndex = selectedCoinIdx;
            _lblCoinUnit.Left = _coinThresholdCombo.Right + 6;

            // Checking one resin option clears the other. That clearing fires the other box's
            // handler, which sees its own box unchecked and only refreshes control states, so the
            // two handlers do not loop.
            _notifyResinBox.CheckedChanged += (_, _) => {
                if (_notifyResinBox.Checked && _notifyResinMultipleBox.Checked)
                    _notifyResinMultipleBox.Checked = false;
                UpdateNotificationControlsState();
            };
            _notifyResinMultipleBox.CheckedChanged += (_, _) => {
                if (_notifyResinMultipleBox.Checked && _notifyResinBox.Checked)
                    _notifyResinBox.Checked = false;
                UpdateNotificationControlsState();
            };
            _notifyExpBox.CheckedChanged += (_, _) => UpdateNotificationControlsState();
            _notifyTransBox.CheckedChanged += (_, _) => UpdateNotificationControlsState();
            _notifyCoinBox.CheckedChanged += (_, _) => UpdateNotificationControlsState();

            // Called once so the enabled states match the initial checkbox values before the page
            // is shown.
            UpdateNotificationControlsState();

            _pageNotifications.Controls.AddRange([
                _notifyResinBox, _thresholdBox, _lblResinUnit,
                _notifyResinMultipleBox, _resinMultipleCombo, _lblMultipleUnit,
                _notifyExpBox, _notifyTransBox,
                _notifyCoinBox, _coinThresholdCombo, _lblCoinUnit
            ]);
        }

        /// <summary>
        /// Enables each threshold control only while its checkbox is checked and mutes its unit
        /// label otherwise; expeditions and transformer have no companion controls.
        /// </summary>
        private void UpdateNotificationControlsState()
        {
            bool resinOn = _notifyResinBox.Checked;
            _thresholdBox.Enabled = resinOn;
            _lblResinUnit.ForeColor = resinOn ? Theme.TextSecondary : Theme.TextMuted;

            bool resinMultipleOn = _notifyResinMultipleBox.Checked;
            _resinMultipleCombo.Enabled = resinMultipleOn;
            _lblMultipleUnit.ForeColor = resinMultipleOn ? Theme.TextSecondary : Theme.TextMuted;

            bool coinOn = _notifyCoinBox.Checked;
            _coinThresholdCombo.Enabled = coinOn;
            _lblCoinUnit.ForeColor = coinOn ? Theme.TextSecondary : Theme.TextMuted;
        }

        private void BuildTrayTab(AppConfig current)
        {
            int inner = _pageTray.Width - 8;
            // Same two-column layout as the general page with a 210 pixel minimum label column;
            // both combos take the width left after it, so with 210 they start at 226 and are 320
            // wide.
            int labelColumn = Math.Max(210,
                Math.Max(MeasureLabelWidth(L.TrayBadgeModeLabel, Font, 10), MeasureLabelWidth(L.TrayLeftClickLabel, Font, 10)));
            int rightX = 8 + labelColumn + 8;
            int comboWidth = inner - rightX;

            Label lblBadge = new()
            {
                Text = L.TrayBadgeModeLabel,
                Left = 8,
                Top = 10,
                Width = labelColumn,
                Height = 24,
                TextAlign = ContentAlignment.MiddleLeft,
                ForeColor = Theme.TextSecondary
            };

            _trayBadgeCombo = new ThemedComboBox
            {
                Left = rightX,
                Top = 10,
                Width = comboWidth
            };
            _trayBadgeCombo.Items.AddRange([
                new OptionItem("Resin", L.TrayBadgeResin),
                    new OptionItem("HomeCoin", L.TrayBadgeHomeCoin),
                    new OptionItem("Commissions", L.TrayBadgeCommissions),
                    new OptionItem("None", L.TrayBadgeNone)
            ]);
            // Unknown badge codes select Resin at index 0.
            _trayBadgeCombo.SelectedIndex = current.TrayBadgeMode switch
            {
                "HomeCoin" => 1,
                    "Commissions" => 2,
                    "None" => 3,
                    _ => 0
            };

            Label lblClick = new()
            {
                Text = L.TrayLeftClickLabel,
                Left = 8,
                Top = 44,
                Width = labelColumn,
                Height = 24,
                TextAlign = ContentAlignment.MiddleLeft,
                ForeColor = Theme.TextSecondary
            };

            _trayClickCombo = new ThemedComboBox
            {
                Left = rightX,
                Top = 44,
                Width = comboWidth
            };
            _trayClickCombo.Items.AddRange([
                new OptionItem("Toggle", L.TrayClickToggle),
                new OptionItem("Refresh", L.TrayClickRefresh)
            ]);
            // Any value other than "Refresh" selects Toggle.
            _trayClickCombo.SelectedIndex = current.TrayLeftClickAction == "Refresh" ? 1 : 0;

            int checkBoxWidth = inner - 8;
            _trayTooltipDetailsBox = new ThemedCheckBox
            {
                Text = L.TrayDetailedTooltip,
                Left = 8,
                Top = 86,
                Width = checkBoxWidth,
                Height = 24,
                Checked = current.TrayShowTooltipDetails
            };

            _hideOnDeactivateBox = new ThemedCheckBox
            {
                Text = L.WindowHideOnDeactivate,
                Left = 8,
                Top = 118,
                Width = checkBoxWidth,
                Height = 24,
                Checked = current.HideDashboardOnDeactivate
            };

            // Top-most starts unchecked and disabled when hide-on-deactivate is on, the same rule
            // SaveConfig applies when writing TopMostDashboard.
            _topMostBox = new ThemedCheckBox
            {
                Text = L.WindowTopMost,
                Left = 8,
                Top = 150,
                Width = checkBoxWidth,
                Height = 24,
                Checked = !current.HideDashboardOnDeactivate && current.TopMostDashboard,
                Enabled = !current.HideDashboardOnDeactivate
            };

            // Turning hide-on-deactivate on clears and disables top-most; turning it off
            // re-enables top-most but leaves it unchecked.
            _hideOnDeactivateBox.CheckedChanged += (_, _) =>
            {
                if (_hideOnDeactivateBox.Checked)
                {
                    _topMostBox.Checked = false;
                    _topMostBox.Enabled = false;
                }
                else
                {
                    _topMostBox.Enabled = true;
                }
            };

            // Read from the system rather than from the config, so the checkbox reflects the
            // current state.
            _initialAutoStart = SystemIntegration.IsAutoStartEnabled();

            _autoStartBox = new ThemedCheckBox
            {
                Text = L.AutoStartWindows,
                Left = 8,
                Top = 182,
                Width = checkBoxWidth,
                Height = 24,
                Checked = _initialAutoStart
            };

            _pageTray.Controls.AddRange([
                lblBadge, _trayBadgeCombo,
                lblClick, _trayClickCombo,
                _trayTooltipDetailsBox,
                _hideOnDeactivateBox, _topMostBox, _autoStartBox
            ]);
        }

        /// <summary>
        /// Combo item whose Code is the value written to the config, kept apart from the localized
        /// label that ToString displays; Icon is exposed through IHasComboIcon and widens the
        /// measured item in MeasureComboBoxWidth.
        /// </summary>
        private sealed class OptionItem(string code, string label, System.Drawing.Image? icon = null) : IHasComboIcon
        {
            public string Code { get; } = code;
            public System.Drawing.Image? Icon { get; } = icon;
            public override string ToString() => label;
        }

        // -----------------------------------------------------------------------
        // バージョンタブ (アプリの識別情報を 1 枚のスタイル統一カードに収める)
        // -----------------------------------------------------------------------
        private void BuildAboutTab(AppConfig current)
        {
            // Cards are inset 10 pixels and are 534 wide on the 554 pixel page.
            int inner = _pageAbout.Width - 20;

            Panel identityCard = CreateAboutCard(10, 6, inner, 56);

            Label lblAppTitle = new()
            {
                Text = L.AppTitle,
                Font = TrackFont(new Font("Segoe UI", 11.5f, FontStyle.Bold)),
                ForeColor = Theme.TextPrimary,
                AutoSize = true,
                Location = new Point(16, 8)
            };
            Label lblSubtitle = new()
            {
                Text = "Resin & HoYoLAB Daily Note Tray Monitor",
                Font = TrackFont(new Font("Segoe UI", 8.5f)),
                ForeColor = Theme.TextSecondary,
                AutoSize = true,
                Location = new Point(17, 32)
            };
            Font badgeFont = TrackFont(new Font("Segoe UI", 8.8f, FontStyle.Bold));
            string versionText = "v" + AppBuildInfo.Version;
            // The version badge is its text plus 24, at least 80 wide, and sits 16 pixels inside
            // the identity card's right edge.
            int badgeWidth = Math.Max(80, MeasureLabelWidth(versionText, badgeFont, 24));
            Label lblVersionBadge = new()
            {
                Text = versionText,
                Font = badgeFont,
                ForeColor = Theme.AccentGold,
                BackColor = Color.FromArgb(Theme.IsDark ? 38 : 24, Theme.AccentGold),
                AutoSize = false,
                Size = new Size(badgeWidth, 26),
                Location = new Point(inner - badgeWidth - 16, 15),
                TextAlign = ContentAlignment.MiddleCenter
            };
            // Draws a rounded outline of radius 6 over the badge's square background with a
            // semi-transparent gold pen; anti-aliasing smooths the curves.
            lblVersionBadge.Paint += (_, e) =>
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                Rectangle rect = new(0, 0, lblVersionBadge.Width - 1, lblVersionBadge.Height - 1);
                using Pen borderPen = new(Color.FromArgb(110, Theme.AccentGold), 1f);
                using GraphicsPath path = UiGraphics.RoundedRect(rect, 6);
                e.Graphics.DrawPath(borderPen, path);
            };
            identityCard.Controls.AddRange([lblAppTitle, lblSubtitle, lblVersionBadge]);

            (string Title, string Value, Color ValueColor)[] metadataRows =
            [
                (L.AboutDeveloper, AppBuildInfo.Developer, Theme.AccentGold),
                (L.AboutVersion, AppBuildInfo.Version, Theme.TextPrimary),
                (L.AboutBuildDate, AppBuildInfo.FormatBuildDate(), Theme.TextSecondary)
            ];
            int rowHeight = 32;
            int rowsPaddingY = 4;
            // Card height is padding top and bottom plus one row per entry: 4 * 2 + 3 * 32 = 104
            // for the three rows.
            int metaCardHeight = (rowsPaddingY * 2) + (metadataRows.Length * rowHeight);

            // Placed 8 pixels below the identity card: 6 + 56 + 8 = 70.
            Panel metaCard = CreateAboutCard(10, identityCard.Bottom + 8, inner, metaCardHeight);

            Font metaKeyFont = TrackFont(new Font("Segoe UI", 9.0f));
            Font metaValFont = TrackFont(new Font("Segoe UI", 9.0f, FontStyle.Bold));

            for (int i = 0; i < metadataRows.Length; i++)
            {
                // Rows start at y 4, 36 and 68; a divider goes at each row's bottom except the
                // last, so at 36 and 68.
                int rowY = rowsPaddingY + (i * rowHeight);
                var (title, value, tone) = metadataRows[i];
                AddAboutRow(metaCard, title, value, rowY, rowHeight, tone, metaKeyFont, metaValFont);
                if (i < metadataRows.Length - 1)
                    AddAboutDivider(metaCard, rowY + rowHeight);
            }

            _pageAbout.Controls.AddRange([identityCard, metaCard]);
        }

        /// <summary>
        /// Creates a card panel whose Paint handler draws a rounded border of radius 8; the caller
        /// adds it to a page.
        /// </summary>
        private static Panel CreateAboutCard(int left, int top, int width, int height)
        {
            BufferedPanel card = new()
            {
                Left = left,
                Top = top,
                Width = width,
                Height = height,
                BackColor = Theme.BgCard
            };
            card.Paint += (_, e) =>
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                Rectangle rect = new(0, 0, card.Width - 1, card.Height - 1);
                using Pen borderPen = new(Theme.BorderSubtle, 1f);
                using GraphicsPath path = UiGraphics.RoundedRect(rect, 8);
                e.Graphics.DrawPath(borderPen, path);
            };
            return card;
        }

        private static void AddAboutRow(Panel parent, string title, string value, int y, int rowHeight, Color valueColor, Font keyFont, Font valFont)
        {
            Label keyLabel = new()
            {
                Text = title,
                Font = keyFont,
                ForeColor = Theme.TextSecondary,
                AutoSize = true,
                Location = new Point(16, y)
            };
            // The key label is measured while AutoSize is on, then fixed to that width plus 4 and
            // the full row height so its text can be vertically centred.
            int keyLabelWidth = keyLabel.PreferredWidth + 4;
            keyLabel.AutoSize = false;
            keyLabel.Size = new Size(keyLabelWidth, rowHeight);
            keyLabel.TextAlign = ContentAlignment.MiddleLeft;

            // Values start at x 190 unless the key is wider, in which case they start 12 past the
            // key. The value label reaches to 16 pixels from the card edge, at least 60 wide; on
            // the 534 pixel card that is 328, right-aligned and ellipsized when longer.
            int valueLabelX = Math.Max(190, 16 + keyLabelWidth + 12); // 一致させて綺麗に右揃え描画
            Label valLabel = new()
            {
                Text = value,
                Font = valFont,
                ForeColor = valueColor,
                AutoSize = false,
                AutoEllipsis = true,
                Size = new Size(Math.Max(60, parent.Width - valueLabelX - 16), rowHeight),
                Location = new Point(valueLabelX, y),
                TextAlign = ContentAlignment.MiddleRight
            };
            parent.Controls.AddRange([keyLabel, valLabel]);
        }

        private static void AddAboutDivider(Panel parent, int y)
        {
            // One pixel tall panel inset 16 pixels on both sides, used as the row separator.
            Panel dividerLine = new()
            {
                Left = 16,
                Top = y,
                Width = parent.Width - 32,
                Height = 1,
                BackColor = Theme.BorderSubtle
            };
            parent.Controls.Add(dividerLine);
        }

        // ここからローカルレイアウト補助 (折り返しと重なりを防ぐ)

        private static int MeasureLabelWidth(string text, Font font, int extraPadding = 4)
        {
            // Single-line measurement with no padding from the text renderer; callers add their
            // own through extraPadding, which defaults to 4.
            Size measured = TextRenderer.MeasureText(
                text,
                font,
                Size.Empty,
                TextFormatFlags.NoPadding);

            return measured.Width + extraPadding;
        }

        private static int MeasureCheckBoxWidth(string text, Font font, int maxWidth)
        {
            // Adds 38 for the check glyph and spacing, then caps at maxWidth, so a short label
            // gives a tight checkbox and a long one stops at the row's available width.
            int textWidth = MeasureLabelWidth(text, font, 38); // チェックボックス枠・別の余白込みで画面内に収める
            return Math.Min(maxWidth, textWidth);
        }

        /// <summary>
        /// コンボ枠幅 = テキストまたは装飾付きプルダウンアイテム+余白(装飾幅を含む) の最大
        /// </summary>
        private static int MeasureComboBoxWidth(ComboBox combo, Font font, int minWidth = 76)
        {
            // Each item's width is its measured text plus, for items with an icon, the icon width
            // and 6. The widest plus 36 is returned, at least minWidth: items measuring up to 30
            // give 66, raised to a minimum of 74.
            int maxContentWidth = 0;
            foreach (object? item in combo.Items)
            {
                string text = combo.GetItemText(item) ?? string.Empty;

                int decorationWidth = (item is IHasComboIcon decorated && decorated.Icon is not null) ? decorated.Icon.Width + 6 : 0;

                int itemWidth = MeasureLabelWidth(text, font, extraPadding: 0) + decorationWidth;
                if (itemWidth > maxContentWidth)
                    maxContentWidth = itemWidth;
            }

            return Math.Max(minWidth, maxContentWidth + 36);
        }

        private static NumericUpDown CreateBoundedNumeric(int left, int top, int width, int min, int max, int value)
        {
            // The initializer sets Minimum and Maximum before Value, and Value is clamped first,
            // because NumericUpDown throws when Value falls outside its range.
            NumericUpDown box = new()
            {
                Left = left,
                Top = top,
                Width = width,
                Minimum = min,
                Maximum = max,
                DecimalPlaces = 0,
                Value = Math.Clamp(value, min, max)
            };
            box.BorderStyle = BorderStyle.FixedSingle;
            box.BackColor = Theme.BgInput;
            box.ForeColor = Theme.TextPrimary;

            // Blocks typing a minus sign; pasted negative text is still corrected by ReadSafeInt.
            box.KeyPress += (_, e) => { if (e.KeyChar == '-') e.Handled = true; };
            // Leaving or validating the box rewrites its text to a clamped in-range value; the
            // returned number is discarded.
            box.Leave += (_, _) => ReadSafeInt(box);
            box.Validating += (_, _) => ReadSafeInt(box);
            return box;
        }

        /// <summary>
        /// Turns the box's current text into an in-range integer and writes it back to both Value
        /// and Text. The typed text is read because it can differ from Value until the control
        /// commits it; blank or non-numeric text falls back to Value. With range 1..200, "350"
        /// gives 200, "-5" gives 1 and "abc" gives the current Value.
        /// </summary>
        private static int ReadSafeInt(NumericUpDown box)
        {
            int min = (int)box.Minimum;
            int max = (int)box.Maximum;
            int value;
            string text = box.Text.Trim();
            if (string.IsNullOrWhiteSpace(text) || !int.TryParse(text, out value))
                value = (int)box.Value;

            int clamped = Math.Clamp(value, min, max);
            box.Value = clamped;
            box.Text = clamped.ToString();
            return clamped;
        }
    }
}
