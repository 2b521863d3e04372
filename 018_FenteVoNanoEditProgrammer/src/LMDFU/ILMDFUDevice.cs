using System;
using System.ComponentModel;

namespace FenteVo.NanoEdit.Programmer.LMDFU
{
    /// <summary>
    /// Delegát na dokončení downloadu
    /// </summary>
    public delegate void LMDFUDeviceDownloadCompletedDelegate(object sender, RunWorkerCompletedEventArgs e);

    /// <summary>
    /// Delegát na změnu průběhu downloadu
    /// </summary>
    public delegate void LMDFUDeviceDownloadProgressChangedDelegate(object sender, ProgressChangedEventArgs e);

    /// <summary>
    /// Rozhraní devajsu
    /// </summary>
    public interface ILMDFUDevice
    {
        /// <summary>
        /// Index devajsu
        /// </summary>
        int DeviceIndex
        {
            // Index of the scan slot, counted from 0.
            get;
        }

        /// <summary>
        /// Handle devajsu
        /// </summary>
        IntPtr Handle
        {
            get;
        }

        /// <summary>
        /// Základní info
        /// </summary>
        LMDFUDeviceBasicInfo BasicInfo
        {
            get;
        }

        /// <summary>
        /// Rozšířené info
        /// </summary>
        LMDFUDeviceExtendedInfo ExtendedInfo
        {
            get;
        }

        /// <summary>
        /// Reset po downloadu
        /// </summary>
        bool Reset
        {
            get;
            set;
        }

        /// <summary>
        /// Startovní adresa ve flash
        /// </summary>
        uint FlashAddress
        {
            get;
            set;
        }

        bool Open();

        bool IsOpen();

        /// <summary>
        /// aReset selects whether the device is reset on close; scanning always passes false.
        /// </summary>
        void Close(bool aReset);

        /// <summary>
        /// aStringIndex is a USB string descriptor number, such as the manufacturer, product or
        /// serial indexes in BasicInfo.
        /// </summary>
        string GetStringFromDevice(byte aStringIndex);

        /// <summary>
        /// Returns whether the download was started; completion and progress arrive later through
        /// the download delegates.
        /// </summary>
        bool StartDownloadBinary(string aFileName);
    }
}
