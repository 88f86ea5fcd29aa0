// Stand-in for Microsoft.Toolkit.Uwp.Notifications (Windows toast notifications), used off Windows.
// The notification centre here is standard output: showing a toast writes its texts as one line.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    /// <summary>Lets the caller set the shown toast's properties, as the real builder's Show does.</summary>
    public delegate void CustomizeToast(ToastNotification toast);

    /// <summary>Collects a toast's texts and logo and shows it.</summary>
    public sealed class ToastContentBuilder
    {
        private readonly List<string> _texts = new List<string>();
        private Uri? _appLogo;

        public ToastContentBuilder AddText(string text)
        {
            _texts.Add(text);
            return this;
        }

        public ToastContentBuilder AddAppLogoOverride(Uri uri)
        {
            _appLogo = uri;
            return this;
        }

        /// <summary>
        /// Writes "[toast tag] text | text" to standard output, line breaks inside a text turned
        /// into spaces, and the logo's location last when one was set.
        /// </summary>
        public void Show(CustomizeToast customize)
        {
            var toast = new ToastNotification();
            customize?.Invoke(toast);
            var parts = _texts.Select(t => t.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ')).ToList();
            if (_appLogo != null) parts.Add(_appLogo.ToString());
            var label = string.IsNullOrEmpty(toast.Tag) ? "toast" : "toast " + toast.Tag;
            Console.Out.WriteLine($"[{label}] {string.Join(" | ", parts)}");
            Console.Out.Flush();
        }
    }

    /// <summary>The shown toast; a later toast with the same Tag replaces it in the real centre.</summary>
    public sealed class ToastNotification
    {
        public string Tag { get; set; } = "";
    }
}
