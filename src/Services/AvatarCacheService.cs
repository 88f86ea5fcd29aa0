using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace GenshinImpactMonitor.Services;

/// <summary>
/// Images the dashboard draws from URLs: avatars, enemy and reward icons, banners. An image is
/// kept in memory once loaded; persisted ones are also kept on disk under the user's local app
/// data, so they show at once on the next start. Downloads go through
/// <see cref="HoYoLabBaseUrlHandler"/> like every request of the program.
/// </summary>
public static class AvatarCacheService
{
    static readonly HttpClient Http = new(new HoYoLabBaseUrlHandler()) { Timeout = TimeSpan.FromSeconds(30) };
    static readonly string DiskFolder = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GenshinImpactMonitor", "ImageCache");

    static readonly object Gate = new();
    static readonly Dictionary<string, Image> Memory = new(StringComparer.Ordinal);
    /// <summary>URLs being downloaded, so repaints while a download runs don't start another.</summary>
    static readonly HashSet<string> Pending = new(StringComparer.Ordinal);
    /// <summary>
    /// URLs whose download failed. They are not tried again on every repaint, only after
    /// ClearMemoryCache or Invalidate.
    /// </summary>
    static readonly HashSet<string> Failed = new(StringComparer.Ordinal);

    /// <summary>
    /// Returns the image from memory or, when <paramref name="persistToDisk"/>, from disk. Otherwise
    /// returns null and downloads it in the background; <paramref name="onLoaded"/> runs on that
    /// background thread once the image is in the cache, and not at all when the download fails.
    /// Icons that change with every season pass false so they are kept in memory only.
    /// </summary>
    public static Image? GetOrRequest(string? url, Action onLoaded, bool persistToDisk = true)
    {
        if (url is null || string.IsNullOrWhiteSpace(url)) return null;
        lock (Gate)
        {
            if (Memory.TryGetValue(url, out var cached)) return cached;
            if (Failed.Contains(url) || Pending.Contains(url)) return null;
        }

        var fromDisk = persistToDisk ? ReadFromDisk(url) : null;
        lock (Gate)
        {
            if (fromDisk != null)
            {
                Memory[url] = fromDisk;
                return fromDisk;
            }
            if (!Pending.Add(url)) return null;
        }
        _ = DownloadAsync(url, onLoaded, persistToDisk);
        return null;
    }

    /// <summary>
    /// Downloads the avatar again whatever is cached, replaces the memory and disk copies and then
    /// calls <paramref name="onLoaded"/>, so a picture changed on the server shows without a restart.
    /// </summary>
    public static void RefreshAvatarNow(string url, Action onLoaded)
    {
        if (string.IsNullOrWhiteSpace(url)) return;
        lock (Gate) Pending.Add(url);
        _ = DownloadAsync(url, onLoaded, persistToDisk: true);
    }

    /// <summary>Forgets an avatar URL that is no longer used: its memory entry and its file on disk.</summary>
    public static void Invalidate(string url)
    {
        lock (Gate)
        {
            Memory.Remove(url);
            Failed.Remove(url);
        }
        try { File.Delete(DiskPath(url)); } catch { }
    }

    /// <summary>
    /// Disposes and drops every image held in memory and forgets failed downloads; the disk copies
    /// stay. Called on the UI thread when nothing is painting from the cache.
    /// </summary>
    public static void ClearMemoryCache()
    {
        lock (Gate)
        {
            foreach (var image in Memory.Values) image.Dispose();
            Memory.Clear();
            Failed.Clear();
        }
    }

    /// <summary>
    /// A replaced image is not disposed here, because the UI thread may be drawing it; the
    /// collector frees it.
    /// </summary>
    static async Task DownloadAsync(string url, Action onLoaded, bool persistToDisk)
    {
        Image? image = null;
        try
        {
            var bytes = await Http.GetByteArrayAsync(url).ConfigureAwait(false);
            image = Decode(bytes);
            if (persistToDisk)
            {
                Directory.CreateDirectory(DiskFolder);
                File.WriteAllBytes(DiskPath(url), bytes);
            }
        }
        catch
        {
            // A failed download or an unwritable disk cache leaves what is already cached.
        }

        lock (Gate)
        {
            Pending.Remove(url);
            if (image == null)
            {
                Failed.Add(url);
                return;
            }
            Memory[url] = image;
        }
        onLoaded();
    }

    static Image? ReadFromDisk(string url)
    {
        try
        {
            var path = DiskPath(url);
            return File.Exists(path) ? Decode(File.ReadAllBytes(path)) : null;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Copies the decoded image into a bitmap of its own, because an image read from a stream
    /// needs that stream for as long as it lives.
    /// </summary>
    static Image Decode(byte[] bytes)
    {
        using var stream = new MemoryStream(bytes);
        using var decoded = Image.FromStream(stream);
        return new Bitmap(decoded);
    }

    static string DiskPath(string url)
    {
        using var sha = SHA1.Create();
        var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(url));
        return Path.Combine(DiskFolder, BitConverter.ToString(hash).Replace("-", "") + ".img");
    }
}
