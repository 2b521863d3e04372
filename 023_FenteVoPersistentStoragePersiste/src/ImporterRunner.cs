namespace FenteVo.PersistentStorage.PersistentStorageImportShared
{
    using System.Windows.Forms;
    using FenteVo.Cooperation;
    using FenteVo.PersistentStorageModules.Dto;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The importer runner
    /// </summary>
    public static class ImporterRunner
    {
        /// <summary>
        /// Shows the window
        /// </summary>
        /// <param name="handle">The handle</param>
        /// <param name="showState">The show state</param>
        /// <returns>The result code</returns>
        [DllImport("user32.dll")]
        private static extern int ShowWindow(int handle, int showState);

        /// <summary>
        /// Gets the console window
        /// </summary>
        /// <returns>The result code</returns>
        [DllImport("kernel32.dll")]
        private static extern int GetConsoleWindow();
        
        /// <summary>
        /// Run the importer runner
        /// </summary>
        /// <param name="args">The raw args</param>
        /// <param name="mode">The mode</param>
        public static void Run(string[] args, CustomizationMode mode)
        {
            // No arguments means interactive use; any argument at all, even an unknown one, takes
            // the console path and its validation.
            if (args.Length == 0)
            {
                // Show state 0 hides the console window so only the form is visible; it is not
                // restored afterwards.
                ShowWindow(GetConsoleWindow(), 0);

                // Visual styles and text rendering must be set before the first window is created,
                // hence before Application.Run.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new PSImport(false, mode));
            }
            else
            {
                // Validation may end the process through Environment.Exit, so the importer is only
                // built for accepted arguments.
                ConsoleArgsWorker.ParseAndValidArgs(args, mode, out string path, out bool overwriteOnlyByNewer);
                var importer = new PSImport(true, mode);
                importer.ConsoleStartImport(path, overwriteOnlyByNewer);
            }
        }
    }
}
