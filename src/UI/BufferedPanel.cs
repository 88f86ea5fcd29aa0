namespace GenshinImpactMonitor.UI;

/// <summary>
/// A Panel painted through a back buffer, so pages and hand-drawn cards don't flicker, and
/// repainted whole on resize, so borders drawn at its edges follow its size.
/// </summary>
public class BufferedPanel : Panel
{
    public BufferedPanel()
    {
        SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
    }
}
