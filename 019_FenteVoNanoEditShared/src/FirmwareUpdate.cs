/*
 * A user control that lists firmware files in grouped rows and offers a context menu to program,
 * delete or append an archive to the selected one. Deleting is done here, but programming and
 * appending are left to the host through the ProgramFirmware and AppendArchive events. Whether
 * those two menu items are enabled is decided by the host through cancelable events raised each
 * time the menu opens. UpdateTexts has to run before the list is filled, because Init and the
 * delete handler read captions from _userTexts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using FenteVo.ExternalUserTexts;
using FenteVo.NanoEdit.Shared.Properties;

namespace FenteVo.NanoEdit.Shared
{
    public partial class FirmwareUpdate : UserControl, IExternalTextsControl
    {
        InteliNanoFirmwares _firmwares;
        /// <summary>
        /// Set only by UpdateTexts; until then Init fails as soon as there is a firmware to list.
        /// </summary>
        UserTextsXml _userTexts;

        #region Events

        /// <summary>
        /// A handler disables the program item by setting Cancel to true; with no handler attached
        /// the item stays disabled.
        /// </summary>
        public event CancelEventHandler ProgrammingEnabled;
        public event EventHandler ProgramFirmware;
        public event CancelEventHandler AppendArchiveEnabled;
        public event EventHandler AppendArchive;

        #endregion

        #region Properties

        [Description("Directory that contains InteliNano fimware(s)")]
        public string FirmwareDirectory
        {
            get { return _firmwares.FirmwareDirectory; }
            set { _firmwares.FirmwareDirectory = value; }
        }

        /// <summary>
        /// MultiSelect is off, so at most one item is selected; the firmware comes from the item's
        /// Tag, set in Init, and null means no selection.
        /// </summary>
        [Browsable(false)]
        public InteliNanoFirmware SelectedFirmware
        {
            get
            {
                if (listView.SelectedItems.Count > 0)
                {
                    return (InteliNanoFirmware)listView.SelectedItems[0].Tag;
                }
                return null;
            }
        }

        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }

            set
            {
                // An exception from either control rejecting the colour is swallowed, so the
                // setter never throws.
                try
                {
                    base.BackColor = value;
                    this.listView.BackColor = value;

                }
                catch
                {
                }
            }
        }


        #endregion

        #region Event-Handlers

        void programFirmwareToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ProgramFirmware != null)
            {
                ProgramFirmware(this, new EventArgs());
            }
        }

        /// <summary>
        /// Only the Yes answer deletes; No and Cancel leave everything as is. The file is removed
        /// from disk and from the collection before Init rebuilds the list, and SelectedFirmware
        /// stays valid up to Init because only Init clears the items; the rebuilt list has no
        /// selection.
        /// </summary>
        void deleteFirmwareToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (SelectedFirmware == null)
            {
                return;
            }
            string caption = _userTexts.GetText("neqDeleteFileCaption");
            string format = _userTexts.GetText("neqDeleteFile");
            if (MessageBox.Show(string.Format(format, Path.GetFileName(SelectedFirmware.FileName)), caption,
                                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                File.Delete(SelectedFirmware.FileName);
                _firmwares.Remove(SelectedFirmware);
                Init();
            }
        }

        void appendArchiveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // GetArchive is called on the selected firmware before the host is told to append.
            SelectedFirmware.GetArchive();
            if (AppendArchive != null)
            {
                AppendArchive(this, new EventArgs());
            }
        }

        void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // The enabled state is recomputed on every opening, so a host can change its answer
            // between clicks.
            bool enabled = false;
            if (ProgrammingEnabled != null)
            {
                CancelEventArgs eArgs = new CancelEventArgs(false);
                ProgrammingEnabled(this, eArgs);
                enabled = !eArgs.Cancel;
            }
            programFirmwareToolStripMenuItem.Enabled = enabled;
            if (AppendArchiveEnabled != null)
            {
                CancelEventArgs eArgs = new CancelEventArgs(false);
                AppendArchiveEnabled(this, eArgs);
                enabled = !eArgs.Cancel;
            }
            appendArchiveToolStripMenuItem.Enabled = enabled;
            // With nothing selected the menu is not shown at all, so the menu handlers normally
            // run with a selection; the delete handler still checks for null.
            e.Cancel = (SelectedFirmware == null);
        }

        #endregion

        #region Constructor

        public FirmwareUpdate()
        {
            InitializeComponent();
            // Rows are sorted by subitem 1, the version text, with culture-sensitive string
            // comparison, so "1.10" sorts before "1.9".
            listView.ListViewItemSorter = new ListViewItemComparer(1);

            _firmwares = new InteliNanoFirmwares();
            // Stored widths replace the designer widths; SaveSettings writes them back.
            columnHeaderName.Width = Settings.Default.FirmwareUpdateColNameWidth;
            columnHeaderVersion.Width = Settings.Default.FirmwareUpdateColVersionWidth;
            columnHeaderReleaseDate.Width = Settings.Default.FirmwareUpdateColReleaseDateWidth;
            columnHeaderArchive.Width = Settings.Default.FirmwareUpdateColArchiveWidth;
            columnHeaderFileName.Width = Settings.Default.FirmwareUpdateColFileNameWidth;
        }

        #endregion

        #region InteliNano firmwares

        /// <summary>
        /// Rebuilds every group and row from _firmwares; BeginUpdate and EndUpdate in finally keep
        /// the list from redrawing per item even if a lookup throws.
        /// </summary>
        void Init()
        {
            listView.BeginUpdate();
            try
            {
                listView.Groups.Clear();
                listView.Items.Clear();
                foreach (InteliNanoFirmwares inanos in _firmwares.Groups())
                {
                    // Each group is read through its first element, so each group returned by
                    // Groups must hold at least one firmware.
                    string groupName = inanos[0].Group;
                    if (inanos[0].TranslateGroup)
                    {
                        groupName = _userTexts.GetText(groupName);
                    }
                    // The untranslated group name is the key and the translated one is only the
                    // header.
                    ListViewGroup lvg = listView.Groups.Add(inanos[0].Group, groupName);
                    foreach (InteliNanoFirmware inano in inanos)
                    {
                        string name = inano.Name;
                        if (inano.TranslateName)
                        {
                            name = _userTexts.GetText(name);
                        }
                        ListViewItem lvi = listView.Items.Add(name);
                        lvi.Group = lvg;
                        lvi.ToolTipText = inano.FileName;
                        // Subitems are added in column order (name, version, date, archive, file
                        // name); the comparer depends on version being index 1.
                        lvi.SubItems.Add(inano.Version);
                        // "d" is the current culture's short date pattern.
                        lvi.SubItems.Add(inano.ReleaseDate.ToString("d"));
                        lvi.SubItems.Add(inano.ArchiveAppended ? _userTexts.GetText("netYes") : _userTexts.GetText("netNo"));
                        lvi.SubItems.Add(Path.GetFileName(inano.FileName));
                        lvi.Tag = inano;
                    }
                }
            }
            finally
            {
                listView.EndUpdate();
            }
        }

        /// <summary>
        /// The selected file name is kept before the list is rebuilt and used to select that file
        /// again afterwards; if it is gone, nothing ends up selected.
        /// </summary>
        public void RefreshFirmwares()
        {
            string lastFileName = SelectedFirmware != null ? SelectedFirmware.FileName : null;
            // The getter and the setter both go through _firmwares, so the collection's own
            // directory is assigned back to it.
            this._firmwares.FirmwareDirectory = this.FirmwareDirectory;
            Init();
            SelectFirwmareFile(lastFileName);
        }

        /// <summary>
        /// Selects the first row whose file name matches, ignoring case; a null name matches
        /// nothing, so no row is selected.
        /// </summary>
        public void SelectFirwmareFile(string fileName)
        {
            foreach (ListViewItem lvi in listView.Items)
            {
                if (((InteliNanoFirmware)lvi.Tag).FileName.Equals(fileName, StringComparison.OrdinalIgnoreCase))
                {
                    lvi.Selected = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Only updates the in-memory settings; nothing here calls Save.
        /// </summary>
        public void SaveSettings()
        {
            Settings.Default.FirmwareUpdateColNameWidth = columnHeaderName.Width;
            Settings.Default.FirmwareUpdateColVersionWidth = columnHeaderVersion.Width;
            Settings.Default.FirmwareUpdateColReleaseDateWidth = columnHeaderReleaseDate.Width;
            Settings.Default.FirmwareUpdateColArchiveWidth = columnHeaderArchive.Width;
            Settings.Default.FirmwareUpdateColFileNameWidth = columnHeaderFileName.Width;
        }

        #endregion



        #region Classes

        class ListViewItemComparer : System.Collections.IComparer
        {
            int _column;

            public ListViewItemComparer(int column)
            {
                _column = column;
            }

            #region IComparer Members

            /// <summary>
            /// Items lacking the sorted column compare as equal, so they keep no defined order
            /// among themselves.
            /// </summary>
            public int Compare(object x, object y)
            {
                if (((ListViewItem)x).SubItems.Count > _column && ((ListViewItem)y).SubItems.Count > _column)
                {
                    return string.Compare(((ListViewItem)x).SubItems[_column].Text, ((ListViewItem)y).SubItems[_column].Text);
                }
                else
                {
                    return 0;
                }

            }

            #endregion
        }

        #endregion

        #region ExternalUserTexts.IExternalTextsControl Members

        /// <summary>
        /// Menu item captions are looked up by the item's Name. Init runs last so that group names,
        /// item names and the Yes/No column are rendered again in the new language.
        /// </summary>
        public void UpdateTexts(UserTextsXml userTexts)
        {
            _userTexts = userTexts;
            columnHeaderName.Text = userTexts.GetText("netFirmwareName");
            columnHeaderReleaseDate.Text = userTexts.GetText("netFirmwareDate");
            columnHeaderVersion.Text = userTexts.GetText("netFirmwareVersion");
            columnHeaderArchive.Text = userTexts.GetText("netArchive");
            columnHeaderFileName.Text = userTexts.GetText("netFileName");
            this.programFirmwareToolStripMenuItem.Text = userTexts.GetText(this.programFirmwareToolStripMenuItem.Name);
            this.deleteFirmwareToolStripMenuItem.Text = userTexts.GetText(this.deleteFirmwareToolStripMenuItem.Name);
            this.appendArchiveToolStripMenuItem.Text = userTexts.GetText(this.appendArchiveToolStripMenuItem.Name);
            Init();
        }

        #endregion
    }
}
