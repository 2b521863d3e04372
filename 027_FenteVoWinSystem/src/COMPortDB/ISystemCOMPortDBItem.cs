/*
 * Read-only view of one COM port database entry: its port number and its state.
 */
namespace FenteVo.WinSystem.COMPortDB
{
    public interface ISystemCOMPortDBItem
    {
        int COMPortNumber { get; }
        SystemCOMPortDBItemState COMPortState { get; }
    }
}
