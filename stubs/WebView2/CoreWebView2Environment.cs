// Stand-in for the WebView2 browser control for runs off Windows: no runtime to find, no data folder.
namespace Microsoft.Web.WebView2.Core;

/// <summary>
/// The browser's environment. The stand-in needs no installed runtime and writes nothing to the
/// user data folder: each <see cref="CoreWebView2"/> keeps its cookies in memory.
/// </summary>
public sealed class CoreWebView2Environment
{
    private CoreWebView2Environment()
    {
    }

    /// <summary>Creates the environment; the folder is not used.</summary>
    public static Task<CoreWebView2Environment> CreateAsync(string? userDataFolder = null) =>
        Task.FromResult(new CoreWebView2Environment());

    /// <summary>The stand-in's own version, so the runtime always counts as installed.</summary>
    public static string GetAvailableBrowserVersionString() =>
        typeof(CoreWebView2Environment).Assembly.GetName().Version.ToString();
}

/// <summary>What the real control throws when no runtime is installed; the stand-in never throws it.</summary>
public sealed class WebView2RuntimeNotFoundException : Exception
{
}
