namespace FenteVo.NanoEdit.Shared
{
  partial class EcuConfiguration
  {
    private System.ComponentModel.IContainer components = null;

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
      this.typeListBox = new System.Windows.Forms.ListBox();
      this.ecuIsConfiguredCheckBox = new System.Windows.Forms.CheckBox();
      this.unknownEcuLabel = new System.Windows.Forms.Label();
      this.pictogramPictureBox = new System.Windows.Forms.PictureBox();
      this.groupBoxECUDescription = new System.Windows.Forms.GroupBox();
      this.descriptionRichTextBox = new System.Windows.Forms.RichTextBox();
      this.groupBoxECU = new System.Windows.Forms.GroupBox();
      this.toolTipECUType = new FenteVo.NanoEdit.Controls.Components.RichToolTip();
      ((System.ComponentModel.ISupportInitialize)(this.pictogramPictureBox)).BeginInit();
      this.groupBoxECUDescription.SuspendLayout();
      this.groupBoxECU.SuspendLayout();
      this.SuspendLayout();
      // 
      // typeListBox
      // 
      this.typeListBox.BackColor = System.Drawing.Color.White;
      this.typeListBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.typeListBox.Dock = System.Windows.Forms.DockStyle.Fill;
      this.typeListBox.FormattingEnabled = true;
      this.typeListBox.Location = new System.Drawing.Point(3, 16);
      this.typeListBox.Name = "typeListBox";
      this.typeListBox.Size = new System.Drawing.Size(624, 294);
      this.typeListBox.Sorted = true;
      this.typeListBox.TabIndex = 3;
      this.typeListBox.SelectedIndexChanged += new System.EventHandler(this.typeListBox_SelectedIndexChanged);
      this.typeListBox.MouseLeave += new System.EventHandler(this.typeListBox_MouseLeave);
      this.typeListBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.typeListBox_MouseMove);
      // 
      // ecuIsConfiguredCheckBox
      // 
      this.ecuIsConfiguredCheckBox.AutoSize = true;
      this.ecuIsConfiguredCheckBox.Location = new System.Drawing.Point(5, 8);
      this.ecuIsConfiguredCheckBox.Name = "ecuIsConfiguredCheckBox";
      this.ecuIsConfiguredCheckBox.Size = new System.Drawing.Size(111, 17);
      this.ecuIsConfiguredCheckBox.TabIndex = 5;
      this.ecuIsConfiguredCheckBox.Text = "ECU is configured";
      this.ecuIsConfiguredCheckBox.UseVisualStyleBackColor = false;
      this.ecuIsConfiguredCheckBox.CheckedChanged += new System.EventHandler(this.ConfiguredCheckBox_CheckedChanged);
      // 
      // unknownEcuLabel
      // 
      this.unknownEcuLabel.AutoSize = true;
      this.unknownEcuLabel.ForeColor = System.Drawing.Color.DarkRed;
      this.unknownEcuLabel.Location = new System.Drawing.Point(138, 9);
      this.unknownEcuLabel.Name = "unknownEcuLabel";
      this.unknownEcuLabel.Size = new System.Drawing.Size(82, 13);
      this.unknownEcuLabel.TabIndex = 6;
      this.unknownEcuLabel.Text = "(unknown ECU)";
      this.unknownEcuLabel.Visible = false;
      // 
      // pictogramPictureBox
      // 
      this.pictogramPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.pictogramPictureBox.Location = new System.Drawing.Point(575, 437);
      this.pictogramPictureBox.Name = "pictogramPictureBox";
      this.pictogramPictureBox.Size = new System.Drawing.Size(50, 50);
      this.pictogramPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
      this.pictogramPictureBox.TabIndex = 7;
      this.pictogramPictureBox.TabStop = false;
      // 
      // groupBoxECUDescription
      // 
      this.groupBoxECUDescription.BackColor = System.Drawing.Color.Transparent;
      this.groupBoxECUDescription.Controls.Add(this.descriptionRichTextBox);
      this.groupBoxECUDescription.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.groupBoxECUDescription.Location = new System.Drawing.Point(5, 357);
      this.groupBoxECUDescription.MinimumSize = new System.Drawing.Size(0, 140);
      this.groupBoxECUDescription.Name = "groupBoxECUDescription";
      this.groupBoxECUDescription.Padding = new System.Windows.Forms.Padding(10, 3, 3, 7);
      this.groupBoxECUDescription.Size = new System.Drawing.Size(630, 140);
      this.groupBoxECUDescription.TabIndex = 9;
      this.groupBoxECUDescription.TabStop = false;
      this.groupBoxECUDescription.Text = "Configured ECU description:";
      // 
      // descriptionRichTextBox
      // 
      this.descriptionRichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.descriptionRichTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
      this.descriptionRichTextBox.Location = new System.Drawing.Point(10, 16);
      this.descriptionRichTextBox.Name = "descriptionRichTextBox";
      this.descriptionRichTextBox.ReadOnly = true;
      this.descriptionRichTextBox.Size = new System.Drawing.Size(617, 117);
      this.descriptionRichTextBox.TabIndex = 0;
      this.descriptionRichTextBox.Text = "";
      // 
      // groupBoxECU
      // 
      this.groupBoxECU.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.groupBoxECU.BackColor = System.Drawing.Color.Transparent;
      this.groupBoxECU.Controls.Add(this.typeListBox);
      this.groupBoxECU.Location = new System.Drawing.Point(5, 31);
      this.groupBoxECU.Margin = new System.Windows.Forms.Padding(3, 3, 3, 10);
      this.groupBoxECU.Name = "groupBoxECU";
      this.groupBoxECU.Size = new System.Drawing.Size(630, 313);
      this.groupBoxECU.TabIndex = 10;
      this.groupBoxECU.TabStop = false;
      this.groupBoxECU.Text = "ECU Type";
      // 
      // toolTipECUType
      // 
      this.toolTipECUType.TextPadding = 3;
      this.toolTipECUType.ToolTipTextFont = new System.Drawing.Font("Segoe UI", 9F);
      this.toolTipECUType.ToolTipTitleFont = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
      // 
      // EcuConfiguration
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoScroll = true;
      this.BackColor = System.Drawing.SystemColors.Control;
      this.Controls.Add(this.groupBoxECU);
      this.Controls.Add(this.groupBoxECUDescription);
      this.Controls.Add(this.unknownEcuLabel);
      this.Controls.Add(this.ecuIsConfiguredCheckBox);
      this.Controls.Add(this.pictogramPictureBox);
      this.Name = "EcuConfiguration";
      this.Padding = new System.Windows.Forms.Padding(5);
      this.Size = new System.Drawing.Size(640, 502);
      ((System.ComponentModel.ISupportInitialize)(this.pictogramPictureBox)).EndInit();
      this.groupBoxECUDescription.ResumeLayout(false);
      this.groupBoxECU.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.ListBox typeListBox;
    private System.Windows.Forms.CheckBox ecuIsConfiguredCheckBox;
    private System.Windows.Forms.Label unknownEcuLabel;
    private System.Windows.Forms.PictureBox pictogramPictureBox;
    private System.Windows.Forms.GroupBox groupBoxECUDescription;
    private System.Windows.Forms.GroupBox groupBoxECU;
    private FenteVo.NanoEdit.Controls.Components.RichToolTip toolTipECUType;
    private System.Windows.Forms.RichTextBox descriptionRichTextBox;
  }
}
