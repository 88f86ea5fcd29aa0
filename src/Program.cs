/*
 * Starts the tray application as a single instance per user session, using a named local mutex
 * that is checked without waiting, so a second launch returns at once. The instance that gets the
 * mutex starts a temp-cache cleanup, syncs the autostart entry, sets up WinForms and stops on
 * Windows builds below the minimum. It then installs handlers that report unhandled exceptions as
 * Windows notifications, sets the menu theme and runs the tray context until its message loop
 * ends. The finally block releases the mutex only if it was acquired, then disposes it.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using GenshinImpactMonitor.Services;
using GenshinImpactMonitor.UI;

namespace GenshinImpactMonitor
{
    static class Program
    {
        /// <summary>
        /// Used as the build number with major and minor version 10.0, and also shown in the
        /// warning on older builds.
        /// </summary>
        private const int MinSupportedWindowsBuild = 19045;
        internal const string AutoStartArgument = "--autostart";

        [DllImport("uxtheme.dll", EntryPoint = "#135")]
        private static extern int SetPreferredAppMode(int preferredAppMode);

        [DllImport("uxtheme.dll", EntryPoint = "#136")]
        private static extern void FlushMenuThemes();

        internal static bool IsAutoStartLaunch { get; private set; }

        [STAThread]
        static void Main(string[] args)
        {
            // Arguments are trimmed and compared case-insensitively, so " --AutoStart " counts as
            // an autostart launch.
            IsAutoStartLaunch = Array.Exists(args, a =>
                string.Equals(a.Trim(), AutoStartArgument, StringComparison.OrdinalIgnoreCase));
            Mutex mutex = null;
            // Tracks ownership so that the finally block calls ReleaseMutex only on a mutex this
            // thread actually holds.
            bool hasHandle = false;
            try
            {
                mutex = new Mutex(false, "Local\\GenshinGenshinImpactMonitor_SingleInstance");
                try
                {
                    // A zero timeout tests the mutex without blocking; if another instance holds
                    // it, this returns false.
                    hasHandle = mutex.WaitOne(0, false);
                }
                catch (AbandonedMutexException)
                {
                    // The previous owner exited without releasing the mutex, but this thread still
                    // gains ownership, so startup continues as the sole instance.
                    hasHandle = true;
                }

                if (!hasHandle) return;

                // The returned task is not awaited, so startup continues while the cleanup runs.
                TempCacheCleaner.CleanupOldSingleFileExtractsAsync();

                // Keep autorun pointed at the current executable.
                SystemIntegration.SyncAutoStartCommandIfEnabled();

                ApplicationConfiguration.Initialize();
                if (!EnsureSupportedWindowsVersion())
                {
                    return;
                }

                // Makes UI-thread exceptions go to the ThreadException handler below, and the
                // message loop keeps running.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                Application.ThreadException += (_, e) =>
                {
                    // Any failure while showing the notification is swallowed, so the handler
                    // itself never throws.
                    try
                    {
                        SystemIntegration.ShowWindowsNotification(
                            L.AppTitle,
                            e.Exception.Message,
                            "fatal-ui");
                    }
                    catch { }
                };

                AppDomain.CurrentDomain.UnhandledException += (_, e) =>
                {
                    // A thrown object that is not an Exception produces no notification.
                    if (e.ExceptionObject is Exception ex)
                    {
                        try
                        {
                            SystemIntegration.ShowWindowsNotification(
                                L.AppTitle,
                                ex.Message,
                                "fatal-bg");
                        }
                        catch { }
                    }
                };

                // Dark context menu palette must be configured before any tray menu is created.
                ApplyPreferredAppMode(SystemIntegration.IsSystemDarkMode());

                // Blocks until the tray context ends the message loop; the finally block runs
                // after that.
                Application.Run(new TrayMonitorContext());
            }
            finally
            {
                // The mutex is null if its constructor threw.
                if (mutex != null)
                {
                    if (hasHandle)
                    {
                        try { mutex.ReleaseMutex(); } catch { }
                    }
                    mutex.Dispose();
                }
            }
        }

        private static bool EnsureSupportedWindowsVersion()
        {
            // Returns true on non-Windows systems, so only older Windows builds are blocked.
            if (!OperatingSystem.IsWindows() || OperatingSystem.IsWindowsVersionAtLeast(10, 0, MinSupportedWindowsBuild))
            {
                return true;
            }

            L.Apply("System");
            int currentBuild = Environment.OSVersion.Version.Build;
            MessageBox.Show(
                L.WindowsBuildUnsupported(MinSupportedWindowsBuild, currentBuild),
                L.AppTitle,
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
            // False makes Main return before any handlers or tray UI are set up.
            return false;
        }

        internal static void ApplyPreferredAppMode(bool isDark)
        {
            // Failures such as a missing export are ignored, and the default menu theme stays in
            // place.
            try
            {
                // Undocumented uxtheme ordinal 135: 2=ForceDark, 3=ForceLight.
                SetPreferredAppMode(isDark ? 2 : 3);
                // Undocumented uxtheme ordinal 136: apply the new palette immediately.
                FlushMenuThemes();
            }
            catch { }
        }
    }
}
