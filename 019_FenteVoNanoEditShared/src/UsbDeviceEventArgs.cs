using System;
using FenteVo.NanoEdit.Configuration;
using FenteVo.NanoEdit.UsbDevices;

namespace FenteVo.NanoEdit.Shared
{
    /// <summary>
    /// Asks the owner to select again the device that was programmed; Selected tells whether it
    /// was found.
    /// </summary>
    public class SelectUsbDeviceEventArgs : EventArgs
    {
        public SelectUsbDeviceEventArgs(USBDevice usbDevice)
        {
            UsbDevice = usbDevice;
        }

        public USBDevice UsbDevice { get; private set; }

        public bool Selected { get; set; }
    }

    /// <summary>
    /// Asks the owner to write the archive to the controller on the COM port; an empty
    /// ErrorMessage reports success.
    /// </summary>
    public class UploadArchiveEventsArgs : EventArgs
    {
        public UploadArchiveEventsArgs(InteliNanoArchive archive, int com)
        {
            Archive = archive;
            Com = com;
            ErrorMessage = string.Empty;
        }

        public InteliNanoArchive Archive { get; private set; }

        public int Com { get; private set; }

        public string ErrorMessage { get; set; }
    }
}
