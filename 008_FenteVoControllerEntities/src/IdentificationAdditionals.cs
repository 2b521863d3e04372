using FenteVo.Cooperation;

namespace FenteVo.Controller.Entities
{
    /// <summary>
    /// Defines the identification additionals representation.
    /// </summary>
    public class IdentificationAdditionals
    {
        private readonly byte _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="IdentificationAdditionals" /> class.
        /// </summary>
        /// <param name="data">The data from controller.</param>
        public IdentificationAdditionals(byte data)
        {
            _data = data;
        }

        /// <summary>
        /// Gets a value indicating whether the controller has Ethernet.
        /// </summary>
        public bool HasEthernet => BitsOperator.GetBit(_data, 4);

        /// <summary>
        /// Gets a value indicating whether the controller has Ferroelectric Random Access Memory (FRAM).
        /// </summary>
        public bool HasFram => BitsOperator.GetBit(_data, 0);

        /// <summary>
        /// Gets a value indicating whether the controller has Mini USB business card (IbCom) with FRAM.
        /// </summary>
        public bool HasFramOnIbCom => BitsOperator.GetBit(_data, 3);

        /// <summary>
        /// Gets a value indicating whether the controller has large Electrically Erasable Programmable Read-Only Memory (EEPROM) (for load shed recorders).
        /// </summary>
        public bool HasLargeEeprom => BitsOperator.GetBit(_data, 2);

        /// <summary>
        /// Gets a value indicating whether the controller has large FRAM (for iG-NTC).
        /// </summary>
        public bool HasLargeFram => BitsOperator.GetBit(_data, 1);

        /// <summary>
        /// Gets the raw data.
        /// </summary>
        public byte Raw => _data;
    }
}
