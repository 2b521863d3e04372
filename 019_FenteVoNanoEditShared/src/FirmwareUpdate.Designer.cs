namespace FenteVo.NanoEdit.Shared
{
    partial class FirmwareUpdate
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
            this.components = new System.ComponentModel.Container();
            this.listView = new System.Windows.Forms.ListView();
            this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderVersion = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderReleaseDate = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderArchive = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderFileName = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.programFirmwareToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteFirmwareToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.appendArchiveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // listView
            // 
            this.listView.BackColor = System.Drawing.SystemColors.Control;
            this.listView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderName,
            this.columnHeaderVersion,
            this.columnHeaderReleaseDate,
            this.columnHeaderArchive,
            this.columnHeaderFileName});
            this.listView.ContextMenuStrip = this.contextMenuStrip;
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.FullRowSelect = true;
            this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView.HideSelection = false;
            this.listView.Location = new System.Drawing.Point(0, 0);
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.ShowItemToolTips = true;
            this.listView.Size = new System.Drawing.Size(409, 226);
            this.listView.TabIndex = 0;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            // 
            // columnHeaderName
            // 
            this.columnHeaderName.Width = 101;
            // 
            // columnHeaderVersion
            // 
            this.columnHeaderVersion.Width = 68;
            // 
            // columnHeaderReleaseDate
            // 
            this.columnHeaderReleaseDate.Width = 71;
            // 
            // columnHeaderArchive
            // 
            this.columnHeaderArchive.Width = 31;
            // 
            // columnHeaderFileName
            // 
            this.columnHeaderFileName.Width = 64;
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.programFirmwareToolStripMenuItem,
            this.deleteFirmwareToolStripMenuItem,
            this.toolStripMenuItem1,
            this.appendArchiveToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(182, 76);
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // programFirmwareToolStripMenuItem
            // 
            this.programFirmwareToolStripMenuItem.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.FirmwareUpdate;
            this.programFirmwareToolStripMenuItem.Name = "programFirmwareToolStripMenuItem";
            this.programFirmwareToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.programFirmwareToolStripMenuItem.Text = "Program firmware";
            this.programFirmwareToolStripMenuItem.Click += new System.EventHandler(this.programFirmwareToolStripMenuItem_Click);
            // 
            // deleteFirmwareToolStripMenuItem
            // 
            this.deleteFirmwareToolStripMenuItem.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.DeleteHS;
            this.deleteFirmwareToolStripMenuItem.Name = "deleteFirmwareToolStripMenuItem";
            this.deleteFirmwareToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.deleteFirmwareToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.deleteFirmwareToolStripMenuItem.Text = "Delete firmware";
            this.deleteFirmwareToolStripMenuItem.Click += new System.EventHandler(this.deleteFirmwareToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(178, 6);
            // 
            // appendArchiveToolStripMenuItem
            // 
            this.appendArchiveToolStripMenuItem.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.AttachmentHS;
            this.appendArchiveToolStripMenuItem.Name = "appendArchiveToolStripMenuItem";
            this.appendArchiveToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.appendArchiveToolStripMenuItem.Text = "Append archive...";
            this.appendArchiveToolStripMenuItem.Click += new System.EventHandler(this.appendArchiveToolStripMenuItem_Click);
            // 
            // FirmwareUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.listView);
            this.Name = "FirmwareUpdate";
            this.Size = new System.Drawing.Size(409, 226);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView listView;
        private System.Windows.Forms.ColumnHeader columnHeaderName;
        private System.Windows.Forms.ColumnHeader columnHeaderVersion;
        private System.Windows.Forms.ColumnHeader columnHeaderReleaseDate;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem programFirmwareToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteFirmwareToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem appendArchiveToolStripMenuItem;
        private System.Windows.Forms.ColumnHeader columnHeaderArchive;
        private System.Windows.Forms.ColumnHeader columnHeaderFileName;

    }
}
