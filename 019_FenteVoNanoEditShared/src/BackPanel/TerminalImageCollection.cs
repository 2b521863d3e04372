/*
 * Holds a terminal's five state images in a fixed array, each property mapped to one slot: normal
 * 0, disabled 1, selected 2, selecting 3, other group 4. Clone copies every non-null image so the
 * copy can be turned with RotateFlip without touching the source, which is how GraphicTerminal
 * prepares its rotated images. The implicit conversion builds a collection from a
 * TerminalPicture's five images.
 */
using System.Drawing;

namespace FenteVo.NanoEdit.Shared.BackPanel
{

	// class TerminalImages
	// 
	// Trieda na uloz terminal image a vsetkych ich grafickych
	// konkretizaci
	// 
	// Methods:
	// Operator na konverzii z TerminalPicture
	// Clone - Klonovanie objektu
	// RotateFlip - Rotuje a preklapa vsetky obrazky
	// 
	// Properties:
	// TerminalImage - Terminalovy obrazok
	// TerminalImageDisabled - Terminalovy obrazok pre miznely
	//		stav
	// TerminalImageSelected - Terminalovy obrázok pre vyberovy
	//		stav
	// TerminalImageSelecting - Terminalovy obrazok pre vyber
	// Size - Velkost terminalovych obrazkov

	internal class TerminalImageCollection : System.ICloneable
	{
		// Methods
		public static implicit operator TerminalImageCollection (TerminalPicture terminalPicture)
		{
			// The images are assigned by reference, so the new collection shares them with the
			// TerminalPicture.
			return new TerminalImageCollection ()
			{
				TerminalImage = terminalPicture.Image,
				TerminalImageDisabled = terminalPicture.ImageDisabled,
				TerminalImageSelected = terminalPicture.ImageSelected,
				TerminalImageSelecting = terminalPicture.ImageSelecting,
				TerminalImageOtherGroup = terminalPicture.OtherGroup
			};
		}

		public object Clone ()
		{
			TerminalImageCollection terminalImages = new TerminalImageCollection ();
			if (TerminalImage != null)
			{
				terminalImages.TerminalImage =
					( Image ) TerminalImage.Clone ();
			}
			if (TerminalImageDisabled != null)
			{
				terminalImages.TerminalImageDisabled =
					( Image ) TerminalImageDisabled.Clone ();
			}
			if (TerminalImageSelected != null)
			{
				terminalImages.TerminalImageSelected =
					( Image ) TerminalImageSelected.Clone ();
			}
			if (TerminalImageSelecting != null)
			{
				terminalImages.TerminalImageSelecting =
					( Image ) TerminalImageSelecting.Clone ();
			}
			if (TerminalImageOtherGroup != null)
			{
				terminalImages.TerminalImageOtherGroup =
					( Image ) TerminalImageOtherGroup.Clone ();
			}
			return terminalImages;
		}

		public void RotateFlip (RotateFlipType rotateFlipType)
		{
			// Rotates each image in place; empty slots are skipped.
			foreach (Image image in images)
			{
				if (image != null)
				{
					image.RotateFlip (rotateFlipType);
				}
			}
		}

		public Image  TerminalImage
		{
			get
			{
				return images [0];
			}
			set
			{
				images [0] = value;
			}
		}

		public Image TerminalImageDisabled
		{
			get
			{
				return images [1];
			}
			set
			{
				images [1] = value;
			}
		}

		public Image TerminalImageSelected
		{
			get
			{
				return images [2];
			}
			set
			{
				images [2] = value;
			}
		}

		public Image TerminalImageSelecting
		{
			get
			{
				return images [3];
			}
			set
			{
				images [3] = value;
			}
		}


		public Image TerminalImageOtherGroup
		{
			get
			{
				return images [4];
			}
			set
			{
				images [4] = value;
			}
		}

		/// <summary>
		/// Size of the first non-null image in slot order, or 0×0 when all five are empty; the
		/// other images are not compared.
		/// </summary>
		public Size Size
		{
			get
			{
				foreach (Image image in images)
				{
					if (image != null)
					{
						return image.Size;
					}
				}
				return new Size ();
			}
		}

		// Variables
		private Image [] images = new Image [5];
	}
}
