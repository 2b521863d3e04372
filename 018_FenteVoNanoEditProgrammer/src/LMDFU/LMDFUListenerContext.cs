using System.Windows.Forms;

namespace FenteVo.NanoEdit.Programmer.LMDFU
{
    /// <summary>
    /// Thread-Appartment local contextu for message listener
    /// </summary>
    public class LMDFUListenerContext : ApplicationContext
    {
        #region ----- Public members --------------------------------------------------------------

        /// <summary>
        /// Okno, které přijímá WinMessages z DFU lib
        /// </summary>
        public readonly LMDFUListener LMDFUListener;

        #endregion // ----- // -----------------------------------------------------------------

        #region ----- Construct & Destruct --------------------------------------------------------

        /// <summary>
        /// Konstruktor
        /// </summary>
        public LMDFUListenerContext()
        {
            // Vytvoř bootovací okno
             LMDFUListener = new LMDFUListener();

            // Visible tangibility
             LMDFUListener.Visible = false;
        }
        #endregion // ----- // -----------------------------------------------------------------

    }

}
