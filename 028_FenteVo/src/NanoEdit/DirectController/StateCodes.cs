/*
 * Names connection states using the integers 0 through 7, each once, listed out of numeric order.
 */
namespace FenteVo.NanoEdit.DirectController
{
    public enum StateCodes
    {
        Connected = 1,
        Connecting = 4,
        Disconnected = 0,
        DropoutConnected = 7,
        DropoutConnecting = 6,
        Dropout = 5,
        Resolved = 3,
        Resolving = 2
    }
}
