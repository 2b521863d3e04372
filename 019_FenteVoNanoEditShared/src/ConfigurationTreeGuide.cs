using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FenteVo.NanoEdit.Configuration;
using FenteVo.ExternalUserTexts;
using System.Drawing;
using System.ComponentModel;

namespace FenteVo.NanoEdit.Shared
{
	/// <summary>Presents guide with subitems of currently selected tree node.
	/// </summary>
	public partial class ConfigurationTreeGuide : UserControl, IArchiveControl, IExternalTextsControl
	{
		private TreeNode _node;
		private InteliNanoArchive _archive;
		private Dictionary<int, int> _imageIndices = new Dictionary<int, int>();
		private Image _backgroundImage;
		private LocalIconsDatabase _localIcons;

		#region Creator

		public ConfigurationTreeGuide()
		{
			InitializeComponent();
		}

		#endregion




		#region Properties

		public void UpdateTexts(UserTextsXml userTexts)
		{
		}

		/// <summary>Gets or sets node for guiding directions.
		/// </summary>
		public TreeNode Node
		{
			get { return _node; }
			set
			{
				_node = value;
				Init();
			}
		}

		/// <summary>Gets or sets interface for configuration definition file.
		/// </summary>
		public InteliNanoArchive Archive
		{
			get { return _archive; }
			set
			{
				_archive = value;
				Init();
			}
		}

		/// <summary>Gets of sets background image.
		/// Can be null.
		/// </summary>
		public override Image BackgroundImage
		{
			get => _backgroundImage;
			set
			{
				// The original is kept so a later BackColor change can compose again from it
				// rather than from the copy that already has a colour baked in.
				_backgroundImage = value;
				this.itemsListView.BackgroundImage = this.PrepareBackgroundImage(value, this.BackColor, 255);
			}
		}

		/// <summary>Gets ot sets backgroun color.
		/// </summary>
		public override Color BackColor
		{
			get { return this.itemsListView.BackColor; }
			set
			{
				// Color.Empty is ignored and the current colour stays. Otherwise the background
				// image is composed again, because the old colour is baked into it.
				if (value != Color.Empty)
				{
					this.itemsListView.BackColor = value;
					this.itemsListView.BackgroundImage = this.PrepareBackgroundImage(this.BackgroundImage, this.BackColor, 255);
				}
			}
		}

		/// <summary>Gets ot sets local icons database.
		/// Can be null.
		/// </summary>
		public LocalIconsDatabase LocalIcons
		{
			get { return _localIcons; }
			set 
			{ 
				_localIcons = value;
				Init();
			}
		}

		#endregion




		#region Private Methods

		private void DisplayItem(ListViewItem listViewItem)
		{
			if (ItemSelected != null)
			{
				// The event carries the tree node's Tag, not the TreeNode itself.
				ItemSelected(this, new ConfigurationTreeSelectNodeEventArgs(((TreeNode)listViewItem.Tag).Tag));
			}
		}

		private void Init()
		{
			// Node, Archive and LocalIcons each call this, so nothing is built until both Archive
			// and Node are set. After that, every change rebuilds the images and items.
			if ((Archive == null) || (Node == null)) return;

			// Create image list.
			InitImageList();

			itemsListView.Items.Clear();

			// Loop all tree node items.
			foreach (TreeNode nodeItem in Node.Nodes)
			{
				ListViewItem newItem = itemsListView.Items.Add(nodeItem.Text);
				newItem.Tag = nodeItem;
				newItem.ToolTipText = string.IsNullOrEmpty(nodeItem.ToolTipText) ? nodeItem.Text : nodeItem.ToolTipText;

				// Set icon.
				newItem.ImageIndex = GetImageIndex(nodeItem.Tag);
			}//for
		}

		private void InitImageList()
		{
			// Starts below any real size so the first icon sets both values. The cell ends up as
			// the largest width and largest height, even when they come from different icons. For
			// example, 48x32 and 32x40 give 48x40.
			var imageSize = new Size(-1, -1);

			foreach (var supportedIcon in this.Archive.Cfg.SubTables.SupportedIcons.Items)
			{
				imageSize.Width = Math.Max(imageSize.Width, supportedIcon.Image.Width);
				imageSize.Height = Math.Max(imageSize.Height, supportedIcon.Image.Height);
			}

			if (this.LocalIcons != null)
			{
				foreach (var icon in this.LocalIcons.ComputerOnly)
				{
					imageSize.Width = Math.Max(imageSize.Width, icon.Icon.Width);
					imageSize.Height = Math.Max(imageSize.Height, icon.Icon.Height);
				}
			}

			// Both are cleared together so that a code never maps to a stale position in the image
			// list.
			this.imageList.Images.Clear();
			this._imageIndices.Clear();

			// With no icons at all the current image size is kept.
			if (imageSize.Width > 0 && imageSize.Height > 0) this.imageList.ImageSize = imageSize;
			int imageIdex = 0;

			// Images and index entries are added in the same order, so each stored index is the
			// image's position. Dictionary.Add throws if a code repeats, across both icon sources.
			foreach (var supportedIcon in this.Archive.Cfg.SubTables.SupportedIcons.Items)
			{
				// Prepare image with center alignment and transparent background.
				Image paddedIcon = new Bitmap(imageSize.Width, imageSize.Height);
				Graphics g = Graphics.FromImage(paddedIcon);
				g.Clear(Color.Transparent);
				// Integer division puts an odd leftover pixel on the right or bottom. For example,
				// a 33-wide icon in a 48-wide cell is drawn at 7.
				g.DrawImage(supportedIcon.Image, (imageSize.Width - supportedIcon.Image.Width) / 2, (imageSize.Height - supportedIcon.Image.Height) / 2);
				g.Dispose();

				// Add image.
				this.imageList.Images.Add(paddedIcon);
				this._imageIndices.Add((int)supportedIcon.Code, imageIdex++);
			}

			// Add local icons Images
			if (this.LocalIcons != null)
			{
				foreach (var supportedIcon in this.LocalIcons.ComputerOnly)
				{
					// Prepare image with center alignment and transparent background.
					Image paddedIcon = new Bitmap(imageSize.Width, imageSize.Height);
					Graphics g = Graphics.FromImage(paddedIcon);
					g.Clear(Color.Transparent);
					g.DrawImage(supportedIcon.Icon, (imageSize.Width - supportedIcon.Icon.Width) / 2, (imageSize.Height - supportedIcon.Icon.Height) / 2);
					g.Dispose();

					// Add image.
					this.imageList.Images.Add(paddedIcon);
					this._imageIndices.Add(supportedIcon.Code, imageIdex++);
				}
			}
		}

		private int GetImageIndex(object nodeObject)
		{
			int imageIndex;

			var treeNode = nodeObject as BasicNode;
			if (treeNode != null && this._imageIndices.TryGetValue(treeNode.IconCode, out imageIndex)) return imageIndex;

			// -1 shows no image. This happens when the tag is not a BasicNode or its icon code is
			// unknown.
			return -1;
		}

		private Image PrepareBackgroundImage(Image image, Color backgroundColor, byte alpha = 255)
		{
			if (image == null) return null;

			// The colour is filled first and the image drawn over it, so transparent pixels show
			// the background colour.
			Bitmap newBitmap = new Bitmap(image);
			var graphics = Graphics.FromImage(newBitmap);
			Rectangle rect = new Rectangle(0, 0, image.Width, image.Height);
			graphics.FillRectangle(new SolidBrush(backgroundColor), rect);
			graphics.DrawImage(image, rect);
			graphics.Dispose();

			return newBitmap;
		}

		private void itemsListView_Click(object sender, EventArgs e)
		{
			if (itemsListView.SelectedItems.Count == 0) return;   // No item select.
			DisplayItem(itemsListView.SelectedItems[0]);
		}

		private void itemsListView_KeyDown(object sender, KeyEventArgs e)
		{
			if (itemsListView.SelectedItems.Count == 0) return;   // No item select.

			if (e.KeyCode == Keys.Return)
			{
				DisplayItem(itemsListView.SelectedItems[0]);
			}//if
		}

		private void itemsListView_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			if (itemsListView.SelectedItems.Count == 0) return;  // No item selected.

			bool isAppHelp;
			int topicId = ConfigurationTree.GetTopicId((TreeNode)(itemsListView.SelectedItems[0].Tag), out isAppHelp);
			Help.ShowHelp(this, isAppHelp ? NanoEditPaths.ApplicationHelp : NanoEditPaths.ControllerHelp, HelpNavigator.TopicId, ((Int32)topicId).ToString());
		}

		#endregion




		#region Public Events

		/// <summary>Delegate to handle event for item selection.
		/// </summary>
		/// <param name="sender">Referecne to iobject which generate this event.</param>
		/// <param name="e">Evetn parameters.</param>
		public delegate void SelectItemEventHandler(object sender, ConfigurationTreeSelectNodeEventArgs e);


		/// <summary>Occurs when user selected subitem of Node.
		/// </summary>
		[Description("Occurs when user selected subitem of Node")]
		public event SelectItemEventHandler ItemSelected;

		#endregion
	}
}
