using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using FenteVo.ExternalUserTexts;
using FenteVo.NanoEdit.Configuration;
using FenteVo.NanoEdit.Programmer.Nano;
using FenteVo.NanoEdit.UsbDevices;

namespace FenteVo.NanoEdit.Shared
{
    /// <summary>
    /// Programs a firmware into the selected controller: switches it to DFU mode when it is in
    /// serial mode, downloads the firmware over USB, and when the firmware file carries an archive,
    /// selects the controller again and has the owner write the archive into it. ProgrammingFinished
    /// ends every run.
    /// </summary>
    public class FirmwareUpdater
    {
        /// <summary>
        /// Address of the controller on its serial line.
        /// </summary>
        private const sbyte DeviceAddress = 1;

        /// <summary>
        /// Time the controller takes to come back in serial mode after the download.
        /// </summary>
        private const int RestartTimeout = 20000;

        private readonly InteliNanoFirmware _firmware;
        private readonly USBDevice _device;
        private NanoProgrammer _programmer;

        public event EventHandler ProgrammingFinished;
        public event SelectUsbDeviceEventHandler SelectUsbDevice;
        public event UploadArchiveEventHandler UploadArchive;

        public FirmwareUpdater(InteliNanoFirmware firmware, USBDevice device)
        {
            _firmware = firmware;
            _device = device;
        }

        public ToolStripProgressBar ProgressBar { get; set; }

        public UserTextsXml UserTexts { get; set; }

        public CompatibleFirmwaresXml CompatibleFirmwaresXml { get; set; }

        /// <summary>
        /// Starts the programming; it goes on in the background and ends with ProgrammingFinished.
        /// A firmware that the compatible-firmware list does not give for the controller's DFU mode
        /// is refused.
        /// </summary>
        public void Program()
        {
            try
            {
                if (CompatibleFirmwaresXml.IsFwCompatibleDfuMode(_firmware.ControllerId, _firmware.ApplicationBranch, NanoProperties.ProductID) != CompatibleFirmware.Compatibility.Compatible)
                {
                    ShowError(UserTexts.GetText(ExternalTextCode.ErrorIncompatibleFirmware));
                    Finish();
                    return;
                }
                if (!_device.DFU && _device.COMPort >= 1)
                {
                    DirectArchiveManipulator manipulator = new DirectArchiveManipulator((uint)_device.COMPort, DeviceAddress);
                    manipulator.Connect();
                    manipulator.SwitchToDfuMode();
                    manipulator.Disconnect();
                }
                _programmer = new NanoProgrammer();
                _programmer.SerialNumber = _device.SerialNumber;
                _programmer.FileName = _firmware.GetFirmwareFile();
                _programmer.FlashAddress = _firmware.FlashAddress;
                _programmer.ResetAfterDownload = !_firmware.DisableReset;
                _programmer.DownloadProgressChanged += programmer_DownloadProgressChanged;
                _programmer.DownloadComplete += programmer_DownloadComplete;
                if (!_programmer.StartProgramming())
                {
                    Finish();
                }
            }
            catch (Exception e)
            {
                ShowError(e.Message);
                Finish();
            }
        }

        private void programmer_DownloadProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (ProgressBar != null)
            {
                ProgressBar.Value = Math.Max(ProgressBar.Minimum, Math.Min(ProgressBar.Maximum, e.ProgressPercentage));
            }
        }

        private void programmer_DownloadComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Error != null || e.Cancelled)
                {
                    ShowError(e.Error != null ? e.Error.Message : UserTexts.GetText("neeFirmwareProgrammingCancelled"));
                    return;
                }
                InteliNanoArchive archive = _firmware.GetArchive();
                if (archive == null)
                {
                    return;
                }
                archive.UserTexts = UserTexts;
                SelectUsbDeviceEventArgs select = new SelectUsbDeviceEventArgs(_device);
                for (int waited = 0; !select.Selected && waited < RestartTimeout; waited += 500)
                {
                    Thread.Sleep(500);
                    Application.DoEvents();
                    SelectUsbDevice?.Invoke(this, select);
                }
                if (!select.Selected)
                {
                    ShowError(UserTexts.GetText("neeFirmwareControllerNotFound"));
                    return;
                }
                UploadArchiveEventsArgs upload = new UploadArchiveEventsArgs(archive, _device.COMPort);
                UploadArchive?.Invoke(this, upload);
                if (upload.ErrorMessage != string.Empty)
                {
                    ShowError(upload.ErrorMessage);
                }
            }
            finally
            {
                Finish();
            }
        }

        private void ShowError(string message)
        {
            MessageBox.Show(message, UserTexts.GetText("neeDialogCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void Finish()
        {
            if (ProgressBar != null)
            {
                ProgressBar.Value = ProgressBar.Minimum;
            }
            ProgrammingFinished?.Invoke(this, EventArgs.Empty);
        }
    }
}
