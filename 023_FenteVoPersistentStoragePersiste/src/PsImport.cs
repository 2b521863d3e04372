/*
 * Imports a chosen file into persistent storage, either from this window or from a console entry
 * point, and sends all progress and errors through one shared logger. The constructor builds the
 * client before the designer controls exist, then attaches a console or rich text box sink and
 * hands the same logger to the import helpers. Picking a file with the folder button enables
 * Import; an import runs ImportFile inside a using block, logs any exception message and disables
 * the button again. A lazily created temporary directory is held statically and deleted when the
 * form closes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using FenteVo.Cooperation;
using FenteVo.PersistentStorage.ImportExport;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorage.PersistentStorageImportShared.Properties;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorage.PSClient.Exceptions;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorageModules.Dto.PsParametrization;

namespace FenteVo.PersistentStorage.PersistentStorageImportShared
{
    public partial class PSImport : Form
    {
        public bool IsConsoleVersion { get; private set; }
        private readonly PsLogger _logger;
        private PsClient _psClient;
        /// <summary>
        /// Static, so every instance shares one temp directory; null or empty means none has been
        /// created yet.
        /// </summary>
        private static string _tempImportDir;

        public static string TempImportDir
        {
            // The first read creates a randomly named folder under the system temp path, and later
            // reads return that same path; the setter only stores a path and creates nothing.
            get
            {
                if (String.IsNullOrEmpty(_tempImportDir))
                {
                    _tempImportDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    // Reading the property again here finds the field already set, so it does not
                    // recurse.
                    Directory.CreateDirectory(TempImportDir);
                }

                return _tempImportDir;
            }
            set { _tempImportDir = value; }
        }

        public static string TempImportDirEmpty
        {
            // Returns the same directory emptied: an existing one has its file attributes reset so
            // read-only files can be deleted, then it is recreated. If the field is set but the
            // folder is missing, the path comes back without being created.
            get
            {
                if (String.IsNullOrEmpty(_tempImportDir))
                {
                    _tempImportDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    Directory.CreateDirectory(_tempImportDir);
                }
                else if (Directory.Exists(_tempImportDir))
                {
                    SetNormalAttributesToFiles(_tempImportDir);
                    Directory.Delete(_tempImportDir, true);
                    Directory.CreateDirectory(_tempImportDir);
                }

                return _tempImportDir;
            }
        }

        public PSImport(bool consoleVersion = false, CustomizationMode mode = CustomizationMode.FenteVo)
        {
            _logger = PsLogger.Instance;

            IsConsoleVersion = consoleVersion;

            // This runs before the console or rich text box sink is added below, so a PSException
            // from the client is logged only to sinks the logger already had.
            InitPsParametrization(mode);

            InitializeComponent();

            if (IsConsoleVersion)
            {
                _logger.AddInternalLogger(InternalLoggerType.ConsoleLogger);
            }
            else
            {
                //rich text box logger
                _logger.AddCustomLogger(new RichTextBoxLogger(messagesRtb, () => InvokeRequired));
            }

            ImportExport.ImportUtils.MessageLogger = _logger;
            ImportExport.Entities.ImportItemDto.MessageLogger = _logger;

            // _psClient stays null when its construction threw, and then the dialog keeps its
            // designer filter.
            if (_psClient != null)
            {
                openFileDialog.Filter = String.Format(Resources.BaseFileFilter, _psClient.PsParametrization.PsiExtension);
            }

            _logger.LogMessage(this, LogLevel.Info, Resources.BasePrepared);
            LogSeparator();
        }

        private void InitPsParametrization(CustomizationMode mode)
        {
            try
            {
                _psClient = new PsClient(null, mode);
            }
            catch (PSException e)
            {
                _logger.LogMessage(this, LogLevel.Error, e.ToString());
            }

            // Runs even when the client failed, using a separate parametrization built for the
            // same mode.
            Paths.FenteVoPcSuite = PsParametrizationFactory.GetInstance().Create(mode).PcSuiteDirectoryName;
        }

        private void LogSeparator()
        {
            _logger.LogMessage(this, LogLevel.Info, new string('-', 80));
        }

        private void ImportFileButton_Click(object sender, EventArgs e)
        {
            ImportChosenPath(fileTextBox.Text);
            fileTextBox.Text = String.Empty;
        }

        private void OpenFileButton_Click(object sender, EventArgs e)
        {
            // Pre-fills the dialog with the current path so reopening starts from the last choice.
            openFileDialog.FileName = fileTextBox.Text;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                fileTextBox.Text = openFileDialog.FileName;
                importFileButton.Enabled = true;
            }
        }

        private void PSImport_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (!String.IsNullOrEmpty(_tempImportDir))
            {
                SetNormalAttributesToFiles(_tempImportDir);
                Directory.Delete(_tempImportDir, true);
            }
        }

        /// <summary>
        /// Walks the subtree recursively and sets every file to Normal attributes; directories
        /// themselves are left unchanged, and a null or missing path is ignored.
        /// </summary>
        private static void SetNormalAttributesToFiles(String path)
        {
            if (path == null || !Directory.Exists(path))
            {
                return;
            }
            var files = Directory.GetFiles(path);
            foreach (var item in files)
            {
                File.SetAttributes(item, FileAttributes.Normal);
            }

            var folders = Directory.GetDirectories(path);
            foreach (var item in folders)
            {
                SetNormalAttributesToFiles(item);
            }
        }

        /// <summary>
        /// Logs a version header, then runs the same import as the button, passing the caller's
        /// overwrite choice.
        /// </summary>
        public void ConsoleStartImport(string path, bool overwriteOnlyByNewer)
        {
            _logger.LogMessage(this, LogLevel.Info, string.Format(Resources.PersistentStorageNameConsole, Application.ProductVersion));

            LogSeparator();

            ImportChosenPath(path, overwriteOnlyByNewer);
        }

        private void ImportChosenPath(string path, bool overwriteOnlyByNewer = false)
        {
            LogSeparator();
            _logger.LogMessage(this, LogLevel.Info, string.Format(Resources.BaseImportStart));

            try
            {
                using (var importFile = new ImportFile(path,_psClient))
                {
                    importFile.Import(overwriteOnlyByNewer);
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the finish message below is still written after
                // a failure.
                _logger.LogMessage(this, LogLevel.Error, ex.Message);
            }

            // Disabled after every attempt, so the next import needs a file picked again through
            // the dialog.
            importFileButton.Enabled = false;
            _logger.LogMessage(this, LogLevel.Info, string.Format(Resources.BaseImportFinish, path));
            LogSeparator();
        }

        private void PSImport_Load(object sender, EventArgs e)
        {
            Text = String.Format("{0} - {1}", Text, Application.ProductVersion);
        }
    }
}
