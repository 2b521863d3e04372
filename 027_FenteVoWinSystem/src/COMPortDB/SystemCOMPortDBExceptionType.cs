/*
 * Names the COM port database operation that failed: claiming, release, opening the database or
 * querying usage.
 */
namespace FenteVo.WinSystem.COMPortDB
{
    public enum SystemCOMPortDBExceptionType
    {
        ClaimPort,
        ClaimPortNumberOutOfRange,
        ReleasePort,
        ComDBOpen,
        ComDBGetCurrentPortUsage
    }
}
