// Stand-in for the WebView2 browser control for runs off Windows: shows the address, renders no page.
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms;

/// <summary>
/// The browser control. It renders no pages: it fills itself with DefaultBackgroundColor and
/// shows the address it is on as text in its ForeColor.
/// </summary>
public class WebView2 : Control
{
    public WebView2()
    {
        SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
    }

    /// <summary>Null until EnsureCoreWebView2Async has run.</summary>
    public CoreWebView2? CoreWebView2 { get; private set; }

    public Color DefaultBackgroundColor
    {
        get => BackColor;
        set => BackColor = value;
    }

    /// <summary>Creates CoreWebView2 on the first call; later calls keep it.</summary>
    public Task EnsureCoreWebView2Async(CoreWebView2Environment environment)
    {
        CoreWebView2 ??= new CoreWebView2(Invalidate);
        return Task.CompletedTask;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        if (CoreWebView2 is null) return;
        TextRenderer.DrawText(e.Graphics, CoreWebView2.Source, Font, ClientRectangle, ForeColor,
            TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing) CoreWebView2?.Stop();
        base.Dispose(disposing);
    }
}
