/*
 * Owner-draws a tool tip as a title line above a body text. Popup measures both with their own
 * fonts to size the window, and Draw paints them at the matching offsets, so the two handlers must
 * stay in step. A null or empty title takes no height, and the body then starts right at
 * TextPadding. The text drawn is always ToolTipText, not the caption stored per control by the
 * base SetToolTip.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FenteVo.NanoEdit.Controls.Components
{
    /// <summary>
    /// Tool tip with a bold title line above its text, drawn with the given fonts and padding.
    /// </summary>
    public class RichToolTip : ToolTip
    {
        public RichToolTip()
        {
            OwnerDraw = true;
            Popup += RichToolTip_Popup;
            Draw += RichToolTip_Draw;
        }

        public RichToolTip(IContainer container) : this()
        {
            // The container takes ownership, so the tip is disposed with the owner's components; a
            // null container throws here.
            container.Add(this);
        }

        public string ToolTipText { get; set; }

        public Font ToolTipTextFont { get; set; } = SystemFonts.DefaultFont;

        public Font ToolTipTitleFont { get; set; } = SystemFonts.DefaultFont;

        public int TextPadding { get; set; }

        /// <summary>
        /// Shows ToolTipTitle and ToolTipText for the control.
        /// </summary>
        public void SetToolTip(Control control)
        {
            SetToolTip(control, ToolTipText ?? string.Empty);
        }

        private Size TitleSize()
        {
            return string.IsNullOrEmpty(ToolTipTitle) ? Size.Empty : TextRenderer.MeasureText(ToolTipTitle, ToolTipTitleFont);
        }

        private void RichToolTip_Popup(object sender, PopupEventArgs e)
        {
            Size title = TitleSize();
            Size text = TextRenderer.MeasureText(ToolTipText ?? string.Empty, ToolTipTextFont);
            // Example: a title of 80×15, a text of 120×30 and TextPadding 4 give a 128×53 window
            // (the wider line plus 8, both heights plus 8).
            e.ToolTipSize = new Size(System.Math.Max(title.Width, text.Width) + 2 * TextPadding, title.Height + text.Height + 2 * TextPadding);
        }

        private void RichToolTip_Draw(object sender, DrawToolTipEventArgs e)
        {
            e.DrawBackground();
            e.DrawBorder();
            Size title = TitleSize();
            if (title.Height > 0)
            {
                TextRenderer.DrawText(e.Graphics, ToolTipTitle, ToolTipTitleFont, new Point(TextPadding, TextPadding), SystemColors.InfoText);
            }
            TextRenderer.DrawText(e.Graphics, ToolTipText ?? string.Empty, ToolTipTextFont, new Point(TextPadding, TextPadding + title.Height), SystemColors.InfoText);
        }
    }
}
