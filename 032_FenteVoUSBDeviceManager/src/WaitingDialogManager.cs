/*
 * Drives a waiting dialog from the USB manager's lifecycle events. On Started it sets the dialog
 * text and raises ShowWaitingDialog, on Connected and RequestSent it updates the detail line, and
 * on Stopped it signals that the dialog may close. Once the dialog reports being shown, a separate
 * thread waits one second and then for that signal before raising CloseWaitingDialog. The owner
 * does the actual showing and closing in its handlers.
 */
using System;
using FenteVo.Forms;
using System.Threading;

namespace FenteVo.USBDeviceManager
{
    public class WaitingDialogManager : IDisposable 
    {
        private USBDeviceManager usbDeviceManager;
        private IWaitingDialog waitingDialog;

        public event EventHandler ShowWaitingDialog;

        public event EventHandler CloseWaitingDialog;

        /// <summary>
        /// Auto-reset and initially unsignalled: a Stopped that arrives before the closing thread
        /// waits stays signalled until that thread consumes it, so the close is not lost.
        /// </summary>
        private AutoResetEvent waitForCloseDialog = new AutoResetEvent(false);

        public WaitingDialogManager(USBDeviceManager usbDeviceManager, IWaitingDialog waitingDialog)
        {
            this.usbDeviceManager = usbDeviceManager;
            this.usbDeviceManager.Connected += new EventHandler(usbDeviceManager_Connected);
            this.usbDeviceManager.RequestSent += new EventHandler(usbDeviceManager_RequestSent);
            this.usbDeviceManager.Started += new EventHandler(usbDeviceManager_Start);
            this.usbDeviceManager.Stopped += new EventHandler(usbDeviceManager_Stopped);
            this.waitingDialog = waitingDialog;
            this.waitingDialog.ShownWaitingDialog += new EventHandler(waitingDialog_ShownWaitingDialog);
        }

        private void usbDeviceManager_Start(object sender, EventArgs e)
        {            
            // Text is set before ShowWaitingDialog is raised so the dialog opens with the
            // connecting message.
            waitingDialog.SetTitleText("USB device checking");
            waitingDialog.SetDetailText("(Connecting to server...)");
            OnShowWaitingDialog();
        }

        private void usbDeviceManager_Stopped(object sender, EventArgs e)
        {
            waitForCloseDialog.Set();
        }

        private void usbDeviceManager_RequestSent(object sender, EventArgs e)
        {
            waitingDialog.SetDetailText("(Waiting for answer from server...)");
        }

        private void usbDeviceManager_Connected(object sender, EventArgs e)
        {
            waitingDialog.SetDetailText("(Sending request to server...)");
        }

        private void waitingDialog_ShownWaitingDialog(object sender, EventArgs e)
        {
            // A separate thread keeps the wait below off the thread that raised
            // ShownWaitingDialog.
            Thread thread = new Thread(ClosingThreadProc);
            thread.Start();
        }

        /// <summary>
        /// Takes an object parameter to fit a parameterized thread start; Start is called without
        /// an argument, so state is null.
        /// </summary>
        private void ClosingThreadProc(object state)
        {
            // The one-second sleep keeps the dialog up at least that long, even if Stopped was
            // already signalled.
            Thread.Sleep(1000);
            waitForCloseDialog.WaitOne();
            OnCloseWaitingDialog();
        }

        private void OnShowWaitingDialog()
        {
            EventHandler showWaitingDialogWrapper = ShowWaitingDialog;
            if (showWaitingDialogWrapper != null)
            {
                showWaitingDialogWrapper(this, new EventArgs());
            }
        }

        private void OnCloseWaitingDialog()
        {
            EventHandler closeWaitingDialogWrapper = CloseWaitingDialog;
            if (closeWaitingDialogWrapper != null)
            {
                closeWaitingDialogWrapper(this, new EventArgs());
            }
        }

        bool disposed = false;

        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
                usbDeviceManager.Connected -= new EventHandler(usbDeviceManager_Connected);
                usbDeviceManager.RequestSent -= new EventHandler(usbDeviceManager_RequestSent);
                usbDeviceManager.Started -= new EventHandler(usbDeviceManager_Start);
                usbDeviceManager.Stopped -= new EventHandler(usbDeviceManager_Stopped);
                usbDeviceManager = null;
                waitingDialog.ShownWaitingDialog -= new EventHandler(waitingDialog_ShownWaitingDialog);
                waitingDialog = null;

                System.GC.SuppressFinalize(this);
            }
        }
    }
}
