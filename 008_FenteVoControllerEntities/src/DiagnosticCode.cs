/*
 * Diagnostic code kinds with explicit values; 5 and 6 are skipped.
 */
namespace FenteVo.Controller.Entities
{
    public enum DiagnosticCode
    {
        Dm1 = 0,
        Kwp2000 = 1,
        J1587 = 2,
        Cummins = 3,
        Waukesha = 4,
        FenteVo = 7
    }
}
