namespace GenshinImpactMonitor.UI;

/// <summary>
/// A drop-down list drawn in the theme. Items are drawn by hand: an <see cref="IHasComboIcon"/>
/// item's icon first, then a 6 px gap and the item's text, the layout SettingsForm measures combo
/// widths by. The frame and arrow are drawn over the system ones on every paint.
/// </summary>
public class ThemedComboBox : ComboBox
{
    const int WmPaint = 0x000F;

    public ThemedComboBox()
    {
        DrawMode = DrawMode.OwnerDrawFixed;
        DropDownStyle = ComboBoxStyle.DropDownList;
        FlatStyle = FlatStyle.Flat;
        ItemHeight = Font.Height + 4;
        RefreshChrome();
    }

    /// <summary>Takes the theme's current colours and repaints the closed box at once.</summary>
    public void RefreshChrome()
    {
        BackColor = Theme.BgInput;
        ForeColor = Theme.TextPrimary;
        Invalidate();
        Update();
    }

    protected override void OnFontChanged(EventArgs e)
    {
        base.OnFontChanged(e);
        ItemHeight = Font.Height + 4;
    }

    protected override void OnDrawItem(DrawItemEventArgs e)
    {
        var g = e.Graphics;
        bool highlighted = (e.State & DrawItemState.Selected) != 0 && (e.State & DrawItemState.ComboBoxEdit) == 0;
        using (var back = new SolidBrush(Theme.BgInput))
            g.FillRectangle(back, e.Bounds);
        if (highlighted)
        {
            using var hover = new SolidBrush(Color.FromArgb(48, Theme.AccentGold));
            g.FillRectangle(hover, e.Bounds);
        }
        if (e.Index < 0 || e.Index >= Items.Count) return;

        object item = Items[e.Index];
        int x = e.Bounds.X + 4;
        if (item is IHasComboIcon { Icon: { } icon })
        {
            g.DrawImage(icon, x, e.Bounds.Y + (e.Bounds.Height - icon.Height) / 2, icon.Width, icon.Height);
            x += icon.Width + 6;
        }

        var textRect = new Rectangle(x, e.Bounds.Y, e.Bounds.Right - x, e.Bounds.Height);
        TextRenderer.DrawText(g, GetItemText(item), Font, textRect, Enabled ? Theme.TextPrimary : Theme.TextMuted,
            TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
    }

    protected override void WndProc(ref Message m)
    {
        base.WndProc(ref m);
        if (m.Msg == WmPaint && IsHandleCreated) DrawChrome();
    }

    /// <summary>
    /// The frame, gold while focused or open, and the arrow button in the input colour with a
    /// chevron, painted over what the system drew.
    /// </summary>
    void DrawChrome()
    {
        using var g = Graphics.FromHwnd(Handle);
        int buttonWidth = SystemInformation.VerticalScrollBarWidth;
        var button = new Rectangle(Width - buttonWidth - 1, 1, buttonWidth, Height - 2);
        using (var fill = new SolidBrush(Theme.BgInput))
            g.FillRectangle(fill, button);
        using (var frame = new Pen(Focused || DroppedDown ? Theme.AccentGold : Theme.BorderSubtle, 1f))
            g.DrawRectangle(frame, 0, 0, Width - 1, Height - 1);

        int cx = button.X + button.Width / 2;
        int cy = button.Y + button.Height / 2;
        using var chevron = new Pen(Enabled ? Theme.TextSecondary : Theme.TextMuted, 1.5f);
        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        g.DrawLines(chevron, [new Point(cx - 4, cy - 2), new Point(cx, cy + 2), new Point(cx + 4, cy - 2)]);
    }
}
