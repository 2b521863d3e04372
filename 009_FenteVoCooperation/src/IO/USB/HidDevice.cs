namespace FenteVo.Cooperation.IO.USB
{
    /// <summary>
    /// A USB HID device as the system lists it.
    /// </summary>
    public class HidDevice
    {
        public string Path { get; set; }

        public string Manufacturer { get; set; }

        public string Product { get; set; }

        public string SerialNumber { get; set; }

        public ushort Vid { get; set; }

        public ushort Pid { get; set; }
    }
}
