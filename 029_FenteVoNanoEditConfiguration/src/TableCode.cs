/*
 * Numeric codes that identify sub-table kinds. The codes run from 1 to 17 with 5 unused, and
 * Unknown takes 255.
 */
namespace FenteVo.NanoEdit.Configuration
{
    public enum TableCode
    {
        UserCurves = 1,
        J1939Ecu = 2,
        J1939Frames = 3,
        J1939Values = 4,
        IntroText = 6,

        Inputs = 7,
        Outputs = 8,
        SupportedIcons = 9,
        IconsDefinition = 10,
        LogicalInputs = 11,
        LogicalOutputs = 12,
        HistoryIcons = 13,
        ControllerNamesInputs = 14,
        ControllerNamesOutpus = 15,
        UserDimensions = 16,
        InputsExt = 17,

        Unknown = 255
    }
}
