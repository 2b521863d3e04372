/*
 * Declares three named archive error values, numbered 0 to 2 in declaration order.
 */
namespace FenteVo.Controller.Archives
{
    public enum ArchiveError
    {
        InvalidCrc,
        InvalidArchiveVersion,
        WrongAlarmListType
    }
}
