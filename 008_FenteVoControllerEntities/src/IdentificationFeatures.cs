using System.Collections;

namespace FenteVo.Controller.Entities
{
    /// <summary>
    /// Represents the identification features.
    /// </summary>
    public class IdentificationFeatures
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IdentificationFeatures" /> class.
        /// </summary>
        /// <param name="data">The data from controller.</param>
        public IdentificationFeatures(ushort data)
        {
            Data = data;
        }

        /// <summary>
        /// Gets the raw data.
        /// </summary>
        public ushort Data { get; private set; }

        /// <summary>
        /// Gets the firmware branch.
        /// </summary>
        public byte Branch => (byte) (Data & 0xFF);

        /// <summary>
        /// Gets the feature bits.
        /// </summary>
        public BitArray Features => new BitArray(new[] { (byte) (Data >> 8) });
    }
}
