using FenteVo.Cooperation;

namespace FenteVo.Controller.Entities
{
    /// <summary>
    /// Represents the identification communications representation.
    /// </summary>
    public class IdentificationCommunications
    {
        private readonly byte _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="IdentificationCommunications" /> class.
        /// </summary>
        /// <param name="data">The data from controller.</param>
        public IdentificationCommunications(byte data)
        {
            _data = data;
        }

        /// <summary>
        /// Gets a value indicating whether the controller has CAN 0.
        /// </summary>
        public bool HasCan0 => BitsOperator.GetBit(_data, 7);

        /// <summary>
        /// Gets a value indicating whether the controller has CAN 1.
        /// </summary>
        public bool HasCan1 => BitsOperator.GetBit(_data, 6);

        /// <summary>
        /// Gets a value indicating whether the controller has RS232 no. 1.
        /// </summary>
        public bool HasRs232N1 => BitsOperator.GetBit(_data, 0);

        /// <summary>
        /// Gets a value indicating whether the controller has RS232 no. 2.
        /// </summary>
        public bool HasRs232N2 => BitsOperator.GetBit(_data, 2);

        /// <summary>
        /// Gets a value indicating whether the controller has RS485 no. 1.
        /// </summary>
        public bool HasRs485N1 => BitsOperator.GetBit(_data, 1);

        /// <summary>
        /// Gets a value indicating whether the controller has RS485 no. 2.
        /// </summary>
        public bool HasRs485N2 => BitsOperator.GetBit(_data, 3);

        /// <summary>
        /// Gets a value indicating whether the controller has USB.
        /// </summary>
        public bool HasUsb => BitsOperator.GetBit(_data, 5);

        /// <summary>
        /// Gets the raw data.
        /// </summary>
        public byte Raw => _data;
    }
}
