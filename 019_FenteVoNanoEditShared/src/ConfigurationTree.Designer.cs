namespace FenteVo.NanoEdit.Shared
{
	partial class ConfigurationTree
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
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

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.configurationTreeView = new System.Windows.Forms.TreeView();
			this.panelCaption = new FenteVo.NanoEdit.Shared.PanelCaption();
			this.SuspendLayout();
			// 
			// configurationTreeView
			// 
			this.configurationTreeView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.configurationTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.configurationTreeView.HideSelection = false;
			this.configurationTreeView.Location = new System.Drawing.Point(0, 25);
			this.configurationTreeView.Name = "configurationTreeView";
			this.configurationTreeView.ShowNodeToolTips = true;
			this.configurationTreeView.Size = new System.Drawing.Size(346, 409);
			this.configurationTreeView.TabIndex = 0;
			this.configurationTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.configurationTreeView_AfterSelect);
			this.configurationTreeView.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.configurationTreeView_HelpRequested);
			// 
			// panelCaption
			// 
			this.panelCaption.BackColor = System.Drawing.SystemColors.Control;
			this.panelCaption.Code = "netConfigTreeCaption";
			this.panelCaption.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelCaption.Location = new System.Drawing.Point(0, 0);
			this.panelCaption.Name = "panelCaption";
			this.panelCaption.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
			this.panelCaption.Size = new System.Drawing.Size(346, 25);
			this.panelCaption.TabIndex = 1;
			// 
			// ConfigurationTree
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.configurationTreeView);
			this.Controls.Add(this.panelCaption);
			this.Name = "ConfigurationTree";
			this.Size = new System.Drawing.Size(346, 434);
			this.ResumeLayout(false);

		}

		#endregion

		private PanelCaption panelCaption;

	}
}
