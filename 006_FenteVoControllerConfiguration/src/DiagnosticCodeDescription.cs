/*
 * Plain data holders for two table sections. One is diagnostic fault codes, whose collection also
 * carries a separate name list. The other is screen templates, which pair terminal and display
 * codes with font segments and a raw byte description. The loader fills the properties. Neither
 * class checks or interprets the values.
 */
namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// A diagnostic (fault) code that the controller can report.
    /// </summary>
    public class DiagnosticCodeDescription
    {
        public uint FaultCode { get; set; }
        public uint FmiMask { get; set; }
        public uint Kind { get; set; }
        public uint ModbusBitPosition { get; set; }
        public uint NextCount { get; set; }
        public byte Source { get; set; }
    }

    public class DiagnosticCodeDescriptionCollection : DescriptionCollection<DiagnosticCodeDescription>
    {
        /// <summary>
        /// The name list is fixed at construction and may be null. It is kept apart from the code
        /// items rather than stored on each code.
        /// </summary>
        public DiagnosticCodeDescriptionCollection(ConfigurationTableTerminal cfgTab, INameDescriptionCollection names) : base(cfgTab)
        {
            Names = names;
        }

        /// <summary>
        /// Names of the codes; null when the table has none.
        /// </summary>
        public INameDescriptionCollection Names { get; }
    }

    public interface IScreenTemplateDescription
    {
        byte TerminalCode { get; }
        byte DisplayCode { get; }
        ushort FontSegments { get; }
        /// <summary>
        /// Raw bytes as read from the table. The array is exposed directly through a public setter.
        /// </summary>
        byte[] Description { get; }
    }

    public class ScreenTemplateDescription : IScreenTemplateDescription
    {
        public byte TerminalCode { get; set; }
        public byte DisplayCode { get; set; }
        public ushort FontSegments { get; set; }
        public byte[] Description { get; set; }
    }

    public class ScreenTemplateDescriptionCollection : DescriptionCollection<ScreenTemplateDescription>
    {
        public ScreenTemplateDescriptionCollection(ConfigurationTableTerminal cfgTab) : base(cfgTab)
        {
        }
    }
}
