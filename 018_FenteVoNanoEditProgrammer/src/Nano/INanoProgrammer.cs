using System.ComponentModel;

namespace FenteVo.NanoEdit.Programmer.Nano
{
    public delegate void NanoProgrammerDownloadProgressChangedDelegate(object sender, ProgressChangedEventArgs e);

    public delegate void NanoProgrammerDownloadCompleteDelegate(object sender, RunWorkerCompletedEventArgs e);


    public interface INanoProgrammer : INanoProperties
    {
        /// <summary>
        /// Returns whether programming was started; the result arrives later through
        /// DownloadComplete.
        /// </summary>
        bool StartProgramming();

        void StopProgramming();


        /// <summary>
        /// Progress percentages lie in 0 to 100.
        /// </summary>
        event NanoProgrammerDownloadProgressChangedDelegate DownloadProgressChanged;

        event NanoProgrammerDownloadCompleteDelegate DownloadComplete;
    }

    public interface INanoProperties
    {
        /// <summary>
        /// Soubor, který se stáhne do zařízení
        /// </summary>
        string FileName
        {
            get;
            set;
        }

        /// <summary>
        /// Sériové číslo zařízení
        /// </summary>
        string SerialNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Pokud je nastaveno, SN devajse se ignoruje.
        /// </summary>
        bool IgnoreSerialNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Vendor ID
        /// </summary>
        ushort VendorID
        {
            get;
            set;
        }

        /// <summary>
        /// Product ID
        /// </summary>
        ushort ProductID
        {
            get;
            set;
        }

        /// <summary>
        /// Po skončeném downloadu se provede reset.
        /// </summary>
        bool ResetAfterDownload
        {
            get;
            set;
        }

        /// <summary>
        /// Start address in device flash where the image is written.
        /// </summary>
        uint FlashAddress
        {
            get;
            set;
        }
    }
}
