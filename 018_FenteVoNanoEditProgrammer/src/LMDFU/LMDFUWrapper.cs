using System;
using System.Runtime.InteropServices;

namespace FenteVo.NanoEdit.Programmer.LMDFU
{
    public static class LMDFUConst
    {
        public static class Configuration
        {
            /// <summary>
            /// A static field rather than a const, so it can be changed at run time before the
            /// library is loaded.
            /// </summary>
            public static string DLLName = "lmdfu.dll";
        }

        public static class Functions
        {
            public const string Init = "LMDFUInit";

            public const string DeviceOpen = "LMDFUDeviceOpen";

            public const string DeviceClose = "LMDFUDeviceClose";

            public const string DeviceASCIIStringGet = "LMDFUDeviceASCIIStringGet";

            public const string ModeSwitch = "LMDFUModeSwitch";

            public const string DownloadBin = "LMDFUDownloadBin";

            public const string ParamsGet = "LMDFUParamsGet";
        }

        public static class WINDOWS_MESSAGES
        {
            public const int WM_USER = 1024;
            /// <summary>
            /// The message numbers are offsets from WM_USER (1024); for example, downloaded is 1536
            /// and progress is 1542. They must match the values the DLL posts, or WndProc ignores
            /// them.
            /// </summary>
            public const int WM_DFU_DOWNLOADED = WM_USER + 512;
            public const int WM_DFU_VERIFY = WM_USER + 514;
            public const int WM_DFU_COMPLETE = WM_USER + 516;
            public const int WM_DFU_ERROR = WM_USER + 517;
            public const int WM_DFU_PROGRESS = WM_USER + 518;
        }

        public static class Texts
        {
            public const string Unknown = "Unknown";
        }
    }

    /// <summary>
    /// Function
    /// </summary>
    public enum LMDFUFunctions
    {
        /// <summary>
        /// Numbers identify the failing function in exceptions; they are independent of the export
        /// names in LMDFUConst.Functions.
        /// </summary>
        Init = 0,
        DeviceOpen = 1,
        DeviceClose = 2,
        DeviceASCIIStringGet = 3,
        ModeSwitch = 4,
        DownloadBin = 5,
        ParamsGet = 6
    }

    /// <summary>
    /// Výsledky jednotlivých akcí.
    /// </summary>
    public enum LMDFUErr
    {
        /// <summary>
        /// Negative values are errors and 0 is success; the code compares only against DFU_OK.
        /// </summary>
        DFU_ERR_VERIFY_FAIL = -14,

        /// <summary>
        /// Can't verify.
        /// </summary>
        DFU_ERR_CANT_VERIFY = -13,

        /// <summary>
        /// A download operation fails because device did not accept the data.
        /// </summary>
        DFU_ERR_DNLOAD_FAIL = -12,

        /// <summary>
        /// STALL state response received.
        /// </summary>
        DFU_ERR_STALL = -11,

        /// <summary>
        /// Timeout occured.
        /// </summary>
        DFU_ERR_TIMEOUT = -10,

        /// <summary>
        /// Device disappeared.
        /// </summary>
        DFU_ERR_DISCONNECTED = -9,

        /// <summary>
        /// If wLength is longer than expected.
        /// </summary>
        DFU_ERR_INVALID_SIZE = -8,

        /// <summary>
        /// DFU parameters fault.
        /// </summary>
        DFU_ERR_INVALID_ADDR = -7,

        /// <summary>
        /// Incomplete download for last transaction in a DFU start download sequence.
        /// </summary>
        DFU_ERR_INVALID_FORMAT = -6,

        /// <summary>
        /// Unsupported DFU device.
        /// </summary>
        DFU_ERR_UNSUPPORTED = -5,

        /// <summary>
        /// Unknown error.
        /// </summary>
        DFU_ERR_UNKNOWN = -4,

        /// <summary>
        /// Device not found.
        /// </summary>
        DFU_ERR_NOT_FOUND = -3,

        /// <summary>
        /// Problem while trying to alloc memory
        /// </summary>
        DFU_ERR_MEMORY = -2,

        /// <summary>
        /// Invalid handle.
        /// </summary>
        DFU_ERR_HANDLE = -1,

        /// <summary>
        /// OK.
        /// </summary>
        DFU_OK = 0
    }


    /// <summary>
    /// Kontejner na základní info o DFU zařízení
    /// </summary>
    public struct LMDFUDeviceBasicInfo
    {
        /// <summary>
        /// Vendor ID
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public UInt16 usVID;


        /// <summary>
        /// Product ID
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public UInt16 usPID;


        /// <summary>
        /// The field order and MarshalAs sizes define the native layout, so fields must not be
        /// reordered or resized.
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public UInt16 usDevice;


        /// <summary>
        /// Detach timeout
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public UInt16 usDetachTimeOut;


        [MarshalAs(UnmanagedType.U2)]
        public UInt16 usTransferSize;


        /// <summary>
        /// One byte of attribute flags.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public byte ucDFUAttributes;


        /// <summary>
        /// Číslo USB stringu -> Manufacturer
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public byte ucManufacturerString;


        /// <summary>
        /// Číslo USB stringu -> Product
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public byte ucProductString;


        /// <summary>
        /// Číslo USB stringu -> serial
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public byte ucSerialString;


        /// <summary>
        /// Číslo USB stringu -> DFu interface
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public byte ucDFUInterfaceString;


        /// <summary>
        /// Pokud je nula, je to Native
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public byte bSupportsStellarisExtensions;


        /// <summary>
        /// DFU Mode
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public byte bDFUMode;


        /// <summary>
        /// Number of procesoooor 
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 ulPartNumber;


        /// <summary>
        /// Revize
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public byte cRevisionMajor;


        /// <summary>
        /// Revize
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public byte cRevisionMinor;

        /// <summary>
        /// Jemnej stringík
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string pcPartNumber;
    }


    /// <summary>
    /// Množinka parametrů flash
    /// </summary>
    public struct LMDFUParams
    {
        /// <summary>
        /// Velikost block
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public UInt16 usFlashBlockSize;

        /// <summary>
        /// Počet bloků
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public UInt16 usNumFlashBlocks;

        /// <summary>
        /// FlashTop
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 ulFlashTop;

        /// <summary>
        /// Startovní adresa aplikace
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 ulAppStartAddress;
    }
}
