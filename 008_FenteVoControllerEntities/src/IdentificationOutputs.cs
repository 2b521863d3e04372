using FenteVo.Cooperation;

namespace FenteVo.Controller.Entities
{
    /// <summary>
    /// Represents the identification outputs representation.
    /// </summary>
    public class IdentificationOutputs
    {
        private readonly byte _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="IdentificationOutputs" /> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public IdentificationOutputs(byte data)
        {
            _data = data;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the controller has AVR analog OUT.
        /// </summary>
        public bool HasAvrAnalogOutput => BitsOperator.GetBit(_data, 1);

        /// <summary>
        /// Gets or sets a value indicating whether the controller has board support for binary output 13 to 16.
        /// </summary>
        public bool HasBinaryOutputs13To16 => BitsOperator.GetBit(_data, 6);

        /// <summary>
        /// Gets or sets a value indicating whether the controller has board support for binary output 1 to 6.
        /// </summary>
        public bool HasBinaryOutputs1To6 => BitsOperator.GetBit(_data, 4);

        /// <summary>
        /// Gets or sets a value indicating whether the controller has board support for binary output 7 to 12.
        /// </summary>
        public bool HasBinaryOutputs7To12 => BitsOperator.GetBit(_data, 5);

        /// <summary>
        /// Gets or sets a value indicating whether the controller has configurable binary outputs.
        /// </summary>
        public bool HasConfigurableBinaryOutputs => BitsOperator.GetBit(_data, 3);

        /// <summary>
        /// Gets or sets a value indicating whether the controller has general analog OUT.
        /// </summary>
        public bool HasGeneralAnalogOutput => BitsOperator.GetBit(_data, 2);

        /// <summary>
        /// Gets or sets a value indicating whether the controller has heating foil.
        /// </summary>
        public bool HasHeatingFoil => BitsOperator.GetBit(_data, 7);

        /// <summary>
        /// Gets or sets a value indicating whether the controller has speed governor analog OUT.
        /// </summary>
        public bool HasSpeedGovernorAnalogOutput => BitsOperator.GetBit(_data, 0);

        /// <summary>
        /// Gets the raw data.
        /// </summary>
        public byte Raw => _data;
    }
}
