namespace FenteVo.Controller.Entities
{
    /// <summary>
    /// Represents the identification hardware version.
    /// </summary>
    public class IdentificationHardwareVersion
    {
        private readonly ushort _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="IdentificationHardwareVersion" /> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public IdentificationHardwareVersion(ushort data)
        {
            _data = data;
        }

        /// <summary>
        /// Gets the data raw data.
        /// </summary>
        public ushort Raw => _data;

        /// <summary>
        /// Gets the version of compatible controller.
        /// </summary>
        public byte Version => (byte) _data;
    }
}
