/*
 * Names four settings, 0 to 3, with the same numbers as TVelocityCOM.
 */
namespace FenteVo.NanoEdit.DirectController
{
    public enum Velocity
    {
        velc115200 = 3,
        velc19200 = 0,
        velc38400 = 1,
        velc57600 = 2
    }
}
