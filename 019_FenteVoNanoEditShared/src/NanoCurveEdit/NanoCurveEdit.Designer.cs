namespace FenteVo.NanoEdit.Shared.NanoCurveEdit
{
    partial class NanoCurveEdit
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.splitContainerMain = new System.Windows.Forms.SplitContainer();
            this.curveChart1 = new CurveChart();
            this.curveEditContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.curveEditContextMenuAddPoint = new System.Windows.Forms.ToolStripMenuItem();
            this.curveEditContextMenuRemovePoint = new System.Windows.Forms.ToolStripMenuItem();
            this.curveGrid1 = new CurveGrid();
            this.curvePropertiesPanel = new System.Windows.Forms.Panel();
            this.curveEditToolStrip = new System.Windows.Forms.ToolStrip();
            this.curveEditToolStripAddPoint = new System.Windows.Forms.ToolStripButton();
            this.curveEditToolStripRemovePoint = new System.Windows.Forms.ToolStripButton();
            this.curveEditToolStripImportPoints = new System.Windows.Forms.ToolStripButton();
            this.curveEditToolStripExportPoints = new System.Windows.Forms.ToolStripButton();
            this.dimensionPanel = new System.Windows.Forms.Panel();
            this.resolutionComboBox = new System.Windows.Forms.ComboBox();
            this.resolutioinLabel = new System.Windows.Forms.Label();
            this.dimensionTextBox = new System.Windows.Forms.TextBox();
            this.dimensionLabel = new System.Windows.Forms.Label();
            this.panelLogicalAnalogInput = new System.Windows.Forms.Panel();
            this.comboBoxLAI = new System.Windows.Forms.ComboBox();
            this.labelLAI = new System.Windows.Forms.Label();
            this.curveEditImportFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.curveEditExportFileDialog = new System.Windows.Forms.SaveFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).BeginInit();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            this.curveEditContextMenu.SuspendLayout();
            this.curvePropertiesPanel.SuspendLayout();
            this.curveEditToolStrip.SuspendLayout();
            this.dimensionPanel.SuspendLayout();
            this.panelLogicalAnalogInput.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerMain
            // 
            this.splitContainerMain.BackColor = System.Drawing.Color.Transparent;
            this.splitContainerMain.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainerMain.Location = new System.Drawing.Point(0, 0);
            this.splitContainerMain.Name = "splitContainerMain";
            // 
            // splitContainerMain.Panel1
            // 
            this.splitContainerMain.Panel1.Controls.Add(this.curveChart1);
            this.splitContainerMain.Panel1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            // 
            // splitContainerMain.Panel2
            // 
            this.splitContainerMain.Panel2.Controls.Add(this.curveGrid1);
            this.splitContainerMain.Panel2.Controls.Add(this.curvePropertiesPanel);
            this.splitContainerMain.Panel2.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.splitContainerMain.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.splitContainerMain.Size = new System.Drawing.Size(570, 411);
            this.splitContainerMain.SplitterDistance = 409;
            this.splitContainerMain.TabIndex = 0;
            // 
            // curveChart1
            // 
            this.curveChart1.BackColor = System.Drawing.SystemColors.Window;
            this.curveChart1.ContextMenuStrip = this.curveEditContextMenu;
            this.curveChart1.DecimalPlacesX = 0;
            this.curveChart1.DecimalPlacesY = 0;
            this.curveChart1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.curveChart1.LabelX = "";
            this.curveChart1.LabelY = "";
            this.curveChart1.Location = new System.Drawing.Point(0, 0);
            this.curveChart1.Margin = new System.Windows.Forms.Padding(4);
            this.curveChart1.MaximumX = 0u;
            this.curveChart1.MinimumX = 0u;
            this.curveChart1.Name = "curveChart1";
            this.curveChart1.Size = new System.Drawing.Size(407, 409);
            this.curveChart1.TabIndex = 0;
            this.curveChart1.Title = "";
            // 
            // curveEditContextMenu
            // 
            this.curveEditContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.curveEditContextMenuAddPoint,
            this.curveEditContextMenuRemovePoint});
            this.curveEditContextMenu.Name = "editCurveGridContextMenu";
            this.curveEditContextMenu.Size = new System.Drawing.Size(149, 48);
            // 
            // curveEditContextMenuAddPoint
            // 
            this.curveEditContextMenuAddPoint.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.AddPoint;
            this.curveEditContextMenuAddPoint.Name = "curveEditContextMenuAddPoint";
            this.curveEditContextMenuAddPoint.Size = new System.Drawing.Size(148, 22);
            this.curveEditContextMenuAddPoint.Text = "Add point";
            this.curveEditContextMenuAddPoint.Click += new System.EventHandler(this.curveEditContextMenuAddPoint_Click);
            // 
            // curveEditContextMenuRemovePoint
            // 
            this.curveEditContextMenuRemovePoint.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.RemovePoint;
            this.curveEditContextMenuRemovePoint.Name = "curveEditContextMenuRemovePoint";
            this.curveEditContextMenuRemovePoint.Size = new System.Drawing.Size(148, 22);
            this.curveEditContextMenuRemovePoint.Text = "Remove point";
            this.curveEditContextMenuRemovePoint.Click += new System.EventHandler(this.curveEditContextMenuRemovePoint_Click);
            // 
            // curveGrid1
            // 
            this.curveGrid1.BackColor = System.Drawing.SystemColors.Window;
            this.curveGrid1.ContextMenuStrip = this.curveEditContextMenu;
            this.curveGrid1.DecimalPlacesX = 0;
            this.curveGrid1.DecimalPlacesY = 0;
            this.curveGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.curveGrid1.LabelX = "";
            this.curveGrid1.LabelY = "";
            this.curveGrid1.Location = new System.Drawing.Point(0, 151);
            this.curveGrid1.Margin = new System.Windows.Forms.Padding(4);
            this.curveGrid1.MaximumX = 0u;
            this.curveGrid1.MinimumX = 0u;
            this.curveGrid1.Name = "curveGrid1";
            this.curveGrid1.Size = new System.Drawing.Size(155, 258);
            this.curveGrid1.TabIndex = 0;
            // 
            // curvePropertiesPanel
            // 
            this.curvePropertiesPanel.AutoSize = true;
            this.curvePropertiesPanel.Controls.Add(this.curveEditToolStrip);
            this.curvePropertiesPanel.Controls.Add(this.dimensionPanel);
            this.curvePropertiesPanel.Controls.Add(this.panelLogicalAnalogInput);
            this.curvePropertiesPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.curvePropertiesPanel.Location = new System.Drawing.Point(0, 0);
            this.curvePropertiesPanel.Name = "curvePropertiesPanel";
            this.curvePropertiesPanel.Size = new System.Drawing.Size(155, 151);
            this.curvePropertiesPanel.TabIndex = 1;
            // 
            // curveEditToolStrip
            // 
            this.curveEditToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.curveEditToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.curveEditToolStripAddPoint,
            this.curveEditToolStripRemovePoint,
            this.curveEditToolStripImportPoints,
            this.curveEditToolStripExportPoints});
            this.curveEditToolStrip.Location = new System.Drawing.Point(0, 126);
            this.curveEditToolStrip.Name = "curveEditToolStrip";
            this.curveEditToolStrip.Size = new System.Drawing.Size(155, 25);
            this.curveEditToolStrip.TabIndex = 0;
            this.curveEditToolStrip.Text = "toolStrip1";
            // 
            // curveEditToolStripAddPoint
            // 
            this.curveEditToolStripAddPoint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.curveEditToolStripAddPoint.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.AddPoint;
            this.curveEditToolStripAddPoint.Name = "curveEditToolStripAddPoint";
            this.curveEditToolStripAddPoint.Size = new System.Drawing.Size(23, 22);
            this.curveEditToolStripAddPoint.Text = "Add";
            this.curveEditToolStripAddPoint.Click += new System.EventHandler(this.curveEditToolStripAddPoint_Click);
            // 
            // curveEditToolStripRemovePoint
            // 
            this.curveEditToolStripRemovePoint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.curveEditToolStripRemovePoint.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.RemovePoint;
            this.curveEditToolStripRemovePoint.Name = "curveEditToolStripRemovePoint";
            this.curveEditToolStripRemovePoint.Size = new System.Drawing.Size(23, 22);
            this.curveEditToolStripRemovePoint.Text = "Remove";
            this.curveEditToolStripRemovePoint.Click += new System.EventHandler(this.curveEditToolStripRemovePoint_Click);
            // 
            // curveEditToolStripImportPoints
            // 
            this.curveEditToolStripImportPoints.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.curveEditToolStripImportPoints.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.Open;
            this.curveEditToolStripImportPoints.Name = "curveEditToolStripImportPoints";
            this.curveEditToolStripImportPoints.Size = new System.Drawing.Size(23, 22);
            this.curveEditToolStripImportPoints.Text = "Import";
            this.curveEditToolStripImportPoints.Click += new System.EventHandler(this.curveEditToolStripImportPoints_Click);
            // 
            // curveEditToolStripExportPoints
            // 
            this.curveEditToolStripExportPoints.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.curveEditToolStripExportPoints.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.Save;
            this.curveEditToolStripExportPoints.Name = "curveEditToolStripExportPoints";
            this.curveEditToolStripExportPoints.Size = new System.Drawing.Size(23, 22);
            this.curveEditToolStripExportPoints.Text = "Export";
            this.curveEditToolStripExportPoints.Click += new System.EventHandler(this.curveEditToolStripExportPoints_Click);
            // 
            // dimensionPanel
            // 
            this.dimensionPanel.BackColor = System.Drawing.SystemColors.ControlDark;
            this.dimensionPanel.Controls.Add(this.resolutionComboBox);
            this.dimensionPanel.Controls.Add(this.resolutioinLabel);
            this.dimensionPanel.Controls.Add(this.dimensionTextBox);
            this.dimensionPanel.Controls.Add(this.dimensionLabel);
            this.dimensionPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.dimensionPanel.Location = new System.Drawing.Point(0, 42);
            this.dimensionPanel.Name = "dimensionPanel";
            this.dimensionPanel.Padding = new System.Windows.Forms.Padding(3);
            this.dimensionPanel.Size = new System.Drawing.Size(155, 84);
            this.dimensionPanel.TabIndex = 2;
            // 
            // resolutionComboBox
            // 
            this.resolutionComboBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.resolutionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.resolutionComboBox.FormattingEnabled = true;
            this.resolutionComboBox.Location = new System.Drawing.Point(3, 61);
            this.resolutionComboBox.Name = "resolutionComboBox";
            this.resolutionComboBox.Size = new System.Drawing.Size(149, 21);
            this.resolutionComboBox.TabIndex = 3;
            this.resolutionComboBox.SelectedIndexChanged += new System.EventHandler(this.resolutionComboBox_SelectedIndexChanged);
            // 
            // resolutioinLabel
            // 
            this.resolutioinLabel.AutoSize = true;
            this.resolutioinLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.resolutioinLabel.Location = new System.Drawing.Point(3, 39);
            this.resolutioinLabel.Name = "resolutioinLabel";
            this.resolutioinLabel.Padding = new System.Windows.Forms.Padding(0, 6, 0, 3);
            this.resolutioinLabel.Size = new System.Drawing.Size(60, 22);
            this.resolutioinLabel.TabIndex = 2;
            this.resolutioinLabel.Text = "Resolution:";
            // 
            // dimensionTextBox
            // 
            this.dimensionTextBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.dimensionTextBox.Location = new System.Drawing.Point(3, 19);
            this.dimensionTextBox.Name = "dimensionTextBox";
            this.dimensionTextBox.Size = new System.Drawing.Size(149, 20);
            this.dimensionTextBox.TabIndex = 1;
            this.dimensionTextBox.TextChanged += new System.EventHandler(this.dimensionTextBox_TextChanged);
            // 
            // dimensionLabel
            // 
            this.dimensionLabel.AutoSize = true;
            this.dimensionLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.dimensionLabel.Location = new System.Drawing.Point(3, 3);
            this.dimensionLabel.Name = "dimensionLabel";
            this.dimensionLabel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.dimensionLabel.Size = new System.Drawing.Size(59, 16);
            this.dimensionLabel.TabIndex = 0;
            this.dimensionLabel.Text = "Dimension:";
            // 
            // panelLogicalAnalogInput
            // 
            this.panelLogicalAnalogInput.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panelLogicalAnalogInput.Controls.Add(this.comboBoxLAI);
            this.panelLogicalAnalogInput.Controls.Add(this.labelLAI);
            this.panelLogicalAnalogInput.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelLogicalAnalogInput.Location = new System.Drawing.Point(0, 0);
            this.panelLogicalAnalogInput.Name = "panelLogicalAnalogInput";
            this.panelLogicalAnalogInput.Padding = new System.Windows.Forms.Padding(3);
            this.panelLogicalAnalogInput.Size = new System.Drawing.Size(155, 42);
            this.panelLogicalAnalogInput.TabIndex = 1;
            // 
            // comboBoxLAI
            // 
            this.comboBoxLAI.Dock = System.Windows.Forms.DockStyle.Top;
            this.comboBoxLAI.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLAI.FormattingEnabled = true;
            this.comboBoxLAI.Location = new System.Drawing.Point(3, 19);
            this.comboBoxLAI.Name = "comboBoxLAI";
            this.comboBoxLAI.Size = new System.Drawing.Size(149, 21);
            this.comboBoxLAI.TabIndex = 0;
            this.comboBoxLAI.SelectedIndexChanged += new System.EventHandler(this.comboBoxLAI_SelectedIndexChanged);
            // 
            // labelLAI
            // 
            this.labelLAI.AutoSize = true;
            this.labelLAI.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelLAI.Location = new System.Drawing.Point(3, 3);
            this.labelLAI.Name = "labelLAI";
            this.labelLAI.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.labelLAI.Size = new System.Drawing.Size(105, 16);
            this.labelLAI.TabIndex = 1;
            this.labelLAI.Text = "Logical analog input:";
            // 
            // curveEditImportFileDialog
            // 
            this.curveEditImportFileDialog.DefaultExt = "CRV";
            this.curveEditImportFileDialog.Filter = "Curve files|*.crv";
            // 
            // curveEditExportFileDialog
            // 
            this.curveEditExportFileDialog.DefaultExt = "CRV";
            this.curveEditExportFileDialog.Filter = "Curve files|*.crv";
            // 
            // NanoCurveEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.splitContainerMain);
            this.Name = "NanoCurveEdit";
            this.Size = new System.Drawing.Size(570, 411);
            this.Load += new System.EventHandler(this.NanoCurveEdit_Load);
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            this.splitContainerMain.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).EndInit();
            this.splitContainerMain.ResumeLayout(false);
            this.curveEditContextMenu.ResumeLayout(false);
            this.curvePropertiesPanel.ResumeLayout(false);
            this.curvePropertiesPanel.PerformLayout();
            this.curveEditToolStrip.ResumeLayout(false);
            this.curveEditToolStrip.PerformLayout();
            this.dimensionPanel.ResumeLayout(false);
            this.dimensionPanel.PerformLayout();
            this.panelLogicalAnalogInput.ResumeLayout(false);
            this.panelLogicalAnalogInput.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainerMain;
        private System.Windows.Forms.ToolStrip curveEditToolStrip;
        private System.Windows.Forms.ToolStripButton curveEditToolStripAddPoint;
        private System.Windows.Forms.ToolStripButton curveEditToolStripRemovePoint;
        private System.Windows.Forms.ToolStripButton curveEditToolStripImportPoints;
        private System.Windows.Forms.ToolStripButton curveEditToolStripExportPoints;
        private CurveGrid curveGrid1;
        private System.Windows.Forms.OpenFileDialog curveEditImportFileDialog;
        private System.Windows.Forms.SaveFileDialog curveEditExportFileDialog;
        private CurveChart curveChart1;
        private System.Windows.Forms.ContextMenuStrip curveEditContextMenu;
        private System.Windows.Forms.ToolStripMenuItem curveEditContextMenuAddPoint;
        private System.Windows.Forms.ToolStripMenuItem curveEditContextMenuRemovePoint;
        private System.Windows.Forms.Panel panelLogicalAnalogInput;
        private System.Windows.Forms.ComboBox comboBoxLAI;
        private System.Windows.Forms.Label labelLAI;
        private System.Windows.Forms.Panel curvePropertiesPanel;
        private System.Windows.Forms.Panel dimensionPanel;
        private System.Windows.Forms.ComboBox resolutionComboBox;
        private System.Windows.Forms.Label resolutioinLabel;
        private System.Windows.Forms.TextBox dimensionTextBox;
        private System.Windows.Forms.Label dimensionLabel;
    }
}
