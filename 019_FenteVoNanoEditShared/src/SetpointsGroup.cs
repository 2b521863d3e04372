using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using FenteVo.ExternalUserTexts;
using FenteVo.NanoEdit.Configuration;
using FenteVo.NanoEdit.Controls.Components;

namespace FenteVo.NanoEdit.Shared
{
	/// <summary>
	/// Control which displays group list of setpoints (config parameters).
	/// </summary>
	public partial class SetpointsGroup : UserControl, IExternalTextsControl
	{
		/// <summary>
		/// Occurs when configuration tree node visibility changed.
		/// </summary>
		[Description("Occurs when configuration tree node visibility changed.")]
		public event UpdateConfigurationTreeEventHandler UpdateConfigurationTree;

		#region Private attributes

		/// <summary>
		/// Show mask as it was when visibility was last applied. A different current mask means
		/// item visibility may have changed.
		/// </summary>
		private UInt16 _mask;
		private CfgGroupParameters _group = null;
		private SetpointEdits _edits;

		#endregion

		#region Private methods

		private void Init(CfgGroupParameters group)
		{
			_mask = group.Cfg.ShowMask.Mask;
			foreach (SetpointEdit item in Edits)
			{
				// Old edits are unhooked, removed and disposed before the group is rebuilt, so
				// repeated calls do not stack rows.
				item.AfterChange -= new SetpointEdit.SetpointEditChange(edit_AfterChange);
				item.PaintSetpointEditBackgroundImage -= edit_PaintSetpointEditBackgroundImage;
				item.MouseWheel -= new MouseEventHandler(edit_MouseWheel);
				Controls.Remove(item);
				// The edit that raised AfterChange is still in its own handler, so it is disposed
				// once that has returned.
				if (item.IsHandleCreated)
					item.BeginInvoke(new MethodInvoker(item.Dispose));
				else
					item.Dispose();
			}
			_edits.Clear();
			for (int i = 0; i < group.Items.Count; i++)
			{
				SetpointEdit edit = new SetpointEdit();
				edit.Dock = DockStyle.Top;
				edit.Parameter = group.Items[i].Parameter;
				edit.AfterChange += new SetpointEdit.SetpointEditChange(edit_AfterChange);
				edit.PaintSetpointEditBackgroundImage += edit_PaintSetpointEditBackgroundImage;
				Controls.Add(edit);
				Edits.Add(edit);
				// Top-docked controls lay out from the back of the z-order. Bringing each new edit
				// to the front therefore lists rows top to bottom in item order.
				edit.BringToFront();
				edit.Visible = group.Items[i].Visible;
				edit.MouseWheel += new MouseEventHandler(edit_MouseWheel);
			}
		}

		private void edit_MouseWheel(object sender, MouseEventArgs e)
		{
			this.OnMouseWheel(e);
		}

		private void edit_AfterChange(object sender, SetpointEditChangeArgs e)
		{
			// Edits and Items share indexes because Init builds the edits in item order.
			if (this._mask != this.Group.Cfg.ShowMask.Mask)
			{
				for (int i = 0; i < _group.Items.Count; i++)
				{
					this.Edits[i].Visible = this._group.Items[i].Visible;
				}
				this._mask = this.Group.Cfg.ShowMask.Mask;

				// Update configuration tree (group and subgroups), after this handler: the rebuild
				// replaces this view, which Mono's spin box still uses in its mouse handler, and the
				// rebuilt view is to show the values converted below.
				if (this.UpdateConfigurationTree != null)
				{
					this.BeginInvoke(this.UpdateConfigurationTree, this, new EventArgs());
				}
			}

			// A watched parameter can change other parameters, so the whole group is rebuilt.
			// Otherwise only the highlights are refreshed, since other limits can depend on the
			// changed value.
			if (ConfigurationManipulator.IsWatchedParameter(e.Parameter))
			{
				ConfigurationManipulator manipulator = new ConfigurationManipulator(e.Parameter.Cfg, DimensionsConvert);
				manipulator.WatchedParameterChanged(e.Parameter);
				Init(Group);
			}
			else
			{
				Edits.UpdateData();
			}
		}

		private void edit_PaintSetpointEditBackgroundImage(object sender, PaintEventArgs e)
		{
			if (!(sender is SetpointEdit) || this.pictogramPictureBox.Image == null) return;
			// The clip rectangle is mapped from edit coordinates to picture-box coordinates. Each
			// edit then draws the part of the pictogram behind it, and all rows together show one
			// picture.
			Rectangle tmp = (sender as SetpointEdit).RectangleToScreen(e.ClipRectangle);
			Rectangle r = this.pictogramPictureBox.RectangleToClient(tmp);
			e.Graphics.DrawImage(this.pictogramPictureBox.Image, e.ClipRectangle, r, GraphicsUnit.Pixel);
		}
		#endregion

		#region Protected methods

		/// <summary>
		/// Repaints background, when controll redraws itself and invalidates all controls.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
			if (Pictogram != null)
			{
				// Edits repaint their pictogram slices whenever the group background is repainted,
				// for example while scrolling.
				foreach (SetpointEdit edit in Edits)
				{
					edit.Invalidate();
				}
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Constructor of control. Initialize components
		/// </summary>

		public SetpointsGroup()
		{
			// The edit list is created before InitializeComponent, so Edits is never null after
			// construction.
			_edits = new SetpointEdits();
			InitializeComponent();
		}

		public void UpdateTexts(UserTextsXml userTexts)
		{
			foreach (SetpointEdit edit in Edits)
			{
				edit.UpdateTexts(userTexts);
			}
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets picture that is displayed on the back of the control.
		/// AutoSize is set to true so picture will be clipped.
		/// </summary>
		public Image Pictogram
		{
			get { return this.pictogramPictureBox.Image; }
			set { this.pictogramPictureBox.Image = value; }
		}

		/// <summary>
		/// Configuration group that will be displayed by this control.
		/// </summary>
		[DescriptionAttribute("Setpoints group editable in control")]
		public CfgGroupParameters Group
		{
			set
			{
				_group = value;
				Init(_group);
			}
			get
			{
				return _group;
			}
		}

		/// <summary>
		/// Dimension not displayable directly
		/// </summary>
		[Browsable(false)]
		public DimensionConvertXml DimensionsConvert { get; set; }

		/// <summary>
		/// Gets list of setpoint edit controls.
		/// </summary>
		[DescriptionAttribute("List of edit controls that allows change setpoint value in displayed group")]
		public SetpointEdits Edits
		{
			get { return _edits; }
		}
		#endregion

		#region Public class

		/// <summary>
		/// Represents the method that handles an configuration tree event.
		/// </summary>
		public delegate void UpdateConfigurationTreeEventHandler(object sender, EventArgs e);

		#endregion
	}
}
