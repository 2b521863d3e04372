using System;
using System.IO;
using System.Windows.Forms;
using FenteVo.Cooperation;
using FenteVo.NanoEdit.Shared;

namespace FenteVo.NanoEdit
{
    /// <summary>
    /// Start of the NanoEdit configuration tool: NanoEdit.exe [archive or firmware file].
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(CreateMainForm(args));
        }

        /// <summary>
        /// Sets the product, its help file (NanoEdit.chm in the suite's Help documents) and the
        /// file extensions that NanoEditPaths and MainForm read, and
        /// creates the window with the file of the command line. Where the system has no common
        /// documents folder (off Windows), the suite's data and documents are the folder shipped
        /// beside the program, unless the suite's folder is set to a full path already.
        /// </summary>
        public static MainForm CreateMainForm(string[] args)
        {
            if (Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) == string.Empty)
            {
                Paths.FenteVoPcSuite = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Paths.FenteVoPcSuite);
            }
            NanoEditPaths.Product = ProgramCode.NanoEdit;
            NanoEditPaths.ApplicationHelp = Path.Combine(NanoEditPaths.GetFenteVoPcSuiteDocumentsDir(), Paths.HelpDir, Paths.GetProductName(NanoEditPaths.Product) + ".chm");
            Extensions.InitFromSettings();
            return new MainForm(args.Length > 0 ? args[0] : null);
        }
    }
}
