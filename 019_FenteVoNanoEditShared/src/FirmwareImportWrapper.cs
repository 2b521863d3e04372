using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace FenteVo.NanoEdit.Shared
{
    /// <summary>
    /// Calls into the firmware import library (FirmwareImport.dll), which unpacks firmware
    /// packages into the folders of the programs. The library is loaded at run time by name, so a
    /// missing library shows when the wrapper is created.
    /// </summary>
    public class FirmwareImportWrapper
    {
        /// <summary>
        /// Which firmwares of a package are imported.
        /// </summary>
        public enum ImportFilter
        {
            ALL = 0,
            NANO = 1,
        }

        /// <summary>
        /// What happens to a file that exists already.
        /// </summary>
        public enum OverwriteFiles
        {
            Ask = 0,
            Always = 1,
            Never = 2,
            DefaultOlderOnly = 3,
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        private delegate int InitDialogFunction(string caption, string documentsDir, int filter, bool showDialog, int overwrite, string logFile);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int SetApplInstanceFunction(int instance);

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        private delegate int ImportFirmwareFunction(string fileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

        private readonly InitDialogFunction _initDialog;
        private readonly SetApplInstanceFunction _setApplInstance;
        private readonly ImportFirmwareFunction _importFirmware;

        public FirmwareImportWrapper(string dllName)
        {
            IntPtr library = LoadLibrary(dllName);
            if (library == IntPtr.Zero)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), "Can't load " + dllName);
            }
            _initDialog = Function<InitDialogFunction>(library, "InitDialog");
            _setApplInstance = Function<SetApplInstanceFunction>(library, "SetApplInstance");
            _importFirmware = Function<ImportFirmwareFunction>(library, "ImportFirmware");
        }

        private static T Function<T>(IntPtr library, string name) where T : class
        {
            IntPtr address = GetProcAddress(library, name);
            if (address == IntPtr.Zero)
            {
                throw new EntryPointNotFoundException(name);
            }
            return Marshal.GetDelegateForFunctionPointer(address, typeof(T)) as T;
        }

        private static void Check(int result, string function)
        {
            if (result != 0)
            {
                throw new InvalidOperationException(function + " failed (" + result + ")");
            }
        }

        /// <summary>
        /// Sets up the next imports: the caption of the library's window, the documents folder the
        /// firmwares go to (empty keeps the one given before), which firmwares, whether the window
        /// is shown, how existing files are treated and a log file (empty for none).
        /// </summary>
        public void InitDialog(string caption, string documentsDir, ImportFilter filter, bool showDialog, OverwriteFiles overwrite, string logFile)
        {
            Check(_initDialog(caption, documentsDir, (int)filter, showDialog, (int)overwrite, logFile), "InitDialog");
        }

        /// <summary>
        /// The instance number of the calling program, which the library reports to.
        /// </summary>
        public void SetApplInstance(int instance)
        {
            Check(_setApplInstance(instance), "SetApplInstance");
        }

        public void ImportFirmware(string fileName)
        {
            Check(_importFirmware(fileName), "ImportFirmware");
        }
    }
}
