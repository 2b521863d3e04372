/*
 * Holds process-wide, settable settings for the target device and download: the VID, PID and
 * serial checks used by NanoDevices, plus file name, reset flag and flash address. The static
 * constructor sets their defaults before first access.
 */
namespace FenteVo.NanoEdit.Programmer.Nano
{
    public static class NanoProperties
    {
        static NanoProperties()
        {
            FileName = null;
            VendorID = 0x1CC9;
            ProductID = 0x0016;
            IgnoreSerialNumber = false;
            SerialNumber = null;
            ResetAfterDownload = true;
            FlashAddress = 0x1800;
        }

        public static ushort VendorID { get; set; }
        public static ushort ProductID { get; set; }
        public static string SerialNumber { get; set; }
        public static bool IgnoreSerialNumber { get; set; }
        public static string FileName { get; set; }
        public static bool ResetAfterDownload { get; set; }
        public static uint FlashAddress { get; set; }
    }
}
