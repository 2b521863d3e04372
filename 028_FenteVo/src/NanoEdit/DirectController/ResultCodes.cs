/*
 * Names result codes using the integers 0 through 17, each exactly once, with OK as 0; members are
 * listed out of numeric order.
 */
namespace FenteVo.NanoEdit.DirectController
{
    public enum ResultCodes
    {
        AlreadyConnected = 1,
        AlreadyDisconnected = 2,
        ConnectError = 10,
        CantStartResolving = 7,
        InitCOMError = 5,
        InvalidCOM = 3,
        NoAddress = 8,
        OK = 0,
        OpenCOMError = 4,
        /// <summary>
        /// 0x10 is 16 and 0x11 below is 17.
        /// </summary>
        OpenIBNotRegAG = 0x10,
        OpenMXPXDrvIni = 12,
        OpenNoIBPromptAG = 15,
        OpenNoIdAnswerAG = 13,
        OpenNoSlotAG = 14,
        OpenNumConnLimitAG = 0x11,
        ResolveError = 9,
        ThreadError = 6,
        VerReadError = 11
    }
}
