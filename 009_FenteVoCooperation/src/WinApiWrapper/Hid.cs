using System;
using System.Runtime.InteropServices;

namespace FenteVo.Cooperation.WinApiWrapper
{
    /// <summary>
    /// Calls into hid.dll (Windows only).
    /// </summary>
    public static class Hid
    {
        /// <summary>
        /// Drops the input reports queued for an open HID device.
        /// </summary>
        [DllImport("hid.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool HidD_FlushQueue(IntPtr hidDeviceObject);
    }
}
