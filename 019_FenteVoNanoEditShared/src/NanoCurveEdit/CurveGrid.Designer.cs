namespace FenteVo.NanoEdit.Shared.NanoCurveEdit
{
	partial class CurveGrid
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
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			System.Windows.Forms.DataGridViewCellStyle headerCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle defaultCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle columnNoCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle columnXCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle columnYCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
			this.dataGridViewEnterKeyEdit1 = new DataGridViewEnterKeyEdit();
			this.ColumnNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnX = new FenteVo.NanoEdit.Shared.DataGridViewNumericUpDownElements.DataGridViewNumericUpDownColumn();
			this.ColumnY = new FenteVo.NanoEdit.Shared.DataGridViewNumericUpDownElements.DataGridViewNumericUpDownColumn();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewEnterKeyEdit1)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridViewEnterKeyEdit1
			// 
			this.dataGridViewEnterKeyEdit1.AllowUserToAddRows = false;
			this.dataGridViewEnterKeyEdit1.AllowUserToDeleteRows = false;
			this.dataGridViewEnterKeyEdit1.AllowUserToResizeRows = false;
			this.dataGridViewEnterKeyEdit1.BackgroundColor = System.Drawing.Color.White;
			this.dataGridViewEnterKeyEdit1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			headerCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			headerCellStyle.BackColor = System.Drawing.SystemColors.Control;
			headerCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			headerCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
			headerCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			headerCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			headerCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dataGridViewEnterKeyEdit1.ColumnHeadersDefaultCellStyle = headerCellStyle;
			this.dataGridViewEnterKeyEdit1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridViewEnterKeyEdit1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.ColumnNo,
			this.ColumnX,
			this.ColumnY});
			defaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			defaultCellStyle.BackColor = System.Drawing.SystemColors.Window;
			defaultCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			defaultCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
			defaultCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			defaultCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			defaultCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.dataGridViewEnterKeyEdit1.DefaultCellStyle = defaultCellStyle;
			this.dataGridViewEnterKeyEdit1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGridViewEnterKeyEdit1.GridColor = System.Drawing.SystemColors.Control;
			this.dataGridViewEnterKeyEdit1.Location = new System.Drawing.Point(0, 0);
			this.dataGridViewEnterKeyEdit1.MultiSelect = false;
			this.dataGridViewEnterKeyEdit1.Name = "dataGridViewEnterKeyEdit1";
			this.dataGridViewEnterKeyEdit1.RowHeadersVisible = false;
			this.dataGridViewEnterKeyEdit1.Size = new System.Drawing.Size(339, 376);
			this.dataGridViewEnterKeyEdit1.TabIndex = 0;
			// 
			// ColumnNo
			// 
			this.ColumnNo.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			columnNoCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopRight;
			columnNoCellStyle.BackColor = System.Drawing.SystemColors.ControlDark;
			this.ColumnNo.DefaultCellStyle = columnNoCellStyle;
			this.ColumnNo.HeaderText = "No.";
			this.ColumnNo.Name = "ColumnNo";
			this.ColumnNo.ReadOnly = true;
			this.ColumnNo.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.ColumnNo.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.ColumnNo.Width = 30;
			// 
			// ColumnX
			// 
			this.ColumnX.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			columnXCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
			columnXCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.ColumnX.DefaultCellStyle = columnXCellStyle;
			this.ColumnX.HeaderText = "X";
			this.ColumnX.Name = "ColumnX";
			this.ColumnX.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			// 
			// ColumnY
			// 
			this.ColumnY.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			columnYCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
			this.ColumnY.DefaultCellStyle = columnYCellStyle;
			this.ColumnY.HeaderText = "Y";
			this.ColumnY.Name = "ColumnY";
			this.ColumnY.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			// 
			// CurveGrid
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.dataGridViewEnterKeyEdit1);
			this.Name = "CurveGrid";
			this.Size = new System.Drawing.Size(339, 376);
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewEnterKeyEdit1)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private DataGridViewEnterKeyEdit dataGridViewEnterKeyEdit1;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnNo;
		private FenteVo.NanoEdit.Shared.DataGridViewNumericUpDownElements.DataGridViewNumericUpDownColumn ColumnX;
		private FenteVo.NanoEdit.Shared.DataGridViewNumericUpDownElements.DataGridViewNumericUpDownColumn ColumnY;
	}
}
