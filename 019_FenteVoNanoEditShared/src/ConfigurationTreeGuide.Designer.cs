namespace FenteVo.NanoEdit.Shared
{
	partial class ConfigurationTreeGuide
	{
		/// <summary>Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.itemsListView = new System.Windows.Forms.ListView();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// itemsListView
			// 
			this.itemsListView.Activation = System.Windows.Forms.ItemActivation.OneClick;
			this.itemsListView.BackColor = System.Drawing.SystemColors.Control;
			this.itemsListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.itemsListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.itemsListView.HoverSelection = true;
			this.itemsListView.LargeImageList = this.imageList;
			this.itemsListView.Location = new System.Drawing.Point(0, 0);
			this.itemsListView.MultiSelect = false;
			this.itemsListView.Name = "itemsListView";
			this.itemsListView.ShowItemToolTips = true;
			this.itemsListView.Size = new System.Drawing.Size(431, 284);
			this.itemsListView.TabIndex = 0;
			this.itemsListView.UseCompatibleStateImageBehavior = false;
			this.itemsListView.View = System.Windows.Forms.View.Tile;
			this.itemsListView.Click += new System.EventHandler(this.itemsListView_Click);
			this.itemsListView.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.itemsListView_HelpRequested);
			this.itemsListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.itemsListView_KeyDown);
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList.ImageSize = new System.Drawing.Size(52, 32);
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// ConfigurationTreeGuide
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.itemsListView);
			this.Name = "ConfigurationTreeGuide";
			this.Size = new System.Drawing.Size(431, 284);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.ListView itemsListView;
		private System.Windows.Forms.ImageList imageList;
	}
}
