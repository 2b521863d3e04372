/*
 * Splits a raw status byte into three ProtectionState values, one per bit field.
 */
using FenteVo.Cooperation;

namespace FenteVo.Controller.DataTypes
{
    public class ValueState
    {
        public byte State { get; set; }

        /// <summary>
        /// Bits 6-7 are shifted left once, so raw 1 gives Active, 2 gives NotConfirmed and 3 gives
        /// both; Delay never appears.
        /// </summary>
        public ProtectionState SensorFail => (ProtectionState)(BitsOperator.GetByte(State, 6, 2) << 1);

        /// <summary>
        /// Bits 0-2 map directly onto Delay, Active and NotConfirmed; Level2 reads bits 3-5 the
        /// same way.
        /// </summary>
        public ProtectionState Level1 => (ProtectionState)BitsOperator.GetByte(State, 0, 3);

        public ProtectionState Level2 => (ProtectionState)BitsOperator.GetByte(State, 3, 3);

    }
}
