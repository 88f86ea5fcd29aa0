/*
 * Shows a fixed-size, themed welcome window with a rounded card that holds a logo, a title, a
 * subtitle, a login button and a note. Clicking the button, or pressing Enter, first checks that
 * the WebView2 runtime is available and then opens HoYoLabLoginForm as a modal dialog. If that
 * dialog returns OK with a non-blank cookie, the cookie is copied into CapturedCookie and this
 * form closes with DialogResult.OK, so callers read CapturedCookie after ShowDialog. All texts and
 * colours come from L and Theme, and ApplyThemeAndLanguage re-reads them whenever it is called.
 * The form owns its fonts, the scaled logo bitmap and the icon, and releases them in Dispose.
 */
using System.Drawing.Drawing2D;
using GenshinImpactMonitor.Services;

namespace GenshinImpactMonitor.UI
{
    public sealed class WelcomeLoginForm : Form
    {
        private readonly Panel _cardPanel;
        private readonly Label _lblTitle;
        private readonly Label _lblSubtitle;
        private readonly RoundedAccentButton _btnLogin;
        private readonly Label _lblNote;
        /// <summary>
        /// Stays null when GetAppIcon returns null; in that case no logo bitmap is built and the
        /// logo box is painted empty.
        /// </summary>
        private readonly Icon? _windowIcon;
        /// <summary>
        /// A 40x40 copy of the icon, drawn with an 8px inset inside the 56px logo box so it sits
        /// centred (56 - 40 = 16, which leaves 8 on each side).
        /// </summary>
        private readonly Bitmap? _logoBitmap;
        private readonly Font _baseFont;
        private readonly Font _titleFont;
        private readonly Font _subtitleFont;
        private readonly Font _buttonFont;
        private readonly Font _noteFont;

        /// <summary>
        /// Read each time the login button is clicked, so a value set after construction still
        /// takes effect.
        /// </summary>
        public bool ClearSessionOnStart { get; set; }
        /// <summary>
        /// Stays empty unless a login dialog returned OK with a non-whitespace cookie.
        /// </summary>
        public string CapturedCookie { get; private set; } = string.Empty;

        public WelcomeLoginForm(bool clearSessionOnStart = false)
        {
            ClearSessionOnStart = clearSessionOnStart;
            _windowIcon = SystemIntegration.GetAppIcon();
            if (_windowIcon != null)
            {
                // The temporary bitmap from the icon is disposed once it has been drawn into the
                // 40x40 copy.
                using var source = _windowIcon.ToBitmap();
                _logoBitmap = new Bitmap(40, 40, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                using (var g = Graphics.FromImage(_logoBitmap))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.DrawImage(source, 0, 0, 40, 40);
                }
            }

            _baseFont = new Font("Segoe UI", 9.5f);
            _titleFont = new Font("Segoe UI", 13f, FontStyle.Bold);
            _subtitleFont = new Font("Segoe UI", 9.5f);
            _buttonFont = new Font("Segoe UI", 10f, FontStyle.Bold);
            _noteFont = new Font("Segoe UI", 8.25f);

            Text = L.AppTitle;
            Icon = _windowIcon;
            ClientSize = new Size(430, 326);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = true;
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Theme.BgMain;
            ForeColor = Theme.TextPrimary;
            Font = _baseFont;

            // The card is inset 18px on every side: 430 - 36 gives 394 wide and 326 - 36 gives 290
            // high.
            _cardPanel = new Panel
            {
                Left = 18,
                Top = 18,
                Width = ClientSize.Width - 36,
                Height = ClientSize.Height - 36,
                BackColor = Theme.BgCard
            };
            _cardPanel.Paint += OnCardPanelPaint;

            // Top 86 places the title just below the logo box, which the card's paint handler
            // draws from y 20 to y 76.
            _lblTitle = new Label
            {
                Left = 20,
                Top = 86,
                Width = _cardPanel.Width - 40,
                Height = 28,
                Font = _titleFont,
                TextAlign = ContentAlignment.MiddleCenter,
                BackColor = Color.Transparent
            };

            _lblSubtitle = new Label
            {
                Left = 24,
                Top = 118,
                Width = _cardPanel.Width - 48,
                Height = 44,
                Font = _subtitleFont,
                TextAlign = ContentAlignment.TopCenter,
                BackColor = Color.Transparent
            };

            // (394 - 280) / 2 = 57 centres the 280px button on the card.
            _btnLogin = new RoundedAccentButton
            {
                Left = (_cardPanel.Width - 280) / 2,
                Top = 176,
                Width = 280,
                Height = 40,
                Font = _buttonFont,
                Cursor = Cursors.Hand
            };
            // Repeated clicks while the dialog is open are ignored by the Enabled check in
            // OpenWebViewLoginAsync.
            _btnLogin.Click += async (_, _) => await OpenWebViewLoginAsync();

            _lblNote = new Label
            {
                Left = 24,
                Top = 230,
                Width = _cardPanel.Width - 48,
                Height = 40,
                Font = _noteFont,
                TextAlign = ContentAlignment.TopCenter,
                BackColor = Color.Transparent
            };

            _cardPanel.Controls.AddRange(new Control[]
            {
                _lblTitle,
                _lblSubtitle,
                _btnLogin,
                _lblNote
            });

            Controls.Add(_cardPanel);

            AcceptButton = _btnLogin;

            // The constructor sets its initial texts and colours through the same method that
            // later refreshes them.
            ApplyThemeAndLanguage();
        }

        /// <summary>
        /// Only resources this form created are released here; the child controls are disposed by
        /// the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _baseFont.Dispose();
                _titleFont.Dispose();
                _subtitleFont.Dispose();
                _buttonFont.Dispose();
                _noteFont.Dispose();
                _logoBitmap?.Dispose();
                _windowIcon?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The title bar theme needs a window handle, so it is applied here once the handle exists.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            SystemIntegration.ApplyWindowTitleBarTheme(Handle, Theme.IsDark);
        }

        /// <summary>
        /// The card and the button are owner-drawn and read Theme while painting, so they are
        /// invalidated to pick up new colours.
        /// </summary>
        public void ApplyThemeAndLanguage()
        {
            Text = L.AppTitle;
            BackColor = Theme.BgMain;
            ForeColor = Theme.TextPrimary;

            _cardPanel.BackColor = Theme.BgCard;

            _lblTitle.Text = L.AppTitle;
            _lblTitle.ForeColor = Theme.TextPrimary;

            _lblSubtitle.Text = L.WelcomeLoginSubtitle;
            _lblSubtitle.ForeColor = Theme.TextSecondary;

            _btnLogin.Text = L.WelcomeLoginButton;
            _btnLogin.AccentColor = Theme.AccentBlue;

            _lblNote.Text = L.WelcomeLoginNote;
            _lblNote.ForeColor = Theme.TextMuted;

            if (IsHandleCreated)
            {
                SystemIntegration.ApplyWindowTitleBarTheme(Handle, Theme.IsDark);
            }

            _cardPanel.Invalidate();
            _btnLogin.Invalidate();
        }

        /// <summary>
        /// The rectangle is shrunk by 1px so the right and bottom edges of the 1px border stay
        /// inside the panel.
        /// </summary>
        private void OnCardPanelPaint(object? sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            using GraphicsPath path = UiGraphics.RoundedRect(new Rectangle(0, 0, _cardPanel.Width - 1, _cardPanel.Height - 1), 12);
            using SolidBrush fill = new SolidBrush(Theme.BgCard);
            using Pen border = new Pen(Theme.BorderSubtle, 1f);
            g.FillPath(fill, path);
            g.DrawPath(border, path);

            // With the 394px card, (394 - 56) / 2 = 169 gives the left edge of the logo box.
            Rectangle logoRect = new Rectangle((_cardPanel.Width - 56) / 2, 20, 56, 56);
            using GraphicsPath logoPath = UiGraphics.RoundedRect(logoRect, 14);
            using SolidBrush logoFill = new SolidBrush(Theme.BgMain);
            g.FillPath(logoFill, logoPath);
            g.DrawPath(border, logoPath);

            if (_logoBitmap != null)
            {
                g.DrawImageUnscaled(_logoBitmap, logoRect.X + 8, logoRect.Y + 8);
            }
        }

        private async Task OpenWebViewLoginAsync()
        {
            // The button is disabled while the login dialog is open, so a second click or Enter
            // press does nothing.
            if (!_btnLogin.Enabled)
            {
                return;
            }

            // If the runtime is missing, the method returns while the button is still enabled, so
            // the user can try again.
            if (!HoYoLabLoginForm.EnsureWebView2RuntimeAvailable(this))
            {
                return;
            }

            _btnLogin.Enabled = false;
            try
            {
                // Task.Yield makes the rest of the method resume asynchronously on the UI context,
                // so the click event returns before the modal dialog opens.
                await Task.Yield();

                using HoYoLabLoginForm form = new HoYoLabLoginForm(ClearSessionOnStart);
                // Any other outcome, such as cancel or a blank cookie, leaves this form open with
                // CapturedCookie unchanged.
                if (form.ShowDialog(this) == DialogResult.OK && !string.IsNullOrWhiteSpace(form.CapturedCookie))
                {
                    CapturedCookie = form.CapturedCookie;
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
            finally
            {
                // Close may already have disposed the form, so the button is re-enabled only while
                // the form is still alive.
                if (!IsDisposed)
                {
                    _btnLogin.Enabled = true;
                }
            }
        }

        /// <summary>
        /// A button that draws a rounded fill, with different shades for its normal, hover, pressed
        /// and disabled states.
        /// </summary>
        private sealed class RoundedAccentButton : Button
        {
            private bool _isHovered;
            private bool _isPressed;
            public Color AccentColor { get; set; } = Theme.AccentBlue;

            public RoundedAccentButton()
            {
                // UserPaint with double buffering makes OnPaint draw the whole control and stops
                // the default button look from showing.
                SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
            }

            protected override void OnMouseEnter(EventArgs e)
            {
                _isHovered = true;
                Invalidate();
                base.OnMouseEnter(e);
            }

            protected override void OnMouseLeave(EventArgs e)
            {
                _isHovered = false;
                // The pressed state is also cleared on leave, so if the mouse is released outside
                // the button, the dark shade does not stay.
                _isPressed = false;
                Invalidate();
                base.OnMouseLeave(e);
            }

            protected override void OnMouseDown(MouseEventArgs mevent)
            {
                // Only the left mouse button shows the pressed shade.
                if (mevent.Button == MouseButtons.Left)
                {
                    _isPressed = true;
                    Invalidate();
                }

                base.OnMouseDown(mevent);
            }

            protected override void OnMouseUp(MouseEventArgs mevent)
            {
                _isPressed = false;
                Invalidate();
                base.OnMouseUp(mevent);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                Graphics g = e.Graphics;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                // Clearing with the parent's colour makes the corners outside the rounded shape
                // match the card.
                g.Clear(Parent?.BackColor ?? Theme.BgCard);

                // Disabled takes priority over pressed, and pressed over hovered; pressed darkens
                // the accent by 0.12 and hover lightens it by 0.12.
                Color fill = !Enabled
                    ? Theme.BorderSubtle
                    : _isPressed
                        ? ControlPaint.Dark(AccentColor, 0.12f)
                        : _isHovered
                            ? ControlPaint.Light(AccentColor, 0.12f)
                            : AccentColor;

                Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);
                using var path = UiGraphics.RoundedRect(rect, 8);
                using var brush = new SolidBrush(fill);
                g.FillPath(brush, path);

                // The text is drawn on a single line and centred, white when enabled and muted
                // when disabled.
                TextRenderer.DrawText(
                    g,
                    Text,
                    Font,
                    rect,
                    Enabled ? Color.White : Theme.TextMuted,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
            }
        }
    }
}
