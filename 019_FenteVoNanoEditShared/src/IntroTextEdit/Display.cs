/*
 * Emulates a controller's dot-matrix screen as a WinForms control. Text lines in Lines are drawn
 * glyph by glyph from a ControllerFont onto an offscreen bitmap, and OnPaint stretches that bitmap
 * by the factor stored in ScaleControl. Changes to Lines raise Update, and lines_Update
 * invalidates only the area from the changed line downward. While BeginUpdate has set _updating,
 * these repaints are skipped until EndUpdate. PixelSize and Resolution together set the control
 * size through UpdateSize.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FenteVo.NanoEdit.Shared.IntroTextEdit
{
    public sealed class Display : Control
    {
        #region Nested Types
        public enum LineAlign
        {
            Center,
            Left,
            Right
        }

        /// <summary>
        /// One text row plus its alignment. Equality compares both Text and Align, so two separate
        /// lines with the same text and alignment count as equal.
        /// </summary>
        public class Line
        {
            public Line(string text, LineAlign align)
            {
                Text = text;
                Align = align;
            }

            public Line() : this("", LineAlign.Left) { }

            public override bool Equals(object obj)
            {
                var other = (Line)obj;
                if (Text.Equals(other.Text))
                    return Align.Equals(other.Align);
                return false;
            }

            /// <summary>
            /// A constant hash keeps lines that compare equal hashing equal.
            /// </summary>
            public override int GetHashCode()
            {
                return 0;
            }

            public String Text { get; set; }
            public LineAlign Align { get; set; }
        }

        /// <summary>
        /// A list of lines that raises Update after Add, AddRange and Remove. These methods hide
        /// the base members with new, so they fire only when called through a LineCollection
        /// reference.
        /// </summary>
        public class LineCollection : List<Line>
        {
            public new void Add(Line item)
            {
                base.Add(item);
                // IndexOf uses Line.Equals, so if an equal line exists earlier in the list, its
                // earlier index is reported and more of the display is repainted.
                DoUpdate(IndexOf(item));
            }

            public new void AddRange(IEnumerable<Line> collection)
            {
                base.AddRange(collection);
                // -1 marks "many lines changed"; it leads to a full repaint.
                DoUpdate(-1);
            }

            public new bool Remove(Line item)
            {
                // The index is taken before removal because the item is gone afterwards; a missing
                // item yields -1, which leads to a full repaint.
                int index = IndexOf(item);
                bool result = base.Remove(item);
                DoUpdate(index);
                return result;
            }

            public delegate void LineChangedEventHandler(object sender, LineChangedEventArgs e);
            public event LineChangedEventHandler Update;

            private void DoUpdate(int index)
            {
                if (Update != null)
                    Update(this, new LineChangedEventArgs(index));
            }
        }
        #endregion

        #region Private Variables
        private ControllerFont _font;
        /// <summary>
        /// When true, lines_Update skips invalidation until EndUpdate.
        /// </summary>
        private bool _updating;
        private Color _displayColor;
        private Color _displayFontColor;
        private int _pixelSize;
        private Size _resolution;
        private LineCollection _lines;
        /// <summary>
        /// Factor last passed to ScaleControl; OnPaint multiplies the client size by it when
        /// drawing.
        /// </summary>
        private System.Drawing.SizeF _scaleFactor = new System.Drawing.SizeF(1, 1);
        #endregion

        #region Private Methodes
        /// <summary>
        /// The size is one dot short of Resolution in each direction: 128×64 with PixelSize 2 gives
        /// 254×126.
        /// </summary>
        private void UpdateSize()
        {
            Width = (Resolution.Width - 1) * PixelSize;
            Height = (Resolution.Height - 1) * PixelSize;
        }
        #endregion

        public Display()
        {
            _lines = new LineCollection();
            _lines.Update += new LineCollection.LineChangedEventHandler(lines_Update);
            InitializeComponent();

            DoubleBuffered = true;
            // The backing fields are set directly and UpdateSize is applied once, instead of going
            // through the properties, which each resize the control.
            _pixelSize = 2;
            _resolution.Width = 128;
            _resolution.Height = 64;
            UpdateSize();

            DisplayFontColor = Color.White;
            DisplayColor = Color.SteelBlue;

            _font = new ControllerFont();
        }

        #region Protected methodes
        protected override void ScaleControl(System.Drawing.SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            _scaleFactor = factor;
            Invalidate();
        }
        #endregion

        #region Private Event Handlers
        private void lines_Update(object sender, LineChangedEventArgs e)
        {
            if (_updating)
                return;

            // The lines below a changed one shift, so the invalid area runs from the changed
            // line's top to the bottom. For example, index 2 at PixelSize 2 starts at y = 8 × 2 ×
            // 2 = 32.
            if (e.Index < 0)
                Invalidate();
            else
                Invalidate(Rectangle.FromLTRB(0, GetLineRect(e.Index).Y, Width, Height));
        }
        #endregion

        public void BeginUpdate()
        {
            _updating = true;
        }

        public void EndUpdate()
        {
            _updating = false;
            // Refresh repaints at once, covering every change made while updates were suspended.
            this.Refresh();
        }

        private Rectangle GetLineRect(int line)
        {
            // Rows are in control pixels based on PixelSize only; the scale factor is not applied
            // here.
            int y = ControllerChar.Height * _pixelSize * line;
            return new Rectangle(0, y, Width, ControllerChar.Height * _pixelSize);
        }

        private void PaintChar(Graphics graphics, int charNumber, int x, int y)
        {
            // Codes beyond the font fall back to glyph 0.
            if (charNumber >= _font.Count)
                charNumber = 0;

            ControllerChar ch = _font[charNumber];

            Bitmap bitmap = ch.GetBitmap(DisplayFontColor, PixelSize);
            // x and y are in display dots, so they are multiplied by PixelSize; a glyph bitmap is
            // created and disposed for each character.
            graphics.DrawImageUnscaled(bitmap, x * PixelSize, y * PixelSize);
            bitmap.Dispose();
        }

        private void PaintChar(Graphics graphics, char ch, int x, int y)
        {
            // The character's numeric code is used directly as the glyph index.
            PaintChar(graphics, (int)ch, x, y);
        }

        private void PaintTextLine(Graphics graphic, String text, int line, LineAlign align)
        {
            int x;
            // Positions here are in display dots; each line sits one glyph height, 8 dots, below
            // the previous one.
            int y = ControllerChar.Height * line;

            switch (align)
            {
                case LineAlign.Left:
                    x = 0;
                    break;

                case LineAlign.Center:
                    // For 4 characters on a 128-dot width: (128 − 24) / 2 = 52. Text wider than
                    // the display gives a negative start and runs off both sides.
                    x = (Resolution.Width - ControllerChar.Width * text.Length) / 2;
                    break;

                case LineAlign.Right:
                    // For 4 characters: 128 − 24 − 1 = 103.
                    x = Resolution.Width - ControllerChar.Width * text.Length - 1;
                    break;

                default:
                    x = 0;
                    break;
            }

            foreach (char ch in text)
            {
                PaintChar(graphic, ch, x, y);
                x += ControllerChar.Width;
            }
        }
        #region Overriden methodes
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            Rectangle rect = ClientRectangle;
            // The background rectangle is the client area scaled by _scaleFactor, and the text
            // image is later stretched into this same rectangle.
            rect.Width = (int)Math.Round(ClientRectangle.Width * _scaleFactor.Width);
            rect.Height = (int)Math.Round(ClientRectangle.Height * _scaleFactor.Height);
            Brush br = new SolidBrush(DisplayColor);
            pe.Graphics.FillRectangle(br, rect);
            br.Dispose();

            // Text is first drawn unscaled into an offscreen image of client size.
            Image img = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
            Graphics graphic = Graphics.FromImage(img);

            // If we are in design mode and there are no test in lines array
            // write all characters from the font file
            if (GetService(typeof(System.ComponentModel.Design.IDesignerHost)) != null
                && Lines.Count == 0)
            {
                // The design-time preview lays out every glyph at 21 per row, because x resets
                // once it passes 20.
                int x = 0;
                int y = 0;
                foreach (ControllerChar ch in _font)
                {
                    PaintChar(graphic, _font.IndexOf(ch), ControllerChar.Width * (x++), ControllerChar.Height * y);
                    if (x > 20)
                    {
                        x = 0;
                        y++;
                    }
                }
            }
            else
            {
                // Each entry in Lines takes the next row regardless of its content, so row n
                // starts at dot 8n.
                int row = 0;
                foreach (var line in Lines)
                {
                    PaintTextLine(graphic, line.Text, row++, line.Align);
                }
            }
            // Stretches the offscreen image from client size to the scaled rectangle.
            pe.Graphics.DrawImage(img, rect, new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
            graphic.Dispose();
            img.Dispose();
        }
        #endregion

        #region Public properties
        [DefaultValue(typeof(Color), "SteelBlue")]
        [Description("Color of controller display")]
        [Category("Display")]
        public Color DisplayColor
        {
            get { return _displayColor; }
            set
            {
                _displayColor = value;
                // Changing a colour repaints immediately.
                this.Refresh();
            }
        }

        [DefaultValue(typeof(Color), "White")]
        [Description("Color of controller font")]
        [Category("Display")]
        public Color DisplayFontColor
        {
            get { return _displayFontColor; }
            set
            {
                _displayFontColor = value;
                this.Refresh();
            }
        }

        [DefaultValue(2)]
        [Description("Controller pixel size on PC screen")]
        [Category("Display")]
        public int PixelSize
        {
            get { return _pixelSize; }
            set
            {
                // Zero or negative sizes become 1.
                if (value <= 0)
                    value = 1;

                _pixelSize = value;
                // A new pixel size resizes the control via UpdateSize.
                UpdateSize();
            }
        }

        [DefaultValue(typeof(Size), "128, 64")]
        [Description("Display resolution")]
        [Category("Display")]
        public Size Resolution
        {
            get { return _resolution; }
            set
            {
                _resolution = value;
                // A new resolution resizes the control via UpdateSize.
                UpdateSize();
            }
        }

        /// <summary>
        /// Content serialization makes the designer store the lines themselves, adding them to this
        /// read-only collection.
        /// </summary>
        [Description("Lines displayed on control")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Display")]
        public LineCollection Lines
        {
            get { return _lines; }
        }
        #endregion

        #region "Designer generated code"
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
     }
}
