namespace FenteVo.NanoEdit.Shared
{
	partial class SetpointsGroup
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.PictureBox pictogramPictureBox;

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

		private void InitializeComponent()
		{
			this.pictogramPictureBox = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictogramPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// pictogramPictureBox
			// 
			this.pictogramPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.pictogramPictureBox.Location = new System.Drawing.Point(90, 90);
			this.pictogramPictureBox.Name = "pictogramPictureBox";
			this.pictogramPictureBox.Size = new System.Drawing.Size(100, 100);
			this.pictogramPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictogramPictureBox.TabIndex = 0;
			this.pictogramPictureBox.TabStop = false;
			// 
			// SetpointsGroup
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScroll = true;
			this.Controls.Add(this.pictogramPictureBox);
			this.Name = "SetpointsGroup";
			this.Size = new System.Drawing.Size(200, 200);
			((System.ComponentModel.ISupportInitialize)(this.pictogramPictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
