namespace FenteVo.NanoEdit.Shared
{
	partial class SetpointEdit
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.Label labelDimension;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Panel comboBoxBorderPanel;
		private FenteVo.NanoEdit.Controls.Components.ComboBoxEx comboBox;
		private FenteVo.NanoEdit.Controls.Components.NumericUpDownEx numericUpDown;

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
			this.components = new System.ComponentModel.Container();
			this.labelName = new System.Windows.Forms.Label();
			this.labelDimension = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.comboBoxBorderPanel = new System.Windows.Forms.Panel();
			this.comboBox = new FenteVo.NanoEdit.Controls.Components.ComboBoxEx();
			this.numericUpDown = new FenteVo.NanoEdit.Controls.Components.NumericUpDownEx();
			this.comboBoxBorderPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// labelName
			// 
			this.labelName.AutoEllipsis = true;
			this.labelName.BackColor = System.Drawing.Color.Transparent;
			this.labelName.Location = new System.Drawing.Point(3, 9);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(241, 18);
			this.labelName.TabIndex = 0;
			this.labelName.Text = "labelName";
			this.labelName.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// labelDimension
			// 
			this.labelDimension.AutoSize = true;
			this.labelDimension.BackColor = System.Drawing.Color.Transparent;
			this.labelDimension.Location = new System.Drawing.Point(376, 9);
			this.labelDimension.Name = "labelDimension";
			this.labelDimension.Size = new System.Drawing.Size(54, 13);
			this.labelDimension.TabIndex = 2;
			this.labelDimension.Text = "dimension";
			// 
			// toolTip
			// 
			this.toolTip.Popup += new System.Windows.Forms.PopupEventHandler(this.toolTip_Popup);
			// 
			// comboBoxBorderPanel
			// 
			this.comboBoxBorderPanel.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this.comboBoxBorderPanel.Controls.Add(this.comboBox);
			this.comboBoxBorderPanel.Location = new System.Drawing.Point(250, 5);
			this.comboBoxBorderPanel.Name = "comboBoxBorderPanel";
			this.comboBoxBorderPanel.Padding = new System.Windows.Forms.Padding(1);
			this.comboBoxBorderPanel.Size = new System.Drawing.Size(120, 23);
			this.comboBoxBorderPanel.TabIndex = 4;
			// 
			// comboBox
			// 
			this.comboBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox.DropDownWidth = 118;
			this.comboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.comboBox.FormattingEnabled = true;
			this.comboBox.Location = new System.Drawing.Point(1, 1);
			this.comboBox.Name = "comboBox";
			this.comboBox.NoScrollUpDown = true;
			this.comboBox.Size = new System.Drawing.Size(118, 21);
			this.comboBox.TabIndex = 3;
			this.comboBox.SelectedIndexChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
			this.comboBox.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.CommObjHelpRequested);
			// 
			// numericUpDown
			// 
			this.numericUpDown.Location = new System.Drawing.Point(250, 7);
			this.numericUpDown.Name = "numericUpDown";
			this.numericUpDown.NoScrollUpDown = true;
			this.numericUpDown.Size = new System.Drawing.Size(120, 20);
			this.numericUpDown.TabIndex = 5;
			this.numericUpDown.ValueChanged += new System.EventHandler(this.numericUpDown_ValueChanged);
			this.numericUpDown.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.CommObjHelpRequested);
			this.numericUpDown.Enter += new System.EventHandler(this.numericUpDown_Enter);
			// 
			// SetpointEdit
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.comboBoxBorderPanel);
			this.Controls.Add(this.labelDimension);
			this.Controls.Add(this.labelName);
			this.Controls.Add(this.numericUpDown);
			this.Name = "SetpointEdit";
			this.Size = new System.Drawing.Size(457, 35);
			this.comboBoxBorderPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
