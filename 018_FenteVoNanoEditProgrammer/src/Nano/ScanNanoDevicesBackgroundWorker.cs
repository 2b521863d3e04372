/*
 * Polls for a matching device every 600 ms until one is found or cancellation is requested. The
 * first device found becomes e.Result, while cancelling sets e.Cancel and leaves Result null. An
 * exception thrown by ScanDevices ends the work and is reported as the completion's Error by
 * BackgroundWorker.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using FenteVo.NanoEdit.Programmer.LMDFU;

namespace FenteVo.NanoEdit.Programmer.Nano
{
    internal class ScanNanoDevicesBackgroundWorker : BackgroundWorker
    {
        public ScanNanoDevicesBackgroundWorker()
        {
            WorkerSupportsCancellation = true;
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            var wDevices = new NanoDevices(32);

            while (!CancellationPending)
            {
                List<LMDFUDevice> wList = wDevices.ScanDevices();
                if (wList.Count > 0)
                {
                    e.Result = wList[0];
                    return;
                }
                Thread.Sleep(600);
            }

            if (CancellationPending)
            {
                e.Cancel = true;
            }
            e.Result = null;
        }
    }
}
