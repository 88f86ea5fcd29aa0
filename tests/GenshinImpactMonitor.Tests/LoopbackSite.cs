using System.Net;
using System.Net.Sockets;
using System.Text;
using GenshinImpactMonitor.Services;
using Xunit;

// HOYOLAB_BASE_URL is process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GenshinImpactMonitor.Tests;

/// <summary>
/// A loopback HTTP site for tests: answers each request with what <c>respond</c> returns for it
/// (status and body, JSON by default) and points HOYOLAB_BASE_URL at itself while it lives.
/// </summary>
public sealed class LoopbackSite : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly Func<HttpListenerRequest, string, (int Status, string Body)> _respond;
    public List<string> Requests { get; } = new();
    /// <summary>Headers added to every answer, e.g. ("Set-Cookie", "a=1; Path=/").</summary>
    public List<(string Name, string Value)> Headers { get; } = new();
    public string BaseUrl { get; }

    public LoopbackSite(Func<HttpListenerRequest, string, (int Status, string Body)> respond)
    {
        _respond = respond;
        BaseUrl = $"http://127.0.0.1:{FreePort()}";
        _listener.Prefixes.Add(BaseUrl + "/");
        _listener.Start();
        Environment.SetEnvironmentVariable(HoYoLabBaseUrlHandler.VariableName, BaseUrl);
        _ = Task.Run(LoopAsync);
    }

    /// <summary>Answers each path with the JSON mapped to it, or 404.</summary>
    public static LoopbackSite Json(Dictionary<string, string> byPath) =>
        new((request, _) => byPath.TryGetValue(request.Url.AbsolutePath, out var json) ? (200, json) : (404, ""));

    public static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private async Task LoopAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch { return; }

            using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
            var body = await reader.ReadToEndAsync();
            lock (Requests) Requests.Add(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery);
            var (status, text) = _respond(context.Request, body);
            var bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            foreach (var (name, value) in Headers) context.Response.AppendHeader(name, value);
            context.Response.ContentLength64 = bytes.Length;
            await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable(HoYoLabBaseUrlHandler.VariableName, null);
        try { _listener.Stop(); _listener.Close(); } catch { }
    }
}
