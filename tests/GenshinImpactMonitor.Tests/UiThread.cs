using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;

namespace GenshinImpactMonitor.Tests;

/// <summary>
/// Runs the tests' window code on one long-lived STA thread, as the program runs all of it on its
/// main thread. Mono's WindowsFormsSynchronizationContext posts every await continuation to the
/// thread that first created it, so forms shown on other threads would never resume.
/// </summary>
public static class UiThread
{
    private static readonly BlockingCollection<Action> Work = new();

    static UiThread()
    {
        var thread = new Thread(() => { foreach (var action in Work.GetConsumingEnumerable()) action(); }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
    }

    public static void Run(Action action)
    {
        ExceptionDispatchInfo? error = null;
        using var done = new ManualResetEventSlim();
        Work.Add(() =>
        {
            try { action(); }
            catch (Exception ex) { error = ExceptionDispatchInfo.Capture(ex); }
            finally { done.Set(); }
        });
        done.Wait();
        error?.Throw();
    }
}
