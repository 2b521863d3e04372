using System;
using System.Runtime.InteropServices;

namespace FenteVo.Cooperation.WinApiWrapper
{
    /// <summary>
    /// Calls into kernel32.dll (Windows only).
    /// </summary>
    public static class Kernel32
    {
        /// <summary>
        /// CreateFileW; returns INVALID_HANDLE_VALUE (-1) on failure, see Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateFileW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr CreateFile(
            string lpFileName,
            uint dwDesiredAccess,
            uint dwShareMode,
            IntPtr lpSecurityAttributes,
            uint dwCreationDisposition,
            uint dwFlagsAndAttributes,
            [MarshalAs(UnmanagedType.SysUInt)] uint hTemplateFile);
    }
}
