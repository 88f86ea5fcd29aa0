using System.Diagnostics;
using GenshinImpactMonitor.Models;
using GenshinImpactMonitor.Services;

namespace GenshinImpactMonitor.UI
{
    /// <summary>
    /// Redeems a promo code for one of the account's characters. The server's own message is shown
    /// as the result; a request that fails in an unexpected way offers the official redemption page
    /// instead.
    /// </summary>
    public sealed class PromoCodeForm : Form
    {
        private const string OfficialRedeemPageUrl = "https://genshin.hoyoverse.com/en/gift?code=";

        private readonly HoYoLabApiClient _apiClient;
        private readonly string _cookie;
        private readonly Icon _ownedIcon;
        private readonly ThemedComboBox _roleCombo;
        private readonly TextBox _codeBox;
        private readonly Button _btnRedeem;
        private readonly List<Font> _ownedFonts = [];

        /// <summary>
        /// True while the code box shows L.PromoCodePlaceholder instead of a code: net48's TextBox
        /// has no placeholder of its own, so the hint is written in muted colour while the box is
        /// empty and unfocused.
        /// </summary>
        private bool _showingPlaceholder;

        private Font TrackFont(Font font) { _ownedFonts.Add(font); return font; }

        /// <summary>
        /// The role with <paramref name="uid"/> is preselected; without a match the first role is.
        /// </summary>
        public PromoCodeForm(HoYoLabApiClient apiClient, string cookie, List<GameRole> roles, string uid)
        {
            _apiClient = apiClient;
            _cookie = cookie;
            _ownedIcon = SystemIntegration.GetAppIcon();

            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Dpi;
            Text = L.PromoWindowTitle;
            Icon = _ownedIcon;
            ClientSize = new Size(420, 176);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            BackColor = Theme.BgMain;
            ForeColor = Theme.TextPrimary;
            Font = TrackFont(new Font("Segoe UI", 9.5f));

            Label lblServer = new()
            {
                Text = L.PromoServerLabel,
                Left = 16,
                Top = 12,
                Width = 388,
                Height = 22,
                TextAlign = ContentAlignment.MiddleLeft,
                ForeColor = Theme.TextSecondary
            };

            _roleCombo = new ThemedComboBox { Left = 16, Top = 36, Width = 388 };
            foreach (GameRole role in roles ?? [])
            {
                int index = _roleCombo.Items.Add(new RoleItem(role));
                if (role.Uid == (uid ?? "").Trim()) _roleCombo.SelectedIndex = index;
            }
            if (_roleCombo.SelectedIndex < 0 && _roleCombo.Items.Count > 0) _roleCombo.SelectedIndex = 0;

            Label lblCode = new()
            {
                Text = L.PromoCodeLabel,
                Left = 16,
                Top = 70,
                Width = 388,
                Height = 22,
                TextAlign = ContentAlignment.MiddleLeft,
                ForeColor = Theme.TextSecondary
            };

            _codeBox = new TextBox
            {
                Left = 16,
                Top = 94,
                Width = 388,
                BorderStyle = BorderStyle.FixedSingle,
                BackColor = Theme.BgInput
            };
            _codeBox.Enter += (_, _) => SetPlaceholder(false);
            _codeBox.Leave += (_, _) => SetPlaceholder(_codeBox.Text.Length == 0);
            SetPlaceholder(true);

            _btnRedeem = new Button
            {
                Text = L.PromoRedeemButton,
                Left = ClientSize.Width - 224,
                Top = 134,
                Width = 100,
                Height = 30,
                FlatStyle = FlatStyle.Flat,
                BackColor = Theme.AccentGold,
                ForeColor = Color.FromArgb(20, 24, 32),
                Font = TrackFont(new Font("Segoe UI", 9f, FontStyle.Bold)),
                Cursor = Cursors.Hand
            };
            _btnRedeem.FlatAppearance.BorderSize = 0;
            _btnRedeem.FlatAppearance.MouseOverBackColor = ControlPaint.Light(Theme.AccentGold, 0.12f);
            _btnRedeem.Click += async (_, _) => await RedeemAsync();

            Button btnClose = new()
            {
                Text = L.PromoCloseButton,
                Left = ClientSize.Width - 116,
                Top = 134,
                Width = 100,
                Height = 30,
                FlatStyle = FlatStyle.Flat,
                BackColor = Theme.BgCard,
                ForeColor = Theme.TextPrimary,
                Cursor = Cursors.Hand,
                DialogResult = DialogResult.Cancel
            };
            btnClose.FlatAppearance.BorderColor = Theme.BorderSubtle;
            btnClose.FlatAppearance.MouseOverBackColor = Theme.BgCardHover;

            Controls.AddRange([lblServer, _roleCombo, lblCode, _codeBox, _btnRedeem, btnClose]);
            AcceptButton = _btnRedeem;
            CancelButton = btnClose;
            ResumeLayout(true);
        }

        protected override void Dispose(bool disposing)
        {
            // Controls go first, so no control still refers to a font when it is disposed.
            base.Dispose(disposing);
            if (disposing)
            {
                foreach (Font font in _ownedFonts)
                    font.Dispose();
                _ownedFonts.Clear();
                _ownedIcon?.Dispose();
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            SystemIntegration.ApplyWindowTitleBarTheme(Handle, Theme.IsDark);
        }

        private void SetPlaceholder(bool show)
        {
            if (show == _showingPlaceholder) return;
            _showingPlaceholder = show;
            _codeBox.Text = show ? L.PromoCodePlaceholder : "";
            _codeBox.ForeColor = show ? Theme.TextMuted : Theme.TextPrimary;
        }

        /// <summary>
        /// The code is trimmed, and an empty one does nothing. The button stays disabled while the
        /// request runs, so one click sends one request. The dialog can close while it is awaited,
        /// so IsDisposed is checked after the await.
        /// </summary>
        private async Task RedeemAsync()
        {
            string code = _showingPlaceholder ? "" : _codeBox.Text.Trim();
            if (code.Length == 0 || _roleCombo.SelectedItem is not RoleItem item) return;

            _btnRedeem.Enabled = false;
            try
            {
                var (retcode, message) = await _apiClient.RedeemPromoCodeAsync(_cookie, item.Role, code).ConfigureAwait(true);
                if (IsDisposed) return;

                // No retcode means no answer from the API at all: the site is then the way to go.
                if (retcode is null)
                {
                    if (MessageBox.Show(this, L.PromoUnexpectedErrorText, L.PromoUnexpectedErrorTitle,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                        OpenOfficialRedeemPage(code);
                    return;
                }

                MessageBox.Show(this, message, L.PromoResultTitle, MessageBoxButtons.OK,
                    retcode == 0 ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
            }
            finally
            {
                if (!IsDisposed) _btnRedeem.Enabled = true;
            }
        }

        private static void OpenOfficialRedeemPage(string code)
        {
            try
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = OfficialRedeemPageUrl + Uri.EscapeDataString(code),
                    UseShellExecute = true
                });
            }
            catch
            {
                // No browser to open: nothing more to offer.
            }
        }

        /// <summary>Shows the role's MenuLabel while keeping the whole GameRole for the request.</summary>
        private sealed class RoleItem(GameRole role)
        {
            public GameRole Role { get; } = role;
            public override string ToString() => Role.MenuLabel;
        }
    }
}
