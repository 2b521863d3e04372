using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace FenteVo.NanoEdit.Programmer.LMDFU
{
    /// <summary>
    /// Adaptér třídy cLMDFU do background workeru
    /// </summary>
    class LMDFUDeviceImageDownloadBackgroundWorker : BackgroundWorker
    {
        #region ----- Private members -------------------------------------------------------------

        /// <summary>
        /// Jméno souboru, který se má stáhnout
        /// </summary>
        private string FFileName;

        /// <summary>
        /// Devajs, do kterého .. no však to víte
        /// </summary>
        private ILMDFUDevice FIDevice;

        /// <summary>
        /// Vlastník, jehož okénko poslouchá zprávy
        /// </summary>
        private IntPtr FListenerWindowHandle;

        /// <summary>
        /// Thread v cizím apartmentu, kde běží message listener
        /// </summary>
        private LMDFUListenerContextBackgroundWorker FListenerContextThread;

        /// <summary>
        /// Hadle na manual event o bootu vlákna pro listener
        /// </summary>
        private EventWaitHandle FWaitListenerContextThread;

        #endregion // ----- // -----------------------------------------------------------------


        #region ----- Construct & Destruct --------------------------------------------------------

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="aILMDFUDevice">Do jakýho Devajsu mám stahovat</param>
        public LMDFUDeviceImageDownloadBackgroundWorker(ILMDFUDevice aILMDFUDevice)
        {
            // A null device is rejected here because DoDownload and CheckFileSize read its Handle,
            // ExtendedInfo and FlashAddress with no further null check.
            if (aILMDFUDevice == null)
            {
                throw new ArgumentException("aILMDFUDevice", "cLMDFUDeviceImageDownloadBackgroundWorker constructor");
            }

            // Defaulty rulezzz
            FFileName = string.Empty;
            FIDevice = aILMDFUDevice;

            // Starts unsignalled so OnDoWork blocks until the listener thread has published its
            // window handle; a signalled start would pass a zero handle to DownloadBin.
            FWaitListenerContextThread = new ManualResetEvent(false);

            // Must be true before any progress arrives, otherwise ReportProgress from the listener
            // throws InvalidOperationException.
            WorkerReportsProgress = true;

            // Listener
            FListenerContextThread = new LMDFUListenerContextBackgroundWorker();
            // Handlers are attached before RunWorkerAsync so the handle event raised at the start
            // of the listener thread cannot be missed.
            FListenerContextThread.RunListener += FListenerContextThread_RunListener;
            // Progress is raised on the listener thread and forwarded through ReportProgress,
            // which marshals it to the context that started this worker.
            FListenerContextThread.LMDFUListener.Progress += LMDFUListener_Progress;

            // Start listenerové spícího vlákna
            FListenerContextThread.RunWorkerAsync();
        }

        #endregion // ----- // -----------------------------------------------------------------


        #region ----- Private event handlers ------------------------------------------------------

        /// <summary>
        /// Poslouchátko jeobko je nastartováno
        /// </summary>
        /// <param name="aListenerWindowHandle">Handle vlastníkova okénka, které pak dostává
        /// winmessages z D/FW</param>
        private void FListenerContextThread_RunListener(IntPtr aListenerWindowHandle)
        {
            // Ulož si žrádlo na přiští použití
            FListenerWindowHandle = aListenerWindowHandle;

            // A probuď sleeping thead
            FWaitListenerContextThread.Set();
        }


        /// <summary>
        /// Receives 0 to 100 as computed by the listener window; no scaling is applied here.
        /// </summary>
        private void LMDFUListener_Progress(int aPercent)
        {
            ReportProgress(aPercent);
        }

        #endregion // ----- // -----------------------------------------------------------------


        #region ----- Public members --------------------------------------------------------------

        /// <summary>
        /// Jméno souboru
        /// </summary>
        public string FileName
        {
            get { return FFileName; }
            set { FFileName = value; }
        }

        #endregion // ----- // -----------------------------------------------------------------


        #region ----- Overridden base class -------------------------------------------------------

        /// <summary>
        /// Order matters: wait for the listener, download, then stop the listener's message loop.
        /// The listener's loop is stopped also when the download throws.
        /// </summary>
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            // Pockani na start dilcono listeneru
            FWaitListenerContextThread.WaitOne();

            try
            {
                // Vlastní Wurk
                DoDownload();
            }
            finally
            {
                // Listener thread exit, on the listener's own thread and with the listener as the
                // context's main form: Mono's Windows Forms posts the quit of a context without a
                // main form to another thread's queue, and the listener's loop would run on.
                LMDFUListenerContext iContext = FListenerContextThread.LMDFUListenerContext;
                iContext.LMDFUListener.BeginInvoke(new MethodInvoker(() =>
                {
                    iContext.MainForm = iContext.LMDFUListener;
                    iContext.ExitThread();
                }));
            }
        }
        #endregion // ----- // -----------------------------------------------------------------


        #region ----- Private Methods -------------------------------------------------------------

        /// <summary>
        /// Samo jádro doputru
        /// </summary>
        private void DoDownload()
        {
            // Listener už běží, je možné začít stahovat BIN.

            // Vezmu BIN ze souboru a zkontroluji, jestli se vejde
            byte[] iFileDataBuffer = ReadFile(FFileName);

            // Runs before DownloadBin so an oversized image is rejected before any data is sent to
            // the device.
            CheckFileSize(iFileDataBuffer);

            // The listener window handle is narrowed to int for the native call; progress and
            // completion messages are posted to that window.
            LMDFUErr iLMDFUErr = LMDFU.DownloadBin(
                FIDevice.Handle,
                iFileDataBuffer,
                (uint)iFileDataBuffer.Length,
                FIDevice.FlashAddress,
                false,
                (int)FListenerWindowHandle);

            // Any non-OK result, including verify failures, becomes an exception, which
            // BackgroundWorker reports through RunWorkerCompleted's Error.
            if (iLMDFUErr != LMDFUErr.DFU_OK)
            {
                throw new LMDFUResultFceException(LMDFUFunctions.DownloadBin, iLMDFUErr);
            }
        }

        /// <summary>
        /// Devices without the Stellaris extensions are not checked at all, so the image size is
        /// then limited only by the device itself.
        /// </summary>
        private void CheckFileSize(byte[] aFileDataBuffer)
        {
            // Pokud zařízení podporuje Stellaris rozšíření, je možné zjistit velikost flash
            if (FIDevice.ExtendedInfo.SupportsStellarisExtensions)
            {
                LMDFUParams iLMDFUParams = new LMDFUParams();

                LMDFUErr iLMDFUErr = LMDFU.ParamsGet(FIDevice.Handle, ref iLMDFUParams);

                if (iLMDFUErr != LMDFUErr.DFU_OK)
                {
                    throw new LMDFUResultFceException(LMDFUFunctions.ParamsGet, iLMDFUErr);
                }

                // Usable size is flash top minus application start, for example 0x40000 - 0x1800 =
                // 0x3E800 (256000) bytes. The subtraction is unsigned, so a start above the top
                // wraps before the cast to int.
                int iDeviceFlashSize = (int)(iLMDFUParams.ulFlashTop - iLMDFUParams.ulAppStartAddress);

                int iFileSize = aFileDataBuffer.Length;

                // An image exactly equal to the usable size is accepted.
                if (iFileSize > iDeviceFlashSize)
                {
                    throw new FileSizeException(iDeviceFlashSize, iFileSize);
                }
            }
        }

        /// <summary>
        /// Přečti cokoli ze souboru
        /// </summary>
        /// <param name="aFileName">Jméno souboru</param>
        /// <returns>Obsah souboru</returns>
        private byte[] ReadFile(string aFileName)
        {
            try
            {
                // Any failure, including a missing file or an empty or null name, is wrapped so
                // callers can tell read errors apart from device errors.
                return File.ReadAllBytes(aFileName);
            }
            catch(Exception iException)
            {
                throw new FileReadException(iException);
            }
        }

        #endregion // ----- // -----------------------------------------------------------------

    }
}
