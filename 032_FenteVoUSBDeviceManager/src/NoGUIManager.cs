/*
 * Runs a headless USB device check. It asks the shared USBDeviceManager for a fresh device list
 * and shows a waiting dialog on its own thread while the request is in flight. The caller stays
 * blocked until WaitingDialogManager closes that dialog. Afterwards the cached list is checked,
 * and if any FenteVo device is in error the user is asked whether to repair, which decides
 * ShowMainForm.
 */
using System;
using FenteVo.Forms;
using System.Windows.Forms;
using System.Threading;

namespace FenteVo.USBDeviceManager
{
    public class NoGUIManager : IDisposable
    {
        private IWin32Window parentWindow;
        private USBDeviceManager usbDeviceManager;        
        private USBDeviceManagerErrorSink errorSink;        
        private WaitingDialogManager waitingDialogManager;
        /// <summary>
        /// Starts unsignalled, so Run can only continue after the close handler has set it once.
        /// </summary>
        private AutoResetEvent waitDoneEvent = new AutoResetEvent(false);
        private WaitingDialog waitingDialog = new WaitingDialog();

        public NoGUIManager(IWin32Window parentWindow)
        {
            usbDeviceManager = USBDeviceManager.Instance;
            this.parentWindow = parentWindow;
            errorSink = new USBDeviceManagerErrorSink(usbDeviceManager, parentWindow);
            waitingDialogManager = new WaitingDialogManager(usbDeviceManager, waitingDialog);
            waitingDialogManager.ShowWaitingDialog += new EventHandler(waitingDialogManager_ShowWaitingDialog);
            waitingDialogManager.CloseWaitingDialog += new EventHandler(waitingDialogManager_CloseWaitingDialog);
        }

        private void waitingDialogManager_ShowWaitingDialog(object sender, EventArgs e)
        {
            // Runs the dialog call on a new thread, so the thread raising the event returns at
            // once instead of running the dialog itself.
            Thread baseThread = new Thread(() => { waitingDialog.ShowDialogAsync(parentWindow); });
            baseThread.Start();
        }

        private void waitingDialogManager_CloseWaitingDialog(object sender, EventArgs e)
        {
            waitingDialog.CloseAsync();
            // The close request is issued before the event is set, so Run resumes only after the
            // dialog has been asked to close.
            waitDoneEvent.Set();
        }        

        private void HandleError()
        {
            // Cleared first so a declined prompt or a device list without errors leaves
            // ShowMainForm false; only a Yes answer sets it true.
            ShowMainForm = false;
            if (usbDeviceManager.IsAnyFenteVoDeviceInError())
            {
                DialogResult result = MessageBox.Show(parentWindow, "FenteVo USB device error found. Do you want to repair it now?", "FenteVo USB device error", MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                if (result == DialogResult.Yes)
                {
                    ShowMainForm = true;
                }
            }
        }

        public void Run()
        {
            usbDeviceManager.RefreshUSBDeviceList();
            // Blocks until the close handler sets the event, so HandleError reads the list cached
            // from this refresh's answer.
            waitDoneEvent.WaitOne();
            HandleError();
        }

        public bool ShowMainForm { get; private set; }

        bool disposed = false;

        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
                errorSink.Dispose();
                errorSink = null;
                waitingDialogManager.ShowWaitingDialog -= new EventHandler(waitingDialogManager_ShowWaitingDialog);
                waitingDialogManager.CloseWaitingDialog -= new EventHandler(waitingDialogManager_CloseWaitingDialog);
                waitingDialogManager.Dispose();
                waitingDialogManager = null;
                usbDeviceManager = null;
                parentWindow = null;                

                System.GC.SuppressFinalize(this);
            }
        }
    }
}
