using GenshinImpactMonitor.Models;

namespace GenshinImpactMonitor.Services;

/// <summary>
/// A single-file build unpacks itself into a folder of its own under %TEMP%\.net\GenshinImpactMonitor
/// for every version, and the old ones stay behind. This removes them.
/// </summary>
public static class TempCacheCleaner
{
    /// <summary>
    /// Runs in the background and never throws. The folder the program runs from is kept, and so
    /// is every folder holding a config.json while none sits beside the executable, because
    /// AppConfig.Load migrates the settings from there. A folder that can't be deleted is left.
    /// </summary>
    public static Task CleanupOldSingleFileExtractsAsync() => Task.Run(() =>
    {
        try
        {
            var root = Path.Combine(Path.GetTempPath(), ".net", "GenshinImpactMonitor");
            if (!Directory.Exists(root)) return;

            var inUse = Path.GetFullPath(AppContext.BaseDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var configMigrated = File.Exists(Path.Combine(AppConfig.ExecutableDirectory, "config.json"));
            foreach (var dir in Directory.GetDirectories(root))
            {
                var full = Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (inUse.StartsWith(full, StringComparison.OrdinalIgnoreCase)) continue;
                if (!configMigrated && Directory.GetFiles(dir, "config.json", SearchOption.AllDirectories).Length > 0) continue;
                try { Directory.Delete(dir, recursive: true); } catch { }
            }
        }
        catch
        {
            // Cleanup is best-effort; a locked or vanished folder is tried again on the next start.
        }
    });
}
