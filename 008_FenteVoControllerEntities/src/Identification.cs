using System;
using FenteVo.Cooperation.IO;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.Entities
{
    /// <summary>
    /// Base class for identification classes.
    /// </summary>
    public abstract class Identification
    {
        /// <summary>
        /// Creates a controller identification representation based on controller type.
        /// </summary>
        /// <param name="controllerType">Type of the controller.</param>
        /// <returns>Controller identification representation.</returns>
        public static Identification CreateIdentification(ControllerType controllerType)
        {
            // Only these controller types use the IL3 identification layout. Every other type
            // falls back to the legacy layout.
            switch (controllerType) {
                case ControllerType.IG_TCU_2:
                case ControllerType.IM_TCU_2:
                case ControllerType.IS_TCU_2:
                case ControllerType.InteliGenNTC:
                case ControllerType.InteliMainsNTC:
                case ControllerType.InteliBasPlus:
                case ControllerType.BaseBoxNt:
                case ControllerType.InteliGenNtcBB:
                    return new Il3Identification();

                default:
                    return new LegacyIdentification();
            }
        }

        /// <summary>
        /// When overridden in a derived class, loads identification data from binary reader.
        /// </summary>
        /// <param name="binaryReader">The binary reader.</param>
        protected abstract void Load(BinaryReader binaryReader);

        /// <summary>
        /// When overridden in a derived class, saves identification data into binary writer.
        /// </summary>
        /// <param name="binaryWriter">The binary writer.</param>
        protected abstract void Save(BinaryWriter binaryWriter);

        /// <summary>
        /// Gets the name of the hardware (the same as <see cref="Name"/> for IL archives, different for IL3).
        /// </summary>
        public virtual string HardwareName => null;

        /// <summary>
        /// Load the identification data.
        /// </summary>
        /// <param name="data">The identification data.</param>
        public void Load(byte[] data)
        {
            // Errors from the derived Load, such as a wrong CRC or an unsupported version,
            // propagate to the caller.
            using (var memoryStream = new System.IO.MemoryStream(data))
            using (var binaryReader = new BinaryReader(memoryStream, true)) {
                Load(binaryReader);
            }
        }

        /// <summary>
        /// Saves the identification data.
        /// </summary>
        /// <returns>The identification data.</returns>
        public byte[] Save()
        {
            using (var memoryStream = new System.IO.MemoryStream())
            using (var binaryWriter = new BinaryWriter(memoryStream, true)) {
                Save(binaryWriter);

                // The buffer is copied before the writer and stream are disposed, so it includes
                // the trailing CRC.
                return memoryStream.ToArray();
            }
        }
    }
}
