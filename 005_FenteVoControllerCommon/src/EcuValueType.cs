/*
 * Kinds of ECU value: inputs, outputs and string lists.
 */
namespace FenteVo.Controller.Common
{
    public enum EcuValueType
    {
        AnalogInput,
        AnalogInputLong,
        BinaryInput,
        StringList,
        BinaryOutput,
        AnalogOutput
    }
}
