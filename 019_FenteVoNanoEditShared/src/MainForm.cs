/*
 * Loads the localized texts, local icons, back-panel data, compatible-firmware list and rules,
 * then keeps at most one open archive in _archive. Whenever the configuration tree's selection
 * changes, it swaps a matching detail control into panelConfiguration. Archives arrive from a file
 * (OpenFile → OpenArchive) or from a controller on a COM port (DownloadArchive →
 * ReadFromController → OpenArchive with an empty name). They leave through SaveArchive,
 * SaveArchiveToFirmware or UploadArchive. Closing paths share SaveArchiveCanceled for the
 * unsaved-changes prompt and CloseInvalidArchive for resetting state and bringing back the
 * StartSelector. UpdateUi runs on every Application.Idle and sets enabled and visible states from
 * _archive, _openFileName, _firmwareUpdate, _hiddenSetpoints and the selected USB device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Globalization;
using System.Reflection;
using System.Resources;
using FenteVo;
using FenteVo.Cooperation;
using FenteVo.NanoEdit.Configuration;
using FenteVo.NanoEdit.Programmer;
using FenteVo.NanoEdit.Shared.BackPanel;
using FenteVo.NanoEdit.UsbDevices;
using System.Drawing;
using FenteVo.NanoEdit.Controls;
using FenteVo.NanoEdit.Shared.Properties;
using FenteVo.ExternalUserTexts;
using System.Linq;

namespace FenteVo.NanoEdit.Shared
{
    /// <summary>
    /// Implements IExternalTextsControl, so its public UpdateTexts(UserTextsXml) can be called the
    /// same way child controls are refreshed after a language or branch change.
    /// </summary>
    public class MainForm : Form, IExternalTextsControl
    {
        /// <summary>
        /// Localized string table loaded and merged in the constructor; almost every caption, tool
        /// tip and message is looked up in it by key, usually the control's Name.
        /// </summary>
        private UserTextsXml _userTexts;
        /// <summary>
        /// The open archive, or null when nothing is open; OpenArchive and DownloadArchive replace
        /// it, CloseInvalidArchive clears it, and most enable and disable logic in UpdateUi keys
        /// off it.
        /// </summary>
        private InteliNanoArchive _archive;
        /// <summary>
        /// Read for SaveDecrypted, whose negation is passed as the encryption flag on every save,
        /// and for MainMenuVisible, which UpdateUi copies onto menuStripMain.
        /// </summary>
        private ExtraSettings _extraSettings = new ExtraSettings();
        /// <summary>
        /// Path of the file the archive was read from or last saved to; it is empty when nothing is
        /// open or the archive was downloaded from a controller, and SaveArchiveCanceled and
        /// UpdateUi treat empty as unsaved.
        /// </summary>
        private string _openFileName = string.Empty;
        /// <summary>
        /// The firmware panel currently shown in panelConfiguration, else null; when non-null,
        /// UpdateUi swaps the firmware-update buttons for the program-firmware buttons.
        /// </summary>
        private FirmwareUpdate _firmwareUpdate;
        /// <summary>
        /// The archive information list currently shown; its settings are saved before it is
        /// replaced and when the form closes.
        /// </summary>
        ArchiveInfoListView _archiveInformation;
        /// <summary>
        /// Non-null only while the hidden setpoints panel is shown; it redirects uploads to
        /// HiddenSetpoints.WriteAll instead of writing the archive.
        /// </summary>
        private HiddenSetpoints _hiddenSetpoints;
        /// <summary>
        /// Stays null when loading or initializing the import DLL threw in the constructor;
        /// ImportFirmwarePackage then shows the not-supported message.
        /// </summary>
        private FirmwareImportWrapper _fiWrapper;
        /// <summary>
        /// Initial folder for the open and save dialogs; it is updated after a successful open or
        /// save so the next dialog starts where the user last worked.
        /// </summary>
        private string _archivesDir = NanoEditPaths.GetArchivesDir();
        /// <summary>
        /// Border style captured from the designer layout, so it can be restored after the curve
        /// editor has set the border to None.
        /// </summary>
        private BorderStyle _panelConfigurationBorderStyle;
        /// <summary>
        /// Bus address passed to every DirectArchiveManipulator this form creates.
        /// </summary>
        private const sbyte DeviceAddress = 1;
        /// <summary>
        /// The previous key pressed with Shift+Alt held, used for the two-key sequences in
        /// MainForm_KeyDown; any key pressed without both modifiers resets it to None.
        /// </summary>
        private Keys _lastKey;
        /// <summary>
        /// Whether the help files existed at construction; the values are not rechecked later, and
        /// UpdateUi uses them to enable the help menu items.
        /// </summary>
        private bool _applicationHelpExists;
        private bool _controllerHelpExists;


        /// <param name="fileName">Archive file name or null.</param>
        public MainForm(string fileName = null, Action<StartSelector> customizeStartSelector = null)
        {
            // The user texts must be loaded first, because later steps (UpdateTexts, the start
            // selector) read them.
            this.Icon = global::FenteVo.NanoEdit.Shared.Properties.Resources.InteliNano;
            _userTexts = new UserTextsXml();
            _userTexts.LoadFromXml(NanoEditPaths.GetUserTextsFile());

            // A pending merge file is applied once: its entries are merged into the main texts,
            // the file is deleted, and the merged table is written back to the main texts file.
            string userTextsMergeFile = NanoEditPaths.GetUserTextsMergeFile();
            if (File.Exists(userTextsMergeFile))
            {
                this._userTexts.Merge(userTextsMergeFile);

                File.Delete(userTextsMergeFile);
                this._userTexts.SaveToXml(NanoEditPaths.GetUserTextsFile());
            }

            // These shared databases are filled before InitializeComponent but handed to
            // configurationTree only after the controls exist.
            LocalIcons = new LocalIconsDatabase();
            LocalIcons.LoadFromFile(NanoEditPaths.GetLocalIconsFile());

            BackPanelFile = new BackPanelFile();
            BackPanelFile.BitmapsDir = Paths.GetBitmapsDir();
            BackPanelFile.LoadFromFile(NanoEditPaths.GetBackPanelFile());

            CompatibleFirmwaresXml = new CompatibleFirmwaresXml();
            CompatibleFirmwaresXml.LoadFromFile(NanoEditPaths.GetCompatibleFirmwaresFile());

            // Creates every designer control; any code that touches panelConfiguration,
            // connectedControllers, the tool strips or the dialogs has to come after this call.
            InitializeComponent();

            // The selector depends on connectedControllers and panelConfiguration. The optional
            // callback runs after it is built, so the caller can override the default properties
            // set in InitStartSelector.
            InitStartSelector();
            // customization of start selector
            if (customizeStartSelector != null)
                customizeStartSelector(this.StartSelector);

            // Captured before any control swap can change the border.
            _panelConfigurationBorderStyle = panelConfiguration.BorderStyle;
            // Applies the texts for the currently selected region; MainForm_Load later calls
            // SelectLanguage with the saved language, which runs UpdateTexts again.
            UpdateTexts(this.UserTexts);
            // UpdateUi runs each time the message queue becomes idle, so button states follow
            // archive, device and panel changes without explicit refresh calls.
            Application.Idle += new EventHandler(this.UpdateUi);

            // The icons directory is set before the supported-devices list is loaded.
            connectedControllers.IconsDir = NanoEditPaths.GetImagesDir();
            connectedControllers.LoadSupportedDevicesFromXML(NanoEditPaths.GetUsbDevicesFile());

            // Each help provider points at its help file, and the existence flag captured next
            // controls whether the matching menu items are enabled.
            applicationHelpProvider.HelpNamespace = NanoEditPaths.ApplicationHelp;
            _applicationHelpExists = File.Exists(NanoEditPaths.ApplicationHelp);

            controllerHelpProvider.HelpNamespace = NanoEditPaths.ControllerHelp;
            _controllerHelpExists = File.Exists(NanoEditPaths.ControllerHelp);

            // One renderer without rounded edges is shared by the main and close tool strips, so
            // both look the same.
            var renderer = new ToolStripProfessionalRenderer();
            renderer.RoundedEdges = false;
            toolStripMain.Renderer = renderer;
            closeToolStrip.Renderer = renderer;

            openFileDialog.CustomPlaces.Add(NanoEditPaths.GetArchivesDir());
            openFileDialog.CustomPlaces.Add(NanoEditPaths.GetAppDir());
            saveFileDialog.CustomPlaces.Add(NanoEditPaths.GetArchivesDir());
            configurationTree.LocalIcons = LocalIcons;
            configurationTree.BackPanelFile = BackPanelFile;

            // RulesAnalyser is created while _archive is still null; OpenArchive sets
            // RulesAnalyser.Archive each time an archive opens.
            var rules = new Rules();
            rules.LoadFromFile(NanoEditPaths.GetRulesFile());
            RulesAnalyser = new RulesAnalyser(rules, _archive);
            configurationTree.RulesAnalyser = RulesAnalyser;

            // create object that is connection to the FirmwareImport DLL
            ProgramInstance appInstance = new ProgramInstance(Paths.GetProductName(ProgramCode.NanoEdit));
            // Any exception from loading or initializing the DLL is swallowed and leaves
            // _fiWrapper null, so the form still opens and package import reports itself
            // unsupported.
            try
            {
                this._fiWrapper = new FirmwareImportWrapper("FirmwareImport.dll");
                this._fiWrapper.InitDialog("",
                    NanoEditPaths.GetProductDocumentsDir(),
                    FirmwareImportWrapper.ImportFilter.NANO,
                    false,
                    FirmwareImportWrapper.OverwriteFiles.Ask,
                    "");
                this._fiWrapper.SetApplInstance(appInstance.InstanceNumber);
            }
            catch
            {
                this._fiWrapper = null;
            }

            // open
            if (fileName != null)
            {
                // A file given on the command line is opened last, after every database, control
                // and dialog is ready.
                OpenFile(fileName);
            }
        }

        /// <summary>
        /// UpdateToolStripItemsText
        /// </summary>
        private void UpdateToolStripItemsText(ToolStripItemCollection itemsToUpdate)
        {
            // Menu items get their Text (recursively through drop-downs), other items such as
            // icon-only buttons get only a tool tip, and separators are skipped because they carry
            // no text.
            foreach (ToolStripItem item in itemsToUpdate)
            {
                if (item is ToolStripMenuItem)
                    UpdateMenuText((ToolStripMenuItem)item);
                else if (!(item is ToolStripSeparator))
                    UpdateToolStripText(item);
            }
        }

        private void UpdateToolStripText(ToolStripItem item)
        {
            // The item's Name is the lookup key, so renaming an item in the layout also requires a
            // matching text entry.
            item.ToolTipText = UserTexts.GetText(item.Name);
        }

        /// <summary>
        /// Sets the item's own caption, then recurses only into ToolStripMenuItem children;
        /// separators and other drop-down item types are left alone.
        /// </summary>
        private void UpdateMenuText(ToolStripMenuItem menuItem)
		{
			menuItem.Text = UserTexts.GetText(menuItem.Name);
            for (int index = 0; index < menuItem.DropDownItems.Count; index++ )
            {
                if (menuItem.DropDownItems[index] is ToolStripMenuItem)
                    UpdateMenuText((ToolStripMenuItem) menuItem.DropDownItems[index]);
            }
		}

        /// <summary>
        /// Each label's Name is the key of a format string. Its placeholders get the header values
        /// of the open archive, or empty strings when none is open, so the captions still show
        /// after a close.
        /// </summary>
        private void UpdateStatusStripTexts()
        {
            string cid = "";
            string softVersion = "";
            string branch = "";
            string cfg = "";

            if (this.Archive != null)
            {
                // Controller and branch names are looked up by prefixed keys; for example
                // ControllerId 5 reads the text under key "cid5" and branch 2 the text under
                // "br2".
                cid = UserTexts.GetText("cid" + this.Archive.Cfg.Header.ControllerId);
                softVersion = this.Archive.Cfg.Header.ApplicationVersionAsString;
                branch = UserTexts.GetText("br" + this.Archive.Cfg.Header.ApplicationBranch);
                cfg = this.Archive.Cfg.Header.ConfigFormat.ToString();
            }

            this.toolStripStatusLabelControllerID.Text = String.Format(UserTexts.GetText(this.toolStripStatusLabelControllerID.Name), cid);
            // The version format receives two arguments: the version string as {0} and the branch
            // name as {1}.
            this.toolStripStatusLabelVersion.Text = String.Format(UserTexts.GetText(this.toolStripStatusLabelVersion.Name), softVersion, branch);
            this.toolStripStatusLabelConfigFormat.Text = String.Format(UserTexts.GetText(this.toolStripStatusLabelConfigFormat.Name), cfg);
            // Shows an empty file name when the archive was downloaded from a controller and not
            // yet saved.
            this.toolStripStatusLabelFileName.Text = String.Format(UserTexts.GetText(this.toolStripStatusLabelFileName.Name), this._openFileName);
        }

        /// <summary>
        /// Clears the language menu first because it is rebuilt at the end of this method; without
        /// the clear, each call would append a duplicate set of languages.
        /// </summary>
        public void UpdateTexts(UserTextsXml userTexts)
        {
            languageToolStripMenuItem.DropDownItems.Clear();
            this.UpdateToolStripItemsText(this.menuStripMain.Items);
            this.UpdateToolStripItemsText(this.toolStripMain.Items);
            this.UpdateToolStripItemsText(this.closeToolStrip.Items);
            // The save and help drop-downs and the controllers context menu are not in the
            // Controls tree, so they are refreshed explicitly here.
            this.UpdateToolStripItemsText(this.saveDropDown.Items);
            this.UpdateToolStripItemsText(this.helpDropDown.Items);
            this.UpdateToolStripItemsText(this.contextMenuStripConnectedControllers.Items);

            UpdateStatusStripTexts();

            // Each filter text is expected to be a description|pattern pair, and the four are
            // joined with '|'. If a text is malformed, FileDialog.Filter throws ArgumentException,
            // which is caught and leaves the dialogs' previous filters in place.
            try
            {
                string allNanoFiles = userTexts.GetText("netAllNanoFilesFilter");
                string archiveFilter = userTexts.GetText("netArchiveFilter");
                string firmwareFilter = userTexts.GetText("netFirmwareFilter");
                string packageFilter = userTexts.GetText("netPackageFilter");

                openFileDialog.Filter = String.Format("{0}|{1}|{2}|{3}", allNanoFiles, archiveFilter, firmwareFilter, packageFilter);
                // The save dialog offers only the archive filter; SaveArchiveToFirmware
                // temporarily adds the firmware filter when needed.
                saveFileDialog.Filter = archiveFilter;
            }
            catch (Exception)
            {
                // File filter failed.
            }

            // Walks the whole control tree so every IExternalTextsControl at any depth gets the
            // new texts.
            foreach (Control control in Controls)
                UpdateTexts(control, userTexts);

            // One menu item per language; the Tag keeps the RegionInfo that language_Click passes
            // to SelectLanguage, and the item matching SelectedRegion is checked.
            foreach (UserLanguage userLanguage in userTexts.Languages)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(userLanguage.Region.NativeName);
                item.Tag = userLanguage.Region;
                item.Checked = userLanguage.Region.Equals(UserTexts.SelectedRegion);
                item.Click += language_Click;
                languageToolStripMenuItem.DropDownItems.Add(item);
            }

            // The start selector is refreshed explicitly because it may be disposed and rebuilt
            // outside panelConfiguration's tree.
            this.StartSelector.UpdateTexts(userTexts);

            // Cached in fields because ImportFirmwarePackage reads them later; they stay empty
            // until the first UpdateTexts call.
            _textPackageImportTitle = userTexts.GetText("netPackageImportTitle");
            _textPackageImportNotSupported = userTexts.GetText("netPackageImportNotSupported");
            _textPackageImportFinished = userTexts.GetText("netPackageImportFinished");
        }

        /// <summary>
        /// Recurses into every child even when the parent handles its own texts, so nested
        /// IExternalTextsControls are reached too.
        /// </summary>
        private void UpdateTexts(Control inControl, UserTextsXml userTexts)
        {
            if (inControl is IExternalTextsControl)
                ((IExternalTextsControl)inControl).UpdateTexts(userTexts);

            foreach (Control control in inControl.Controls)
                UpdateTexts(control, userTexts);
        }

        /// <summary>
        /// Changing the region alone does nothing visible; all texts are reapplied immediately.
        /// </summary>
        private void SelectLanguage(RegionInfo language)
        {
            UserTexts.SelectedRegion = language;
            UpdateTexts(UserTexts);
        }

        /// <summary>
        /// Also wired to the File menu and StartSelector.OpenClick. An unsaved archive is offered
        /// for saving first, and choosing Cancel stops before the dialog opens.
        /// </summary>
        private void openToolStripButton_Click(object sender, EventArgs e)
        {
            if (this.SaveArchiveCanceled())
                return;

            openFileDialog.InitialDirectory = this._archivesDir;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // The selector is hidden while the file loads and shown again in finally; the
                // IsDisposed check is needed because a selection change disposes every old control
                // in panelConfiguration, including the selector.
                this.StartSelector.Visible = false;
                try
                {
                    // Drops the current state without asking again, since the save prompt has
                    // already been answered; for an archive file, OpenFile's CloseArchive then
                    // returns true because _archive is null.
                    CloseInvalidArchive();
                    OpenFile(openFileDialog.FileName);
                    // The folder is remembered only when OpenFile finishes without throwing.
                    this._archivesDir = Path.GetDirectoryName(openFileDialog.FileName);
                }
                finally
                {
                    if (!this.StartSelector.IsDisposed)
                        this.StartSelector.Visible = true;
                }
            }
            else
            {
                UpdateStatusStripTexts(); // clean messages
            }
        }

        /// <summary>
        /// When the firmware panel shows a selected firmware, Save as writes the archive into a
        /// firmware file and refreshes the list so the new file appears; otherwise it is an
        /// ordinary archive save with a dialog. Also wired to the firmware panel's AppendArchive
        /// event.
        /// </summary>
        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this._firmwareUpdate != null && this._firmwareUpdate.SelectedFirmware != null)
            {
                SaveArchiveToFirmware(String.Empty, this._firmwareUpdate.SelectedFirmware);
                this._firmwareUpdate.RefreshFirmwares();
            }
            else
                SaveArchive(String.Empty);
        }

        private void uploadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Focus moves to the tree, or to the hidden setpoints panel, before anything is
            // written to the controller.
            if (_hiddenSetpoints == null) 
                this.configurationTree.Focus();
            else 
                this._hiddenSetpoints.Focus();

            // The hidden setpoints panel takes precedence: while it is shown, its values are
            // written instead of the archive. Nothing happens without a selected device.
            if (_hiddenSetpoints != null && this.connectedControllers.SelectedDevice != null)
                _hiddenSetpoints.WriteAll((uint) this.connectedControllers.SelectedDevice.COMPort);
            else if (this.connectedControllers.SelectedDevice != null)
                UploadArchive(this.connectedControllers.SelectedDevice.COMPort);
        }

        /// <summary>
        /// Dereferences SelectedDevice without a check; UpdateUi enables the download items only
        /// when a non-DFU device is selected. Also wired to StartSelector.DownloadClick.
        /// </summary>
        private void downloadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DownloadArchive(connectedControllers.SelectedDevice.COMPort);
        }

        private void closeToolStripButton_Click(object sender, EventArgs e)
        {
            // With no archive but a firmware panel shown, the panel is dropped without a prompt;
            // otherwise CloseArchive asks about unsaved changes and may keep the archive open.
            if (this.Archive == null && this._firmwareUpdate != null)
            {
                this.CloseInvalidArchive();
            }
            else
            {
                this.CloseArchive();
            }
            UpdateStatusStripTexts();
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveArchive(this._openFileName);
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void saveToolStripButton_ButtonClick(object sender, EventArgs e)
        {
            // The split button's main part saves straight away when Save is enabled (archive
            // changed or never saved); otherwise it opens the drop-down so Save as stays
            // reachable.
            if (saveToolStripMenuItem1.Enabled)
                saveToolStripMenuItem1.PerformClick();
            else
                saveToolStripButton.ShowDropDown();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // ApplicationSettingsBase.Upgrade copies user settings from the previous application
            // version. The flag is cleared and saved so this runs once per new version.
            if (Settings.Default.UpgradeRequired)
            {
                Settings.Default.Upgrade();
                Settings.Default.UpgradeRequired = false;
                Settings.Default.Save();
            }

            this.Size = Settings.Default.MainFormSize;
            this.Location = Settings.Default.MainFormLocation;
            // If the restored window lies entirely outside the working area of the nearest screen
            // (for example, after a monitor was removed), it is moved to that screen's
            // working-area origin.
            Rectangle appRect = new Rectangle(this.Location, this.Size);
            Screen screen = Screen.FromRectangle(appRect);
            if ( !screen.WorkingArea.IntersectsWith(appRect) )
            { 
                this.Location = screen.WorkingArea.Location; 
            } 
            // The window state is applied after size and location, so the saved bounds become the
            // restore bounds when the window is maximized.
            this.WindowState = Settings.Default.MainFormWindowState;

            try
            {
                // SplitterDistance throws when the saved value does not fit the current size and
                // the 100-pixel minimum panel sizes; the exception is swallowed and the layout's
                // 250 stays.
                this.splitContainerMain.SplitterDistance = Settings.Default.MainFormConfigurationSplitter;
            }
            catch
            {
            }

            // The language is stored as a two-letter region name in FormClosing and turned back
            // into a RegionInfo here; SelectLanguage also reapplies every text.
            SelectLanguage(new RegionInfo(Settings.Default.Language));

            saveFileDialog.DefaultExt = Extensions.Archive;
        }

        /// <summary>
        /// The panels' settings are saved before the close decision, so they are stored even if the
        /// user then cancels.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_firmwareUpdate != null)
            {
                _firmwareUpdate.SaveSettings();
            }
            if (_archiveInformation != null)
            {
                _archiveInformation.SaveSettings();
            }

            // The selector is hidden while CloseArchive may prompt; if the user cancels the save
            // prompt, e.Cancel is true and the selector is shown again.
            this.StartSelector.Visible = false;
            e.Cancel = !CloseArchive();

            if (!e.Cancel)
            {
                Settings.Default.MainFormWindowState = WindowState;
                // When System menu is used (right-click upper-left corner) location/size is same as maximized -> save original.
                if (WindowState == FormWindowState.Normal)
                {
                    Settings.Default.MainFormSize = this.Size;
                    Settings.Default.MainFormLocation = this.Location;
                }
                else
                {
                    Settings.Default.MainFormSize = this.RestoreBounds.Size;
                    Settings.Default.MainFormLocation = this.RestoreBounds.Location;
                }
                Settings.Default.MainFormConfigurationSplitter = this.splitContainerMain.SplitterDistance;
                // The language is saved only when the texts define at least one language.
                if (UserTexts.Languages.Count > 0)
                {
                    Settings.Default.Language = UserTexts.SelectedRegion.TwoLetterISORegionName;
                }
                this.configurationTree.SaveSettings();
                Settings.Default.Save();
            }
            else
            {
                this.StartSelector.Visible = true;
            }
        }

        private void firmwareUpdateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SelectFirmware();
        }

        /// <summary>
        /// Builds an updater for the selected firmware and device. It reports progress on the
        /// status bar, can ask the form to reselect a USB device and to upload an archive through
        /// the events, and the whole form stays disabled until firmwareUpdater_ProgrammingFinished
        /// turns it back on.
        /// </summary>
        private void programFirmwareToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FirmwareUpdater firmwareUpdater = new FirmwareUpdater(this._firmwareUpdate.SelectedFirmware, this.connectedControllers.SelectedDevice);
            firmwareUpdater.ProgressBar = toolStripProgressBar;
            firmwareUpdater.UserTexts = UserTexts;
            firmwareUpdater.ProgrammingFinished += firmwareUpdater_ProgrammingFinished;
            firmwareUpdater.SelectUsbDevice += firmwareUpdater_SelectUsbDevice;
            firmwareUpdater.UploadArchive += firmwareUpdater_UploadArchive;
            firmwareUpdater.CompatibleFirmwaresXml = this.CompatibleFirmwaresXml;
           
            this.Enabled = false;
            firmwareUpdater.Program();
        }

        /// <summary>
        /// Uploads on behalf of the updater and reports a single message: a hard error wins over an
        /// unknown-objects note, and an empty message means success.
        /// </summary>
        private void firmwareUpdater_UploadArchive(object sender, UploadArchiveEventsArgs e)
        {
            string error, unknownObjects;
            this.UploadArchive(e.Archive, e.Com, out error, out unknownObjects);
            if (error != string.Empty)
            {
                e.ErrorMessage = error;
            }
            else if (unknownObjects != string.Empty)
            {
                e.ErrorMessage = unknownObjects;
            }
            else
            {
                e.ErrorMessage = string.Empty;
            }
        }
        
        /// <summary>
        /// Two passes over non-DFU devices: first a match on serial number, then on COM port. The
        /// first match becomes the selected device, and Selected reports whether either pass found
        /// one.
        /// </summary>
        private void firmwareUpdater_SelectUsbDevice(object sender, SelectUsbDeviceEventArgs e)
        {
            foreach (USBDevice device in this.connectedControllers.Devices)
            {
                if (!device.DFU && device.SerialNumber == e.UsbDevice.SerialNumber)
                {
                    this.connectedControllers.SelectedDevice = device;
                    this.StartSelector.UpdateSelectedDevice();
                    e.Selected = true;
                    return;
                }
            }

            foreach (USBDevice device in this.connectedControllers.Devices)
            {
                if (!device.DFU && device.COMPort == e.UsbDevice.COMPort)
                {
                    this.connectedControllers.SelectedDevice = device;
                    this.StartSelector.UpdateSelectedDevice();
                    e.Selected = true;
                    return;
                }
            }

            e.Selected = false;
        }
        
        private void MainForm_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops are accepted, with the Copy effect; other data keeps
            // DragDropEffects.None, so the drop is refused.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.Copy;
        }

        private void MainForm_DragDrop(object sender, DragEventArgs e)
        {
            var data = (string[])e.Data.GetData(DataFormats.FileDrop);
            // Only the first dropped file is opened; any others are ignored.
            if (data.Length > 0)
                OpenFile(data[0]);
        }

        /// <summary>
        /// Snapshots the current panel controls before the new one is added, so the finally block
        /// disposes exactly the old ones (including the start selector) and never e.Control.
        /// SelectFirmware and ShowHiddenSetpoints also call this directly with a control they
        /// built.
        /// </summary>
        private void configurationTree_SelectionChanged(object sender, ConfigurationTreeSelectionChangeArgs e)
        {
            Control[] controls = panelConfiguration.Controls.Cast<Control>().ToArray();
            
            try
            {
                // Settings of the outgoing firmware and info panels are saved before their
                // references are dropped.
                if (this._firmwareUpdate != null) 
                {
                    this._firmwareUpdate.SaveSettings();
                    this._firmwareUpdate = null;
                }

                if (this._archiveInformation != null)
                {
                    this._archiveInformation.SaveSettings();
                    this._archiveInformation = null;
                }

                // Cleared on every change, so uploads go back to writing the archive unless the
                // new control is again a hidden setpoints panel.
                this._hiddenSetpoints = null;

                if (e.Control != null)
                {
                    // Wait cursors cover applying texts and adding the new control, and are reset
                    // in finally even if either step throws.
                    Application.UseWaitCursor = true;
                    this.Cursor = Cursors.WaitCursor;
                    try
                    {
                        UpdateTexts(e.Control, UserTexts);
                        
                        // The curve editor is shown without the panel border; every other control
                        // gets the border captured in the constructor.
                        if (e.Control is NanoCurveEdit.NanoCurveEdit)
                            this.panelConfiguration.BorderStyle = BorderStyle.None;
                        else 
                            this.panelConfiguration.BorderStyle = this._panelConfigurationBorderStyle;
                        this.panelConfiguration.Controls.Add(e.Control);
                    }
                    finally
                    {
                        Application.UseWaitCursor = false;
                        this.Cursor = Cursors.Default;
                    }

                    // The firmware panel asks the form through events whether programming and
                    // archive appending are allowed, and triggers them through the same handlers
                    // as the toolbar.
                    if (e.Control is FirmwareUpdate)
                    {
                        this._firmwareUpdate = (FirmwareUpdate)e.Control;
                        this._firmwareUpdate.ProgrammingEnabled += firmwareUpdate_ProgrammingEnabled;
                        this._firmwareUpdate.ProgramFirmware += programFirmwareToolStripMenuItem_Click;
                        this._firmwareUpdate.AppendArchiveEnabled += firmwareUpdate_AppendArchiveEnabled;
                        this._firmwareUpdate.AppendArchive += saveAsToolStripMenuItem_Click;
                    }
                    else if (e.Control is ArchiveInfoListView)
                    {
                        this._archiveInformation = (ArchiveInfoListView)e.Control;
                    }
                    else if (e.Control is HiddenSetpoints)
                    {
                        this._hiddenSetpoints = (HiddenSetpoints)e.Control;
                    }
                    else if (e.Control is NanoCurveEdit.NanoCurveEdit)
                    {
                        var curveEdit = e.Control as NanoCurveEdit.NanoCurveEdit;
                        // The curve editor's splitter is restored from user settings.
                        curveEdit.SplitterDistance = Settings.Default.CurvesSplitterPosition;
                    }
                }
            }
            finally
            {
                // Runs even if adding the new control failed, so the old controls are always
                // disposed and removed.
                foreach (Control control in controls)
                {
                    control.Dispose();
                    this.panelConfiguration.Controls.Remove(control);
                }

                // IO editors get keyboard focus once the old controls are gone.
                if (e.Control is IOEdit)
                {
                    e.Control.Select();
                    e.Control.Focus();
                }
            }
        }

        private void firmwareUpdate_AppendArchiveEnabled(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Setting Cancel to true disables appending; an archive must be open to be appended to
            // a firmware.
            e.Cancel = this.Archive == null;
        }

        private void firmwareUpdate_ProgrammingEnabled(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Programming needs both a selected device and a selected firmware file.
            e.Cancel = this.connectedControllers.SelectedDevice == null || this._firmwareUpdate.SelectedFirmware == null;
        }

        private void contextMenuStripConnectedControllers_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the Opening event keeps the context menu closed when no device is
            // selected.
            e.Cancel = this.connectedControllers.SelectedDevice == null;
        }

        private void language_Click(object sender, EventArgs e)
        {
            // The Tag is the RegionInfo stored when UpdateTexts built the language menu.
            SelectLanguage((RegionInfo)((ToolStripMenuItem)sender).Tag);
        }

        /// <summary>
        /// Override to show your about dialog.
        /// </summary>
        protected virtual void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Virtual so a derived form can show its own dialog. The default dialog is created
            // once, reused afterwards, and gets fresh texts and its help topic on every show; a
            // dialog assigned through AboutDialog is used as is.
            if (AboutDialog == null)
            {
                AboutDialog = new AboutDialogExternalTexts(System.Reflection.Assembly.GetExecutingAssembly());
            }
            AboutDialog.UpdateTexts(UserTexts);
            applicationHelpProvider.SetHelpKeyword(AboutDialog, 10050.ToString());
            applicationHelpProvider.SetHelpNavigator(AboutDialog, HelpNavigator.TopicId);
            AboutDialog.ShowDialog();
        }

        private void applicationHelpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the index of the application help file; the menu item is enabled only when
            // that file existed at start-up.
            Help.ShowHelpIndex(this, NanoEditPaths.ApplicationHelp);
        }

        private void controllerHelpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Help.ShowHelpIndex(this, NanoEditPaths.ControllerHelp);
        }

        /// <summary>
        /// The first device that connects is selected automatically; later ones do not replace an
        /// existing selection.
        /// </summary>
        private void connectedControllers_DeviceConnected(object sender, USBDeviceArgs args)
        {
            if (this.connectedControllers.SelectedDevice == null)
            {
                this.connectedControllers.SelectedDevice = args.Device;
                this.StartSelector.UpdateSelectedDevice();
            }
        }

        /// <summary>
        /// KeyPreview makes this see keys before child controls. With Shift+Alt held, S then D
        /// switches the selected device to DFU mode, C then H clears the history, and H after any
        /// other key shows the hidden setpoints; _lastKey records each Shift+Alt key for the next
        /// press.
        /// </summary>
        private void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Shift && e.Alt)
            {
                switch (e.KeyCode)
                {
                    case Keys.D:
                        if (this._lastKey == Keys.S)
                        {
                            // Needs a selected device on COM port 1 or higher; the manipulator
                            // connects, sends the DFU switch and disconnects in that order.
                            if (this.connectedControllers.SelectedDevice != null && this.connectedControllers.SelectedDevice.COMPort >= 1)
                            {
                                DirectArchiveManipulator manip = new DirectArchiveManipulator((uint)this.connectedControllers.SelectedDevice.COMPort, DeviceAddress);
                                manip.Connect();
                                manip.SwitchToDfuMode();
                                manip.Disconnect();
                            }
                        }
                        break;
                    case Keys.H:
                        if (this._lastKey == Keys.C)
                        {
                            ClearHistory();
                        }
                        else
                        {
                            ShowHiddenSetpoints();
                        }
                        break;
                }

                this._lastKey = e.KeyCode;
            }
            else
            {
                this._lastKey = Keys.None;
            }
        }

        /// <summary>
        /// Double-clicking a device downloads its archive, after the usual save prompt in
        /// DownloadArchive.
        /// </summary>
        private void connectedControllers_DeviceDoubleClick(object sender, USBDeviceArgs args)
        {
            DownloadArchive(args.Device.COMPort);
        }

        /// <summary>
        /// Builds a fresh selector and connects its three buttons to the same handlers as the
        /// toolbar. It adds the selector to panelConfiguration only if it is not already there,
        /// then applies texts and the current device; CloseInvalidArchive calls this again after a
        /// selection change has disposed the old one.
        /// </summary>
        private void InitStartSelector()
        {
            this.StartSelector = new Shared.StartSelector
            {
                AutoScroll = true,
                Devices = this.connectedControllers,
                DisableSideLines = false,
                Dock = DockStyle.Fill,
                Location = new System.Drawing.Point(0, 0),
                Logo = null,
                Margin = new Padding(4),
                Size = new System.Drawing.Size(752, 391),
                TabIndex = 0
            };
            this.StartSelector.DownloadClick += downloadToolStripMenuItem_Click;
            this.StartSelector.FirmwareUpdateClick += firmwareUpdateToolStripMenuItem_Click;
            this.StartSelector.OpenClick += openToolStripButton_Click;
            if (!this.panelConfiguration.Controls.Contains(this.StartSelector))
            {
                this.panelConfiguration.Controls.Add(this.StartSelector);
            }
            this.StartSelector.UpdateTexts(this.UserTexts);
            this.StartSelector.UpdateSelectedDevice();
        }

        /// <summary>
        /// Dispatches on the lowercase extension, including the leading dot that Path.GetExtension
        /// returns. An archive opens only if CloseArchive succeeds (the save prompt was not
        /// cancelled), a firmware file opens the firmware panel, and a package is imported. Missing
        /// files and unknown extensions do nothing.
        /// </summary>
        private void OpenFile(string fileName)
        {
            this.StartSelector.Visible = false;
            try
            {
                if (File.Exists(fileName))
                {
                    string extension = Path.GetExtension(fileName).ToLower();
                    if (Extensions.Archive == extension && CloseArchive())
                    {
                        OpenArchive(fileName);
                    }
                    if (Extensions.Firmware == extension)
                    {
                        SelectFirmware(fileName);
                    }
                    if (Extensions.Package == extension)
                    {
                        ImportFirmwarePackage(fileName);
                    }
                }
            }
            finally
            {
                if (!this.StartSelector.IsDisposed)
                    this.StartSelector.Visible = true;
            }
        }

        /// <summary>
        /// Re-initializes the import dialog with empty folders and older-only overwriting before
        /// importing, unlike the Ask mode set in the constructor.
        /// </summary>
        private void ImportFirmwarePackage(string fileName)
        {
            if (this._fiWrapper != null)
            {
                Cursor oldCursor = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    this._fiWrapper.InitDialog("", "", FirmwareImportWrapper.ImportFilter.NANO,
                        false, FirmwareImportWrapper.OverwriteFiles.DefaultOlderOnly, "");

                    this._fiWrapper.ImportFirmware(fileName);
                }
                finally
                {
                    // The cursor is restored and the finished message shown in finally, so the
                    // message appears whether or not ImportFirmware throws.
                    Cursor.Current = oldCursor;
                    MessageBox.Show(String.Format(this._textPackageImportFinished, Path.GetFileName(fileName)), this._textPackageImportTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            else
            {
                MessageBox.Show(this._textPackageImportNotSupported, this._textPackageImportTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// An empty name opens the firmware panel on the application folder; a file name opens it
        /// on that file's folder and then selects that file in the panel.
        /// </summary>
        private void SelectFirmware(string name = "")
        {
            FirmwareUpdate firmwareUpdate = new FirmwareUpdate();
            firmwareUpdate.Dock = DockStyle.Fill;
            firmwareUpdate.FirmwareDirectory = name.Equals(String.Empty) ? NanoEditPaths.GetAppDir() : Path.GetDirectoryName(name);


            ConfigurationTreeSelectionChangeArgs args = new ConfigurationTreeSelectionChangeArgs(firmwareUpdate);
            // The tree node is selected first so its colour can be read; the panel's background
            // uses that colour, or the default node colour when no node is selected.
            this.configurationTree.SelectNode(NodeType.FirmwareUpdate);
            var config = this.configurationTree.SelectedConfigurationNode;
            firmwareUpdate.BackColor = config != null ? config.Color : BasicNode.DefaultColor;
            // Called directly with the new panel, so the panel is installed and the old controls
            // are disposed by the usual path.
            configurationTree_SelectionChanged(this, args);
            
            if (!name.Equals(string.Empty))
                firmwareUpdate.SelectFirwmareFile(name);
        }
        
        private void firmwareUpdater_ProgrammingFinished(object sender, EventArgs e)
        {
            // The only place that re-enables the form after programmFirmware disabled it.
            this.Enabled = true;
        }

        public InteliNanoArchive Archive { get { return _archive; } }

        public UserTextsXml UserTexts { get { return _userTexts; } }

        public CompatibleFirmwaresXml CompatibleFirmwaresXml { get; private set; }

        public LocalIconsDatabase LocalIcons { get; private set; }

        public BackPanelFile BackPanelFile { get; private set; }

        public RulesAnalyser RulesAnalyser { get; private set; }

        /// <summary>
        /// Serves icon requests from the archive's supported-icons table using the local icon
        /// database; OpenArchive subscribes this for each opened archive.
        /// </summary>
        void SupportedIcons_GetLocalIcon(object sender, CfgSupportedIcons.GetLocalIconEventArgs e)
        {
            e.Icon = this.LocalIcons.Icon(e.IconCode, e.Inverted);
        }

        /// <summary>
        /// Removes alarm history.
        /// </summary>
        private void ClearHistory()
        {
            if (this.Archive != null)
            {
                // Only Yes clears; No and Cancel both leave the history intact. The History node
                // is then selected.
                if (MessageBox.Show(this.UserTexts.GetText("neqClearHistory"), this.UserTexts.GetText("neqClearHistoryCaption"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    this.Archive.History.Clear();
                    this.configurationTree.SelectNode(NodeType.History);
                }
            }
        }

        /// <summary>
        /// Requires a selected device that is not in DFU mode; a DFU device gets an error message
        /// instead.
        /// </summary>
        private void ShowHiddenSetpoints()
        {
            if (this.connectedControllers.SelectedDevice == null)
            {
                return;
            }
            if (this.connectedControllers.SelectedDevice.DFU)
            {
                MessageBox.Show(this._userTexts.GetText("cantShowHiddenSetPointsInDfu"), this._userTexts.GetText("neeDialogCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            HiddenSetpoints hiddenSetpoints = new HiddenSetpoints();
            hiddenSetpoints.Dock = DockStyle.Fill;
            ConfigurationTreeSelectionChangeArgs args = new ConfigurationTreeSelectionChangeArgs(hiddenSetpoints);
            
            this.configurationTree.SelectNode(NodeType.HiddenSetpoints);
            // All values are read from the controller before the panel is shown; from then on,
            // uploads write these values through WriteAll.
            hiddenSetpoints.ReadAll((uint) this.connectedControllers.SelectedDevice.COMPort);
            configurationTree_SelectionChanged(this, args);
        }

        /// <summary>
        /// Resets the archive, tree, panel, firmware panel and file name without any prompt.
        /// Controls.Clear removes the panel's controls without disposing them. The start selector
        /// is rebuilt if a selection change disposed it, otherwise the existing one is put back.
        /// </summary>
        private void CloseInvalidArchive()
        {
            this._archive = null;
            configurationTree.Archive = null;
            panelConfiguration.Controls.Clear();
            this._firmwareUpdate = null;
            this._openFileName = string.Empty;
            if (this.StartSelector.IsDisposed)
            {
                InitStartSelector();
                return;
            }
            this.panelConfiguration.Controls.Add(this.StartSelector);
        }

        /// <summary>
        /// Returns true when nothing is open or the user did not cancel the save prompt; false
        /// leaves the archive open and tells the caller to stop.
        /// </summary>
        private bool CloseArchive()
        {
            if (this.Archive == null)
            {
                return true;
            }

            if (SaveArchiveCanceled())
            {
                return false;
            }

            CloseInvalidArchive();
            return true;           
        }

        /// <summary>
        /// An empty name means DownloadArchive has already filled _archive from the controller, so
        /// reading is skipped and _openFileName stays empty, which marks the archive unsaved.
        /// </summary>
        private void OpenArchive(string fileName)
        {
            if (fileName != String.Empty)
            {
                _archive = new InteliNanoArchive();
                try
                {
                    _archive.ReadFromXml(fileName);
                    // Rejects files whose configuration format is newer than the code supports;
                    // for example, format 7 against a maximum of 6 is refused.
                    if (_archive.Cfg.Header.ConfigFormat > _archive.Cfg.MaximalSupportedVersion)
                        throw new Exception(UserTexts.GetText("neeConfigurationCompatibility"));

                    // validate archive type
                    if (this.CompatibleFirmwaresXml.AllControllers.Any(n => n.Any(m => m.ApplicationBranch == _archive.Cfg.Header.ApplicationBranch)) == false)
                        throw new Exception(UserTexts.GetText("neeInvalidArchiveFileFormat"));
                }
                catch (Exception ex)
                {
                    // Every read or validation failure ends the same way: the reason is shown, the
                    // state is reset and the status bar is cleared.
                    string reason = ex.Message;
                    string caption = UserTexts.GetText("neeDialogCaption");
                    MessageBox.Show(String.Format(UserTexts.GetText("neeOpenArchive"), reason), caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    CloseInvalidArchive();
                    UpdateStatusStripTexts();
                    return;
                }
            }

            _openFileName = fileName;
            _archive.UserTexts = this.UserTexts;
            _archive.Cfg.EcuListName = NanoEditPaths.GetEcuListName();
            // A branch change switches the text set and reapplies all texts, because many texts
            // depend on the branch.
            if (UserTexts.SelectedBranch != this.Archive.Cfg.Header.ApplicationBranch)
            {
                UserTexts.SelectedBranch = (int) Archive.Cfg.Header.ApplicationBranch;
                UpdateTexts(UserTexts);
            }
            // The tree and the rules analyser are pointed at the new archive, then the icon
            // handler is attached.
            configurationTree.Archive = this.Archive;
            RulesAnalyser.Archive = this.Archive;
            Archive.Cfg.SubTables.SupportedIcons.GetLocalIcon += SupportedIcons_GetLocalIcon;

            UpdateStatusStripTexts();

            // Unsupported tables only raise a warning; the archive still opens.
            if (Archive.Cfg.SubTables.AllTablesSupported() == false)
            {
                string caption = UserTexts.GetText("neeConfigurationCompatibilityCaption");
                MessageBox.Show(UserTexts.GetText("neeConfigurationCompatibility"), caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // Expands the tree panel at once; UpdateUi would otherwise do this only on the next
            // idle.
            if (splitContainerMain.Panel1Collapsed)
            {
                splitContainerMain.Panel1Collapsed = false;
            }

            this.configurationTree.Focus();
        }

        /// <summary>
        /// Saves current archive to specified file.
        /// </summary>
        /// <param name="fileName">File name or empty string to show save dialog.</param>
        /// <returns>False if save was canceled.</returns>
        private bool SaveArchive(string fileName)
        {
            // An empty name shows the save dialog, and cancelling it returns false so callers such
            // as SaveArchiveCanceled can abort.
            if (fileName.Equals(String.Empty))
            {
                saveFileDialog.FileName = String.Empty;
                saveFileDialog.InitialDirectory = this._archivesDir;
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    fileName = saveFileDialog.FileName;
                    this._archivesDir = Path.GetDirectoryName(saveFileDialog.FileName);
                }
                else
                {
                    return false;
                }
            }

            // Declining to overwrite an existing file in the default archives folder also counts
            // as a cancelled save.
            if (this.CanSaveArchiveToFileName(fileName) == false)
            {
                return false;
            }

            // The second argument is true unless SaveDecrypted is set. The new name and status are
            // stored only after the write returns, so later plain saves go to this file.
            Archive.SaveToXml(fileName, !this._extraSettings.SaveDecrypted);
            _openFileName = fileName;
            UpdateStatusStripTexts();
            return true;
        }

        /// <summary>
        /// Checks if file can be overwritten.
        /// </summary>
        private bool CanSaveArchiveToFileName(string fileName)
        {
            // The prompt appears only when the target already exists directly in the default
            // archives folder; the folder check is a plain string comparison of the two paths.
            string directory = Path.GetDirectoryName(fileName);
            string defaultArchivesDir = NanoEditPaths.GetDefaultArchivesDir();
            bool fileExists = File.Exists(fileName);

            if (directory.Equals(defaultArchivesDir) && fileExists)
            {
                string caption = this._userTexts.GetText("newDialogCaption");                
                if (MessageBox.Show(this._userTexts.GetText("neqSaveToDefaultArchive"), caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true only when the caller must stop. It prompts when the archive has changes or
        /// was never saved to a file: Cancel stops, Yes saves (through the dialog if there is no
        /// name yet) and stops if that save is cancelled, and No discards.
        /// </summary>
        private bool SaveArchiveCanceled()
        {
            if (this.Archive == null)
            {
                return false;
            }
            if (this.Archive.Changed || this._openFileName.Equals(String.Empty))
            {
                switch (MessageBox.Show(UserTexts.GetText("netDlgSaveArchive"), UserTexts.GetText("netDlgSaveArchiveCaption"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
                {
                    case DialogResult.Cancel:
                        return true;
                    case DialogResult.Yes:
                        if (SaveArchive(_openFileName) == false)
                        {
                            return true; // save was canceled 
                        }
                        break;
                }
                
            }

            return false;
        }

        /// <summary>
        /// Saves current archive as firmware to specified file.
        /// </summary>
        /// <param name="fileName">File name or empty string to show save dialog</param>
        /// <returns>False if save was canceled.</returns>
        private bool SaveArchiveToFirmware(string fileName, InteliNanoFirmware firmware)
        {
            // The application folder and the firmware filter are added to the shared save dialog
            // only for this call, and finally restores both so later archive saves are unaffected.
            if (fileName.Equals(String.Empty))
            {
                FileDialogCustomPlace appDirPlace = new FileDialogCustomPlace(NanoEditPaths.GetAppDir());
                string filterHistory = this.saveFileDialog.Filter;
                try
                {
                    this.saveFileDialog.CustomPlaces.Add(appDirPlace);
                    this.saveFileDialog.Filter = String.Format("{0}|{1}", UserTexts.GetText("netFirmwareFilter"), filterHistory);
                    this.saveFileDialog.InitialDirectory = Path.GetDirectoryName(firmware.FileName);
                    this.saveFileDialog.FileName = String.Empty;
                    
                    if (this.saveFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        // Choosing a name without the firmware extension falls back to a plain
                        // archive save with that name. The extension comparison is case-sensitive.
                        if (!Path.GetExtension(this.saveFileDialog.FileName).Equals(Extensions.Firmware))
                        {
                            return this.SaveArchive(this.saveFileDialog.FileName);                            
                        }
                        
                        fileName = this.saveFileDialog.FileName;
                    }
                    else
                    {
                        return false;
                    }
                }
                finally
                {
                    this.saveFileDialog.CustomPlaces.Remove(appDirPlace);
                    this.saveFileDialog.Filter = filterHistory;
                }
            }

            bool saveFile = true;
            // An existing target is overwritten only if it loads and belongs to the
            // custom-firmwares group; a file that fails to load counts as replaceable.
            if (File.Exists(fileName))
            {
                InteliNanoFirmware newFirmware = new InteliNanoFirmware();
                if (newFirmware.LoadFromXml(fileName, false) == true)
                {
                    if (newFirmware.Group != "netCustomFirmwares")
                    {
                        saveFile = false;
                    }
                }
            }

            if (saveFile)
            {
                // The source firmware is reloaded in full from its own file, moved to the custom
                // group, then written with the archive embedded under the same encryption flag as
                // archive saves.
                firmware.LoadFromXml(firmware.FileName, true);
                firmware.Group = "netCustomFirmwares";
                firmware.TranslateGroup = true;
                firmware.SaveToXml(fileName, this.Archive, !this._extraSettings.SaveDecrypted);
                return true;
            }
            else
            {
                MessageBox.Show(this._userTexts.GetText("netSaveFirmwareErrorDialogMessage"), this._userTexts.GetText("netSaveFirmwareErrorDialogTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
        }

        private void DownloadArchive(int com)
        {
            this.StartSelector.Visible = false;
            try
            {
                // A cancelled save prompt or a negative port stops the download; the finally block
                // still shows the selector again.
                if (SaveArchiveCanceled() || com < 0)
                {
                    return;
                }
                Cursor.Current = Cursors.WaitCursor;
                try
                {
                    // The previous archive is replaced by an empty one before reading, so on any
                    // handled read error the error path resets everything through
                    // CloseInvalidArchive.
                    this._archive = new InteliNanoArchive();
                    string error = string.Empty;
                    try
                    {
                        this._archive.ReadFromController((uint)com);
                    }
                    catch (DirectArchiveManipulator.InvalidControllerException e)
                    {
                        error = UserTexts.GetText("neeIncompatibleController");
                        error = String.Format(error, e.ControllerId);
                    }
                    catch (DirectArchiveManipulator.InvalidArchiveException e)
                    {
                        error = UserTexts.GetText("neeIncompatibleArchive");
                        error = String.Format(error, e.Message);
                    }
                    catch (DirectArchiveManipulator.ManipulatorException e)
                    {
                        // The exception's ErrorCode is itself a text key; its format gets Number,
                        // and the result is placed into the generic download-failed message.
                        string format = UserTexts.GetText(e.ErrorCode);
                        error = UserTexts.GetText("neeDownloadArchive");
                        error = String.Format(error, String.Format(format, e.Number));
                    }

                    if (error != string.Empty)
                    {
                        string caption = UserTexts.GetText("neeDialogCaption");
                        MessageBox.Show(error, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        CloseInvalidArchive();
                        UpdateStatusStripTexts();
                        return;
                    }
                    // Finishes the open with an empty name, which skips the file read and leaves
                    // the archive marked unsaved.
                    OpenArchive(string.Empty);
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }
            finally
            {
                this.StartSelector.Visible = true;
            }
        }

        /// <summary>
        /// Opens a separate connection to read the branch the controller currently holds, then
        /// allows the upload when some compatible-firmware entry for that branch lists the
        /// archive's branch. For example, controller branch 2 and archive branch 3 pass only if an
        /// entry with branch 2 has a compatible archive with branch 3.
        /// </summary>
        private bool IsBranchAllowed(InteliNanoArchive archive, uint com)
        {
            DirectArchiveManipulator manip = new DirectArchiveManipulator(com, DeviceAddress, true);
            manip.Connect();

            Int16 controllerArchiveBranch = manip.CfgHeader().ApplicationBranch;
            Int16 archiveBranch = archive.Cfg.Header.ApplicationBranch;

            manip.Disconnect();

            return this.CompatibleFirmwaresXml.AllControllers.Any(n => n.Any(
                m => m.ApplicationBranch == controllerArchiveBranch &&
                    m.CompatibleArchives.Any(c => c.Branch == archiveBranch)));
        }

        /// <summary>
        /// True when there is no intro text table among the read-write tables, or when every
        /// character of every line has a code from 32 through 127. For example, a line containing
        /// 'é' (233) makes the result false.
        /// </summary>
        private bool CheckIntroText(InteliNanoArchive archive)
        {
            CfgIntroText introTable =
                archive.Cfg.SubTables.SubTablesByType(CfgSubTableHeader.TableType.ReadWrite).FirstOrDefault(
                    x => x.TabCode == TableCode.IntroText) as CfgIntroText;

            bool valid = true;

            if (introTable != null)
            {
                foreach (IntroTextLine introLine in introTable.Lines)
                {
                    // The running result is the seed for each line, so a single bad character
                    // anywhere keeps it false for all later lines.
                    valid = introLine.Text.Aggregate(valid, (current, ch) => current & (ch >= 32 && ch <= 127));
                }
            }

            return valid;
        }

        private void UploadArchive(InteliNanoArchive archive, int com, out string error, out string unknownObjects)
        {
            bool removeIntroText = false;
            List<string> introText = new List<string>();
            error = string.Empty;
            unknownObjects = string.Empty;

            // When the intro text has characters outside that range, the user is told, each line's
            // text is saved and blanked, and the upload goes ahead without intro text.
            if (!CheckIntroText(archive))
            {
                MessageBox.Show(UserTexts.GetText("neeInvalidChar"), UserTexts.GetText("neeDialogCaption"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                CfgIntroText introTable =
                    archive.Cfg.SubTables.SubTablesByType(CfgSubTableHeader.TableType.ReadWrite).FirstOrDefault(
                        x => x.TabCode == TableCode.IntroText) as CfgIntroText;

                if (introTable != null)
                {
                    foreach (IntroTextLine introLine in introTable.Lines)
                    {
                        introText.Add(introLine.Text);
                        introLine.Text = string.Empty;
                    }
                }
                
                removeIntroText = true;
            }

            if (com < 0 || archive == null)
            {
                return;
            }

            try
            {
                // Holding Ctrl+Shift during the upload, or a positive branch check, sets the
                // second WriteToController argument to true; with Ctrl+Shift held, IsBranchAllowed
                // is not called and no extra connection is opened.
                bool canSkip = (Control.ModifierKeys == (Keys.Control | Keys.Shift));
                if (!canSkip && IsBranchAllowed(archive, (uint)com))
                {
                    canSkip = true;
                }

                archive.WriteToController((uint)com, canSkip);
            }
            catch (DirectArchiveManipulator.IncompatibleBranchException e)
            {
                // The required and uploaded branches become readable names through their "br" text
                // keys before being placed into the incompatibility message.
                string controllerBranch = UserTexts.GetText("br" + (int) e.Required);
                string archiveBranch = UserTexts.GetText("br" + (int) e.Uploaded);
                error = UserTexts.GetText("neeIncompatibleBranch");
                error = string.Format(error, controllerBranch, archiveBranch);
            }
            catch (DirectArchiveManipulator.UnknownObjectException e)
            {
                // Unknown objects are not treated as an error; the wrapper below appends the
                // message to the success text, and the firmware updater reports it as its message.
                unknownObjects = e.Message;
            }
            catch (DirectArchiveManipulator.ManipulatorException e)
            {
                string format = UserTexts.GetText(e.ErrorCode);
                error = UserTexts.GetText("neeUploadArchive");
                error = String.Format(error, String.Format(format, e.Number));
            }

            // Runs after the handled exceptions and puts the saved lines back by index, so the
            // archive in memory keeps its original intro text.
            if (removeIntroText)
            {
                CfgIntroText introTable =
                    archive.Cfg.SubTables.SubTablesByType(CfgSubTableHeader.TableType.ReadWrite).FirstOrDefault(
                        x => x.TabCode == TableCode.IntroText) as CfgIntroText;

                if (introTable != null)
                {
                    for (int index = 0; index < introText.Count; index++)
                    {
                        introTable.Lines[index].Text = introText[index];
                    }
                }
            }
        }
        /// <summary>
        /// Does nothing for a negative port or when no archive is open. An error is shown and
        /// stops; otherwise a success message appears only when its text is not empty, with the
        /// device serial number as {0} and any unknown-objects note on a new line.
        /// </summary>
        private void UploadArchive(int com)
        {
            if (com < 0 || this.Archive == null)
            {
                return;
            }
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                string error;
                string caption;
                string unknownObjects;
                this.UploadArchive(this.Archive, com, out error, out unknownObjects);
                if (!error.Equals(string.Empty))
                {
                    caption = UserTexts.GetText("neeDialogCaption");
                    MessageBox.Show(error, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                
                string finishedText = this.UserTexts.GetText("nedUploadFinished");
                if (!finishedText.Equals(""))
                {
                    caption = this.UserTexts.GetText("nedUploadFinishedCaption");
                    if (unknownObjects != string.Empty)
                    {
                        finishedText = finishedText + Environment.NewLine + unknownObjects;
                    }
                    MessageBox.Show(String.Format(finishedText, this.connectedControllers.SelectedDevice.SerialNumber), caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Enables/disables buttons. 
        /// </summary>
        public void UpdateUi(object sender, EventArgs e)
        {
            bool archiveIsOpen = (Archive != null);
            bool archiveChanged = archiveIsOpen && (Archive.Changed || _openFileName.Equals(String.Empty));
            saveToolStripButton.Enabled = archiveChanged || archiveIsOpen;
            saveToolStripMenuItem.Enabled = archiveChanged;
            saveAsToolStripMenuItem.Enabled = archiveIsOpen;
            saveToolStripMenuItem1.Enabled = archiveChanged;
            saveAsToolStripMenuItem1.Enabled = archiveIsOpen;

            bool controllerIsConnected = connectedControllers.SelectedDevice != null;
            bool selectedControllerInDfu = controllerIsConnected && connectedControllers.SelectedDevice.DFU;
            bool selectedControllerIsConfigurable = controllerIsConnected && !selectedControllerInDfu;
            bool canUploadToController = selectedControllerIsConfigurable && (archiveIsOpen || _hiddenSetpoints != null);
            downloadToolStripButton.Enabled = selectedControllerIsConfigurable;
            uploadToolStripButton.Enabled = canUploadToController;
            downloadToolStripMenuItem.Enabled = selectedControllerIsConfigurable;
            uploadToolStripMenuItem.Enabled = canUploadToController;
            downloadToolStripMenuItem1.Enabled = selectedControllerIsConfigurable;
            uploadToolStripMenuItem1.Enabled = canUploadToController;

            // The program-firmware and firmware-update buttons swap visibility depending on
            // whether the firmware panel is shown. Programming needs a selected firmware and any
            // selected device, including one in DFU mode.
            bool firmwareSelected = this._firmwareUpdate != null && this._firmwareUpdate.SelectedFirmware != null;
            programFirmwareToolStripMenuItem.Visible = this._firmwareUpdate != null;
            programFirmwareToolStripMenuItem1.Visible = this._firmwareUpdate != null;
            programFirmwareToolStripButton.Visible = this._firmwareUpdate != null;
            firmwareUpdateToolStripMenuItem1.Visible = this._firmwareUpdate == null;
            firmwareUpdateToolStripButton.Visible = this._firmwareUpdate == null;
            programFirmwareToolStripMenuItem.Enabled = firmwareSelected && controllerIsConnected;
            programFirmwareToolStripMenuItem1.Enabled = firmwareSelected && controllerIsConnected;
            programFirmwareToolStripButton.Enabled = firmwareSelected && controllerIsConnected;

            // The close strip and the Close item are available while an archive or the firmware
            // panel is open.
            bool archiveOrFirmwareIsOpen = archiveIsOpen || this._firmwareUpdate != null;
            closeToolStripPanel.Visible = archiveOrFirmwareIsOpen;
            closeToolStripMenuItem.Enabled = archiveOrFirmwareIsOpen;

            applicationHelpToolStripMenuItem.Enabled = this.ApplicationHelpExists;
            applicationHelpToolStripMenuItem1.Enabled = this.ApplicationHelpExists;
            controllerHelpToolStripMenuItem.Enabled = this.ControllerHelpExists;
            controllerHelpToolStripMenuItem1.Enabled = this.ControllerHelpExists;

            // The tree panel is collapsed exactly when no archive is open; the property is written
            // only when it differs from the wanted state.
            if (splitContainerMain.Panel1Collapsed == archiveIsOpen)
            {
                splitContainerMain.Panel1Collapsed = !archiveIsOpen;
            }

            // The connected-controllers panel is shown only while at least one device is listed.
            bool ports = this.connectedControllers.Devices.Count > 0;
            if (panelConnectedControllers.Visible != ports)
            {
                panelConnectedControllers.Visible = ports;
            }

            menuStripMain.Visible = _extraSettings.MainMenuVisible;
        }

        public bool ApplicationHelpExists
        {
            get { return _applicationHelpExists; }
        }

        public bool ControllerHelpExists
        {
            get { return _controllerHelpExists; }
        }
        
        /// <summary>
        /// Replaced by InitStartSelector after a selection change has disposed it, so callers check
        /// IsDisposed before using it.
        /// </summary>
        public StartSelector StartSelector { get; private set; }

		/// <summary>
		/// When null, the about handler creates the default dialog on first use.
		/// </summary>
		public AboutDialogExternalTexts AboutDialog { get; set; }

		/// <summary>
		/// Message texts for package import, filled by UpdateTexts.
		/// </summary>
		private string _textPackageImportTitle = String.Empty;
		private string _textPackageImportFinished = String.Empty;
		private string _textPackageImportNotSupported = String.Empty;

        private void MainForm_Shown(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// components owns the context menus created with it (save, help and controllers), so they
        /// are disposed with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. tollStripsPanel is docked at the top and holds the main tool strip,
        /// the close strip on the right and the hidden main menu. Below are the status strip and a
        /// split container: the configuration tree on the left starts collapsed, and the right side
        /// holds panelConfiguration above panelConnectedControllers. Many menu items and buttons
        /// share one handler, and KeyPreview lets MainForm_KeyDown see keys first.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStripMain = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.downloadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uploadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.controllerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.firmwareUpdateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.programFirmwareToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.languageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.applicationHelpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.controllerHelpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMain = new System.Windows.Forms.ToolStrip();
            this.openToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.saveToolStripButton = new System.Windows.Forms.ToolStripSplitButton();
            this.saveDropDown = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.saveToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.downloadToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.uploadToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.firmwareUpdateToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.programFirmwareToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.helpToolStripButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.helpDropDown = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.applicationHelpToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.controllerHelpToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.aboutToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripConnectedControllers = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.downloadToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.uploadToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.firmwareUpdateToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.programFirmwareToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabelControllerID = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelVersion = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelConfigFormat = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelFileName = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.splitContainerMain = new System.Windows.Forms.SplitContainer();
            this.configurationTree = new ConfigurationTree();
            this.applicationHelpProvider = new System.Windows.Forms.HelpProvider();
            this.connectedControllers = new FenteVo.NanoEdit.UsbDevices.USBDevices();
            this.controllerHelpProvider = new System.Windows.Forms.HelpProvider();
            this.panelConfiguration = new System.Windows.Forms.Panel();
            this.panelConnectedControllers = new System.Windows.Forms.Panel();
            this.panelCaptionControllers = new PanelCaption();
            this.tollStripsPanel = new System.Windows.Forms.Panel();
            this.mainToolStripPanel = new System.Windows.Forms.Panel();
            this.closeToolStripPanel = new System.Windows.Forms.Panel();
            this.closeToolStrip = new System.Windows.Forms.ToolStrip();
            this.closeToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.menuStripMain.SuspendLayout();
            this.toolStripMain.SuspendLayout();
            this.saveDropDown.SuspendLayout();
            this.helpDropDown.SuspendLayout();
            this.contextMenuStripConnectedControllers.SuspendLayout();
            this.statusStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).BeginInit();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            this.panelConnectedControllers.SuspendLayout();
            this.tollStripsPanel.SuspendLayout();
            this.mainToolStripPanel.SuspendLayout();
            this.closeToolStripPanel.SuspendLayout();
            this.closeToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStripMain
            // 
            this.menuStripMain.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.menuStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.controllerToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStripMain.Location = new System.Drawing.Point(0, 0);
            this.menuStripMain.Name = "menuStripMain";
            this.menuStripMain.Padding = new System.Windows.Forms.Padding(8, 2, 0, 2);
            this.menuStripMain.Size = new System.Drawing.Size(875, 30);
            this.menuStripMain.TabIndex = 0;
            this.menuStripMain.Text = "menuStripMain";
            this.menuStripMain.Visible = false;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.closeToolStripMenuItem,
            this.toolStripMenuItem1,
            this.saveToolStripMenuItem,
            this.saveAsToolStripMenuItem,
            this.toolStripMenuItem2,
            this.downloadToolStripMenuItem,
            this.uploadToolStripMenuItem,
            this.toolStripMenuItem5,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(44, 26);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.Open;
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new System.Drawing.Size(153, 26);
            this.openToolStripMenuItem.Text = "Open...";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripButton_Click);
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(153, 26);
            this.closeToolStripMenuItem.Text = "Close";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripButton_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(150, 6);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.Save;
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Size = new System.Drawing.Size(153, 26);
            this.saveToolStripMenuItem.Text = "Save";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // saveAsToolStripMenuItem
            // 
            this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            this.saveAsToolStripMenuItem.Size = new System.Drawing.Size(153, 26);
            this.saveAsToolStripMenuItem.Text = "Save as...";
            this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.saveAsToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(150, 6);
            // 
            // downloadToolStripMenuItem
            // 
            this.downloadToolStripMenuItem.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.ReadConfiguration;
            this.downloadToolStripMenuItem.Name = "downloadToolStripMenuItem";
            this.downloadToolStripMenuItem.Size = new System.Drawing.Size(153, 26);
            this.downloadToolStripMenuItem.Text = "Download";
            this.downloadToolStripMenuItem.Click += new System.EventHandler(this.downloadToolStripMenuItem_Click);
            // 
            // uploadToolStripMenuItem
            // 
            this.uploadToolStripMenuItem.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.WriteConfiguration;
            this.uploadToolStripMenuItem.Name = "uploadToolStripMenuItem";
            this.uploadToolStripMenuItem.Size = new System.Drawing.Size(153, 26);
            this.uploadToolStripMenuItem.Text = "Upload";
            this.uploadToolStripMenuItem.Click += new System.EventHandler(this.uploadToolStripMenuItem_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(150, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(153, 26);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // controllerToolStripMenuItem
            // 
            this.controllerToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.firmwareUpdateToolStripMenuItem,
            this.programFirmwareToolStripMenuItem});
            this.controllerToolStripMenuItem.Name = "controllerToolStripMenuItem";
            this.controllerToolStripMenuItem.Size = new System.Drawing.Size(87, 26);
            this.controllerToolStripMenuItem.Text = "Controller";
            // 
            // firmwareUpdateToolStripMenuItem
            // 
            this.firmwareUpdateToolStripMenuItem.Name = "firmwareUpdateToolStripMenuItem";
            this.firmwareUpdateToolStripMenuItem.Size = new System.Drawing.Size(204, 26);
            this.firmwareUpdateToolStripMenuItem.Text = "Firmware update";
            this.firmwareUpdateToolStripMenuItem.Click += new System.EventHandler(this.firmwareUpdateToolStripMenuItem_Click);
            // 
            // programFirmwareToolStripMenuItem
            // 
            this.programFirmwareToolStripMenuItem.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.FirmwareUpdate;
            this.programFirmwareToolStripMenuItem.Name = "programFirmwareToolStripMenuItem";
            this.programFirmwareToolStripMenuItem.Size = new System.Drawing.Size(204, 26);
            this.programFirmwareToolStripMenuItem.Text = "Program firmware";
            this.programFirmwareToolStripMenuItem.Click += new System.EventHandler(this.programFirmwareToolStripMenuItem_Click);
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.languageToolStripMenuItem});
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Size = new System.Drawing.Size(57, 26);
            this.toolsToolStripMenuItem.Text = "Tools";
            // 
            // languageToolStripMenuItem
            // 
            this.languageToolStripMenuItem.Name = "languageToolStripMenuItem";
            this.languageToolStripMenuItem.Size = new System.Drawing.Size(149, 26);
            this.languageToolStripMenuItem.Text = "Language";
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.applicationHelpToolStripMenuItem,
            this.controllerHelpToolStripMenuItem,
            this.toolStripMenuItem4,
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(53, 26);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // applicationHelpToolStripMenuItem
            // 
            this.applicationHelpToolStripMenuItem.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.Help;
            this.applicationHelpToolStripMenuItem.Name = "applicationHelpToolStripMenuItem";
            this.applicationHelpToolStripMenuItem.Size = new System.Drawing.Size(194, 26);
            this.applicationHelpToolStripMenuItem.Text = "Application help";
            this.applicationHelpToolStripMenuItem.Click += new System.EventHandler(this.applicationHelpToolStripMenuItem_Click);
            // 
            // controllerHelpToolStripMenuItem
            // 
            this.controllerHelpToolStripMenuItem.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.Help;
            this.controllerHelpToolStripMenuItem.Name = "controllerHelpToolStripMenuItem";
            this.controllerHelpToolStripMenuItem.Size = new System.Drawing.Size(194, 26);
            this.controllerHelpToolStripMenuItem.Text = "Controller help";
            this.controllerHelpToolStripMenuItem.Click += new System.EventHandler(this.controllerHelpToolStripMenuItem_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(191, 6);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.About;
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(194, 26);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // toolStripMain
            // 
            this.toolStripMain.BackColor = System.Drawing.SystemColors.Control;
            this.toolStripMain.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripMain.ImageScalingSize = new System.Drawing.Size(48, 48);
            this.toolStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripButton,
            this.saveToolStripButton,
            this.toolStripSeparator1,
            this.downloadToolStripButton,
            this.uploadToolStripButton,
            this.toolStripSeparator2,
            this.firmwareUpdateToolStripButton,
            this.programFirmwareToolStripButton,
            this.helpToolStripButton});
            this.toolStripMain.Location = new System.Drawing.Point(0, 0);
            this.toolStripMain.Name = "toolStripMain";
            this.toolStripMain.Size = new System.Drawing.Size(911, 55);
            this.toolStripMain.TabIndex = 1;
            this.toolStripMain.Text = "toolStripMain";
            // 
            // openToolStripButton
            // 
            this.openToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.openToolStripButton.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.Open48;
            this.openToolStripButton.Name = "openToolStripButton";
            this.openToolStripButton.Size = new System.Drawing.Size(52, 52);
            this.openToolStripButton.Text = "toolStripButton1";
            this.openToolStripButton.Click += new System.EventHandler(this.openToolStripButton_Click);
            // 
            // saveToolStripButton
            // 
            this.saveToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.saveToolStripButton.DropDown = this.saveDropDown;
            this.saveToolStripButton.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.Save48;
            this.saveToolStripButton.Name = "saveToolStripButton";
            this.saveToolStripButton.Size = new System.Drawing.Size(67, 52);
            this.saveToolStripButton.Text = "toolStripButton2";
            this.saveToolStripButton.ButtonClick += new System.EventHandler(this.saveToolStripButton_ButtonClick);
            // 
            // saveDropDown
            // 
            this.saveDropDown.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.saveDropDown.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveToolStripMenuItem1,
            this.saveAsToolStripMenuItem1});
            this.saveDropDown.Name = "saveDropDown";
            this.saveDropDown.OwnerItem = this.saveToolStripButton;
            this.saveDropDown.Size = new System.Drawing.Size(143, 56);
            // 
            // saveToolStripMenuItem1
            // 
            this.saveToolStripMenuItem1.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.Save;
            this.saveToolStripMenuItem1.Name = "saveToolStripMenuItem1";
            this.saveToolStripMenuItem1.Size = new System.Drawing.Size(142, 26);
            this.saveToolStripMenuItem1.Text = "Save";
            this.saveToolStripMenuItem1.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // saveAsToolStripMenuItem1
            // 
            this.saveAsToolStripMenuItem1.Name = "saveAsToolStripMenuItem1";
            this.saveAsToolStripMenuItem1.Size = new System.Drawing.Size(142, 26);
            this.saveAsToolStripMenuItem1.Text = "Save as...";
            this.saveAsToolStripMenuItem1.Click += new System.EventHandler(this.saveAsToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 55);
            // 
            // downloadToolStripButton
            // 
            this.downloadToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.downloadToolStripButton.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.ReadConfiguration48;
            this.downloadToolStripButton.Name = "downloadToolStripButton";
            this.downloadToolStripButton.Size = new System.Drawing.Size(52, 52);
            this.downloadToolStripButton.Text = "toolStripButton1";
            this.downloadToolStripButton.Click += new System.EventHandler(this.downloadToolStripMenuItem_Click);
            // 
            // uploadToolStripButton
            // 
            this.uploadToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.uploadToolStripButton.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.WriteConfiguration48;
            this.uploadToolStripButton.Name = "uploadToolStripButton";
            this.uploadToolStripButton.Size = new System.Drawing.Size(52, 52);
            this.uploadToolStripButton.Text = "toolStripButton2";
            this.uploadToolStripButton.Click += new System.EventHandler(this.uploadToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 55);
            // 
            // firmwareUpdateToolStripButton
            // 
            this.firmwareUpdateToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.firmwareUpdateToolStripButton.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.FirmwareUpdate48;
            this.firmwareUpdateToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.firmwareUpdateToolStripButton.Name = "firmwareUpdateToolStripButton";
            this.firmwareUpdateToolStripButton.Size = new System.Drawing.Size(52, 52);
            this.firmwareUpdateToolStripButton.Text = "toolStripButton1";
            this.firmwareUpdateToolStripButton.Click += new System.EventHandler(this.firmwareUpdateToolStripMenuItem_Click);
            // 
            // programFirmwareToolStripButton
            // 
            this.programFirmwareToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.programFirmwareToolStripButton.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.FirmwareUpdate48;
            this.programFirmwareToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.programFirmwareToolStripButton.Name = "programFirmwareToolStripButton";
            this.programFirmwareToolStripButton.Size = new System.Drawing.Size(52, 52);
            this.programFirmwareToolStripButton.Text = "toolStripButton1";
            this.programFirmwareToolStripButton.Click += new System.EventHandler(this.programFirmwareToolStripMenuItem_Click);
            // 
            // helpToolStripButton
            // 
            this.helpToolStripButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.helpToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.helpToolStripButton.DropDown = this.helpDropDown;
            this.helpToolStripButton.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.Help48;
            this.helpToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.helpToolStripButton.Name = "helpToolStripButton";
            this.helpToolStripButton.Size = new System.Drawing.Size(62, 52);
            this.helpToolStripButton.Text = "toolStripDropDownButton1";
            // 
            // helpDropDown
            // 
            this.helpDropDown.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.helpDropDown.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.applicationHelpToolStripMenuItem1,
            this.controllerHelpToolStripMenuItem1,
            this.toolStripMenuItem6,
            this.aboutToolStripMenuItem1});
            this.helpDropDown.Name = "helpDropDown";
            this.helpDropDown.OwnerItem = this.helpToolStripButton;
            this.helpDropDown.Size = new System.Drawing.Size(195, 88);
            // 
            // applicationHelpToolStripMenuItem1
            // 
            this.applicationHelpToolStripMenuItem1.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.Help;
            this.applicationHelpToolStripMenuItem1.Name = "applicationHelpToolStripMenuItem1";
            this.applicationHelpToolStripMenuItem1.Size = new System.Drawing.Size(194, 26);
            this.applicationHelpToolStripMenuItem1.Text = "Application help";
            this.applicationHelpToolStripMenuItem1.Visible = false;
            this.applicationHelpToolStripMenuItem1.Click += new System.EventHandler(this.applicationHelpToolStripMenuItem_Click);
            // 
            // controllerHelpToolStripMenuItem1
            // 
            this.controllerHelpToolStripMenuItem1.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.Help;
            this.controllerHelpToolStripMenuItem1.Name = "controllerHelpToolStripMenuItem1";
            this.controllerHelpToolStripMenuItem1.Size = new System.Drawing.Size(194, 26);
            this.controllerHelpToolStripMenuItem1.Text = "Controller help";
            this.controllerHelpToolStripMenuItem1.Click += new System.EventHandler(this.controllerHelpToolStripMenuItem_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(191, 6);
            // 
            // aboutToolStripMenuItem1
            // 
            this.aboutToolStripMenuItem1.Name = "aboutToolStripMenuItem1";
            this.aboutToolStripMenuItem1.Size = new System.Drawing.Size(194, 26);
            this.aboutToolStripMenuItem1.Text = "About";
            this.aboutToolStripMenuItem1.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // contextMenuStripConnectedControllers
            // 
            this.contextMenuStripConnectedControllers.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStripConnectedControllers.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.downloadToolStripMenuItem1,
            this.uploadToolStripMenuItem1,
            this.toolStripMenuItem3,
            this.firmwareUpdateToolStripMenuItem1,
            this.programFirmwareToolStripMenuItem1});
            this.contextMenuStripConnectedControllers.Name = "contextMenuStripConnectedControllers";
            this.contextMenuStripConnectedControllers.Size = new System.Drawing.Size(205, 114);
            this.contextMenuStripConnectedControllers.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripConnectedControllers_Opening);
            // 
            // downloadToolStripMenuItem1
            // 
            this.downloadToolStripMenuItem1.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.ReadConfiguration;
            this.downloadToolStripMenuItem1.Name = "downloadToolStripMenuItem1";
            this.downloadToolStripMenuItem1.Size = new System.Drawing.Size(204, 26);
            this.downloadToolStripMenuItem1.Text = "Download";
            this.downloadToolStripMenuItem1.Click += new System.EventHandler(this.downloadToolStripMenuItem_Click);
            // 
            // uploadToolStripMenuItem1
            // 
            this.uploadToolStripMenuItem1.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.WriteConfiguration;
            this.uploadToolStripMenuItem1.Name = "uploadToolStripMenuItem1";
            this.uploadToolStripMenuItem1.Size = new System.Drawing.Size(204, 26);
            this.uploadToolStripMenuItem1.Text = "Upload";
            this.uploadToolStripMenuItem1.Click += new System.EventHandler(this.uploadToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(201, 6);
            // 
            // firmwareUpdateToolStripMenuItem1
            // 
            this.firmwareUpdateToolStripMenuItem1.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.FirmwareUpdate;
            this.firmwareUpdateToolStripMenuItem1.Name = "firmwareUpdateToolStripMenuItem1";
            this.firmwareUpdateToolStripMenuItem1.Size = new System.Drawing.Size(204, 26);
            this.firmwareUpdateToolStripMenuItem1.Text = "Firmware update";
            this.firmwareUpdateToolStripMenuItem1.Click += new System.EventHandler(this.firmwareUpdateToolStripMenuItem_Click);
            // 
            // programFirmwareToolStripMenuItem1
            // 
            this.programFirmwareToolStripMenuItem1.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.FirmwareUpdate;
            this.programFirmwareToolStripMenuItem1.Name = "programFirmwareToolStripMenuItem1";
            this.programFirmwareToolStripMenuItem1.Size = new System.Drawing.Size(204, 26);
            this.programFirmwareToolStripMenuItem1.Text = "Program firmware";
            this.programFirmwareToolStripMenuItem1.Click += new System.EventHandler(this.programFirmwareToolStripMenuItem_Click);
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "ain";
            // 
            // statusStrip
            // 
            this.statusStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelControllerID,
            this.toolStripStatusLabelVersion,
            this.toolStripStatusLabelConfigFormat,
            this.toolStripStatusLabelFileName,
            this.toolStripStatusLabel1,
            this.toolStripProgressBar});
            this.statusStrip.Location = new System.Drawing.Point(0, 736);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Padding = new System.Windows.Forms.Padding(1, 0, 18, 0);
            this.statusStrip.Size = new System.Drawing.Size(942, 29);
            this.statusStrip.TabIndex = 0;
            this.statusStrip.Text = "statusStrip1";
            // 
            // toolStripStatusLabelControllerID
            // 
            this.toolStripStatusLabelControllerID.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.toolStripStatusLabelControllerID.Name = "toolStripStatusLabelControllerID";
            this.toolStripStatusLabelControllerID.Size = new System.Drawing.Size(155, 24);
            this.toolStripStatusLabelControllerID.Text = "toolStripStatusLabel1";
            // 
            // toolStripStatusLabelVersion
            // 
            this.toolStripStatusLabelVersion.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.toolStripStatusLabelVersion.Name = "toolStripStatusLabelVersion";
            this.toolStripStatusLabelVersion.Size = new System.Drawing.Size(155, 24);
            this.toolStripStatusLabelVersion.Text = "toolStripStatusLabel2";
            // 
            // toolStripStatusLabelConfigFormat
            // 
            this.toolStripStatusLabelConfigFormat.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.toolStripStatusLabelConfigFormat.Name = "toolStripStatusLabelConfigFormat";
            this.toolStripStatusLabelConfigFormat.Size = new System.Drawing.Size(155, 24);
            this.toolStripStatusLabelConfigFormat.Text = "toolStripStatusLabel3";
            // 
            // toolStripStatusLabelFileName
            // 
            this.toolStripStatusLabelFileName.Name = "toolStripStatusLabelFileName";
            this.toolStripStatusLabelFileName.Size = new System.Drawing.Size(151, 24);
            this.toolStripStatusLabelFileName.Text = "toolStripStatusLabel4";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(307, 24);
            this.toolStripStatusLabel1.Spring = true;
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            this.toolStripProgressBar.Size = new System.Drawing.Size(125, 23);
            this.toolStripProgressBar.Step = 1;
            this.toolStripProgressBar.Visible = false;
            // 
            // splitContainerMain
            // 
            this.splitContainerMain.BackColor = System.Drawing.Color.White;
            this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMain.Location = new System.Drawing.Point(0, 55);
            this.splitContainerMain.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.splitContainerMain.Name = "splitContainerMain";
            // 
            // splitContainerMain.Panel1
            // 
            this.splitContainerMain.Panel1.Controls.Add(this.configurationTree);
            this.splitContainerMain.Panel1Collapsed = true;
            this.splitContainerMain.Panel1MinSize = 100;
            // 
            // splitContainerMain.Panel2
            // 
            this.splitContainerMain.Panel2.Controls.Add(this.panelConfiguration);
            this.splitContainerMain.Panel2.Controls.Add(this.panelConnectedControllers);
            this.splitContainerMain.Panel2MinSize = 100;
            this.splitContainerMain.Size = new System.Drawing.Size(942, 681);
            this.splitContainerMain.SplitterDistance = 250;
            this.splitContainerMain.SplitterWidth = 5;
            this.splitContainerMain.TabIndex = 2;
            // 
            // configurationTree
            // 
            this.configurationTree.ApplicationHelpProvider = this.applicationHelpProvider;
            this.configurationTree.Archive = null;
            this.configurationTree.BackPanelFile = null;
            this.configurationTree.ControllerHelpProvider = this.controllerHelpProvider;
            this.configurationTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.applicationHelpProvider.SetHelpKeyword(this.configurationTree, "10002");
            this.applicationHelpProvider.SetHelpNavigator(this.configurationTree, System.Windows.Forms.HelpNavigator.TopicId);
            this.configurationTree.LocalIcons = null;
            this.configurationTree.Location = new System.Drawing.Point(0, 0);
            this.configurationTree.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.configurationTree.Name = "configurationTree";
            this.configurationTree.RulesAnalyser = null;
            this.applicationHelpProvider.SetShowHelp(this.configurationTree, true);
            this.configurationTree.Size = new System.Drawing.Size(312, 125);
            this.configurationTree.TabIndex = 0;
            this.configurationTree.SelectionChanged += new ConfigurationTree.SelectionChange(this.configurationTree_SelectionChanged);
            // 
            // applicationHelpProvider
            // 
            this.applicationHelpProvider.HelpNamespace = "";
            // 
            // connectedControllers
            // 
            this.connectedControllers.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.connectedControllers.ContextMenuStrip = this.contextMenuStripConnectedControllers;
            this.connectedControllers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.applicationHelpProvider.SetHelpKeyword(this.connectedControllers, "10003");
            this.applicationHelpProvider.SetHelpNavigator(this.connectedControllers, System.Windows.Forms.HelpNavigator.TopicId);
            this.connectedControllers.IconsDir = null;
            this.connectedControllers.IconSize = new System.Drawing.Size(60, 60);
            this.connectedControllers.Location = new System.Drawing.Point(0, 31);
            this.connectedControllers.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.connectedControllers.Name = "connectedControllers";
            this.connectedControllers.SelectedDevice = null;
            this.applicationHelpProvider.SetShowHelp(this.connectedControllers, true);
            this.connectedControllers.Size = new System.Drawing.Size(942, 144);
            this.connectedControllers.TabIndex = 0;
            this.connectedControllers.DeviceConnected += new USBDeviceDelegate(this.connectedControllers_DeviceConnected);
            this.connectedControllers.DeviceDoubleClick += new USBDeviceDelegate(this.connectedControllers_DeviceDoubleClick);
            // 
            // panelConfiguration
            // 
            this.panelConfiguration.AutoScroll = true;
            this.panelConfiguration.BackColor = System.Drawing.Color.White;
            this.panelConfiguration.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelConfiguration.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelConfiguration.Location = new System.Drawing.Point(0, 0);
            this.panelConfiguration.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panelConfiguration.Name = "panelConfiguration";
            this.panelConfiguration.Size = new System.Drawing.Size(942, 506);
            this.panelConfiguration.TabIndex = 0;
            // 
            // panelConnectedControllers
            // 
            this.panelConnectedControllers.Controls.Add(this.connectedControllers);
            this.panelConnectedControllers.Controls.Add(this.panelCaptionControllers);
            this.panelConnectedControllers.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelConnectedControllers.Location = new System.Drawing.Point(0, 506);
            this.panelConnectedControllers.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panelConnectedControllers.Name = "panelConnectedControllers";
            this.panelConnectedControllers.Size = new System.Drawing.Size(942, 175);
            this.panelConnectedControllers.TabIndex = 0;
            // 
            // panelCaptionControllers
            // 
            this.panelCaptionControllers.BackColor = System.Drawing.SystemColors.Control;
            this.panelCaptionControllers.Code = "netConnectedControllers";
            this.panelCaptionControllers.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelCaptionControllers.Location = new System.Drawing.Point(0, 0);
            this.panelCaptionControllers.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.panelCaptionControllers.Name = "panelCaptionControllers";
            this.panelCaptionControllers.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
            this.panelCaptionControllers.Size = new System.Drawing.Size(942, 31);
            this.panelCaptionControllers.TabIndex = 1;
            // 
            // tollStripsPanel
            // 
            this.tollStripsPanel.AutoSize = true;
            this.tollStripsPanel.BackColor = System.Drawing.SystemColors.Control;
            this.tollStripsPanel.Controls.Add(this.mainToolStripPanel);
            this.tollStripsPanel.Controls.Add(this.closeToolStripPanel);
            this.tollStripsPanel.Controls.Add(this.menuStripMain);
            this.tollStripsPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.tollStripsPanel.Location = new System.Drawing.Point(0, 0);
            this.tollStripsPanel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tollStripsPanel.Name = "tollStripsPanel";
            this.tollStripsPanel.Size = new System.Drawing.Size(942, 55);
            this.tollStripsPanel.TabIndex = 3;
            // 
            // mainToolStripPanel
            // 
            this.mainToolStripPanel.AutoSize = true;
            this.mainToolStripPanel.Controls.Add(this.toolStripMain);
            this.mainToolStripPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainToolStripPanel.Location = new System.Drawing.Point(0, 0);
            this.mainToolStripPanel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.mainToolStripPanel.Name = "mainToolStripPanel";
            this.mainToolStripPanel.Size = new System.Drawing.Size(911, 55);
            this.mainToolStripPanel.TabIndex = 3;
            // 
            // closeToolStripPanel
            // 
            this.closeToolStripPanel.BackColor = System.Drawing.SystemColors.Control;
            this.closeToolStripPanel.Controls.Add(this.closeToolStrip);
            this.closeToolStripPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.closeToolStripPanel.Location = new System.Drawing.Point(911, 0);
            this.closeToolStripPanel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.closeToolStripPanel.Name = "closeToolStripPanel";
            this.closeToolStripPanel.Size = new System.Drawing.Size(31, 55);
            this.closeToolStripPanel.TabIndex = 4;
            // 
            // closeToolStrip
            // 
            this.closeToolStrip.CanOverflow = false;
            this.closeToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.closeToolStrip.ImageScalingSize = new System.Drawing.Size(7, 7);
            this.closeToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.closeToolStripButton});
            this.closeToolStrip.Location = new System.Drawing.Point(0, 0);
            this.closeToolStrip.Name = "closeToolStrip";
            this.closeToolStrip.Size = new System.Drawing.Size(31, 25);
            this.closeToolStrip.TabIndex = 2;
            this.closeToolStrip.Text = "toolStrip1";
            // 
            // closeToolStripButton
            // 
            this.closeToolStripButton.BackColor = System.Drawing.SystemColors.Control;
            this.closeToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.closeToolStripButton.Image = global::FenteVo.NanoEdit.Shared.Properties.Resources.Close;
            this.closeToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.closeToolStripButton.Name = "closeToolStripButton";
            this.closeToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.closeToolStripButton.Text = "toolStripButton2";
            this.closeToolStripButton.Click += new System.EventHandler(this.closeToolStripButton_Click);
            // 
            // MainForm
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(942, 765);
            this.Controls.Add(this.splitContainerMain);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.tollStripsPanel);
            this.applicationHelpProvider.SetHelpKeyword(this, "10001");
            this.applicationHelpProvider.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.TopicId);
            this.KeyPreview = true;
            this.Location = new System.Drawing.Point(100, 100);
            this.MainMenuStrip = this.menuStripMain;
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "MainForm";
            this.applicationHelpProvider.SetShowHelp(this, true);
            this.Text = "NanoEdit";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.MainForm_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.MainForm_DragEnter);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            this.menuStripMain.ResumeLayout(false);
            this.menuStripMain.PerformLayout();
            this.toolStripMain.ResumeLayout(false);
            this.toolStripMain.PerformLayout();
            this.saveDropDown.ResumeLayout(false);
            this.helpDropDown.ResumeLayout(false);
            this.contextMenuStripConnectedControllers.ResumeLayout(false);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).EndInit();
            this.splitContainerMain.ResumeLayout(false);
            this.panelConnectedControllers.ResumeLayout(false);
            this.tollStripsPanel.ResumeLayout(false);
            this.tollStripsPanel.PerformLayout();
            this.mainToolStripPanel.ResumeLayout(false);
            this.mainToolStripPanel.PerformLayout();
            this.closeToolStripPanel.ResumeLayout(false);
            this.closeToolStripPanel.PerformLayout();
            this.closeToolStrip.ResumeLayout(false);
            this.closeToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Container for the components created with it; disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuStrip menuStripMain;
        private System.Windows.Forms.ToolStrip toolStripMain;
        private System.Windows.Forms.SplitContainer splitContainerMain;
        private System.Windows.Forms.Panel panelConnectedControllers;
        private ConfigurationTree configurationTree;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.Panel panelConfiguration;
        private FenteVo.NanoEdit.UsbDevices.USBDevices connectedControllers;
        private PanelCaption panelCaptionControllers;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        /// <summary>
        /// Public, so other code can reach these download and upload items, but UpdateUi overwrites
        /// their Enabled state on every idle pass.
        /// </summary>
        public System.Windows.Forms.ToolStripButton downloadToolStripButton;
        public System.Windows.Forms.ToolStripButton uploadToolStripButton;
        public System.Windows.Forms.ToolStripMenuItem downloadToolStripMenuItem;
        public System.Windows.Forms.ToolStripMenuItem uploadToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelControllerID;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelVersion;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelConfigFormat;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelFileName;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem languageToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem controllerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem firmwareUpdateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem programFirmwareToolStripMenuItem;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripConnectedControllers;
        private System.Windows.Forms.ToolStripMenuItem downloadToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem uploadToolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem programFirmwareToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem firmwareUpdateToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem applicationHelpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem controllerHelpToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.HelpProvider applicationHelpProvider;
        private System.Windows.Forms.HelpProvider controllerHelpProvider;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton firmwareUpdateToolStripButton;
        private System.Windows.Forms.ToolStripButton programFirmwareToolStripButton;
        private System.Windows.Forms.ToolStripDropDownButton helpToolStripButton;
        private System.Windows.Forms.ToolStripButton openToolStripButton;
        private System.Windows.Forms.ToolStripSplitButton saveToolStripButton;
        private System.Windows.Forms.Panel tollStripsPanel;
        private System.Windows.Forms.Panel mainToolStripPanel;
        private System.Windows.Forms.Panel closeToolStripPanel;
        private System.Windows.Forms.ToolStrip closeToolStrip;
        private System.Windows.Forms.ToolStripButton closeToolStripButton;
        private System.Windows.Forms.ContextMenuStrip saveDropDown;
        private System.Windows.Forms.ContextMenuStrip helpDropDown;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem applicationHelpToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem controllerHelpToolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem1;
    }
}
