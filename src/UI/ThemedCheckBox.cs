/*
 * Draws a check box entirely in OnPaint: the parent's background, a rounded box whose fill and
 * border follow Checked, Enabled and hover or focus, a tick when checked, then the text. Hover is
 * not stored but worked out from the cursor position at paint time, so mouse enter and leave only
 * force a repaint.
 */
using System.Drawing.Drawing2D;

namespace GenshinImpactMonitor.UI;

/// <summary>
/// A CheckBox painted in the theme: a rounded box, gold with a tick when checked, and the text to
/// its right, muted while disabled. Colours are read at paint time.
/// </summary>
public class ThemedCheckBox : CheckBox
{
    const int BoxSize = 16;
    const int TextGap = 6;

    public ThemedCheckBox()
    {
        // With UserPaint, AllPaintingInWmPaint and double buffering, the base CheckBox draws
        // nothing and the whole control is painted in one buffered pass.
        SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        var g = e.Graphics;
        // Clearing to the parent's colour blends the control into its container. Without a parent,
        // the theme background is used.
        g.Clear(Parent?.BackColor ?? Theme.BgMain);
        g.SmoothingMode = SmoothingMode.AntiAlias;

        // The box is 15×15 at X = 1 and centred vertically. For example, Height 24 gives Y = (24 −
        // 16) / 2 = 4.
        var box = new Rectangle(1, (Height - BoxSize) / 2, BoxSize - 1, BoxSize - 1);
        // hot depends on focus or the live cursor position, which is why OnMouseEnter and
        // OnMouseLeave must invalidate.
        bool hot = Enabled && (Focused || ClientRectangle.Contains(PointToClient(MousePosition)));
        using (var path = UiGraphics.RoundedRect(box, 3))
        {
            using var fill = new SolidBrush(Checked ? (Enabled ? Theme.AccentGold : Theme.TextMuted) : Theme.BgInput);
            // A checked box has its border in the fill colour. An unchecked one gets a gold border
            // when hot and the subtle border otherwise.
            using var border = new Pen(Checked ? fill.Color : hot ? Theme.AccentGold : Theme.BorderSubtle, 1f);
            g.FillPath(fill, path);
            g.DrawPath(border, path);
        }

        if (Checked)
        {
            using var tick = new Pen(Theme.BgMain, 2f) { StartCap = LineCap.Round, EndCap = LineCap.Round, LineJoin = LineJoin.Round };
            g.DrawLines(tick,
            [
                new PointF(box.X + 3.5f, box.Y + 7.5f),
                new PointF(box.X + 6.5f, box.Y + 10.5f),
                new PointF(box.X + 11.5f, box.Y + 4.5f)
            ]);
        }

        // Text starts 22px in, after the box and gap, and is cut with an ellipsis. NoPrefix shows
        // "&" literally rather than as a mnemonic.
        var textRect = new Rectangle(BoxSize + TextGap, 0, Width - BoxSize - TextGap, Height);
        TextRenderer.DrawText(g, Text, Font, textRect, Enabled ? Theme.TextPrimary : Theme.TextMuted,
            TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
    }

    protected override void OnMouseEnter(EventArgs eventargs)
    {
        base.OnMouseEnter(eventargs);
        Invalidate();
    }

    protected override void OnMouseLeave(EventArgs eventargs)
    {
        base.OnMouseLeave(eventargs);
        Invalidate();
    }
}
