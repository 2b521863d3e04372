/*
 * Holds shared constants for the Nano programmer: the category and description texts for its
 * properties, and the default configuration values.
 */
namespace FenteVo.NanoEdit.Programmer.Nano
{
    public static class NanoConst
    {
        public static class Attributes
        {
            public static class Category
            {
                public const string DeviceIdentification = "Identification";

                public const string Download = "Download";
            }

            public static class Description
            {
                public const string ProductID = "Product ID (PID) of the device";

                public const string VendorID = "Vendor ID (VID). FenteVo ID is 0x1CC9";

                public const string SerialNumber = "Serial number of the device";

                public const string IgnoreSerialNumber = "If set, the serial number is to be ignored";

                public const string FileName = "File name of the binary file to be downloaded into the Nano device";

                public const string ResetAfterDownload = "Resets device after download";

                public const string FlashAddress = "Start flash address";
            }
        }

        public static class Configuration
        {
            /// <summary>
            /// If this is given as the scan count to LMDFUDevices, that constructor creates one
            /// device for each index from 0 to 31.
            /// </summary>
            public const byte NumScannedDevices = 32;

            public const ushort VendorID = 0x1CC9;

            public const ushort ProductID = 0x0016;

            public const bool IgnoreSerialNumber = false;

            /// <summary>
            /// With the default null file name, File.ReadAllBytes throws, and the download worker's
            /// ReadFile wraps that in FileReadException.
            /// </summary>
            public const string FileName = null;

            public const bool ResetAfterDownload = true;

            public const string SerialNumber = null;

            /// <summary>
            /// The download worker passes the device's FlashAddress to DownloadBin as the start
            /// address for the image.
            /// </summary>
            public const uint FlashAddress = 0x1800;
        }
    }
}
