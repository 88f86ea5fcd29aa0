// Stand-in for Microsoft.Toolkit.Uwp.Notifications (Windows toast notifications), used off Windows.
// A toast written to standard output can't be clicked, so no activation is ever raised here.
namespace Microsoft.Toolkit.Uwp.Notifications
{
    /// <summary>Handles a click on one of the program's toasts.</summary>
    public delegate void OnActivated(ToastNotificationActivatedEventArgsCompat e);

    public static class ToastNotificationManagerCompat
    {
        /// <summary>Raised when the user clicks a toast; off Windows only subscribers are kept.</summary>
#pragma warning disable CS0067
        public static event OnActivated? OnActivated;
#pragma warning restore CS0067
    }

    /// <summary>What a toast click carries; the program only needs to know that one happened.</summary>
    public sealed class ToastNotificationActivatedEventArgsCompat
    {
    }
}
