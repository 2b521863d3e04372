/*
 * Represents one device at a bus index. It opens the device through the static LMDFU methods,
 * loads ExtendedInfo once the device is open, and downloads a binary file on a background worker.
 * FDeviceHandle is the only open state: non-zero means open, and Close always zeros it, even when
 * the native close throws. StartDownloadBinary creates a fresh
 * LMDFUDeviceImageDownloadBackgroundWorker for each download and forwards its progress. When the
 * worker finishes, the device detaches its handlers, closes and raises DownloadCompleted,
 * resetting the device only if the download succeeded and Reset is true.
 */
using System;
using System.ComponentModel;
using System.Text;

namespace FenteVo.NanoEdit.Programmer.LMDFU
{
    public class LMDFUDevice : ILMDFUDevice
    {
        public event LMDFUDeviceDownloadProgressChangedDelegate DownloadProgressChanged;

        public event LMDFUDeviceDownloadCompletedDelegate DownloadCompleted;

        private int FDeviceIndex;
        private IntPtr FDeviceHandle;
        private LMDFUDeviceBasicInfo FDeviceBasicInfo;
        private LMDFUDeviceExtendedInfo FDeviceExtendedInfo;
        private bool FReset;

        /// <summary>
        /// Null until the first download; replaced by a new worker for every download started.
        /// </summary>
        private LMDFUDeviceImageDownloadBackgroundWorker FDeviceImageDownloadWorker;
        /// <summary>
        /// Kept as fields so that the delegates attached in CreateNewDeviceImageDownloaderWorker
        /// are the same ones removed when the worker completes.
        /// </summary>
        private ProgressChangedEventHandler FDeviceImageDownloadWorker_ProgressChangedHandler;
        private RunWorkerCompletedEventHandler FDeviceImageDownloadWorker_RunWorkerCompletedHandler;

        /// <summary>
        /// Reused buffer for descriptor strings; its capacity, 100 at construction, is the length
        /// passed to the native string call.
        /// </summary>
        private StringBuilder FStringBuilder;

        public LMDFUDevice(int aDeviceIndex)
        {
            FDeviceHandle = IntPtr.Zero;
            FDeviceIndex = aDeviceIndex;
            FlashAddress = 0;
            FReset = false;

            FDeviceExtendedInfo = new LMDFUDeviceExtendedInfo();

            FDeviceBasicInfo = new LMDFUDeviceBasicInfo();

            FDeviceImageDownloadWorker_RunWorkerCompletedHandler = FDeviceImageDownloadWorker_RunWorkerCompleted;
            FDeviceImageDownloadWorker_ProgressChangedHandler = FDeviceImageDownloadWorker_ProgressChanged;
            FDeviceImageDownloadWorker = null;

            FStringBuilder = new StringBuilder(100);
        }

        /// <summary>
        /// Closes the device without reset if it is still open when the object is collected.
        /// </summary>
        ~LMDFUDevice()
        {
            Close(false);
        }

        private LMDFUDeviceImageDownloadBackgroundWorker CreateNewDeviceImageDownloaderWorker()
        {
            var wResult = new LMDFUDeviceImageDownloadBackgroundWorker(this);

            wResult.RunWorkerCompleted += FDeviceImageDownloadWorker_RunWorkerCompletedHandler;
            wResult.ProgressChanged += FDeviceImageDownloadWorker_ProgressChangedHandler;

            return wResult;
        }

        private void FDeviceImageDownloadWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (DownloadProgressChanged != null)
            {
                DownloadProgressChanged(this, e);
            }
        }

        private void FDeviceImageDownloadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Handlers are removed before anything else, so the finished worker no longer reaches
            // this device.
            FDeviceImageDownloadWorker.RunWorkerCompleted -= FDeviceImageDownloadWorker_RunWorkerCompletedHandler;
            FDeviceImageDownloadWorker.ProgressChanged -= FDeviceImageDownloadWorker_ProgressChangedHandler;
            // On an error the device is closed without reset even when Reset is true; only a
            // successful download honours FReset.
            if (e.Error != null)
            {
                Close(false);
            }
            else
            {
                Close(FReset);
            }
            // The device is already closed when DownloadCompleted handlers run, so IsOpen returns
            // false for them.
            RaiseDownloadCompleted(e);
        }

        private void RaiseDownloadCompleted(RunWorkerCompletedEventArgs e)
        {
            if (DownloadCompleted != null)
            {
                DownloadCompleted(this, e);
            }
        }

        /// <summary>
        /// Returns false when the device is closed or a download is still running, and true once a
        /// new worker has started; the outcome arrives later through DownloadCompleted.
        /// </summary>
        public bool StartDownloadBinary(string aFileName)
        {
            if (IsOpen())
            {
                if (FDeviceImageDownloadWorker == null || !FDeviceImageDownloadWorker.IsBusy)
                {
                    FDeviceImageDownloadWorker = CreateNewDeviceImageDownloaderWorker();

                    FDeviceImageDownloadWorker.FileName = aFileName;
                    FDeviceImageDownloadWorker.RunWorkerAsync();

                    return true;
                }
            }
            return false;
        }

        public IntPtr Handle
        {
            get { return FDeviceHandle; }
        }

        public bool Reset
        {
            get { return FReset; }
            set { FReset = value; }
        }

        public uint FlashAddress { get; set; }

        public LMDFUDeviceExtendedInfo ExtendedInfo
        {
            get { return FDeviceExtendedInfo; }
        }

        public int DeviceIndex
        {
            get { return FDeviceIndex; }
        }

        public LMDFUDeviceBasicInfo BasicInfo
        {
            get { return FDeviceBasicInfo; }
        }

        /// <summary>
        /// Does nothing and returns true if the device is already open. ExtendedInfo is reset
        /// before each attempt and loaded only after a DFU_OK open. A non-OK code closes the device
        /// and returns false; an exception closes it and is rethrown.
        /// </summary>
        public bool Open()
        {
            if (IsOpen())
            {
                return true;
            }

            try
            {
                FDeviceExtendedInfo.Init();
                if (LMDFU.DeviceOpen(FDeviceIndex, ref FDeviceBasicInfo, out FDeviceHandle) == LMDFUErr.DFU_OK)
                {
                    FDeviceExtendedInfo.Load(this);
                    return true;
                }
            }
            catch (Exception)
            {
                Close(false);
                throw;
            }

            Close(false);
            return false;
        }

        public bool IsOpen()
        {
            return FDeviceHandle != IntPtr.Zero;
        }

        /// <summary>
        /// The code returned by the native close is ignored; an exception from it still propagates,
        /// but the handle is zeroed first in finally, so the device counts as closed either way.
        /// </summary>
        public void Close(bool aReset)
        {
            if (IsOpen())
            {
                try
                {
                    LMDFU.DeviceClose(FDeviceHandle, aReset);
                }
                finally
                {
                    FDeviceHandle = IntPtr.Zero;
                }
            }
        }

        public string GetStringFromDevice(byte aStringIndex)
        {
            if (IsOpen())
            {
                // The buffer capacity is passed in as the length, 100 with the constructor's
                // builder, and the native call updates wLen by ref.
                ushort wLen = (ushort)FStringBuilder.Capacity;
                if (LMDFU.DeviceASCIIStringGet(FDeviceHandle, aStringIndex, FStringBuilder, ref wLen) == LMDFUErr.DFU_OK)
                {
                    return FStringBuilder.ToString();
                }
            }
            // Returned both when the device is closed and when the native call reports a non-OK
            // code.
            return "Unknown";
        }
    }
}
