using System.Collections.Generic;
using System.Linq;
using FenteVo.Controller.Common;

namespace FenteVo.Communication.Core.Programming
{
    /// <summary>
    /// Represents structure of the device data block.
    /// </summary>
    class DeviceDataBlock : ProgrammingDataBlock
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceDataBlock"/> class.
        /// </summary>
        /// <param name="deviceIdentification">The device identification.</param>
        public DeviceDataBlock(byte deviceIdentification)
            : base()
        {
            DeviceIdentification = deviceIdentification;
        }

        /// <summary>
        /// Loads data.
        /// </summary>
        /// <param name="firmware">The data to be loaded.</param>
        public override void Load(byte[] firmware)
        {
            // Copies the input so later changes by the caller do not alter the stored firmware.
            Firmware = firmware.ToArray();
        }

        /// <summary>
        /// Writes data to a destination.
        /// </summary>
        /// <param name="destination">The destination for the data.</param>
        public override void WriteIdentificationTo(List<byte> destination)
        {
            // Device data identifies itself with a single byte.
            destination.Add(DeviceIdentification);
        }
    }
}
