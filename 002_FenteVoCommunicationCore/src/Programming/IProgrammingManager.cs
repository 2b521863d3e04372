using FenteVo.Communication.Core.Terminals;

namespace FenteVo.Communication.Core.Programming
{
    /// <summary>
    /// Interface for programming of controller.
    /// </summary>
    public interface IProgrammingManager
    {
        #region Methods

        /// <summary>
        /// Writes a whole configuration image.
        /// </summary>
        void WriteConfiguration(byte[] configuration);

        /// <summary>
        /// A null slot is distinct from SpiSlot.NotDefined.
        /// </summary>
        void WriteFirmware(byte[] firmware, SpiSlot? spiSlot);

        void WriteFirmware(byte[] firmware, TerminalIdentification terminalIdentification);
        
        /// <summary>
        /// Sends request for controller restart.
        /// </summary>
        void ResetController(byte[] configuration);

        #endregion
    }
}
