/*
 * Distinguishes single- and multiple-ECU alarm list layouts, told apart by object size.
 */
namespace FenteVo.Controller.Common
{
    public enum EcuAlarmListFormat
    {
        SingleEcu = 0,
        MultipleEcu = 1
    }
}
