using System;

namespace FenteVo.NanoEdit.Programmer.LMDFU
{
    /// <summary>
    /// Chyba při načtení knihovny.
    /// </summary>
    public class LMDFULoadLibraryException : ApplicationException
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public LMDFULoadLibraryException()
        {
        }
    }


    /// <summary>
    /// Vyřvnutí pro možnost identifikace potreby vymazat firmware a nasranost uživatele.
    /// </summary>
    public class LMDFULoadFceException : ApplicationException
    {
        /// <summary>
        /// Fce
        /// </summary>
        public readonly LMDFUFunctions LMDFUFunction;

        /// <summary>
        /// Obaleni volání fce LMDFU.
        /// </summary>
        /// <param name="aLMDFUFunction"></param>
        public LMDFULoadFceException(LMDFUFunctions aLMDFUFunction)
        {
            // Records which native entry point failed to load.
            LMDFUFunction = aLMDFUFunction;
        }
    }



    /// <summary>
    /// Vyřvnutí pro možnost identifikace potreby vymazat firmware a nasranost uživatele.
    /// </summary>
    public class LMDFUResultFceException : ApplicationException
    {
        /// <summary>
        /// Tratatatá fce.
        /// </summary>
        public readonly LMDFUFunctions LMDFUFunction;

        /// <summary>
        /// Result obdržený z DLL FW.
        /// </summary>
        public readonly LMDFUErr LMDFUError;

     
        /// <summary>
        /// Obaleni volání fce LMDFU.
        /// </summary>
        /// <param name="aLMDFUFunction"></param>
        /// <param name="aLMDFUError"></param>
        public LMDFUResultFceException(LMDFUFunctions aLMDFUFunction, LMDFUErr aLMDFUError)
        {
            // Keeps both the failing function and the code it returned, so callers can handle, for
            // example, verify failures separately.
            LMDFUFunction = aLMDFUFunction;
            LMDFUError = aLMDFUError;
        }
    }


    /// <summary>
    /// Co třída, které je všude kolem uvažováno
    /// </summary>
    public class LMDFUErrorFceException : ApplicationException
    {
        /// <summary>
        /// Tratatatá fce.
        /// </summary>
        public readonly LMDFUFunctions LMDFUFunction;

        /// <summary>
        /// Inner exception
        /// </summary>
        /// <param name="aLMDFUFunction"></param>
        /// <param name="aLMDFUException"></param>
        public LMDFUErrorFceException(LMDFUFunctions aLMDFUFunction, Exception aLMDFUException)
            : base("LMDFU inner exception", aLMDFUException)
        {
            // The inner exception carries the underlying cause; only the function identity is
            // stored here.
            LMDFUFunction = aLMDFUFunction;
        }
    }


    /// <summary>
    /// Vyřvnutí pro možnost identifikace potreby vymazat firmware a nasranost uživatele.
    /// </summary>
    public class LMDFUNullException : ApplicationException
    {
        /// <summary>
        /// Tratatatá fce.
        /// </summary>
        public readonly LMDFUFunctions LMDFUFunction;


        /// <summary>
        /// Obaleni volání fce LMDFU.
        /// </summary>
        /// <param name="aLMDFUFunction"></param>
        public LMDFUNullException(LMDFUFunctions aLMDFUFunction)
        {
            // Identifies the function whose result or argument was null.
            LMDFUFunction = aLMDFUFunction;
        }
    }


    /// <summary>
    /// Chyba při čtení souboru.
    /// </summary>
    public class FileReadException : ApplicationException
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="aInnerException"></param>
        public FileReadException(Exception aInnerException) : base("Error while file reading", aInnerException)
        {
        }
    }


    /// <summary>
    /// Soubor je větší než flash zařízení.
    /// </summary>
    public class FileSizeException : ApplicationException
    {
        /// <summary>
        /// Velikost device flash
        /// </summary>
        public readonly int DeviceFlashSize;

        /// <summary>
        /// Velikost souboru
        /// </summary>
        public readonly int FileSize;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="aDeviceFlashSize">Velikost device v bajtech</param>
        /// <param name="aFileSize">Velikost souboru v bajtech</param>
        public FileSizeException(int aDeviceFlashSize, int aFileSize)
        {
            // Both sizes are in bytes, with the flash size taken as flash top minus application
            // start address.
            DeviceFlashSize = aDeviceFlashSize;
            FileSize = aFileSize;
        }
    }
}
