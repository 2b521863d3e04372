using System;
using System.Windows.Forms;

using FenteVo.Forms;

namespace FenteVo.USBDeviceManager
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        public static int Main(string [] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            UDMCommandLineArguments udmCommandLineArguments = new UDMCommandLineArguments(args);
            // Without NoGUI the main form always opens. In no-GUI mode it opens only if the user
            // accepts the repair prompt.
            bool showMainForm = !udmCommandLineArguments.NoGUI;
            // A zero handle means no owner; Mono's MessageBox fails on an owner that is not one of its forms.
            IWin32Window parentWindow = udmCommandLineArguments.WindowHandle != IntPtr.Zero ? new Win32Window(udmCommandLineArguments.WindowHandle) : null;
            if(udmCommandLineArguments.NoGUI)
            {
                // The prompt and both forms are parented to the window whose handle was given on
                // the command line.
                using (NoGUIManager noGUIManager = new NoGUIManager(parentWindow))
                {
                    noGUIManager.Run();
                    showMainForm = noGUIManager.ShowMainForm;
                }
            }

            if(showMainForm)
            {
                // Show main form
                FormMain formMain = new FormMain();
                formMain.ShowDialog(parentWindow);
            }

            // The exit code is always 0, whatever was found or repaired.
            return 0;
        }
    }
}
