using FenteVo.Cooperation;

namespace FenteVo.Controller.Entities
{
    /// <summary>
    /// Represents the identification other features representation.
    /// </summary>
    public class IdentificationOthers
    {
        private readonly byte _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="IdentificationOthers" /> class.
        /// </summary>
        /// <param name="data">The data from controller.</param>
        public IdentificationOthers(byte data)
        {
            _data = data;
        }

        /// <summary>
        /// Gets a value indicating whether the controller has EEPROM 1.
        /// </summary>
        public bool HasEeprom1 => BitsOperator.GetBit(_data, 0);

        /// <summary>
        /// Gets a value indicating whether the controller has EEPROM 2.
        /// </summary>
        public bool HasEeprom2 => BitsOperator.GetBit(_data, 1);

        /// <summary>
        /// Gets a value indicating whether the controller supports graphical languages.
        /// </summary>
        public bool HasGraphicalLanguageSupport => BitsOperator.GetBit(_data, 4);

        /// <summary>
        /// Gets a value indicating whether the controller has the 230 V nominal voltage switch.
        /// </summary>
        public bool HasNominalVoltageSwitch230 => BitsOperator.GetBit(_data, 3);

        /// <summary>
        /// Gets a value indicating whether the controller has a public display.
        /// </summary>
        public bool HasPublicDisplay => BitsOperator.GetBit(_data, 2);

        /// <summary>
        /// Gets the raw data.
        /// </summary>
        public byte Raw => _data;
    }
}
