namespace FenteVo.PersistentStorage.PersistentStorageImportShared
{
    partial class PSImport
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.messagesRtb = new System.Windows.Forms.RichTextBox();
            this.messagesLabel = new System.Windows.Forms.Label();
            this.fileLabel = new System.Windows.Forms.Label();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.fileTextBox = new System.Windows.Forms.TextBox();
            this.openFileButton = new System.Windows.Forms.Button();
            this.importFileButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // messagesRtb
            // 
            this.messagesRtb.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.messagesRtb.Location = new System.Drawing.Point(12, 61);
            this.messagesRtb.Name = "messagesRtb";
            this.messagesRtb.ReadOnly = true;
            this.messagesRtb.Size = new System.Drawing.Size(463, 261);
            this.messagesRtb.TabIndex = 0;
            this.messagesRtb.Text = "";
            // 
            // messagesLabel
            // 
            this.messagesLabel.AutoSize = true;
            this.messagesLabel.Location = new System.Drawing.Point(9, 45);
            this.messagesLabel.Name = "messagesLabel";
            this.messagesLabel.Size = new System.Drawing.Size(55, 13);
            this.messagesLabel.TabIndex = 1;
            this.messagesLabel.Text = "Messages";
            // 
            // fileLabel
            // 
            this.fileLabel.AutoSize = true;
            this.fileLabel.Location = new System.Drawing.Point(9, 19);
            this.fileLabel.Name = "fileLabel";
            this.fileLabel.Size = new System.Drawing.Size(67, 13);
            this.fileLabel.TabIndex = 2;
            this.fileLabel.Text = "Imported file:";
            // 
            // fileTextBox
            // 
            this.fileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fileTextBox.Location = new System.Drawing.Point(82, 16);
            this.fileTextBox.Name = "fileTextBox";
            this.fileTextBox.ReadOnly = true;
            this.fileTextBox.Size = new System.Drawing.Size(259, 20);
            this.fileTextBox.TabIndex = 3;
            // 
            // openFileButton
            // 
            this.openFileButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.openFileButton.Image = global::FenteVo.PersistentStorage.PersistentStorageImportShared.Properties.Resources.folder;
            this.openFileButton.Location = new System.Drawing.Point(347, 14);
            this.openFileButton.Name = "openFileButton";
            this.openFileButton.Size = new System.Drawing.Size(24, 23);
            this.openFileButton.TabIndex = 4;
            this.openFileButton.UseVisualStyleBackColor = true;
            this.openFileButton.Click += new System.EventHandler(this.OpenFileButton_Click);
            // 
            // importFileButton
            // 
            this.importFileButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.importFileButton.Enabled = false;
            this.importFileButton.Location = new System.Drawing.Point(400, 14);
            this.importFileButton.Name = "importFileButton";
            this.importFileButton.Size = new System.Drawing.Size(75, 23);
            this.importFileButton.TabIndex = 5;
            this.importFileButton.Text = "Import";
            this.importFileButton.UseVisualStyleBackColor = true;
            this.importFileButton.Click += new System.EventHandler(this.ImportFileButton_Click);
            // 
            // PSImport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(483, 334);
            this.Controls.Add(this.importFileButton);
            this.Controls.Add(this.openFileButton);
            this.Controls.Add(this.fileTextBox);
            this.Controls.Add(this.fileLabel);
            this.Controls.Add(this.messagesLabel);
            this.Controls.Add(this.messagesRtb);
            this.Name = "PSImport";
            this.Text = "Persistent Storage Import";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PSImport_FormClosed);
            this.Load += new System.EventHandler(this.PSImport_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RichTextBox messagesRtb;
        private System.Windows.Forms.Label messagesLabel;
        private System.Windows.Forms.Label fileLabel;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.TextBox fileTextBox;
        private System.Windows.Forms.Button openFileButton;
        private System.Windows.Forms.Button importFileButton;
    }
}
