/*
 * A WinForms control that draws one terminal image with an optional pictogram and a text label
 * beside it, turned to one of four orientations, and turns left clicks into selection or pictogram
 * events. Changes to images, text, text back color, pictogram size or orientation go through
 * ProcessImages, which clones the source images, renders the label into bitmaps and rotates them,
 * so OnPaint only lays out and draws prepared bitmaps. OnPaint also stores the pictogram, terminal
 * and text rectangles that OnMouseClick later hit-tests, so clicks follow the last painted layout.
 * The terminal image to show is picked at paint time from Enabled, Selected, MouseOver and
 * OtherGroup.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FenteVo.NanoEdit.Shared.BackPanel
{
	/// <summary>
	/// Carries the terminal an event concerns; unlike the two argument classes at the end of the
	/// file, it does not derive from EventArgs.
	/// </summary>
	public class GraphicTerminalEventArgs
	{
		public GraphicTerminalEventArgs(GraphicTerminal terminal)
		{
			Terminal = terminal;
		}

		public GraphicTerminal Terminal { get; private set; }
	}

	public class GraphicTerminal : Control
	{
		// Variables
		private TerminalImageCollection			terminalImages = new TerminalImageCollection();
		/// <summary>
		/// Rotated and scaled copies made by ProcessImages; OnPaint and GetTerminalToPresent read
		/// these, never the source fields.
		/// </summary>
		private TerminalImageCollection			terminalImagesToPresent;
		private BackPanelTerminal				backPanelterminal;
		private Image							pictogramToPresent;
		private Image							pictogram;
		private bool							pictogramEnabled;
		private int								pictogramPadding;
		/// <summary>
		/// Target size for the pictogram; Size is a struct, so the no-size case is Size.Empty,
		/// which ProcessImages tests with IsEmpty to keep the pictogram's own size.
		/// </summary>
		private Size							pictogramSize;
		private TerminalOrientation				orientation;
		private bool							selected;
		/// <summary>
		/// Underlined copy of the label, shown while the mouse is over the control.
		/// </summary>
		private Image							textToPresentSelecting;
		private Image							textToPresent;
		private int								textPadding;
		private bool							otherGroup;
		/// <summary>
		/// Transparent means no selection rectangle is drawn at all.
		/// </summary>
		private Color							selectingRectangleColor = Color.Transparent;
		private Color							textBackColor = Color.Transparent;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip1;

		// Methods
		public GraphicTerminal()
		{
			// Painting off-screen first avoids flicker on the frequent repaints caused by mouse
			// enter, leave and focus changes.
			DoubleBuffered = true;
			InitializeComponent();
			// Process images
			ProcessImages();
		}

		public GraphicTerminal(System.ComponentModel.IContainer	container)
		{
			// Registering with the container lets it dispose this control along with its other
			// components.
			container.Add(this);
			DoubleBuffered = true;
			InitializeComponent();
			// Process images
			ProcessImages();
		}

		public void Initialize(string text, Image pictogram, bool pictogramEnabled, bool otherGroup)
		{
			// Writing base.Text skips the overridden Text setter, so the images are rebuilt once,
			// by the ProcessImages call below, instead of twice.
			base.Text = text;
			this.pictogram = pictogram;
			this.pictogramEnabled = pictogramEnabled;
			this.otherGroup = otherGroup;
			ProcessImages();
			Invalidate();
		}

		/// <summary>
		/// Rebuilding from fresh clones on every call means a rotation is never applied twice,
		/// however often setters call this. The label is measured before the rotation step, so its
		/// width runs along the terminal's long axis, which GetAvailableRectForText accounts for by
		/// swapping sides for top and bottom orientations.
		/// </summary>
		private void ProcessImages()
		{
			// Helper variables
			StringFormat	stringFormat;

			// First clone images
			terminalImagesToPresent = null;
			if (terminalImages != null)
			{
				// Image.Clone copies the pixel data, so the in-place RotateFlip below changes only
				// these copies.
				terminalImagesToPresent = (TerminalImageCollection)terminalImages.Clone();
			}
			pictogramToPresent = null;
			if (pictogram != null && terminalImagesToPresent != null)
			{
				if (!PictogramSize.IsEmpty)
				{
					// The Bitmap(Image, Size) constructor scales the pictogram to PictogramSize.
					pictogramToPresent = new System.Drawing.Bitmap(pictogram, PictogramSize);
				}
				else
				{
					pictogramToPresent = (Image)pictogram.Clone();
				}
			}

			#region TEXT
			// Convert text to image and rotate
			if (Text == string.Empty)
			{
				textToPresent = null;
				textToPresentSelecting = null;
			}
			else
			{
				// Reading Handle below creates the window handle if it does not exist yet, which
				// the constructors reach through ProcessImages.
				Size		availableRectForText = GetAvailableRectForText();

				// Measure of the text
				Graphics	graphics = Graphics.FromHwnd(Handle);
				// Measuring against the available size wraps a long label into several lines, and
				// the returned height grows with them.
				SizeF		stringSizeF = graphics.MeasureString(
					Text,
					Font,
					availableRectForText);

				// Width is truncated and grown by one pixel while height is only truncated: a
				// measured 57.6 by 15.8 gives a 58 by 15 bitmap.
				textToPresent = new Bitmap((int)stringSizeF.Width + 1, (int)stringSizeF.Height, graphics);
				graphics.Dispose();

				// Draw text
				graphics = Graphics.FromImage(textToPresent);
				graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
				stringFormat = new StringFormat();
				// Vertical centering and LineLimit, which drops a line that would only partly fit,
				// apply to both label bitmaps.
				stringFormat.LineAlignment = StringAlignment.Center;
				stringFormat.FormatFlags = StringFormatFlags.LineLimit;
				if (TextBackColor != Color.Transparent)
				{
					graphics.FillRectangle(new SolidBrush(TextBackColor), new Rectangle(0, 0, textToPresent.Width, textToPresent.Height));
				}
				graphics.DrawString( // Draw the text
					Text,
					Font,
					new SolidBrush(ForeColor),
					new Rectangle(0, 0, textToPresent.Width, textToPresent.Height),
					stringFormat);
				graphics.Dispose();

				// Create copy of the text for selecting
				textToPresentSelecting = new Bitmap(textToPresent);
				graphics = Graphics.FromImage(textToPresentSelecting);
				graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
				if (TextBackColor != Color.Transparent)
				{
					graphics.FillRectangle(new SolidBrush(TextBackColor), new Rectangle(0, 0, textToPresentSelecting.Width, textToPresentSelecting.Height));
				}
				graphics.DrawString( // Draw the selecting text
					Text,
					new Font(Font, FontStyle.Underline),
					new SolidBrush(ForeColor),
					new Rectangle(0, 0, textToPresent.Width, textToPresent.Height),
					stringFormat);
				graphics.Dispose();
			}
			#endregion

			// Rotate according to orientation
			switch (Orientation)
			{
				// Source images are used unrotated for RoundRight. RoundBottom turns text and
				// pictogram 270 degrees clockwise so they read bottom to top and turns the
				// terminal images 90; RoundTop turns all three 270; RoundLeft turns only the
				// terminal images.
				case TerminalOrientation.RoundBottom:
					if (textToPresent != null)
					{
						textToPresent.RotateFlip(RotateFlipType.Rotate270FlipNone);
						textToPresentSelecting.RotateFlip(RotateFlipType.Rotate270FlipNone);
					}
					if (pictogramToPresent != null)
					{
						pictogramToPresent.RotateFlip(RotateFlipType.Rotate270FlipNone);
					}
					if (terminalImagesToPresent != null)
					{
						terminalImagesToPresent.RotateFlip(RotateFlipType.Rotate90FlipNone);
					}
					break;
				case TerminalOrientation.RoundLeft:
					if (terminalImagesToPresent != null)
					{
						terminalImagesToPresent.RotateFlip(RotateFlipType.Rotate180FlipNone);
					}
					break;
				case TerminalOrientation.RoundTop:
					if (textToPresent != null)
					{
						textToPresent.RotateFlip(RotateFlipType.Rotate270FlipNone);
						textToPresentSelecting.RotateFlip(RotateFlipType.Rotate270FlipNone);
					}
					if (pictogramToPresent != null)
					{
						pictogramToPresent.RotateFlip(RotateFlipType.Rotate270FlipNone);
					}
					if (terminalImagesToPresent != null)
					{
						terminalImagesToPresent.RotateFlip(RotateFlipType.Rotate270FlipNone);
					}
					break;
			}
			// Invalidating here makes every setter that calls ProcessImages repaint as well.
			Invalidate();
		}

		[Browsable(false)]
		public BackPanelTerminal BackPanelTerminal
		{
			get
			{
				return backPanelterminal;
			}
			// value must not be null, since its members are read at once. Fields are written
			// directly to avoid one rebuild per setter, but PictogramSize goes through its setter,
			// which rebuilds once with the old images; the ProcessImages call at the end rebuilds
			// with the new Picture.
			set
			{
				backPanelterminal = value;
				Location = value.Location;
				Size = value.Size;
				orientation = value.Orientation;
				selectingRectangleColor = value.RectangleColor;
				textBackColor = value.TextBackColor;
				PictogramSize = value.PictogramSize;
				pictogramPadding = value.PictogramPadding;
				textPadding = value.TextPadding;
				// Set the terminal images but don't process them
				terminalImages = (TerminalImageCollection)value.Picture;
				ProcessImages();
			}
		}

		[Description("The image of the terminal in nonselected state")]
		public Image TerminalImage
		{
			get
			{
				return terminalImages.TerminalImage;
			}
			// The source collection is edited in place, and ProcessImages re-clones it so the
			// shown copy follows the change.
			set
			{
				terminalImages.TerminalImage = value;
				ProcessImages();
			}
		}

		[Description("The image of the terminal in disabled state")]
		public Image TerminalImageDisabled
		{
			get
			{
				return terminalImages.TerminalImageDisabled;
			}
			set
			{
				terminalImages.TerminalImageDisabled = value;
				ProcessImages();
			}
		}

		[Description("The image of the terminal in selected state")]
		public Image TerminalImageSelected
		{
			get
			{
				return terminalImages.TerminalImageSelected;
			}
			set
			{
				terminalImages.TerminalImageSelected = value;
				ProcessImages();
			}
		}

		[Description("The image of the terminal in state of selecting")]
		public Image TerminalImageSelectign
		{
			get
			{
				return terminalImages.TerminalImageSelecting;
			}
			set
			{
				terminalImages.TerminalImageSelecting = value;
				ProcessImages();
			}
		}

		[Description("The image of the terminal inidicating different group")]
		public Image TerminalImageOtherGroup
		{
			get
			{
				return terminalImages.TerminalImageOtherGroup;
			}
			set
			{
				terminalImages.TerminalImageOtherGroup = value;
				ProcessImages();
			}
		}

		[Description("Pictogram associated with terminal")]
		public Image Pictogram
		{
			get
			{
				return pictogram;
			}
			set
			{
				pictogram = value;
				ProcessImages();
			}
		}

		[DefaultValue(0)]
		[Description("Distacne between terminal and pictogram")]
		public int PictogramPadding
		{
			get
			{
				return pictogramPadding;
			}
			// Only the paint layout is refreshed; the label bitmap, whose wrap width also
			// subtracts this padding, keeps its size until the next ProcessImages call.
			set
			{
				pictogramPadding = value;
				Invalidate();
			}
		}

		[Description("The size of the pictogram, when is null original size is used")]
		public Size PictogramSize
		{
			get
			{
				return pictogramSize;
			}
			set
			{
				pictogramSize = value;
				ProcessImages();
			}
		}

		[DefaultValue(TerminalOrientation.RoundRight)]
		[Description("Defines terminal rotation - position of the round side of terminal")]
		public TerminalOrientation Orientation
		{
			get
			{
				return orientation;
			}
			set
			{
				orientation = value;
				ProcessImages();
			}
		}

		public bool Selected
		{
			get
			{
				return selected;
			}
			// When focus can be taken, selecting also moves focus to the terminal; the flag is set
			// either way, without raising TerminalSelected.
			set
			{
				if (value && CanFocus)
				{
					Focus();
				}
				selected = value;
				Invalidate();
			}
		}

		[DefaultValue(typeof(Color), "Transparent")]
		[Description("The color of the rectangle indicating focus or seleting")]
		public Color SelectingRectangleColor
		{
			get
			{
				return selectingRectangleColor;
			}
			set
			{
				selectingRectangleColor = value;
				Invalidate();
			}
		}

		public override string Text
		{
			get
			{
				return base.Text;
			}
			// Each text change re-measures and re-renders both label bitmaps; an empty string
			// removes the label.
			set
			{
				base.Text = value;
				ProcessImages();
			}
		}

		[DefaultValue(typeof(Color), "Transparent")]
		[Description("The background color of the text")]
		public Color TextBackColor
		{
			get
			{
				return textBackColor;
			}
			// The back color is painted into the label bitmaps, so changing it rebuilds them.
			set
			{
				textBackColor = value;
				ProcessImages();
			}
		}

		[DefaultValue(0)]
		[Description("Distacne between pictogram and text")]
		public int TextPadding
		{
			get
			{
				return textPadding;
			}
			// Like PictogramPadding, this repaints without re-measuring the label.
			set
			{
				textPadding = value;
				Invalidate();
			}
		}

		/// <summary>
		/// These three rectangles are set by each OnPaint and read by OnMouseClick; before the
		/// first paint they are Rectangle.Empty.
		/// </summary>
		protected Rectangle PictogramRectangle
		{
			get; set;
		}

		protected Rectangle TerminalRectangle
		{
			get; set;
		}

		protected Rectangle TextRectangle
		{
			get; set;
		}

		/// <summary>
		/// True between MouseEnter and MouseLeave; it selects the hover image, the underlined label
		/// and the selection rectangle.
		/// </summary>
		protected bool MouseOver
		{
			get; set;
		}

		private void SetToolTipForTerminal()
		{
			if (MouseOver)
			{
				// The tip is set only when the text differs, so repeated entries do not register
				// the same text again.
				if (Text != toolTip1.GetToolTip(this))
				{
					toolTip1.SetToolTip(this, Text);
				}
			}
			else
			{
				toolTip1.Hide(this);
			}
		}

		/// <summary>
		/// Size of the image GetTerminalToPresent picks for the current state, or 0×0 when that
		/// slot is empty.
		/// </summary>
		private Size GetTerminalSize()
		{
			// Helper variables
			Image	terminal = GetTerminalToPresent();
			Size	size;

			size = new Size();
			if (terminal != null)
			{
				size = terminal.Size;
			}

			return size;
		}

		private Size GetPictogramSize()
		{
			// Helper variables
			Size	size;

			size = new Size();
			if (pictogramToPresent != null)
			{
				size = pictogramToPresent.Size;
			}

			return size;
		}

		/// <summary>
		/// Space left for the label. Example, RoundRight, 200×40 control, terminal 30 wide,
		/// PictogramPadding 2, pictogram 16 wide, TextPadding 4: width 200 − 32 − 20 = 148, height
		/// 40. For RoundTop or RoundBottom the control's sides are swapped first because the label
		/// is drawn horizontally and rotated afterwards. Negative results clamp to zero.
		/// </summary>
		private Size GetAvailableRectForText()
		{
			Size	availableRect = new Size(Width, Height);
			Size	terminalSize = GetTerminalSize();
			Size	pictogramSize = GetPictogramSize();

			if (orientation == TerminalOrientation.RoundBottom
				|| orientation == TerminalOrientation.RoundTop)
			{
				availableRect = new Size(Height, Width);
			}

			availableRect.Width -= terminalSize.Width + PictogramPadding;
			availableRect.Width -= pictogramSize.Width + TextPadding;
			if (availableRect.Width < 0)
			{
				availableRect.Width = 0;
			}
			if (availableRect.Height < 0)
			{
				availableRect.Height = 0;
			}
			return availableRect;
		}

		/// <summary>
		/// Focus changes repaint so state-dependent images and the rectangle are redrawn.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Processing base class
			base.OnPaint(e);

			// Helper variables
			Point	terminalPoint, textPoint, pictogramPoint;
			Image	terminalImage = GetTerminalToPresent();
			Size	terminalSize = new Size();
			Size	textSize = new Size();
			Size	pictogramSize = new Size();

			// Determine proper images to use
			// Determine proper images to use - set sizes
			if (terminalImage != null)
			{
				terminalSize = terminalImage.Size;
			}
			if (textToPresent != null)
			{
				textSize = textToPresent.Size;
			}
			if (pictogramToPresent != null)
			{
				pictogramSize = pictogramToPresent.Size;
			}

			// Determine points of images to draw
			// Determine points of images to draw - set points and derermine rectangles
			switch (Orientation)
			{
				// Terminal sits on the bottom edge, with pictogram and text stacked upward above
				// it, each centered on the terminal's width.
				case TerminalOrientation.RoundBottom:
					terminalPoint = new Point(0, this.Height - terminalSize.Height);
					pictogramPoint = new Point((terminalSize.Width - pictogramSize.Width) / 2, terminalPoint.Y - pictogramSize.Height - PictogramPadding);
					textPoint = new Point((terminalSize.Width - textSize.Width) / 2, pictogramPoint.Y - textSize.Height - TextPadding);
					break;
				case TerminalOrientation.RoundLeft:
					terminalPoint = new Point(0, 0);
					pictogramPoint = new Point(terminalSize.Width + PictogramPadding, (terminalSize.Height - pictogramSize.Height) / 2);
					textPoint = new Point(pictogramPoint.X + pictogramSize.Width + TextPadding, (terminalSize.Height - textSize.Height) / 2);
					break;
				case TerminalOrientation.RoundTop:
					terminalPoint = new Point(0, 0);
					pictogramPoint = new Point((terminalSize.Width - pictogramSize.Width) / 2, terminalSize.Height + PictogramPadding);
					textPoint = new Point((terminalSize.Width - textSize.Width) / 2, pictogramPoint.Y + pictogramSize.Height + TextPadding);
					break;
				// RoundRight example: 200-wide control, 30×40 terminal, 16×16 pictogram,
				// PictogramPadding 2, 100×20 text, TextPadding 4 put the terminal at (170,0), the
				// pictogram at (152,12) and the text at (48,10), each centered on the terminal's
				// height.
				default:
					terminalPoint = new Point(this.Width - terminalSize.Width, 0);
					pictogramPoint = new Point(terminalPoint.X - pictogramSize.Width - PictogramPadding, (terminalSize.Height - pictogramSize.Height) / 2);
					textPoint = new Point(pictogramPoint.X - textSize.Width - TextPadding, (terminalSize.Height - textSize.Height) / 2);
					break;
			}

			// Stored so that OnMouseClick hit-tests the pictogram against exactly what was drawn.
			PictogramRectangle = new Rectangle(pictogramPoint, pictogramSize);
			TerminalRectangle = new Rectangle(terminalPoint, terminalSize);
			TextRectangle = new Rectangle(textPoint, textSize);

			// Draw text
			if (textToPresent != null && !MouseOver)
			{
				// Exactly one label bitmap is drawn: the underlined one while hovering, the plain
				// one otherwise.
				e.Graphics.DrawImage(textToPresent, TextRectangle);
			}
			if (textToPresentSelecting != null && MouseOver)
			{
				e.Graphics.DrawImage(textToPresentSelecting, TextRectangle);
			}


			// Draw terminal background - terminal image already contains pictogram filling, so it doesn't have to be drawn
			if (terminalImage != null)
			{
				e.Graphics.DrawImage(terminalImage, TerminalRectangle);
			}

			// Draw pictogram
			if (pictogramToPresent != null)
			{
				// Drawn after the terminal so it stays visible where the two overlap.
				e.Graphics.DrawImage(pictogramToPresent, PictogramRectangle);
			}

			// Draw rectangle for carry off the has focus state
			if (Selected || MouseOver)
			{
				if (SelectingRectangleColor != Color.Transparent)
				{
					Rectangle	rectangle = this.ClientRectangle;
					// DrawRectangle covers width+1 by height+1 pixels, so shrinking by one keeps
					// the right and bottom edges inside the client area.
					rectangle.Width -= 1;
					rectangle.Height -= 1;

					e.Graphics.DrawRectangle(new Pen(SelectingRectangleColor), rectangle);
				}

			}
		}

		/// <summary>
		/// A PaintBackground subscriber replaces the standard background painting entirely; the
		/// base class paints only when no handler is attached.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			if (PaintBackground != null)
			{
				PaintBackground(this, pevent);
				return;
			}
			base.OnPaintBackground(pevent);
		}

		/// <summary>
		/// Left clicks only. A click inside the pictogram raises PictogramClick when the pictogram
		/// is enabled and then selects only if a handler set FireSelectedEvent; a click on a
		/// disabled pictogram does nothing. Clicks elsewhere, and every click before the first
		/// paint, focus and select.
		/// </summary>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (e.Button == MouseButtons.Left)
			{
				bool	hasBeenSelected = false;
				// Determine if has been pictogram clicked
				PictogramClickEventArgs	args = new PictogramClickEventArgs(this);
				if (PictogramRectangle != Rectangle.Empty)
				{
					if (PictogramRectangle.Contains(e.Location))
					{
						if (pictogramEnabled)
						{
							OnPictogramClick(args);
						}
						hasBeenSelected = true;
					}
				}
				if (!hasBeenSelected || args.FireSelectedEvent)
				{
					Focus();
					OnTerminalSelected(new TerminalSelectedEventArgs(this));
				}
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			MouseOver = true;
			SetToolTipForTerminal();
			Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			MouseOver = false;
			SetToolTipForTerminal();
			Invalidate();
		}

		/// <summary>
		/// Raises TerminalSelected only on the first selection of an enabled terminal; while
		/// selected stays true, further clicks do nothing until the Selected setter clears it. The
		/// field is written directly, so this neither moves focus nor repaints.
		/// </summary>
		protected virtual void OnTerminalSelected(TerminalSelectedEventArgs e)
		{
			if (Enabled && !Selected)
			{
				selected = true;
				if (TerminalSelected != null)
				{
					TerminalSelected(this, e);
				}
			}
		}

		protected virtual void OnPictogramClick(PictogramClickEventArgs e)
		{
			// A disabled control swallows pictogram clicks.
			if (PictogramClick != null && Enabled)
			{
				PictogramClick(this, e);
			}
		}

		[Description("Occurs when backgrond refresh is needed - only for transparency emulating")]
		public event PaintBackgroundEventHandler PaintBackground;

		[Description("Occurs when pictogram has been clicked")]
		public event PictogramClickEventHandler PictogramClick;

		[Description("Occurs when terminal was selected (got focus)")]
		public event TerminalSelectedEventHanldler TerminalSelected;

		[Description("Flag indicating that terminal is part of another group then currently edited one")]
		public bool OtherGroup
		{
			get
			{
				return otherGroup;
			}
			// Only a repaint is needed because GetTerminalToPresent picks the other-group image at
			// paint time.
			set
			{
				otherGroup = value;
				Invalidate();
			}
		}

		/// <summary>
		/// States are checked in priority order: disabled, selected, hovered, other group, normal.
		/// A disabled selected terminal shows the disabled image; a hovered other-group terminal
		/// shows the hover image.
		/// </summary>
		protected virtual Image GetTerminalToPresent()
		{
			if (!Enabled)
			{
				return terminalImagesToPresent.TerminalImageDisabled;
			}
			if (Selected)
			{
				return terminalImagesToPresent.TerminalImageSelected;
			}
			if (MouseOver)
			{
				return terminalImagesToPresent.TerminalImageSelecting;
			}
			if (OtherGroup)
			{
				return terminalImagesToPresent.TerminalImageOtherGroup;
			}
			return terminalImagesToPresent.TerminalImage;
		}

		protected override void Dispose(bool disposing)
		{
			// components owns the tooltip, so disposing it releases the tooltip too.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // GraphicTerminal
            // 
            this.ResumeLayout(false);

		}
	}

	public class TerminalSelectedEventArgs : EventArgs
	{
		public TerminalSelectedEventArgs(GraphicTerminal terminal)
		{
			Terminal = terminal;
		}

		public GraphicTerminal Terminal { get; private set; }
	}

	public class PictogramClickEventArgs : TerminalSelectedEventArgs
	{
		public PictogramClickEventArgs(GraphicTerminal terminal)
			: base(terminal)
		{
		}

		/// <summary>
		/// False by default, so a pictogram click leaves selection alone unless a PictogramClick
		/// handler sets this to true.
		/// </summary>
		public bool FireSelectedEvent { get; set; }
	}
}
