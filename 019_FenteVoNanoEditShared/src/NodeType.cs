/*
 * Enumerates thirteen node kinds; their numeric values follow declaration order, Text being zero.
 */
namespace FenteVo.NanoEdit.Shared
{
  public enum NodeType
  {
    Text,
    Setpoints,
    UserCurves,
    IntroText,
    Inputs,
    Outputs,
    FirmwareUpdate,
    Info,
    ExtendedInfo,
    History,
    Icons,
    Ecu,
    HiddenSetpoints
  }
}
