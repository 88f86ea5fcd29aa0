/*
 * Hosts an embedded WebView2 browser in a dialog, lets the user sign in, and hands back the site's
 * session cookies as one header-style string in CapturedCookie with DialogResult OK. Load starts
 * InitializeWebViewAsync, which can first wipe the profile folder and cookie store, then creates
 * the browser on a per-app user data folder. It wires navigation events and a 900 ms timer to
 * TryExtractCookiesAsync and then navigates to the login page. Flags shared on the UI thread make
 * overlapping checks skip rather than stack, and the first check that finds both an auth token and
 * a user id closes the form; a static lock serialises folder clearing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.IO;
using System.Threading;
using Microsoft.Web.WebView2.Core;
using GenshinImpactMonitor.Services;

namespace GenshinImpactMonitor.UI
{
    /// <summary>
    /// CapturedCookie is assigned only on the success path, just before DialogResult becomes OK, so
    /// on any other close it stays empty.
    /// </summary>
    public sealed class HoYoLabLoginForm : Form
    {
        /// <summary>
        /// Opened through the shell only when the user agrees to install the missing runtime.
        /// </summary>
        private const string WebView2BootstrapperUrl = "https://go.microsoft.com/fwlink/p/?LinkId=2124703";
        /// <summary>
        /// Static with a single slot, so folder clears started from any instance or from other
        /// internal callers run one at a time and never delete the same folder concurrently.
        /// </summary>
        private static readonly SemaphoreSlim SessionClearLock = new(1, 1);
        /// <summary>
        /// Origins whose cookies are listed and deleted one by one after the blanket delete, as a
        /// second pass for anything that survived it.
        /// </summary>
        private static readonly string[] HoYoDomains =
        {
            "https://www.hoyolab.com",
            "https://hoyolab.com",
            "https://account.hoyoverse.com",
            "https://www.hoyoverse.com"
        };

        /// <summary>
        /// Read only in InitializeWebViewAsync; when true, both the profile folder and the live
        /// cookie store are wiped before navigation, forcing a fresh sign-in.
        /// </summary>
        private readonly bool _clearSessionOnStart;
        /// <summary>
        /// Owned by the form and disposed in Dispose.
        /// </summary>
        private readonly Icon? _windowIcon;
        private readonly Microsoft.Web.WebView2.WinForms.WebView2 _webView;
        private readonly Font _hintFont;
        private readonly Label _lblHint;
        /// <summary>
        /// A WinForms timer ticks on the UI thread, so the flags below are shared with the browser
        /// event handlers without locking.
        /// </summary>
        private readonly System.Windows.Forms.Timer _cookiePollTimer;
        /// <summary>
        /// Set once on success; after that every trigger returns at once, so the form closes only
        /// once.
        /// </summary>
        private bool _cookieCaptured;
        /// <summary>
        /// Re-entrancy guard: true while one cookie read is awaiting, so a tick or event arriving
        /// meanwhile returns instead of starting a second read.
        /// </summary>
        private bool _isCheckingCookies;
        /// <summary>
        /// Checked after each await so work that resumes after the user closes the window stops
        /// instead of touching a disposed browser.
        /// </summary>
        private bool _isClosing;
        /// <summary>
        /// Holds pairs joined as "name=value" with "; ", for example two cookies become
        /// "ltuid_v2=1; ltoken_v2=x".
        /// </summary>
        public string CapturedCookie     { get; private set; } = string.Empty;

        public HoYoLabLoginForm(bool clearSessionOnStart = false)
        {
            _clearSessionOnStart = clearSessionOnStart;
            _windowIcon = SystemIntegration.GetAppIcon();
            Text        = L.LoginWindowTitle;
            Icon        = _windowIcon;
            Size         = new Size(460, 680);
            MinimumSize = new Size(400, 560);
            StartPosition = FormStartPosition.CenterScreen;
            BackColor   = Theme.BgMain;
            ForeColor   = Theme.TextPrimary;

            // ── Top banner ───────────────────────────────────────
            var topPanel = new Panel
            {
                Dock      = DockStyle.Top,
                Height    = 44,
                BackColor = Theme.BgCard,
                Padding   = new Padding(14, 0, 14, 0)
            };
            // Draws a 1-pixel separator on the panel's last row; with Height 44 the line runs at y
            // = 43, inside the panel's bounds.
            topPanel.Paint += (_, e) =>
            {
                using var p = new Pen(Theme.BorderSubtle, 1f);
                e.Graphics.DrawLine(p, 0, topPanel.Height - 1, topPanel.Width, topPanel.Height - 1);
            };

            // Kept in a field because the label does not free it; Dispose releases it.
            _hintFont = new Font("Segoe UI", 9f);
            _lblHint = new Label
            {
                Text      = L.LoginPromptHeader,
                Dock      = DockStyle.Fill,
                ForeColor = Theme.TextSecondary,
                Font      = _hintFont,
                TextAlign = ContentAlignment.MiddleLeft
            };
            topPanel.Controls.Add(_lblHint);

            // ── WebView2 ─────────────────────────────────────────
            var wv = new Microsoft.Web.WebView2.WinForms.WebView2
            {
                Dock = DockStyle.Fill
            };
            // Colour shown before the first page paints, so the empty browser matches the theme.
            wv.DefaultBackgroundColor = Theme.BgMain;
            _webView = wv;

            _cookiePollTimer = new System.Windows.Forms.Timer
            {
                Interval = 900
            };
            // Exceptions cannot escape this async handler because TryExtractCookiesAsync catches
            // everything itself.
            _cookiePollTimer.Tick += async (_, _) =>
            {
                // 窗口最小化时跳过轮询。
                if (WindowState == FormWindowState.Minimized) return;
                await TryExtractCookiesAsync();
            };

            // The fill control is added before the top-docked panel so the panel claims its strip
            // and the browser takes the remaining area.
            Controls.Add(_webView);
            Controls.Add(topPanel);

            // Initialization runs on Load, after the window exists, because the browser and any
            // error dialog need a live handle.
            Load += async (_, _) => await InitializeWebViewAsync();
        }

        private static string GetUserDataFolderPath()
        {
            // 用专用子文件夹，避免删除整个 LocalAppData 下其它应用数据。
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "GenshinImpactMonitor", "WebView2");
        }

        /// <summary>
        /// Deletes the whole profile folder, retrying up to 8 times with 150 ms waits because the
        /// browser process may still hold file locks, so at most 8 × 150 = 1200 ms of waiting. It
        /// returns quietly whether the folder is gone, absent, or still present after all attempts.
        /// </summary>
        internal static async Task ClearSessionDataAsync()
        {
            // ConfigureAwait(false) lets the rest run off the UI thread, which is fine because
            // only the file system is touched here.
            await SessionClearLock.WaitAsync().ConfigureAwait(false);
            try
            {
                var userDataFolder = GetUserDataFolderPath();
                if (!Directory.Exists(userDataFolder))
                {
                    return;
                }

                // 文件锁可能尚未释放，重试若干次。
                for (var attempt = 0; attempt < 8; attempt++)
                {
                    try
                    {
                        Directory.Delete(userDataFolder, recursive: true);
                        // Success is judged by the folder actually being gone, not by Delete
                        // returning, so a folder that still exists leads to another attempt.
                        if (!Directory.Exists(userDataFolder))
                        {
                            return;
                        }
                    }
                    catch
                    {
                        // When the recursive delete throws, the fallback removes whatever it can
                        // so the next attempt has less left to fail on.
                        DeleteDirectoryBestEffort(userDataFolder);
                        if (!Directory.Exists(userDataFolder))
                        {
                            return;
                        }
                    }

                    await Task.Delay(150).ConfigureAwait(false);
                }
            }
            catch
            {
                // 清理失败不阻断登录流程
            }
            finally
            {
                SessionClearLock.Release();
            }
        }

        // 兜底步骤：解除只读属性后逐个删文件，再逐个删空目录。仍删不掉的单个文件会保留而不是让整体操作失败。
        private static void DeleteDirectoryBestEffort(string rootPath)
        {
            try
            {
                // Attributes are reset first because a read-only file would make File.Delete
                // throw.
                foreach (var file in Directory.EnumerateFiles(rootPath, "*", SearchOption.AllDirectories))
                {
                    try
                    {
                        File.SetAttributes(file, FileAttributes.Normal);
                        File.Delete(file);
                    }
                    catch
                    {
                        // 单个文件仍被占用时跳过
                    }
                }

                // Longest paths first puts children before parents, e.g. root\a\b is removed
                // before root\a, so each non-recursive delete meets an already emptied folder.
                foreach (var dir in Directory.EnumerateDirectories(rootPath, "*", SearchOption.AllDirectories)
                                             .OrderByDescending(d => d.Length))
                {
                    try
                    {
                        Directory.Delete(dir, recursive: false);
                    }
                    catch
                    {
                        // 目录非空或被占用，跳过
                    }
                }

                // The root goes last and throws if anything is left; the outer catch swallows that
                // and the caller checks Directory.Exists.
                Directory.Delete(rootPath, recursive: false);
            }
            catch
            {
                // Best-effort cleanup.
            }
        }

        /// <summary>
        /// Returns true only when a non-empty runtime version string is found; otherwise it offers
        /// the download and returns false, so the browser should not be created.
        /// </summary>
        internal static bool EnsureWebView2RuntimeAvailable(IWin32Window? owner = null)
        {
            try
            {
                var availableVersion = CoreWebView2Environment.GetAvailableBrowserVersionString();
                if (!string.IsNullOrWhiteSpace(availableVersion))
                {
                    return true;
                }
            }
            catch
            {
                // Fall through to the install prompt below.
            }

            PromptDownloadWebView2Runtime(owner);
            return false;
        }

        private static void PromptDownloadWebView2Runtime(IWin32Window? owner)
        {
            // The owner is used only when it is a live control with a handle; otherwise the box is
            // shown without an owner.
            var result = owner is Control { IsHandleCreated: true, IsDisposed: false }
                ? MessageBox.Show(owner, L.LoginWebViewRuntimeMissing, L.LoginWebViewErrorTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning)
                : MessageBox.Show(L.LoginWebViewRuntimeMissing, L.LoginWebViewErrorTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

            // Only Yes opens the installer link; the method returns nothing either way, and the
            // caller has already received false.
            if (result == DialogResult.Yes)
            {
                try
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = WebView2BootstrapperUrl,
                        UseShellExecute = true
                    });
                }
                catch
                {
                    // 链接打开失败时保留手动提示即可，避免攀升为二次错误。
                }
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Runs after the base call so Handle exists, and again on every handle recreation,
            // which reapplies the title bar theme.
            SystemIntegration.ApplyWindowTitleBarTheme(Handle, Theme.IsDark);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The flag is set first so pending async continuations see the form closing before the
            // browser is released.
            _isClosing = true;
            _cookiePollTimer.Stop();
            // The browser is released on closing rather than waiting for Dispose; the IsDisposed
            // check makes the later second call a no-op.
            ReleaseWebViewResources();
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Repeats the closing steps because a form can be disposed without ever going
                // through FormClosing.
                _isClosing = true;
                _cookiePollTimer.Stop();
                _cookiePollTimer.Dispose();
                ReleaseWebViewResources();
                _hintFont.Dispose();
                _windowIcon?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void ReleaseWebViewResources()
        {
            try
            {
                if (!_webView.IsDisposed)
                {
                    if (_webView.CoreWebView2 is not null)
                    {
                        try
                        {
                            // Stops any page still loading before the control is removed and
                            // disposed.
                            _webView.CoreWebView2.Stop();
                        }
                        catch
                        {
                            // Ignore WebView2 teardown errors.
                        }
                    }

                    // Removing it from Controls first keeps the form's collection from holding a
                    // disposed control.
                    Controls.Remove(_webView);
                    _webView.Dispose();
                }
            }
            catch
            {
                // Best-effort cleanup: WebView2 teardown can throw during fast exit.
            }
        }

        /// <summary>
        /// Each await below is followed by a closing or disposed check, since the user can close
        /// the window while any of these steps is pending.
        /// </summary>
        private async Task InitializeWebViewAsync()
        {
            try
            {
                if (_clearSessionOnStart)
                {
                    // The folder is cleared before the environment is created, while this form's
                    // browser does not yet hold its files open.
                    await ClearSessionDataAsync();
                    if (_isClosing || IsDisposed)
                    {
                        return;
                    }
                }

                var userDataFolder = GetUserDataFolderPath();
                // Recreates the folder when the clear just deleted it; this does nothing when it
                // already exists.
                Directory.CreateDirectory(userDataFolder);
                var env = await CoreWebView2Environment.CreateAsync(
                    userDataFolder: userDataFolder);
                if (_isClosing || IsDisposed)
                {
                    return;
                }

                await _webView.EnsureCoreWebView2Async(env);
                if (_isClosing || IsDisposed || _webView.CoreWebView2 is null)
                {
                    return;
                }

                if (_clearSessionOnStart)
                {
                    // Folder deletion can leave locked files behind, so the cookie store of the
                    // running browser is cleared as well.
                    await ClearCoreWebViewSessionAsync(_webView.CoreWebView2);
                    if (_isClosing || IsDisposed || _webView.CoreWebView2 is null)
                    {
                        return;
                    }
                }

                // Three triggers cover full page loads, frame loads and URL changes from in-page
                // redirects; the timer catches logins none of them report.
                _webView.CoreWebView2.NavigationCompleted += (_, _) => TryExtractCookiesAsync();

                _webView.CoreWebView2.FrameNavigationCompleted += (_, _) => TryExtractCookiesAsync();

                _webView.CoreWebView2.SourceChanged += (_, _) => TryExtractCookiesAsync();

                // The timer starts before navigation so polling is already running while the first
                // page loads.
                _cookiePollTimer.Start();
                _webView.CoreWebView2.Navigate("https://www.hoyolab.com/");
            }
            catch (WebView2RuntimeNotFoundException)
            {
                if (_isClosing || IsDisposed)
                {
                    return;
                }

                // The runtime vanished between the check and creation: offer the download with
                // this form as owner, then close.
                PromptDownloadWebView2Runtime(this);
                if (!IsDisposed)
                {
                    Close();
                }
            }
            catch (Exception ex)
            {
                if (_isClosing || IsDisposed)
                {
                    return;
                }

                // Any other start-up failure shows the exception message and closes the form,
                // which then returns without OK.
                MessageBox.Show(
                    this,
                    L.LoginWebViewError(ex.Message),
                    L.LoginWebViewErrorTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                if (!IsDisposed)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Clears in three stages: delete cookies, clear all profile browsing data, then re-check
        /// and delete leftovers.
        /// </summary>
        private static async Task ClearCoreWebViewSessionAsync(CoreWebView2 coreWebView)
        {
            try
            {
                // 先删除全部 Cookie，再兜底删除已知域下的 Cookie。
                coreWebView.CookieManager.DeleteAllCookies();

                // An empty URI lists every cookie in the store, which catches anything the blanket
                // delete missed.
                var allCookies = await coreWebView.CookieManager.GetCookiesAsync(string.Empty);
                if (allCookies is not null)
                {
                    foreach (var cookie in allCookies)
                    {
                        coreWebView.CookieManager.DeleteCookie(cookie);
                    }
                }

                foreach (var domain in HoYoDomains)
                {
                    var domainCookies = await coreWebView.CookieManager.GetCookiesAsync(domain);
                    if (domainCookies is null)
                    {
                        continue;
                    }

                    foreach (var cookie in domainCookies)
                    {
                        coreWebView.CookieManager.DeleteCookie(cookie);
                    }
                }
            }
            catch
            {
                // Ignore platform-specific cookie teardown issues during session reset.
            }

            try
            {
                // If clearing all profile kinds throws, the parameterless overload is tried as a
                // fallback.
                await coreWebView.Profile.ClearBrowsingDataAsync(CoreWebView2BrowsingDataKinds.AllProfile);
            }
            catch
            {
                try
                {
                    await coreWebView.Profile.ClearBrowsingDataAsync();
                }
                catch
                {
                    // Ignore WebView2 platform-specific cleanup failures.
                }
            }

            // 重复删除直到为空或超出轮数。
            for (var pass = 0; pass < 4; pass++)
            {
                // Up to 4 passes 80 ms apart, at most 320 ms of waiting; the loop stops early once
                // no cookies remain or the store throws.
                await Task.Delay(80);
                try
                {
                    var remaining = await coreWebView.CookieManager.GetCookiesAsync(string.Empty);
                    if (remaining is null || remaining.Count == 0)
                    {
                        break;
                    }

                    foreach (var cookie in remaining)
                    {
                        coreWebView.CookieManager.DeleteCookie(cookie);
                    }
                }
                catch
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Reads the cookies for the login origin and succeeds only when both an auth token and a
        /// user id cookie are present.
        /// </summary>
        private async Task TryExtractCookiesAsync()
        {
            if (_cookieCaptured || _isCheckingCookies || _isClosing || IsDisposed || _webView.CoreWebView2 is null)
            {
                return;
            }

            // Set before the await so ticks or events fired during the read hit the guard above
            // and return.
            _isCheckingCookies = true;
            try
            {
                var cookies = await _webView.CoreWebView2.CookieManager.GetCookiesAsync("https://www.hoyolab.com");
                // Re-checked after the await because another path may have captured or the form
                // may have closed in the meantime.
                if (_cookieCaptured || _isClosing || IsDisposed || cookies is null || cookies.Count == 0)
                {
                    return;
                }

                // Keys compare case-insensitively and later cookies overwrite earlier ones, so two
                // cookies named ltuid_v2 leave a single entry with the last value.
                var dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var cookie in cookies)
                {
                    if (!string.IsNullOrWhiteSpace(cookie.Name) && !string.IsNullOrWhiteSpace(cookie.Value))
                    {
                        dict[cookie.Name] = cookie.Value;
                    }
                }

                // Either the v2 or the older name satisfies each condition; for example ltoken
                // plus account_id_v2 is enough.
                var hasAuth = dict.ContainsKey("ltoken_v2") || dict.ContainsKey("ltoken") || dict.ContainsKey("cookie_token_v2");
                var hasUid = dict.ContainsKey("ltuid_v2") || dict.ContainsKey("ltuid") || dict.ContainsKey("account_id_v2") || dict.ContainsKey("account_id");

                if (hasAuth && hasUid)
                {
                    // The flag is set and the timer stopped before anything else, so no other
                    // trigger can repeat this branch.
                    _cookieCaptured = true;
                    _cookiePollTimer.Stop();
                    CapturedCookie = string.Join("; ", dict.Select(kv => $"{kv.Key}={kv.Value}"));

                    // 立即中断页面加载。
                    try
                    {
                        _webView.CoreWebView2?.Stop();
                    }
                    catch
                    {
                        // ignore
                    }

                    // BeginInvoke posts the close to the message loop, so the form does not close
                    // from inside the browser callback that is still running.
                    BeginInvoke(new Action(() =>
                    {
                        if (!IsDisposed)
                        {
                            DialogResult = DialogResult.OK;
                            Close();
                        }
                    }));
                }
            }
            catch
            {
                // ignore intermediate errors
            }
            finally
            {
                // Always cleared, even after an error or early return, so the next tick can try
                // again.
                _isCheckingCookies = false;
            }
        }
    }
}
