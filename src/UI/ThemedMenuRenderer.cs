using System.Drawing.Drawing2D;

namespace GenshinImpactMonitor.UI;

/// <summary>
/// Paints the tray menu and its submenus in the theme. The colour table reads Theme on every
/// paint, so a theme switch only needs the menu repainted.
/// </summary>
public sealed class ThemedMenuRenderer : ToolStripProfessionalRenderer
{
    public ThemedMenuRenderer() : base(new ThemedColorTable())
    {
        RoundedEdges = false;
    }

    /// <summary>
    /// Disabled items are muted. Text left at a system colour, as submenu items have, becomes the
    /// theme's primary text; a colour an item was given, such as the gold extra line, stays.
    /// </summary>
    protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
    {
        if (!e.Item.Enabled) e.TextColor = Theme.TextMuted;
        else if (e.TextColor.IsSystemColor) e.TextColor = Theme.TextPrimary;
        base.OnRenderItemText(e);
    }

    protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
    {
        e.ArrowColor = e.Item?.Enabled == false ? Theme.TextMuted : Theme.TextSecondary;
        base.OnRenderArrow(e);
    }

    /// <summary>
    /// A gold-tinted square behind the check; items without an image of their own get a gold tick
    /// in it, items with one (the language flags) keep their image over the tint.
    /// </summary>
    protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
    {
        var g = e.Graphics;
        var r = Rectangle.Inflate(e.ImageRectangle, 2, 2);
        using (var fill = new SolidBrush(Color.FromArgb(56, Theme.AccentGold)))
        using (var border = new Pen(Theme.AccentGold, 1f))
        {
            g.FillRectangle(fill, r);
            g.DrawRectangle(border, r.X, r.Y, r.Width - 1, r.Height - 1);
        }
        if (e.Item.Image != null) return;

        var mode = g.SmoothingMode;
        g.SmoothingMode = SmoothingMode.AntiAlias;
        using var tick = new Pen(Theme.AccentGold, 2f) { StartCap = LineCap.Round, EndCap = LineCap.Round };
        float x = r.X + r.Width / 2f, y = r.Y + r.Height / 2f;
        g.DrawLines(tick, [new PointF(x - 4, y), new PointF(x - 1, y + 3), new PointF(x + 4, y - 3)]);
        g.SmoothingMode = mode;
    }

    sealed class ThemedColorTable : ProfessionalColorTable
    {
        public ThemedColorTable() => UseSystemColors = false;

        public override Color ToolStripDropDownBackground => Theme.BgCard;
        public override Color ImageMarginGradientBegin => Theme.BgCard;
        public override Color ImageMarginGradientMiddle => Theme.BgCard;
        public override Color ImageMarginGradientEnd => Theme.BgCard;
        public override Color MenuBorder => Theme.BorderSubtle;
        public override Color MenuItemBorder => Theme.BorderSubtle;
        public override Color MenuItemSelected => Theme.BgCardHover;
        public override Color MenuItemSelectedGradientBegin => Theme.BgCardHover;
        public override Color MenuItemSelectedGradientEnd => Theme.BgCardHover;
        public override Color MenuItemPressedGradientBegin => Theme.BgCardHover;
        public override Color MenuItemPressedGradientMiddle => Theme.BgCardHover;
        public override Color MenuItemPressedGradientEnd => Theme.BgCardHover;
        public override Color SeparatorDark => Theme.BorderSubtle;
        public override Color SeparatorLight => Theme.BgCard;
    }
}
