namespace FenteVo.Cooperation.WinApiWrapper
{
    /// <summary>
    /// A serial port as the system lists it: its name (e.g. "COM3") and device description.
    /// </summary>
    public class ComPortInfo
    {
        public string Name { get; set; }

        public string Description { get; set; }
    }
}
