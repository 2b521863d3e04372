using System.Collections.Generic;

namespace FenteVo.Communication.Core.Programming
{
    /// <summary>
    /// Represents a block of data that can be loaded.
    /// </summary>
    public abstract class ProgrammingDataBlock
    {
        /// <summary>
        /// Gets the device identification.
        /// </summary>
        /// <value>
        /// The device identification.
        /// </value>
        public byte DeviceIdentification { get; protected set; }

        /// <summary>
        /// Gets the firmware.
        /// </summary>
        /// <value>
        /// The firmware.
        /// </value>
        public byte[] Firmware { get; protected set; }

        /// <summary>
        /// Loads data.
        /// </summary>
        /// <param name="firmware">The data to be loaded.</param>
        public abstract void Load(byte[] firmware);

        /// <summary>
        /// Writes data to a destination.
        /// </summary>
        /// <param name="destination">The destination for the data.</param>
        public abstract void WriteIdentificationTo(List<byte> destination);
    }
}
