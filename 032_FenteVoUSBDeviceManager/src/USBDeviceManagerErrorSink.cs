/*
 * Shows a USBDeviceManager's errors as modal message boxes owned by a given window. The
 * constructor subscribes to the manager's Error and Answer events. Dispose unsubscribes and drops
 * both references, so no boxes appear after disposal. Only answers that implement IUDMAnswerError
 * produce a box.
 */
using System;
using System.Windows.Forms;
using FenteVo.IPC;
using FenteVo.IPC.UDM;

namespace FenteVo.USBDeviceManager
{
    public class USBDeviceManagerErrorSink : IDisposable
    {
        private IWin32Window parentWindow;
        private USBDeviceManager usbDeviceManager;
        private bool disposed;

        public USBDeviceManagerErrorSink(USBDeviceManager usbDeviceManager, IWin32Window parentWindow)
        {
            this.usbDeviceManager = usbDeviceManager;
            this.usbDeviceManager.Error += new IPCErrorDelegate(this.usbDeviceManager_Error);
            this.usbDeviceManager.Answer += new IPCAnswerDelegate(usbDeviceManager_Answer);
            this.parentWindow = parentWindow;
        }

        private void usbDeviceManager_Answer(object sender, IPCAnswerArgs args)
        {
            if(args.Answer != null)
            {
                // Answers of any other type give null here and are ignored. The box names the type
                // of the failed request and the server's message.
                IUDMAnswerError  answer = args.Answer as IUDMAnswerError;

                if(answer != null)
                    MessageBox.Show(parentWindow, "Error while executing request: " + answer.Request.GetType().ToString() +
                                                  Environment.NewLine + "Error message: " + answer.ErrorMessage,
                                                  "Server error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        private void usbDeviceManager_Error(object sender, IPCErrorArgs args)
        {
            // The box text is whatever args.ToString() returns.
            MessageBox.Show(parentWindow, args.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
  
        public void Dispose()
        {
            // The flag makes a second Dispose do nothing. Without it, the second call would
            // dereference the nulled manager.
            if(!disposed)
            {
                this.disposed = true;
                // These new delegates have the same target and method as the ones added, so they
                // compare equal and the handlers are removed.
                this.usbDeviceManager.Error -= new IPCErrorDelegate(this.usbDeviceManager_Error);
                this.usbDeviceManager.Answer -= new IPCAnswerDelegate(this.usbDeviceManager_Answer);
                this.usbDeviceManager = null;
                this.parentWindow = null;
                GC.SuppressFinalize(this);
            }
        }
    }
}
