/*
 * Edits a CfgIntroText through one text box per possible line, plus alignment buttons and a
 * preview. Setting IntroText fills the boxes while _initialization is raised, so those writes are
 * not treated as edits. Typing in a box, or pressing an alignment button, writes into the matching
 * line through Line(). Line() first adds empty centred lines until that index exists. Each edit
 * then calls Cfg.Change() and UpdateDisplay(), which rebuilds the preview from every line of the
 * text. _currentLine follows the box that last got focus, and UpdateTexts takes the captions from
 * the user texts, using each item's Name as its code.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FenteVo.ExternalUserTexts;
using FenteVo.NanoEdit.Configuration;

namespace FenteVo.NanoEdit.Shared.IntroTextEdit
{
    /// <summary>
    /// Editor of the intro text of the controller's display: one box a line (at most
    /// IntroTextLines.MaxLinesCount lines of IntroTextLine.MaxLineChars characters), the alignment
    /// of the current line or of all lines, and the display as the controller shows it beside the
    /// controller's picture. Every edit marks the configuration changed.
    /// </summary>
    public class IntroTextEdit : UserControl, IExternalTextsControl
    {
        /// <summary>
        /// Each button's Name holds its user-text code, and UpdateTexts reads it back as the key
        /// for the caption.
        /// </summary>
        private readonly ToolStrip _toolStrip = new ToolStrip();
        private readonly ToolStripButton _alignLeft = new ToolStripButton();
        private readonly ToolStripButton _alignCenter = new ToolStripButton();
        private readonly ToolStripButton _alignRight = new ToolStripButton();
        /// <summary>
        /// Toggles on each click; while it is checked, Align sets every line instead of only the
        /// current one.
        /// </summary>
        private readonly ToolStripButton _allLines = new ToolStripButton();
        private readonly Display _display = new Display();
        private readonly PictureBox _picture = new PictureBox();
        /// <summary>
        /// One box per line the text can hold; each box's Tag holds its index, which the event
        /// handlers use to find the line.
        /// </summary>
        private readonly TextBox[] _lineBoxes = new TextBox[IntroTextLines.MaxLinesCount];
        private CfgIntroText _introText;
        /// <summary>
        /// Index of the box that last got focus; it stays 0 until a box is entered, so an early
        /// alignment applies to the first line.
        /// </summary>
        private int _currentLine;
        /// <summary>
        /// True only while the IntroText setter writes the boxes, so lineBox_TextChanged neither
        /// adds lines nor marks the configuration changed.
        /// </summary>
        private bool _initialization;

        public IntroTextEdit()
        {
            _alignLeft.Name = ExternalTextCode.IntroEditToolStripAlignLeft;
            _alignCenter.Name = ExternalTextCode.IntroEditToolStripAlignCenter;
            _alignRight.Name = ExternalTextCode.IntroEditToolStripAlignRight;
            _allLines.Name = ExternalTextCode.IntroEditToolStripAlignMethodAllLines;
            _allLines.CheckOnClick = true;
            _alignLeft.Click += (sender, e) => Align(IntroTextLine.AlignType.Left);
            _alignCenter.Click += (sender, e) => Align(IntroTextLine.AlignType.Center);
            _alignRight.Click += (sender, e) => Align(IntroTextLine.AlignType.Right);
            _toolStrip.Items.AddRange(new ToolStripItem[] { _alignLeft, _alignCenter, _alignRight, new ToolStripSeparator(), _allLines });

            TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
            FlowLayoutPanel lines = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, WrapContents = false };
            for (int index = 0; index < _lineBoxes.Length; index++)
            {
                // MaxLength stops typing beyond the line length the controller allows; Tag is read
                // back as an int by the Enter and TextChanged handlers.
                TextBox box = new TextBox { MaxLength = IntroTextLine.MaxLineChars, Width = 200, Tag = index };
                box.TextChanged += lineBox_TextChanged;
                // Typing goes to the box's own line by its Tag, but alignment uses the line
                // recorded here.
                box.Enter += (sender, e) => _currentLine = (int)((TextBox)sender).Tag;
                _lineBoxes[index] = box;
                lines.Controls.Add(box);
            }
            _display.Margin = new Padding(10);
            _picture.SizeMode = PictureBoxSizeMode.AutoSize;
            layout.Controls.Add(lines, 0, 0);
            layout.Controls.Add(_display, 1, 0);
            layout.Controls.Add(_picture, 1, 1);
            Controls.Add(layout);
            // Added after the filled layout, so the top-docked strip is laid out first and the
            // layout fills the space below it.
            Controls.Add(_toolStrip);
        }

        public Image ControllerPicture
        {
            get { return _picture.Image; }
            set { _picture.Image = value; }
        }

        public CfgIntroText IntroText
        {
            get { return _introText; }
            set
            {
                // A null text leaves the boxes empty and disabled. Lines beyond the text's count
                // show as empty boxes but are not added until they are edited or aligned.
                _introText = value;
                _initialization = true;
                try
                {
                    for (int index = 0; index < _lineBoxes.Length; index++)
                    {
                        // Example: a text of 2 lines fills boxes 0 and 1 and empties the others.
                        _lineBoxes[index].Text = value != null && index < value.Lines.Count ? value.Lines[index].Text : string.Empty;
                        _lineBoxes[index].Enabled = value != null;
                    }
                }
                finally
                {
                    _initialization = false;
                }
                // Called after the flag is cleared, so the preview shows the new text even though
                // no edit was recorded.
                UpdateDisplay();
            }
        }

        /// <summary>
        /// The line of the index, added with the lines before it when the text has fewer.
        /// </summary>
        private IntroTextLine Line(int index)
        {
            while (_introText.Lines.Count <= index)
            {
                _introText.Lines.Add(new IntroTextLine(string.Empty, IntroTextLine.AlignType.Center));
            }
            return _introText.Lines[index];
        }

        private void lineBox_TextChanged(object sender, EventArgs e)
        {
            // Skips the writes made by the IntroText setter and typing while no text is set.
            if (_initialization || _introText == null)
            {
                return;
            }
            TextBox box = (TextBox)sender;
            Line((int)box.Tag).Text = box.Text;
            _introText.Cfg.Change();
            UpdateDisplay();
        }

        private void Align(IntroTextLine.AlignType align)
        {
            if (_introText == null)
            {
                return;
            }
            // Goes over every box index, so Line() pads the text up to MaxLinesCount lines.
            if (_allLines.Checked)
            {
                for (int index = 0; index < _lineBoxes.Length; index++)
                {
                    Line(index).Align = align;
                }
            }
            else
            {
                Line(_currentLine).Align = align;
            }
            _introText.Cfg.Change();
            UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            _display.BeginUpdate();
            _display.Lines.Clear();
            if (_introText != null)
            {
                foreach (IntroTextLine line in _introText.Lines)
                {
                    // The alignment passes by its numeric value, so Display.LineAlign and
                    // IntroTextLine.AlignType must keep the same numbers for each alignment.
                    _display.Lines.Add(new Display.Line(line.Text, (Display.LineAlign)(int)line.Align));
                }
            }
            _display.EndUpdate();
        }

        public void UpdateTexts(UserTextsXml userTexts)
        {
            foreach (ToolStripItem item in _toolStrip.Items)
            {
                // Separators carry no text code, so they keep no caption.
                if (!(item is ToolStripSeparator))
                {
                    item.Text = userTexts.GetText(item.Name);
                }
            }
            foreach (TextBox box in _lineBoxes)
            {
                // Every box gets the same accessible description.
                box.AccessibleDescription = userTexts.GetText(ExternalTextCode.IntroEditTypeHere);
            }
        }
    }
}
