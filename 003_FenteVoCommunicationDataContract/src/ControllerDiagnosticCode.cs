/*
 * Diagnostic code kinds; values run 0 to 4, then jump to 7.
 */
namespace FenteVo.Communication.DataContracts
{
    public enum ControllerDiagnosticCode : int
    {
        Dm1     = 0,
        Kwp2000 = 1,
        J1587   = 2,
        Cummins = 3,
        Waukesha = 4,
        FenteVo   = 7
    }
}
