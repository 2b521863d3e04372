using FenteVo.Cooperation;

namespace FenteVo.Controller.Entities
{
    /// <summary>
    /// Represents the identification inputs representation.
    /// </summary>
    public class IdentificationInputs
    {
        private readonly byte _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="IdentificationInputs" /> class.
        /// </summary>
        /// <param name="data">The data from controller.</param>
        public IdentificationInputs(byte data)
        {
            _data = data;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the controller has analog IN 1.
        /// </summary>
        public bool HasAnalogInput1 => BitsOperator.GetBit(_data, 0);

        /// <summary>
        /// Gets or sets a value indicating whether the controller has analog IN 2.
        /// </summary>
        public bool HasAnalogInput2 => BitsOperator.GetBit(_data, 1);

        /// <summary>
        /// Gets or sets a value indicating whether the controller has analog IN 3.
        /// </summary>
        public bool HasAnalogInput3 => BitsOperator.GetBit(_data, 2);

        /// <summary>
        /// Gets or sets a value indicating whether the controller has analog IN 4.
        /// </summary>
        public bool HasAnalogInput4 => BitsOperator.GetBit(_data, 3);

        /// <summary>
        /// Gets or sets a value indicating whether the controller has board support for binary input 13 to 16.
        /// </summary>
        public bool HasBinaryInputs13To16 => BitsOperator.GetBit(_data, 6);

        /// <summary>
        /// Gets or sets a value indicating whether the controller has board support for binary input 1 to 6.
        /// </summary>
        public bool HasBinaryInputs1To6 => BitsOperator.GetBit(_data, 4);

        /// <summary>
        /// Gets or sets a value indicating whether the controller has board support for binary input 7 to 12.
        /// </summary>
        public bool HasBinaryInputs7To12 => BitsOperator.GetBit(_data, 5);

        /// <summary>
        /// Gets or sets a value indicating whether the controller has RMP.
        /// </summary>
        public bool HasRmpInput => BitsOperator.GetBit(_data, 7);

        /// <summary>
        /// Gets the raw data.
        /// </summary>
        public byte Raw => _data;
    }
}
