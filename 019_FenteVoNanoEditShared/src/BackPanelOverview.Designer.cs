namespace FenteVo.NanoEdit.Shared
{
	partial class BackPanelOverview
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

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
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			this.graphicBackPanel = new BackPanel.GraphicBackPanel();
			this.SuspendLayout();
			// 
			// graphicBackPanel
			// 
			this.graphicBackPanel.AutoScroll = true;
			this.graphicBackPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.graphicBackPanel.Location = new System.Drawing.Point(0, 0);
			this.graphicBackPanel.Name = "graphicBackPanel";
			this.graphicBackPanel.Size = new System.Drawing.Size(436, 226);
			this.graphicBackPanel.TabIndex = 0;
			this.graphicBackPanel.TerminalInitialization += new BackPanel.GraphicTerminalEventHandler(this.graphicBackPanel_TerminalInitialization);
			this.graphicBackPanel.PictogramClicked += new BackPanel.GraphicTerminalEventHandler(this.graphicBackPanel_PictogramClicked);
			this.graphicBackPanel.TerminalSelected += new BackPanel.GraphicTerminalEventHandler(this.graphicBackPanel_TerminalSelected);
			// 
			// BackPanelOverview
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.graphicBackPanel);
			this.Name = "BackPanelOverview";
			this.Size = new System.Drawing.Size(436, 226);
			this.ResumeLayout(false);
		}

		#endregion

		private BackPanel.GraphicBackPanel graphicBackPanel;
	}
}
