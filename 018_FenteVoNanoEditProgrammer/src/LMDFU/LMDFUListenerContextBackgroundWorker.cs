using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace FenteVo.NanoEdit.Programmer.LMDFU
{
    /// <summary>
    /// Delegát na run listener eventu
    /// </summary>
    /// <param name="aListenerWindowHandle">Handle okénka, které přijímá zprávy</param>
    public delegate void LMDFUListenerContextRunListener(IntPtr aListenerWindowHandle);

    /// <summary>
    /// Co UI thread, který je v cizím apartmentu.
    /// </summary>
    /// <remarks>
    /// Pro DFU DLL musel být vytvořen další apartment s vlastní message loop, ve kterém běží
    /// okénko, které přijímá zprávy z DLL.
    /// </remarks>
    internal class LMDFUListenerContextBackgroundWorker : BackgroundWorker
    {
        #region ----- Private members -------------------------------------------------------------

        /// <summary>
        /// Kontext, ve kterém běží okénko listeneru
        /// </summary>
        private LMDFUListenerContext FListenerContext;

        #endregion // ----- // -----------------------------------------------------------------


        #region ----- Events ----------------------------------------------------------------------

        /// <summary>
        /// Při spuštění threadu, kde běží message looop - předá subscriberovi handle okénka
        /// </summary>
        public event LMDFUListenerContextRunListener RunListener;

        #endregion // ----- // -----------------------------------------------------------------

        
        #region ----- Construct & Destruct --------------------------------------------------------

        /// <summary>
        /// The context, and with it the hidden listener form, is created on the constructing
        /// thread, not on the worker thread that later runs its loop.
        /// </summary>
        public LMDFUListenerContextBackgroundWorker()
        {
            FListenerContext = new LMDFUListenerContext();
        }

        #endregion // ----- // -----------------------------------------------------------------


        #region ----- Public members --------------------------------------------------------------

        /// <summary>
        /// Okénko listeneru
        /// </summary>
        public LMDFUListener LMDFUListener
        {
            // Exposed so the owner can subscribe to listener events before the worker starts.
            get { return FListenerContext.LMDFUListener; }
        }

        /// <summary>
        /// Kontext listeneru
        /// </summary>
        public LMDFUListenerContext LMDFUListenerContext
        {
            get { return FListenerContext; }
        }

        #endregion // ----- // -----------------------------------------------------------------


        #region ----- Overridden members ----------------------------------------------------------

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            // Oznam handle okénka subscriberovi
            if (RunListener != null)
            {
                // Reading Handle forces the window handle to be created if it does not exist yet.
                // The handle is announced before Application.Run, so messages sent right away wait
                // in the queue until the loop starts.
                RunListener(FListenerContext.LMDFUListener.Handle);
            }

            // Tady se pustí message loop
            Application.Run(FListenerContext);
        }
        #endregion // ----- // -----------------------------------------------------------------
    }
}
