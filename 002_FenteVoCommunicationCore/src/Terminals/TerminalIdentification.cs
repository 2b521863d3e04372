namespace FenteVo.Communication.Core.Terminals
{
    /// <summary>
    /// Represents addresses of a terminal.
    /// </summary>
    public class TerminalIdentification
    {
        /// <summary>
        /// Gets identification of HW model of the terminal.
        /// </summary>
        /// <value>
        /// The terminal identifier.
        /// </value>
        public byte TerminalId { get; set; }

        /// <summary>
        /// Gets physical address of the terminal in the terminal bus.
        /// </summary>
        /// <value>
        /// The terminal instance.
        /// </value>
        public byte TerminalInstance { get; set; }
    }
}
