/*
 * A hidden Windows Forms window that turns the DFU library's custom window messages into events.
 * Its window handle is the one passed to DownloadBin, so the library posts to it during a
 * download. WndProc keeps one piece of state, the transfer count. The downloaded and verify
 * messages set that count, and later progress messages are scaled against it to give a percentage.
 * Completion and error messages reset the count. Events fire on whichever thread runs this
 * window's message loop, so subscribers must marshal to their own thread if needed.
 */
using System;
using System.Windows.Forms;

namespace FenteVo.NanoEdit.Programmer.LMDFU
{
    /// <summary>
    /// Delegátu eventu pro zprávy listeneru .. zkusím místo jednotlivejch fcí jednotnej pro všechny
    /// </summary>
    public delegate void LMDFUListenerMessageDelegate();

    /// <summary>
    /// Delegát eventu pro progress
    /// </summary>
    /// <param name="aPercent">Průběh v procentech</param>
    public delegate void LMDFUListenerMessageProgressDelegate(int aPercent);


    /// <summary>
    /// Skryté okno, které přijímá zprávy od DFU DLL v samostatném vlákně.
    /// </summary>
    public class LMDFUListener : Form
    {
        #region ----- Private members -------------------------------------------------------------

        /// <summary>
        /// Počet transferu
        /// </summary>
        private long FNumTransfers;

        #endregion // ----- // -----------------------------------------------------------------


        #region ----- Events ----------------------------------------------------------------------

        public event LMDFUListenerMessageDelegate DownloadStarted;

        public event LMDFUListenerMessageDelegate VerificationStarted;

        public event LMDFUListenerMessageDelegate Completed;

        public event LMDFUListenerMessageDelegate Error;

        public event LMDFUListenerMessageProgressDelegate Progress;

        #endregion // ----- // -----------------------------------------------------------------


        #region ----- Overridden members ----------------------------------------------------------

        /// <summary>
        /// Tohle je místo, kam se dostávají zprávy z DFU DLL
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            switch (m.Msg)
            {
                case LMDFUConst.WINDOWS_MESSAGES.WM_DFU_DOWNLOADED:
                    
                    // Number of transfers
                    FNumTransfers = m.WParam.ToInt64();

                    // WParam is taken as the number of transfers in the phase, and one is
                    // subtracted. For example, WParam 11 gives 10. A WParam of 0 or less is held
                    // at 0.
                    FNumTransfers = FNumTransfers > 0 ? FNumTransfers - 1 : 0;
                    
                    // Please inform festudents
                    if (DownloadStarted != null)
                    {
                        DownloadStarted();
                    }

                    break;

                case LMDFUConst.WINDOWS_MESSAGES.WM_DFU_COMPLETE:

                    // Clearing the count means a progress message that arrives later, without a
                    // new count, reports 100.
                    FNumTransfers = 0;

                    // Please inform festudents
                    if (Completed != null)
                    {
                        Completed();
                    }

                    break;

                case LMDFUConst.WINDOWS_MESSAGES.WM_DFU_ERROR:

                    FNumTransfers = 0;

                    // Please inform festudents
                    if (Error != null)
                    {
                        Error();
                    }

                    break;

                case LMDFUConst.WINDOWS_MESSAGES.WM_DFU_VERIFY:

                    // Number of transfers
                    FNumTransfers = m.WParam.ToInt64();

                    // This repeats the downloaded-message logic, so progress during verification
                    // is scaled against the count for the verify phase.
                    FNumTransfers = FNumTransfers > 0 ? FNumTransfers - 1 : 0;
                    
                    // Please inform festudents
                    if (VerificationStarted != null)
                    {
                        VerificationStarted();
                    }

                    break;

                case LMDFUConst.WINDOWS_MESSAGES.WM_DFU_PROGRESS:

                    // Č. transferu
                    if(Progress != null)
                    {
                        // WParam carries the current transfer number. It is only read when
                        // Progress has a subscriber.
                        long iTransferNo = m.WParam.ToInt64();

                        int iProgress = 100;

                        if (FNumTransfers != 0)
                        {
                            // The number is multiplied by 100 before dividing so integer division
                            // does not drop to zero. For example, transfer 5 of 10 gives 50, and
                            // transfer 11 of 10 gives 110, which is capped at 100.
                            iProgress = (int)((iTransferNo * 100) / FNumTransfers);

                            if (iProgress > 100)
                            {
                                iProgress = 100;
                            }
                        }

                        // Informuj jeobko
                        Progress(iProgress);
                    }

                    break;
            }

            // Every message, DFU ones included, still goes through the form's default handling.
            base.WndProc(ref m);
        }
        #endregion // ----- // -----------------------------------------------------------------
    }
}
